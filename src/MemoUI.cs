/*
 * Builds and maintains a three-tab memo list screen: memos read through MemoIOSystem are split
 * into three data lists by their stored tabIndex, sorted, and instantiated as items under date
 * sections (past, today, this week, future, any time) of each tab. A saved TabOrder permutes which
 * on-screen tab slot shows which data list. ConvertTabIndexWithTabOrder maps a data index to a
 * slot, and InverseConvertTabIndexWithTabOrder maps the selected slot back to its data list.
 * LoadTab sets tabOrder before LoadMemo reads it, so until LoadTab runs every mapping is the
 * identity of the default _123. Both delete paths confirm in a dialog, then call LoadMemo, which
 * destroys and rebuilds every item instead of patching one.
 */
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Owns the tab groups, the three per-tab data lists and the selected slot, and routes add, delete
/// and back actions from the screen.
/// </summary>
public class MemoUI : MonoBehaviour
{
	/// <summary>
	/// UI objects of one on-screen tab slot: an empty-tab text, plus one label and one list root
	/// for each of the five date sections that AddMemoToList chooses between.
	/// </summary>
	[Serializable]
	public class TabGroup
	{
		public GameObject memoNoMemoText;

		public GameObject memoPastLabel;
		public GameObject memoPastListRoot;

		public GameObject memoTodayLabel;
		public GameObject memoTodayListRoot;

		public GameObject memoThisWeekLabel;
		public GameObject memoThisWeekListRoot;

		public GameObject memoFutureLabel;
		public GameObject memoFutureListRoot;

		public GameObject memoAnyTimeLabel;
		public GameObject memoAnyTimeListRoot;
	}
    
	/// <summary>
	/// Permutations of the three data tabs across the on-screen slots, read as the data tab shown
	/// in slots 1, 2 and 3; _231, for example, shows data tab 2 in slot 1, data tab 3 in slot 2 and
	/// data tab 1 in slot 3.
	/// </summary>
	public enum TabOrder
	{
		_123 = 0,
		_132 = 1,
		_213 = 2,
		_231 = 3,
		_312 = 4,
		_321 = 5
	}

	public MemoEditUI memoEditUI;
	public MemoUITweenManager UITweenManager;

	// Tab
	public TextMeshProUGUI tab1Text;
	public TextMeshProUGUI tab2Text;
	public TextMeshProUGUI tab3Text;
	/// <summary>
	/// These groups are indexed by on-screen slot, while tab1MemoList to tab3MemoList are indexed
	/// by data tab; the two only line up under _123.
	/// </summary>
	public TabGroup tab1Group;
	public TabGroup tab2Group;
	public TabGroup tab3Group;

	public GameObject memoItemPrefab;
	public GameObject deleteButton;

	public GameObject backObject;

	/// <summary>
	/// Selected on-screen slot (0 to 2) as set by SelectTab; it is converted with
	/// InverseConvertTabIndexWithTabOrder before any data list is looked up.
	/// </summary>
	private int tabIndex;
	/// <summary>
	/// Read from the save data in LoadTab; a stored value outside 0 to 5 matches no case in either
	/// conversion method, so both return their input unchanged.
	/// </summary>
	private TabOrder tabOrder;

	/// <summary>
	/// Button labels for the confirmation dialogs; the delete callbacks treat index 0, the first
	/// entry, as confirmation.
	/// </summary>
	private readonly string[] YesNoDialogButtons = { "はい", "いいえ" };

	/// <summary>
	/// Per-tab cap checked by OnAdd; with 20 memos in the selected tab, adding is refused.
	/// </summary>
	private readonly static int MaxMemoCount = 20;

	/// <summary>
	/// Memos grouped by their stored tabIndex, not by slot; LoadMemo replaces all three lists on
	/// each call.
	/// </summary>
	private List<MemoData> tab1MemoList = new List<MemoData>();
	private List<MemoData> tab2MemoList = new List<MemoData>();
	private List<MemoData> tab3MemoList = new List<MemoData>();

	public int TabIndex
	{
		get { return tabIndex; }
	}

