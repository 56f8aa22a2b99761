using System;
using UnityEngine;

/// <summary>
/// カレンダーのスタンプ情報
/// スタンプリスト4つ × スタンプ24個（アイコンID = 24 * リスト番号 + リスト内の番号）
/// </summary>
public class StampInfo : ScriptableObject
{
	// スタンプリスト
	public ListInfo[] StampListInfo;

	/// <summary>
	/// スタンプリスト1つ分の情報
	/// </summary>
	[Serializable]
	public class ListInfo
	{
		// リスト内のスタンプ
		public ItemInfo[] StampItemInfo;

		// スタンプの色タグ
		public SkinInfo.Types.Color ColorTag;
	}

	/// <summary>
	/// スタンプ1つ分の情報
	/// </summary>
	[Serializable]
	public class ItemInfo
	{
		// スタンプの名前（予定名の初期値）
		public string name;

		// スタンプの画像
		public Texture2D texture;
	}
}
