/*
 * Serialized item table; ItemData uses ID values as indexes into its count list, so their order
 * must stay fixed.
 */
using System;
using UnityEngine;

/// <summary>
/// アイテム情報
/// </summary>
public class ItemInfo : ScriptableObject
{
	public Item ItemSheet;

	[Serializable]
	public class Item
	{
		public enum ID
		{
			Coin,
			Ticket,
			Study1,
			Study2,
			Study3,
		}

		public ItemParam[] Param;

		[Serializable]
		public class ItemParam
		{
			public ID id;
			public string name;
			public int value;
			public int max;
		}
	}
}