	private bool isOpen = true;
	/// <summary>
	/// The setter does not change the value right away: SetIsOpen applies it at the end of the
	/// current frame, so code that reads IsOpen later in the same frame, such as Update, still sees
	/// the old value.
	/// </summary>
	public bool IsOpen
	{
		get { return isOpen; }
		set { StartCoroutine(SetIsOpen(value)); }
	}

	/// <summary>
	/// LoadTab runs before UITweenManager.Init, so tab names, tabOrder and memo items are in place
	/// before the tween manager is set up.
	/// </summary>
	public void Init()
	{
		LoadTab();

		UITweenManager.Init();
	}

	/// <summary>
	/// The delete button state is recomputed for the newly selected slot before the tween manager
	/// switches the visible tab.
	/// </summary>
	public void SelectTab(int tabIndex)
	{
		this.tabIndex = tabIndex;
		CheckIsChecked();

		UITweenManager.SelectTab(tabIndex);
	}

	/// <summary>
	/// Sets the three tab captions from the saved names in the order given by the saved TabOrder,
	/// then rebuilds all memo items through LoadMemo.
	/// </summary>
	public void LoadTab()
	{
		// Update Tab Text
		tabOrder = (TabOrder)SingletonMono<SaveSystem>.Instance.SaveData.TabOrder;
		// Each case writes slot captions in the same permutation that ConvertTabIndexWithTabOrder
		// uses, so a caption always sits over the items of its own data tab.
		switch (tabOrder)
		{
			case TabOrder._123:
				tab1Text.text = SingletonMono<SaveSystem>.Instance.SaveData.Tab1Name;
				tab2Text.text = SingletonMono<SaveSystem>.Instance.SaveData.Tab2Name;
				tab3Text.text = SingletonMono<SaveSystem>.Instance.SaveData.Tab3Name;
				break;
			case TabOrder._132:
				tab1Text.text = SingletonMono<SaveSystem>.Instance.SaveData.Tab1Name;
				tab2Text.text = SingletonMono<SaveSystem>.Instance.SaveData.Tab3Name;
				tab3Text.text = SingletonMono<SaveSystem>.Instance.SaveData.Tab2Name;
				break;
			case TabOrder._213:
				tab1Text.text = SingletonMono<SaveSystem>.Instance.SaveData.Tab2Name;
				tab2Text.text = SingletonMono<SaveSystem>.Instance.SaveData.Tab1Name;
				tab3Text.text = SingletonMono<SaveSystem>.Instance.SaveData.Tab3Name;
				break;
			case TabOrder._231:
				tab1Text.text = SingletonMono<SaveSystem>.Instance.SaveData.Tab2Name;
				tab2Text.text = SingletonMono<SaveSystem>.Instance.SaveData.Tab3Name;
				tab3Text.text = SingletonMono<SaveSystem>.Instance.SaveData.Tab1Name;
				break;
			case TabOrder._312:
				tab1Text.text = SingletonMono<SaveSystem>.Instance.SaveData.Tab3Name;
				tab2Text.text = SingletonMono<SaveSystem>.Instance.SaveData.Tab1Name;
				tab3Text.text = SingletonMono<SaveSystem>.Instance.SaveData.Tab2Name;
				break;
			case TabOrder._321:
				tab1Text.text = SingletonMono<SaveSystem>.Instance.SaveData.Tab3Name;
				tab2Text.text = SingletonMono<SaveSystem>.Instance.SaveData.Tab2Name;
				tab3Text.text = SingletonMono<SaveSystem>.Instance.SaveData.Tab1Name;
				break;
		}

		LoadMemo();
    }

