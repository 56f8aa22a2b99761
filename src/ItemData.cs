/*
 * Serializable inventory that stores counts indexed by item ID and grows the list when needed.
 * Limits, names and values come from the ItemInfo asset, which is loaded from Resources on each
 * lookup.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 所持アイテム
/// </summary>
[Serializable]
public class ItemData
{
	private const string ItemAssetPath = "Assets/ItemInfo";

	[SerializeField]
	private List<int> counts = new List<int>();

	// 見たことのある商品（NEW表示用）
	public List<int> ProductSelected = new List<int>();

	private ItemInfo.Item.ItemParam GetParam(ItemInfo.Item.ID id)
	{
		var info = Resources.Load<ItemInfo>(ItemAssetPath);
		return Array.Find(info.ItemSheet.Param, p => p.id == id);
	}

	public int GetItemCount(ItemInfo.Item.ID id)
	{
		// IDs past the stored list count as 0; for example, Study3 (index 4) with only two stored
		// entries returns 0.
		return (int)id < counts.Count ? counts[(int)id] : 0;
	}

	/// <summary>
	/// 個数が範囲内に収まるか
	/// </summary>
	public bool IsAddItem(ItemInfo.Item.ID id, int value)
	{
		int count = GetItemCount(id) + value;
		// For example, with 8 held and a max of 10, adding 2 returns true, while adding 3 or -9
		// returns false.
		return count >= 0 && count <= GetParam(id).max;
	}

	public void AddItem(ItemInfo.Item.ID id, int value)
	{
		while (counts.Count <= (int)id)
		{
			counts.Add(0);
		}
		// Pads the list with zeros up to the id, then clamps to 0..max, so an add past the limit
		// is cut back rather than rejected.
		counts[(int)id] = Mathf.Clamp(counts[(int)id] + value, 0, GetParam(id).max);
	}

	public string GetItemName(ItemInfo.Item.ID id)
	{
		return GetParam(id).name;
	}

	/// <summary>
	/// アイテムの効果値（勉強のシンクロ値）
	/// </summary>
	public int GetItemValue(ItemInfo.Item.ID id)
	{
		return GetParam(id).value;
	}
}
