/*
 * Serialized high-five bonus tables. Bonus tiers are keyed by required point, and each grants coin
 * and sync flags, tickets, a number of lottery draws and fixed items. A lottery table gives a
 * percent chance for each item.
 */
using System;
using UnityEngine;

/// <summary>
/// ハイタッチボーナス情報
/// </summary>
public class HTBonusInfo : ScriptableObject
{
	public Bonus BonusSheet;
	public Lottery LotterySheet;

	[Serializable]
	public class Bonus
	{
		public BonusParam[] Param;

		[Serializable]
		public class BonusParam
		{
			// 必要なボーナスポイント
			public int point;
			public bool coin;
			public bool sync;
			public int ticket;
			// 抽選の回数
			public int lottery;
			// 必ずもらえるアイテム
			public ItemInfo.Item.ID[] item;
		}
	}

	[Serializable]
	public class Lottery
	{
		public LotteryParam[] Param;

		[Serializable]
		public class LotteryParam
		{
			public int percent;
			public ItemInfo.Item.ID item;
		}
	}
}