	/// <summary>
	/// Rebuilds the whole screen from storage: hides every label, empty text and list root,
	/// destroys old items, rereads all memo files, then shows only the sections that receive at
	/// least one item.
	/// </summary>
	public void LoadMemo()
    {
		// Fresh lists are assigned instead of cleared, so memos loaded earlier never carry over
		// into this pass.
		tab1MemoList = new List<MemoData>();
		tab2MemoList = new List<MemoData>();
		tab3MemoList = new List<MemoData>();

		// Everything starts hidden, and AddMemoToList activates only the section and label a memo
		// lands in, so sections with no memos stay invisible.
		tab1Group.memoNoMemoText.SetActive(false);

		tab1Group.memoPastLabel.SetActive(false);
		tab1Group.memoTodayLabel.SetActive(false);
		tab1Group.memoThisWeekLabel.SetActive(false);
		tab1Group.memoFutureLabel.SetActive(false);
		tab1Group.memoAnyTimeLabel.SetActive(false);

		tab2Group.memoNoMemoText.SetActive(false);

		tab2Group.memoPastLabel.SetActive(false);
		tab2Group.memoTodayLabel.SetActive(false);
		tab2Group.memoThisWeekLabel.SetActive(false);
		tab2Group.memoFutureLabel.SetActive(false);
		tab2Group.memoAnyTimeLabel.SetActive(false);

		tab3Group.memoNoMemoText.SetActive(false);

		tab3Group.memoPastLabel.SetActive(false);
		tab3Group.memoTodayLabel.SetActive(false);
		tab3Group.memoThisWeekLabel.SetActive(false);
		tab3Group.memoFutureLabel.SetActive(false);
		tab3Group.memoAnyTimeLabel.SetActive(false);


		tab1Group.memoPastListRoot.SetActive(false);
		tab1Group.memoTodayListRoot.SetActive(false);
		tab1Group.memoThisWeekListRoot.SetActive(false);
		tab1Group.memoFutureListRoot.SetActive(false);
		tab1Group.memoAnyTimeListRoot.SetActive(false);

		tab2Group.memoPastListRoot.SetActive(false);
		tab2Group.memoTodayListRoot.SetActive(false);
		tab2Group.memoThisWeekListRoot.SetActive(false);
		tab2Group.memoFutureListRoot.SetActive(false);
		tab2Group.memoAnyTimeListRoot.SetActive(false);

		tab3Group.memoPastListRoot.SetActive(false);
		tab3Group.memoTodayListRoot.SetActive(false);
		tab3Group.memoThisWeekListRoot.SetActive(false);
		tab3Group.memoFutureListRoot.SetActive(false);
		tab3Group.memoAnyTimeListRoot.SetActive(false);

		// Reset Memo
		foreach (Transform child in tab1Group.memoPastListRoot.transform)
			GameObject.Destroy(child.gameObject);
		foreach (Transform child in tab1Group.memoTodayListRoot.transform)
			GameObject.Destroy(child.gameObject);
		foreach (Transform child in tab1Group.memoThisWeekListRoot.transform)
			GameObject.Destroy(child.gameObject);
		foreach (Transform child in tab1Group.memoFutureListRoot.transform)
			GameObject.Destroy(child.gameObject);
		foreach (Transform child in tab1Group.memoAnyTimeListRoot.transform)
			GameObject.Destroy(child.gameObject);

		foreach (Transform child in tab2Group.memoPastListRoot.transform)
			GameObject.Destroy(child.gameObject);
		foreach (Transform child in tab2Group.memoTodayListRoot.transform)
			GameObject.Destroy(child.gameObject);
		foreach (Transform child in tab2Group.memoThisWeekListRoot.transform)
			GameObject.Destroy(child.gameObject);
		foreach (Transform child in tab2Group.memoFutureListRoot.transform)
			GameObject.Destroy(child.gameObject);
		foreach (Transform child in tab2Group.memoAnyTimeListRoot.transform)
			GameObject.Destroy(child.gameObject);

		foreach (Transform child in tab3Group.memoPastListRoot.transform)
			GameObject.Destroy(child.gameObject);
		foreach (Transform child in tab3Group.memoTodayListRoot.transform)
			GameObject.Destroy(child.gameObject);
		foreach (Transform child in tab3Group.memoThisWeekListRoot.transform)
			GameObject.Destroy(child.gameObject);
		foreach (Transform child in tab3Group.memoFutureListRoot.transform)
			GameObject.Destroy(child.gameObject);
		foreach (Transform child in tab3Group.memoAnyTimeListRoot.transform)
			GameObject.Destroy(child.gameObject);

		// Add All Memo
		string[] filePaths = Singleton<MemoIOSystem>.Instance.GetAllMemoFilePath();
		// Each path is cut to its file name before being passed to ReadMemo; a memo whose tabIndex
		// is not 0, 1 or 2 goes into no list and is not shown.
		foreach (string filePath in filePaths)
        {
			string fileName = Path.GetFileName(filePath);
			MemoData memo = Singleton<MemoIOSystem>.Instance.ReadMemo(fileName);
			if (memo.tabIndex == 0)
			{
				tab1MemoList.Add(memo);
			}
			else if (memo.tabIndex == 1)
			{
				tab2MemoList.Add(memo);
			}
			else if (memo.tabIndex == 2)
			{
				tab3MemoList.Add(memo);
			}
		}

		// The empty-tab text is shown on the slot where this data tab is displayed, found by
		// converting the data index; under _231, an empty data tab 0 shows its text in slot 2.
		if (tab1MemoList.Count == 0)
		{
			if (ConvertTabIndexWithTabOrder(0) == 0)
			{
				tab1Group.memoNoMemoText.SetActive(true);
			}
			else if (ConvertTabIndexWithTabOrder(0) == 1)
			{
				tab2Group.memoNoMemoText.SetActive(true);
			}
			else if (ConvertTabIndexWithTabOrder(0) == 2)
			{
				tab3Group.memoNoMemoText.SetActive(true);
			}
		}
		if (tab2MemoList.Count == 0)
		{
			if (ConvertTabIndexWithTabOrder(1) == 0)
			{
				tab1Group.memoNoMemoText.SetActive(true);
			}
			else if (ConvertTabIndexWithTabOrder(1) == 1)
			{
				tab2Group.memoNoMemoText.SetActive(true);
			}
			else if (ConvertTabIndexWithTabOrder(1) == 2)
			{
				tab3Group.memoNoMemoText.SetActive(true);
			}
		}
		if (tab3MemoList.Count == 0)
		{
			if (ConvertTabIndexWithTabOrder(2) == 0)
			{
				tab1Group.memoNoMemoText.SetActive(true);
			}
			else if (ConvertTabIndexWithTabOrder(2) == 1)
			{
				tab2Group.memoNoMemoText.SetActive(true);
			}
			else if (ConvertTabIndexWithTabOrder(2) == 2)
			{
				tab3Group.memoNoMemoText.SetActive(true);
			}
		}

		// Sort memo list
		tab1MemoList.Sort((MemoData l, MemoData r) => {
			// Memos with an end date sort by date ascending, and equal dates by creation time
			// ascending; memos with a date come before memos without one.
			if (l.isEnableEndDate && r.isEnableEndDate)
			{
				DateTime leftDate = new DateTime(l.endYear, l.endMonth, l.endDay);
				DateTime rightDate = new DateTime(r.endYear, r.endMonth, r.endDay);
				// Both dates are whole days, so the result is a day count; an end date of the 3rd
				// against the 5th gives -2 and puts the first memo earlier.
				int diff = (leftDate - rightDate).Days;
				if (diff == 0)
				{
					// 日付が同じ場合は作成日時昇順
					return (int)(l.creationTime - r.creationTime).TotalSeconds;
				}
				return diff;
			} 
			else if (!l.isEnableEndDate && r.isEnableEndDate)
            {
				// A memo without an end date sorts after one that has an end date.
				return 1;
            } 
			else if (!r.isEnableEndDate && l.isEnableEndDate)
            {
				return -1;
            }
			// When neither memo has an end date, the order is creation time ascending.
			return (int)(l.creationTime - r.creationTime).TotalSeconds;
		});
		tab2MemoList.Sort((MemoData l, MemoData r) => {
			if (l.isEnableEndDate && r.isEnableEndDate)
			{
				DateTime leftDate = new DateTime(l.endYear, l.endMonth, l.endDay);
				DateTime rightDate = new DateTime(r.endYear, r.endMonth, r.endDay);
				int diff = (leftDate - rightDate).Days;
				if (diff == 0)
				{
					// 日付が同じ場合は作成日時昇順
					return (int)(l.creationTime - r.creationTime).TotalSeconds;
				}
				return diff;
			}
			else if (!l.isEnableEndDate && r.isEnableEndDate)
			{
				return 1;
			}
			else if (!r.isEnableEndDate && l.isEnableEndDate)
			{
				return -1;
			}
			return (int)(l.creationTime - r.creationTime).TotalSeconds;
		});
		tab3MemoList.Sort((MemoData l, MemoData r) => {
			if (l.isEnableEndDate && r.isEnableEndDate)
			{
				DateTime leftDate = new DateTime(l.endYear, l.endMonth, l.endDay);
				DateTime rightDate = new DateTime(r.endYear, r.endMonth, r.endDay);
				int diff = (leftDate - rightDate).Days;
				if (diff == 0)
				{
					// 日付が同じ場合は作成日時昇順
					return (int)(l.creationTime - r.creationTime).TotalSeconds;
				}
				return diff;
			}
			else if (!l.isEnableEndDate && r.isEnableEndDate)
			{
				return 1;
			}
			else if (!r.isEnableEndDate && l.isEnableEndDate)
			{
				return -1;
			}
			return (int)(l.creationTime - r.creationTime).TotalSeconds;
		});

		// Instantiate Memo
		foreach (MemoData memo in tab1MemoList)
		{
			// Each data list is sent to the slot where it is displayed, so items land under the
			// caption LoadTab gave that slot.
			AddMemoToList(ConvertTabIndexWithTabOrder(0), memo);
		}
		foreach (MemoData memo in tab2MemoList)
		{
			AddMemoToList(ConvertTabIndexWithTabOrder(1), memo);
		}
		foreach (MemoData memo in tab3MemoList)
		{
			AddMemoToList(ConvertTabIndexWithTabOrder(2), memo);
		}

		// Update Visible
		CheckIsChecked();
	}

