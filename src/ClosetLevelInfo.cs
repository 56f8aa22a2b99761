/*
 * Asset-backed closet level table. Each row holds a level, its cumulative count and bonuses, and
 * the kinds and ids of what reaching that level unlocks.
 */
using System;
using UnityEngine;

/// <summary>
/// クロゼットレベル情報.
/// count とボーナスはそのレベルまでの累計
/// </summary>
public class ClosetLevelInfo : ScriptableObject
{
	public Table TableSheet;

	[Serializable]
	public class Table
	{
		public TableParam[] Param;

		[Serializable]
		public class TableParam
		{
			public int level;
			public int count;
			public int coinBonus;
			public int syncBonus;
			public int expBonus;
			// レベルアップで解放されるもの
			public ProductInfo.Item.Contains[] getType;
			public int[] getId;
		}
	}
}
