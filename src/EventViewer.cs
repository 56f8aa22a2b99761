/*
 * Lists one day's calendar entries as prefab items inside a scroll view. Load stores the date,
 * destroys the previous items, and then builds one item per entry: weekly repeating entries for
 * that weekday come first, then that date's one-off entries. Reload rebuilds the stored day
 * without resetting the scroll. Each item is initialised with the setting UI, the month item, the
 * stamp viewer and its stored entry.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 選択した日の予定・ルーチンの一覧
/// </summary>
public class EventViewer : MonoBehaviour
{
	// 予定情報設定UI
	public CalendarEventSettingUI eventSettingUI;

	// カレンダーの日付情報
	public CalendarMonthItem monthItem;

	// スタンプビュー
	public StampViewer stampViewer;

	// 予定アイテムのプレハブ
	public GameObject eventItemPrefab;

	// 一覧のスクロール
	public ScrollRect scrollRect;


	// 表示中の予定アイテム
	private List<CalendarEventItem> eventItems = new List<CalendarEventItem>();

	// 表示中の日付
	private int year;
	private int month;
	private int day;

	/// <summary>
	/// 初期化
	/// </summary>
	public void Init()
	{
		Clear();
	}

	/// <summary>
	/// 指定した日の予定を表示する
	/// </summary>
	public void Load(int year, int month, int day, bool resetScroll)
	{
		// Stored so Reload can rebuild the same day later.
		this.year = year;
		this.month = month;
		this.day = day;
		Clear();

		// ルーチン、その日の予定の順に並べる（保存されている予定そのものを渡す）
		DateTime date = new DateTime(year, month, day);
		// AddRange appends the date's entries to the list object that GetRepeatEvent returned.
		List<CalendarEventStoreData.EventData> eventList = Singleton<CalendarSystem>.Instance.GetRepeatEvent(date.DayOfWeek);
		eventList.AddRange(Singleton<CalendarSystem>.Instance.GetNormalEvent(date));
		foreach (CalendarEventStoreData.EventData eventData in eventList)
		{
			GameObject obj = Instantiate(eventItemPrefab, scrollRect.content);
			CalendarEventItem eventItem = obj.GetComponent<CalendarEventItem>();
			eventItem.Init(eventSettingUI, monthItem, stampViewer, eventData);
			eventItems.Add(eventItem);
		}

		if (resetScroll)
		{
			// A vertical normalized position of 1 is the top of a ScrollRect.
			scrollRect.verticalNormalizedPosition = 1f;
		}
	}

	/// <summary>
	/// 表示中の日の予定を読み直す
	/// </summary>
	public void Reload()
	{
		Load(year, month, day, false);
	}

	private void Clear()
	{
		foreach (CalendarEventItem eventItem in eventItems)
		{
			// Deactivating first hides the item in this frame, because Destroy only takes effect
			// at the end of the frame.
			eventItem.gameObject.SetActive(false);
			Destroy(eventItem.gameObject);
		}
		eventItems.Clear();
	}
}