	/// <summary>
	/// Picks the date section of the given on-screen slot for one memo, shows that section and its
	/// label, and instantiates a list item there; tabIndex must be 0 to 2, or the roots stay null
	/// and SetActive throws.
	/// </summary>
	private void AddMemoToList(int tabIndex, MemoData memoData)
	{
		GameObject pastListRoot = null;
		GameObject todayListRoot = null;
		GameObject thisWeekListRoot = null;
		GameObject futureListRoot = null;
		GameObject anyTimeListRoot = null;
		GameObject label = null;
		switch (tabIndex)
		{
			case 0:
				pastListRoot = tab1Group.memoPastListRoot;
				todayListRoot = tab1Group.memoTodayListRoot;
				thisWeekListRoot = tab1Group.memoThisWeekListRoot;
				futureListRoot = tab1Group.memoFutureListRoot;
				anyTimeListRoot = tab1Group.memoAnyTimeListRoot;
				label = tab1Group.memoAnyTimeLabel;
				break;
			case 1:
				pastListRoot = tab2Group.memoPastListRoot;
				todayListRoot = tab2Group.memoTodayListRoot;
				thisWeekListRoot = tab2Group.memoThisWeekListRoot;
				futureListRoot = tab2Group.memoFutureListRoot;
				anyTimeListRoot = tab2Group.memoAnyTimeListRoot;
				label = tab2Group.memoAnyTimeLabel;
				break;
			case 2:
				pastListRoot = tab3Group.memoPastListRoot;
				todayListRoot = tab3Group.memoTodayListRoot;
				thisWeekListRoot = tab3Group.memoThisWeekListRoot;
				futureListRoot = tab3Group.memoFutureListRoot;
				anyTimeListRoot = tab3Group.memoAnyTimeListRoot;
				label = tab3Group.memoAnyTimeLabel;
				break;
		}
		// A memo without an end date stays in the any-time section, whose label was picked in the
		// switch above.
		GameObject parentGameObject = anyTimeListRoot;
		if (memoData.isEnableEndDate)
		{
			DateTime now = DateTimeEx.Now;
			DateTime memoDate = new DateTime(memoData.endYear, memoData.endMonth, memoData.endDay);
			// Today's date is rebuilt at midnight, so the time of day drops out and the difference
			// is a whole number of days.
			TimeSpan diff = memoDate - new DateTime(now.Year, now.Month, now.Day);
			double daysBetween = diff.TotalDays;
			// With today on the 10th, an end on the 9th gives -1 (past), the 10th gives 0 (today),
			// the 16th gives 6 (this week) and the 17th gives 7 (future).
			if (daysBetween < 7d)
			{
				if (daysBetween < 0d)
				{
					parentGameObject = pastListRoot;
					if (tabIndex == 0)
						label = tab1Group.memoPastLabel;
					if (tabIndex == 1)
						label = tab2Group.memoPastLabel;
					if (tabIndex == 2)
						label = tab3Group.memoPastLabel;
				}
				else if (daysBetween == 0d)
				{
					// A difference of exactly 0 means the end date is today.
					parentGameObject = todayListRoot;
					if (tabIndex == 0)
						label = tab1Group.memoTodayLabel;
					if (tabIndex == 1)
						label = tab2Group.memoTodayLabel;
					if (tabIndex == 2)
						label = tab3Group.memoTodayLabel;
				}
				else
				{
					// Differences of 1 to 6 days fall in this week.
					parentGameObject = thisWeekListRoot;
					if (tabIndex == 0)
						label = tab1Group.memoThisWeekLabel;
					if (tabIndex == 1)
						label = tab2Group.memoThisWeekLabel;
					if (tabIndex == 2)
						label = tab3Group.memoThisWeekLabel;
				}
			}
			else
			{
				// Differences of 7 days or more go to the future section.
				parentGameObject = futureListRoot;
				if (tabIndex == 0)
					label = tab1Group.memoFutureLabel;
				if (tabIndex == 1)
					label = tab2Group.memoFutureLabel;
				if (tabIndex == 2)
					label = tab3Group.memoFutureLabel;
			}
		}

		// Both the section root and its label are activated here, because LoadMemo hid all of them
		// before adding items.
		parentGameObject.SetActive(true);
		label.SetActive(true);

		// メモのリストの要素を動的生成
		GameObject memo = Instantiate(memoItemPrefab, parentGameObject.transform);
		memo.GetComponent<MemoListItem>().Init(memoData, this, memoEditUI);
        RectTransform memoRect = memo.GetComponent<RectTransform>();
		// Every item gets a fixed size of 650 by 128 after instantiation.
		memoRect.sizeDelta = new Vector2(650f, 128f);

		// リストを強制再構築
		LayoutRebuilder.ForceRebuildLayoutImmediate(tab1Group.memoPastListRoot.GetComponent<RectTransform>());
		// All fifteen list roots of the three tabs are rebuilt after every added item, not just
		// the parent that received it.
		LayoutRebuilder.ForceRebuildLayoutImmediate(tab1Group.memoTodayListRoot.GetComponent<RectTransform>());
		LayoutRebuilder.ForceRebuildLayoutImmediate(tab1Group.memoThisWeekListRoot.GetComponent<RectTransform>());
		LayoutRebuilder.ForceRebuildLayoutImmediate(tab1Group.memoFutureListRoot.GetComponent<RectTransform>());
		LayoutRebuilder.ForceRebuildLayoutImmediate(tab1Group.memoAnyTimeListRoot.GetComponent<RectTransform>());
		LayoutRebuilder.ForceRebuildLayoutImmediate(tab2Group.memoPastListRoot.GetComponent<RectTransform>());
		LayoutRebuilder.ForceRebuildLayoutImmediate(tab2Group.memoTodayListRoot.GetComponent<RectTransform>());
		LayoutRebuilder.ForceRebuildLayoutImmediate(tab2Group.memoThisWeekListRoot.GetComponent<RectTransform>());
		LayoutRebuilder.ForceRebuildLayoutImmediate(tab2Group.memoFutureListRoot.GetComponent<RectTransform>());
		LayoutRebuilder.ForceRebuildLayoutImmediate(tab2Group.memoAnyTimeListRoot.GetComponent<RectTransform>());
		LayoutRebuilder.ForceRebuildLayoutImmediate(tab3Group.memoPastListRoot.GetComponent<RectTransform>());
		LayoutRebuilder.ForceRebuildLayoutImmediate(tab3Group.memoTodayListRoot.GetComponent<RectTransform>());
		LayoutRebuilder.ForceRebuildLayoutImmediate(tab3Group.memoThisWeekListRoot.GetComponent<RectTransform>());
		LayoutRebuilder.ForceRebuildLayoutImmediate(tab3Group.memoFutureListRoot.GetComponent<RectTransform>());
		LayoutRebuilder.ForceRebuildLayoutImmediate(tab3Group.memoAnyTimeListRoot.GetComponent<RectTransform>());
	}

