/*
 * Runs the calendar's stamp-name editing panel. Open initializes every StampEditList, shows the
 * first tab and hides the main calendar UI, and Close reverses that. Back and save both ask each
 * list whether it has changed; back confirms before discarding, and save copies the names into the
 * save data.
 */
using UnityEngine;

public class CalendarStampSettingUI : MonoBehaviour
{
	public CalendarUITweenManager UITweenManager;

	public CalendarMainUI mainUI;

	public StampViewer stampViewer;

	public StampEditList[] stampEditList;

	public StampEditListTab[] stampEditListTab;

	public GameObject backObject;

	private bool isOpen;

	private readonly string[] YesNoButtons = new string[]
	{
		"はい",
		"いいえ"
	};

	public void Open()
	{
		this.UITweenManager.OpenStampSettingUI();
		// Each list is initialized on every open, before tab 0 is selected.
		foreach (StampEditList stampEditList in this.stampEditList)
		{
			stampEditList.Init();
		}
		this.SelectTab(0);
		this.isOpen = true;
		this.mainUI.IsOpen = false;
	}

	public void Close()
	{
		this.SelectTab(0);
		this.UITweenManager.CloseStampSettingUI();
		this.isOpen = false;
		this.mainUI.IsOpen = true;
	}

	private void Update()
	{
		if (InputSystem.GetEscapeDown() && this.isOpen && InputSystem.RaycastTarget(this.backObject))
		{
			this.OnBack();
		}
	}

	/// <summary>
	/// Deactivates every tab, then activates only tabIndex and switches the visible list; tabIndex
	/// must be within stampEditListTab.
	/// </summary>
	public void SelectTab(int tabIndex)
	{
		foreach (StampEditListTab stampEditListTab in this.stampEditListTab)
		{
			stampEditListTab.SetIsActiveTab(false);
		}
		this.stampEditListTab[tabIndex].SetIsActiveTab(true);
		this.UITweenManager.ChangeStampEditList(tabIndex);
	}

	public void OnBack()
	{
		bool isChanged = false;
		foreach (StampEditList stampEditList in this.stampEditList)
		{
			// Using |= rather than || still calls CheckChanged on every list.
			isChanged |= stampEditList.CheckChanged();
		}
		if (isChanged)
		{
			SingletonMono<DialogSystem>.Instance.Show("編集内容を破棄して\n前の画面に戻ります\n本当によろしいですか？", this.YesNoButtons, delegate(int i)
			{
				if (i == 0)
				{
					this.Close();
				}
			}, DialogSystem.Layout.Title, 0);
		}
		else
		{
			this.Close();
		}
	}

	public void OnSave()
	{
		bool isChanged = false;
		foreach (StampEditList stampEditList in this.stampEditList)
		{
			isChanged |= stampEditList.CheckChanged();
		}
		if (isChanged)
		{
			// Lists 0 to 3 map one to one onto StampList1Names to StampList4Names, so at least
			// four edit lists are needed. Each item's Name overwrites the slot at its index, and
			// one Save call then writes everything.
			for (int i = 0; i < this.stampEditList[0].stampEditListItemList.Count; i++)
			{
				SingletonMono<SaveSystem>.Instance.SaveData.StampList1Names[i] = this.stampEditList[0].stampEditListItemList[i].Name;
			}
			for (int j = 0; j < this.stampEditList[1].stampEditListItemList.Count; j++)
			{
				SingletonMono<SaveSystem>.Instance.SaveData.StampList2Names[j] = this.stampEditList[1].stampEditListItemList[j].Name;
			}
			for (int k = 0; k < this.stampEditList[2].stampEditListItemList.Count; k++)
			{
				SingletonMono<SaveSystem>.Instance.SaveData.StampList3Names[k] = this.stampEditList[2].stampEditListItemList[k].Name;
			}
			for (int l = 0; l < this.stampEditList[3].stampEditListItemList.Count; l++)
			{
				SingletonMono<SaveSystem>.Instance.SaveData.StampList4Names[l] = this.stampEditList[3].stampEditListItemList[l].Name;
			}
			SingletonMono<SaveSystem>.Instance.Save();
		}
		this.Close();
	}
}
