/*
 * Abstract tab bar. Subclasses build each tab in CreateItem, Init rebuilds all the tabs, and
 * OnSelect highlights the chosen tab and passes its number to onChange.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// タブの切り替え（クロゼット、ショップ）.
/// 選ばれたタブの番号を onChange（サブセレクタの OnChange）へ渡します
/// </summary>
public abstract class TabSelector : MonoBehaviour
{
	[Serializable]
	public class ChangeEvent : UnityEvent<int> { }

	[SerializeField, Rename("タブのプレハブ")]
	private GameObject itemPrefab;

	[SerializeField, Rename("タブの親")]
	private Transform itemParent;

	[SerializeField, Rename("タブ変更時")]
	private ChangeEvent onChange;

	private List<TabSelectorItem> items = new List<TabSelectorItem>();
	private int nowNo;

	protected GameObject ItemPrefab { get { return itemPrefab; } }
	protected Transform ItemParent { get { return itemParent; } }

	/// <summary>
	/// 0 から lastIdx までのタブを作ります（CreateItem が null のものは無し）
	/// </summary>
	public void Init(int start, int lastIdx)
	{
		foreach (var item in items)
		{
			// Old tabs are destroyed before rebuilding, so each Init replaces the tabs instead of
			// adding to them.
			Destroy(item.gameObject);
		}
		items.Clear();

		for (int i = 0; i <= lastIdx; ++i)
		{
			var item = CreateItem(i);
			if (item != null)
			{
				items.Add(item);
			}
		}

		// For example, Init(2, 4) asks for tabs 0 to 4 and highlights the one whose No is 2; if no
		// tab has that No, none is highlighted.
		nowNo = start;
		UpdateItemUI();
	}

	public abstract TabSelectorItem CreateItem(int idx);

	/// <summary>
	/// タブが選ばれた
	/// </summary>
	public void OnSelect(int no)
	{
		nowNo = no;
		UpdateItemUI();
		// Raised even when the same tab is chosen again.
		onChange.Invoke(no);
	}

	public void UpdateItemUI()
	{
		foreach (var item in items)
		{
			if (item.No == nowNo)
			{
				item.CheckUIEnable();
			}
			else
			{
				item.CheckUIDisable();
			}
		}
	}
}