	/// <summary>
	/// Hides the delete button, then shows it again only if the data list behind the selected slot
	/// holds at least one memo whose isChecked is set.
	/// </summary>
	public void CheckIsChecked()
	{
		deleteButton.SetActive(false);

		List<MemoData> memoList = null;
		// The selected slot is mapped back to its data list; default leaves memoList null, so the
		// button stays hidden.
		switch (InverseConvertTabIndexWithTabOrder(tabIndex))
		{
			case 0:
				memoList = tab1MemoList;
				break;
			case 1:
				memoList = tab2MemoList;
				break;
			case 2:
				memoList = tab3MemoList;
				break;
			default:
				memoList = null;
				break;
		}

		if (memoList != null)
        {
			foreach (MemoData memoData in memoList)
			{
				if (memoData.isChecked)
				{
					deleteButton.SetActive(true);
					break;
				}
			}
		}
	}

	/// <summary>
	/// Maps a data tab index (a memo's stored tabIndex) to the on-screen slot that displays it;
	/// under _312, data 0 maps to slot 1, data 1 to slot 2 and data 2 to slot 0, and inputs outside
	/// 0 to 2 pass through unchanged.
	/// </summary>
	public int ConvertTabIndexWithTabOrder(int tabIndex)
	{
		switch (tabOrder)
		{
			case TabOrder._123:
				break;
			case TabOrder._132:
				if (tabIndex == 1)
				{
					tabIndex = 2;
				}
				else if (tabIndex == 2)
				{
					tabIndex = 1;
				}
				break;
			case TabOrder._213:
				if (tabIndex == 0)
				{
					tabIndex = 1;
				}
				else if (tabIndex == 1)
				{
					tabIndex = 0;
				}
				break;
			case TabOrder._231:
				if (tabIndex == 0)
				{
					tabIndex = 2;
				}
				else if (tabIndex == 1)
				{
					tabIndex = 0;
				}
				else if (tabIndex == 2)
				{
					tabIndex = 1;
				}
				break;
			case TabOrder._312:
				if (tabIndex == 0)
				{
					tabIndex = 1;
				}
				else if (tabIndex == 1)
				{
					tabIndex = 2;
				}
				else if (tabIndex == 2)
				{
					tabIndex = 0;
				}
				break;
			case TabOrder._321:
				if (tabIndex == 0)
				{
					tabIndex = 2;
				}
				else if (tabIndex == 1)
				{
					tabIndex = 1;
				}
				else if (tabIndex == 2)
				{
					tabIndex = 0;
				}
				break;
		}
		return tabIndex;
	}

