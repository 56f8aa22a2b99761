/*
 * Edits the names of one stamp list. Init fills one row per stamp with its texture, the list's
 * skin color and the saved name, and CheckChanged compares the typed names with the saved ones.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// スタンプ設定のリスト1つ分（スタンプの名前を編集する）
/// </summary>
public class StampEditList : MonoBehaviour
{
	// スタンプリストの番号
	public int stampListIndex;

	// スタンプ情報
	public StampInfo stampInfo;

	// 項目のプレハブ
	public GameObject itemPrefab;

	// 項目の親
	public Transform itemParent;

	// 項目
	public List<StampEditListItem> stampEditListItemList = new List<StampEditListItem>();

	/// <summary>
	/// 保存されている名前で初期化する
	/// </summary>
	public void Init()
	{
		StampInfo.ListInfo listInfo = stampInfo.StampListInfo[stampListIndex];
		List<string> names = GetSavedNames();
		Color color = Singleton<SkinSystem>.Instance.GetColor(listInfo.ColorTag);
		for (int i = 0; i < listInfo.StampItemInfo.Length; i++)
		{
			// Rows are created only when missing, so later calls reuse them.
			if (stampEditListItemList.Count <= i)
			{
				stampEditListItemList.Add(Instantiate(itemPrefab, itemParent).GetComponent<StampEditListItem>());
			}
			// names must have an entry for every stamp in the list.
			stampEditListItemList[i].Init(listInfo.StampItemInfo[i].texture, color, names[i]);
		}
	}

	/// <summary>
	/// 名前が変更されたか
	/// </summary>
	public bool CheckChanged()
	{
		List<string> names = GetSavedNames();
		for (int i = 0; i < stampEditListItemList.Count; i++)
		{
			if (stampEditListItemList[i].Name != names[i])
			{
				// Returns as soon as one row differs.
				return true;
			}
		}
		return false;
	}

	private List<string> GetSavedNames()
	{
		SaveData saveData = SingletonMono<SaveSystem>.Instance.SaveData;
		switch (stampListIndex)
		{
			case 0:
				return saveData.StampList1Names;
			case 1:
				return saveData.StampList2Names;
			case 2:
				return saveData.StampList3Names;
			// Index 3, and any other value, uses the fourth list.
			default:
				return saveData.StampList4Names;
		}
	}
}
