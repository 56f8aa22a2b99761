/*
 * Lists the saved situation alarms in a reused pool of item views and leads to the settings page
 * for adding or editing an alarm. Delete mode shows checkboxes; OnDelete asks for confirmation,
 * removes the checked alarms from the save data, resets the alarms and redraws. While an item
 * reports a toggle in progress through OnChange, taps, adding and mode changes are ignored.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 状況アラーム：リストページ
/// 状況アラームの一覧。追加、編集ページへの移動、オンオフ、まとめて削除
/// </summary>
public class SituationAlarmPage : Page
{
	/// <summary>
	/// アイテムのトグル入力中かどうかを受け取る
	/// </summary>
	public delegate void ChangeCallback(bool changing);

	/// <summary>
	/// ダイアログのテキスト
	/// </summary>
	private readonly string[] YesNoTexts = { "はい", "いいえ" };
	private const string RemoveConfirmText = "選択したアラームを削除します\n" + "本当によろしいですか？";
	private const string RemoveText = "アラームを削除しました";
	private const string YesText = "OK";

	[SerializeField]
	private AlarmSettingsScene scene;
	[SerializeField]
	private AlarmPageController controller;
	[SerializeField]
	private SituationAlarmSettingsPage settingsPage;
	[SerializeField]
	private AlarmTabController tabController;
	[SerializeField]
	private RectTransform tabTarget;

	[SerializeField]
	private SituationAlarmItem itemPrefab;	// アイテムの雛形
	[SerializeField]
	private Transform itemParent;			// アイテムの親
	[SerializeField]
	private GameObject addButton;			// 追加ボタン
	[SerializeField]
	private GameObject deleteButton;		// 選択したものを削除するボタン

	private List<SituationAlarmItem> items = new List<SituationAlarmItem>();
	private bool isChanging;	// トグル入力中
	private bool isDeleteMode;	// チェックボックス表示中

	private void Awake()
	{
		itemPrefab.gameObject.SetActive(false);
	}

	public override Animator Enable(FadeType type)
	{
		tabController.SetTarget(tabTarget);
		// Each time the page is shown, it leaves delete mode and redraws from the save data.
		isDeleteMode = false;
		Refresh();
		return base.Enable(type);
	}

	/// <summary>
	/// 一覧を表示し直す
	/// </summary>
	private void Refresh()
	{
		var situation = SingletonMono<SaveSystem>.Instance.SaveData.AlarmSettings.Situation;
		for (int i = 0; i < situation.Count; i++)
		{
			// Views are created only when there are more alarms than pooled views. For example, 3
			// alarms with 5 views reuse 3 views and disable the other 2.
			if (items.Count <= i)
			{
				var item = Instantiate(itemPrefab, itemParent, false);
				// item is a fresh local on each pass, so each checkbox callback refers to its own
				// view.
				item.Init(OnTap, v => OnCheck(item), scene, OnChange);
				items.Add(item);
			}
			items[i].Enable(AlarmSystem.GetSituationName(situation[i].Category), situation[i]);
			// Clicking a box that is still checked clears it, so no selection carries over into a
			// new redraw.
			if (items[i].IsCheckBoxOn())
			{
				items[i].OnClickCheckBox();
			}
			items[i].ShowCheckBox(isDeleteMode);
		}
		for (int i = situation.Count; i < items.Count; i++)
		{
			items[i].Disable();
		}

		// プラットフォームで消せるのは最大数まで
		addButton.SetActive(!isDeleteMode && situation.Count < AlarmSettings.SituationMaxCount);
		deleteButton.SetActive(isDeleteMode);
	}

	/// <summary>
	/// アイテムをタップした時（編集）
	/// </summary>
	private void OnTap(AlarmSettings.SituationAlarm settings)
	{
		if (isChanging || isDeleteMode)
		{
			return;
		}
		settingsPage.EditSituationAlarm = settings;
		controller.SetPage((int)AlarmPageController.PageType.SituInfo, FadeType.SlideLeft);
	}

	/// <summary>
	/// 追加ボタンを押した時
	/// </summary>
	public void OnAdd()
	{
		if (isChanging)
		{
			return;
		}
		// Clears the alarm to edit, unlike OnTap, which passes the tapped alarm.
		settingsPage.EditSituationAlarm = null;
		controller.SetPage((int)AlarmPageController.PageType.SituInfo, FadeType.SlideLeft);
	}

	/// <summary>
	/// 削除ボタンを押した時（チェックボックスの表示切り替え）
	/// </summary>
	public void OnDeleteMode()
	{
		if (isChanging)
		{
			return;
		}
		isDeleteMode = !isDeleteMode;
		Refresh();
	}

	/// <summary>
	/// チェックボックスを押した時
	/// </summary>
	private void OnCheck(SituationAlarmItem item)
	{
		item.PlayCheckBoxSe();
	}

	/// <summary>
	/// チェックしたアラームを削除する
	/// </summary>
	public void OnDelete()
	{
		var removes = new List<AlarmSettings.SituationAlarm>();
		foreach (var item in items)
		{
			// Only active views count, so disabled pool views are left out.
			if (item.gameObject.activeSelf && item.IsCheckBoxOn())
			{
				removes.Add(item.AlarmInfo);
			}
		}
		if (removes.Count == 0)
		{
			return;
		}

		// 削除確認ダイアログ
		SingletonMono<DialogSystem>.Instance.Show(RemoveConfirmText, YesNoTexts, (v) =>
		{
			if (v == (int)DialogSystem.YesNoSelect.YES)
			{
				var situation = SingletonMono<SaveSystem>.Instance.SaveData.AlarmSettings.Situation;
				foreach (var remove in removes)
				{
					// Alarms are removed by the references gathered before the dialog opened.
					situation.Remove(remove);
				}
				// Alarms are reset after the list changes; then the page leaves delete mode and
				// redraws.
				scene.ResetAlarm();
				isDeleteMode = false;
				Refresh();

				//削除完了ダイアログ
				SingletonMono<DialogSystem>.Instance.Show(RemoveText, YesText);
			}
		});
	}

	/// <summary>
	/// トグル入力中は他の入力を受け付けない
	/// </summary>
	private void OnChange(bool changing)
	{
		isChanging = changing;
	}
}