	/// <summary>
	/// Inverse of ConvertTabIndexWithTabOrder: maps an on-screen slot to the data tab it shows;
	/// under _312, slot 0 maps to data 2, so Inverse(Convert(x)) gives back x.
	/// </summary>
	public int InverseConvertTabIndexWithTabOrder(int tabIndex)
	{
		switch (tabOrder)
		{
			case TabOrder._123:
				break;
			case TabOrder._132:
				if (tabIndex == 1)
				{
					tabIndex = 2;
				}
				else if (tabIndex == 2)
				{
					tabIndex = 1;
				}
				break;
			case TabOrder._213:
				if (tabIndex == 0)
				{
					tabIndex = 1;
				}
				else if (tabIndex == 1)
				{
					tabIndex = 0;
				}
				else if (tabIndex == 2)
				{
					tabIndex = 2;
				}
				break;
			case TabOrder._231:
				if (tabIndex == 0)
				{
					tabIndex = 1;
				}
				else if (tabIndex == 1)
				{
					tabIndex = 2;
				}
				else if (tabIndex == 2)
				{
					tabIndex = 0;
				}
				break;
			case TabOrder._312:
				if (tabIndex == 0)
				{
					tabIndex = 2;
				}
				else if (tabIndex == 1)
				{
					tabIndex = 0;
				}
				else if (tabIndex == 2)
				{
					tabIndex = 1;
				}
				break;
			case TabOrder._321:
				if (tabIndex == 0)
				{
					tabIndex = 2;
				}
				else if (tabIndex == 1)
				{
					tabIndex = 1;
				}
				else if (tabIndex == 2)
				{
					tabIndex = 0;
				}
				break;
		}
		return tabIndex;
	}

