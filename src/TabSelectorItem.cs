/*
 * Holds one tab of a tab selector. Init stores the tab's number, title and select callback, and
 * OnSelect, the tab's button handler, passes that number back through the callback. CheckUIEnable
 * and CheckUIDisable show or hide the selection marker and set the text skin color to Yes_main or
 * No_main.
 */
using System;
using UnityEngine;
using TMPro;

/// <summary>
/// タブ一つ
/// </summary>
public class TabSelectorItem : MonoBehaviour
{
	[SerializeField, Rename("タイトル")]
	private TextMeshProUGUI title;

	[SerializeField, Rename("選択中")]
	private GameObject selectUi;

	[SerializeField, Rename("文字色")]
	private SkinColor textSkinColor;

	private int no;
	private Action<int> onSelect;

	public int No { get { return no; } }
	public GameObject SelectUi { get { return selectUi; } }
	public SkinColor TextSkinColor { get { return textSkinColor; } }

	public void Init(int no, string title, Action<int> onSelect)
	{
		this.no = no;
		this.title.text = title;
		this.onSelect = onSelect;
	}

	/// <summary>
	/// タブのボタン
	/// </summary>
	public void OnSelect()
	{
		// Init must have run first, since onSelect stays null until then.
		onSelect(no);
	}

	public virtual void CheckUIEnable()
	{
		selectUi.HxSetActive(true);
		textSkinColor.Change(SkinInfo.Types.Color.Yes_main);
	}

	public virtual void CheckUIDisable()
	{
		selectUi.HxSetActive(false);
		textSkinColor.Change(SkinInfo.Types.Color.No_main);
	}
}
