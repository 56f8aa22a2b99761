/*
 * Serialized clothes data: a table of wearable items with their tab, slot, model, texture, tint
 * and bonuses, and a sheet of tab names.
 */
using System;
using UnityEngine;

/// <summary>
/// 衣装情報
/// </summary>
public class ClothesInfo : ScriptableObject
{
	public Table TableSheet;
	public Types TypesSheet;

	public class InnerTypes
	{
		/// <summary>
		/// 着る場所
		/// </summary>
		public enum InnerType
		{
			BackgroundHair,
			HairStyle,
			eye,
			Tops,
			Bottoms,
			Accessory,
			Hat,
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
			public Types.Type type;
			public InnerTypes.InnerType innerType;
			// モデルとテクスチャ（Character/以下）
			public string model;
			public string texture;
			/// <summary>
			/// The tint channels default to 1, so a row that leaves them out passes opaque white to
			/// ChangeDraw.
			/// </summary>
			public float r = 1f;
			public float g = 1f;
			public float b = 1f;
			public float a = 1f;
			public bool isLock;
			public int coinBonus;
			public int syncBonus;
			public int expBonus;
			public int[] voiceId;
		}
	}

	[Serializable]
	public class Types
	{
		/// <summary>
		/// クローゼットのタブ
		/// </summary>
		public enum Type
		{
			Clothes,
			Hair,
			Eye,
			Hat,
			Accessory,
			/// <summary>
			/// Skin and Voice are fixed at 9 and 10, which leaves a gap after Accessory (4).
			/// ClosetSubSelector casts tab button ints to this enum and checks them against these
			/// two values.
			/// </summary>
			Skin = 9,
			Voice = 10,
		}

		public TypesParam[] Param;

		[Serializable]
		public class TypesParam
		{
			public string name;
		}
	}
}