	/// <summary>
	/// Asks for confirmation, then deletes the storage file of every checked memo in the data list
	/// behind the selected slot.
	/// </summary>
	public void OnDelete()
	{
		SingletonMono<DialogSystem>.Instance.Show("チェックしたメモを全て削除します\n本当によろしいですか？\n", YesNoDialogButtons, delegate (int i)
		{
			// Any other button index closes the dialog without changing anything.
			if (i == 0)
			{
				List<MemoData> memoList = null;
				switch (InverseConvertTabIndexWithTabOrder(tabIndex))
				{
					case 0:
						memoList = tab1MemoList;
						break;
					case 1:
						memoList = tab2MemoList;
						break;
					case 2:
						memoList = tab3MemoList;
						break;
					default:
						memoList = null;
						break;
				}

				if (memoList != null)
                {
					foreach (MemoData memoData in memoList)
					{
						if (memoData.isChecked)
						{
							// Files are named by memo ID plus the .memo extension, the same name
							// that both delete paths build.
							Singleton<MemoIOSystem>.Instance.DeleteMemo(memoData.ID.ToString() + ".memo");
						}
					}
				}

				// The screen is rebuilt from storage instead of removing items one at a time,
				// which also refreshes section visibility and the delete button.
				LoadMemo();
			}
		});
	}

