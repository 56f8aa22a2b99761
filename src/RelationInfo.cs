/*
 * Asset of relation-level data: reward rows listing reward types, ids and counts for each level,
 * and talk rows with experience values, the touch limit before cool time, a coin range and a sync
 * threshold.
 */
using System;
using UnityEngine;

/// <summary>
/// 親密度（恋愛度）レベルの情報
/// </summary>
public class RelationInfo : ScriptableObject
{
	public Talk TalkSheet;
	public Relation RelationSheet;

	[Serializable]
	public class Relation
	{
		/// <summary>
		/// レベルアップ報酬の種類
		/// </summary>
		public enum PresentType
		{
			Item,
			Function,
		}

		public RelationParam[] Param;

		/// <summary>
		/// レベルアップ報酬
		/// </summary>
		[Serializable]
		public class RelationParam
		{
			public int level;
			public PresentType[] presentType;
			public int[] presentId;
			public int[] presentNum;
		}
	}

	[Serializable]
	public class Talk
	{
		public TalkParam[] Param;

		[Serializable]
		public class TalkParam
		{
			public int mustExp;
			public int getExp;
			// クールタイムまでに触れる回数
			public int talkLimit;
			public int talkCoinMin;
			public int talkCoinMax;
			public int syncThreshold;
		}
	}
}
