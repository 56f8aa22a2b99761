/*
 * Asset describing shop products. Each table row gives a product's id, texts, icon, category,
 * store id, coin and ticket prices, lock state and unlock level, plus its contained types,
 * contained ids and voice ids.
 */
using System;
using UnityEngine;

/// <summary>
/// 商品情報
/// </summary>
public class ProductInfo : ScriptableObject
{
	public Table TableSheet;
	public Types TypesSheet;

	/// <summary>
	/// Not serialized; it only scopes the Contains enum used by TableParam.
	/// </summary>
	public class Item
	{
		/// <summary>
		/// 商品に含まれるものの種類
		/// </summary>
		public enum Contains
		{
			Clothes,
			Skin,
			Function,
		}
	}

	[Serializable]
	public class Table
	{
		public TableParam[] Param;

		[Serializable]
		public class TableParam
		{
			public int id;
			public string name;
			public string description;
			public string icon;
			public Types.Category type;
			public string storeId;
			public int coin;
			public int ticket;
			public bool isLock;
			public int unlockLevel;
			public Item.Contains[] containsType;
			public int[] containsId;
			public int[] voiceId;
		}
	}

	[Serializable]
	public class Types
	{
		/// <summary>
		/// ショップのカテゴリ
		/// </summary>
		public enum Category
		{
			Clothes,
			Voice,
		}

		public TypesParam[] Param;

		[Serializable]
		public class TypesParam
		{
			public string name;
		}
	}
}