	/// <summary>
	/// Deletes one memo, chosen by its sender, after confirmation, whatever tab or check state it
	/// has.
	/// </summary>
	public void OnDelete(MemoData senderMemo)
    {
		SingletonMono<DialogSystem>.Instance.Show("このメモを削除します\n本当によろしいですか？\n", YesNoDialogButtons, delegate (int i)
		{
			if (i == 0)
			{
				Singleton<MemoIOSystem>.Instance.DeleteMemo(senderMemo.ID.ToString() + ".memo");

				LoadMemo();
			}
		});
	}

	/// <summary>
	/// Leaves this screen by loading the scene named Game.
	/// </summary>
	public void OnBack()
	{
		SingletonMono<SceneSystem>.Instance.Load(SceneSystem.Type.SCENE, "Game");
	}

	/// <summary>
	/// Escape acts as Back only while IsOpen is true and RaycastTarget returns true for backObject.
	/// </summary>
	private void Update()
	{
		if (InputSystem.GetEscapeDown() && IsOpen)
		{
			if (InputSystem.RaycastTarget(backObject))
			{
				OnBack();
			}
		}
	}

	/// <summary>
	/// Opens the settings view through the tween manager.
	/// </summary>
	public void OnChangeSetting()
	{
		UITweenManager.OpenSetting();
	}

	/// <summary>
	/// Opens the edit view only when the selected tab holds fewer than MaxMemoCount memos;
	/// otherwise a dialog refuses the add.
	/// </summary>
	public void OnAdd()
	{
		int tabMemoListCount = 0;
		// The selected slot is converted to its data list, so the count matches the list that will
		// receive the memo.
		int listIndex = InverseConvertTabIndexWithTabOrder(tabIndex);
		if (listIndex == 0)
		{
			tabMemoListCount = tab1MemoList.Count;
		}
		else if (listIndex == 1)
		{
			tabMemoListCount = tab2MemoList.Count;
		}
		else if (listIndex == 2)
		{
			tabMemoListCount = tab3MemoList.Count;
		}

		if (tabMemoListCount < MaxMemoCount)
		{
			memoEditUI.Open();
		}
		else
        {
			SingletonMono<DialogSystem>.Instance.Show("メモの上限を超えています\nこれ以上は登録できません");
		}
	}

	/// <summary>
	/// フレーム遅延処理付きbool値セッター
	/// </summary>
	private IEnumerator SetIsOpen(bool isOpen)
	{
		// The value is applied after all rendering of the current frame, so checks later in this
		// frame still use the old state.
		yield return new WaitForEndOfFrame();
		this.isOpen = isOpen;
	}
}
