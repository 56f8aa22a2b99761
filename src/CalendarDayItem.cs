/*
 * Represents one day cell in a month grid. Init or Copy stores the date, shows the today marker,
 * and plays a selection animation. Holiday status comes from the month item's flexible-holiday
 * table combined with a fixed-date check. UpdatedEvent then fetches that day's normal and
 * weekday-repeat events from CalendarSystem and fills the stamp slots and event mark. The selected
 * date lives in static fields shared by every cell: UpdateSelect writes them, and each cell's
 * Update hides its effect once it no longer matches.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// カレンダー上の日付アイテム
/// </summary>
public class CalendarDayItem : MonoBehaviour
{
	// 選択中の日付（staticにして、初期化を阻止）
	private static int selectedYear = 2017;
	/// <summary>
	/// Shared by every instance, so one UpdateSelect call changes the date that all cells compare
	/// against in Init, Copy and Update.
	/// </summary>
	private static int selectedMonth = 1;
	private static int selectedDay = 1;

	// 日付のテキスト
	public TextMeshProUGUI dayNumberText;

	// イベントがあるなら表示する画像
	public Image hasEventMarkImage;

	// フレーム画像
	public Image backgroundImage;

	// 日付の背景
	public Image dayBackgroundImage;

	// 「今日」の表示情報
	public GameObject todayRect;

	// 色のカラーセット
	public DayItemColorInfo colorSet;

	// 日付マークの縁取り（選択中かどうか）
	public GameObject selectedBorder;

	// スタンプ
	public RawImage[] stampImages;

	// 「今日」のエフェクト再生用Animator
	public Animator todayEffectAnimator;


	// 親子関係にあるカレンダー月アイテム
	private CalendarMonthItem monthItem;

	// スタンプビュー
	private StampViewer stampViewer;

	// この日付が祝日か否か
	private bool isHoliday;

	// 選択日付が含まれる週のアイテムか否か
	private bool isActiveWeek;

	// 開いてからの経過時間
	private float elapsedTime;


	// 年
	private int year = 2017;
	/// <summary>
	/// The defaults of 2017-01-01 keep the date valid, so DayItemColorInfo.Refresh can build a
	/// DateTime even if it runs before Init.
	/// </summary>
	public int Year { get { return year; } }

	// 月
	private int month = 1;
	public int Month { get { return month; } }

	// 日
	private int day = 1;
	public int Day { get { return day; } }

	// 通常のイベント
	private List<CalendarEventStoreData.EventData> eventDataList = new List<CalendarEventStoreData.EventData>();

	// 繰り返しのイベント
	private List<CalendarEventStoreData.EventData> repeatEventList = new List<CalendarEventStoreData.EventData>();


	// 祝日か否か
	public bool IsHoliday {
		get {
			return isHoliday;
		}
	}


	/// <summary>
	/// 年月日を元に初期化
	/// </summary>
	public void Init(CalendarMonthItem monthItem, StampViewer stampViewer, int year, int month, int day, bool isActiveWeek)
	{
		this.monthItem = monthItem;
		this.stampViewer = stampViewer;
		this.isActiveWeek = isActiveWeek;

		this.year = year;
		this.month = month;
		this.day = day;

		// 今日の表示判定
		todayRect.SetActive(false);
		// Compared field by field, so the time of day held in Today never affects the match.
		if (monthItem.Today.Year == year &&	monthItem.Today.Month == month && monthItem.Today.Day == day)
		{
			todayRect.SetActive(true);
		}

		// 祝日判定
		isHoliday = monthItem.FlexibleHolidayList.ContainsKey(new DateTime(year, month, day));
		// The OR makes either source enough: a date in the flexible list stays a holiday even when
		// the fixed check returns false.
		isHoliday |= CheckFixedHoliday(year, month, day);

		// 選択判定
		bool isSelect = false;
		if (year == selectedYear && month == selectedMonth && day == selectedDay)
		{
			isSelect = true;
		}
		if (isSelect)
		{
			// Init and Copy use "Immediate" when a cell is (re)built, while UpdateSelect uses
			// "Start" for a new selection; every unselected cell gets "Hide".
			todayEffectAnimator.SetTrigger("Immediate");
		}
		else
		{
			todayEffectAnimator.SetTrigger("Hide");
		}

		// 予定の表示を更新する
		UpdatedEvent ();
	}


	/// <summary>
	/// 日付情報をコピーする（高速化用）
	/// </summary>
	/// <param name="item">Item.</param>
	public void Copy(CalendarDayItem item)
	{
		// Only the date and holiday status are copied; monthItem, stampViewer and isActiveWeek
		// keep the values from this cell's own Init. Init must therefore have run on this cell
		// first, because the today check below reads monthItem.
		year = item.year;
		month = item.month;
		day = item.day;
		isHoliday = item.isHoliday;

		// 今日の表示判定
		todayRect.SetActive(false);
		if (monthItem.Today.Year == year && monthItem.Today.Month == month && monthItem.Today.Day == day)
		{
			todayRect.SetActive(true);
		}

		// 選択判定
		bool isSelect = false;
		if (year == selectedYear && month == selectedMonth && day == selectedDay)
		{
			isSelect = true;
		}
		if (isSelect)
		{
			todayEffectAnimator.SetTrigger("Immediate");
		}
		else
		{
			todayEffectAnimator.SetTrigger("Hide");
		}

		// 予定の表示を更新する
		UpdatedEvent ();
	}


	/// <summary>
	/// 予定の表示を更新する
	/// </summary>
	public void UpdatedEvent()
	{
		// Normal events are looked up by exact date, but repeat events by weekday only. Their
		// results therefore depend only on the day of the week.
		eventDataList = Singleton<CalendarSystem>.Instance.GetNormalEvent (new DateTime (year, month, day));
		repeatEventList = Singleton<CalendarSystem> .Instance.GetRepeatEvent (new DateTime (year, month, day).DayOfWeek);


		// スタンプの表示を更新する
		int addedIndex = 0;

		// ルーチンを表示する
		for (int i = 0; i < repeatEventList.Count; i++)
		{
			// 非表示の時は表示しない
			if (!repeatEventList [i].isVisibleOnCalendar)
			{
				continue;
			}
			// 表示数を超えたら抜ける
			if (addedIndex >= stampImages.Length)
			{
				// Repeat events fill the slots first, and normal events get only what is left. For
				// example, with 3 slots and 2 visible repeat stamps, only the first visible normal
				// event that has a stamp is shown.
				break;
			}

			// スタンプアイテムがあるならアイコンを表示する
			StampListItem stamp = monthItem.stampViewer.GetStamp (repeatEventList [i].iconID);
			// An icon ID with no stamp is skipped without using a slot. The event still counts
			// toward isAnyEvent below.
			if (stamp != null)
			{
				stampImages [addedIndex].texture = stamp.iconImage.texture;
				stampImages [addedIndex].color = stamp.iconImage.color;	// テクスチャの色を反映

				addedIndex++;
			}
		}


		// DBにあるイベントを表示する
		for (int i = 0; i < eventDataList.Count; i++)
		{
			// 非表示の時は表示しない
			if (!eventDataList [i].isVisibleOnCalendar)
			{
				continue;
			}
			// 表示数を超えたら抜ける
			if (addedIndex >= stampImages.Length)
			{
				break;
			}

			// スタンプアイテムがあるならアイコンを表示する
			StampListItem stamp = monthItem.stampViewer.GetStamp (eventDataList [i].iconID);
			if (stamp != null)
			{
				stampImages [addedIndex].texture = stamp.iconImage.texture;
				stampImages [addedIndex].color = stamp.iconImage.color;	// テクスチャの色を反映

				addedIndex++;
			}
		}

		// 未使用のスタンプは非表示にする
		for (int i = addedIndex; i < stampImages.Length; i++)
		{
			// Clearing both colour and texture stops stamps left from a previously shown date on
			// this cell from remaining visible.
			stampImages [i].color = new Color (0, 0, 0, 0);
			stampImages [i].texture = null;
		}



		// イベントがない場合は予定マークを表示しないようにする
		// 祝日だった場合は必ず表示する
		bool isAnyEvent = eventDataList.Exists(e => e.isVisibleOnCalendar) || repeatEventList.Exists(e => e.isVisibleOnCalendar);
		var eventMarkImageColor = hasEventMarkImage.color;
		// The mark shows for a holiday even with no events. It also shows for any visible event,
		// even when none of its icons resolved to a stamp.
		eventMarkImageColor.a = isHoliday || isAnyEvent ? 255 : 0;
		hasEventMarkImage.color = eventMarkImageColor;


		// カラー情報更新
		colorSet.Refresh ();

		// 日付テキストは2桁以下
		dayNumberText.text = day.ToString ();
	}

	/// <summary>
	/// 予定を追加する
	/// </summary>
	/// <param name="stampItem">Stamp item.</param>
	public void AddEvent(StampListItem stampItem = null)
	{
		// スタンプが無いなら処理しない
		if (stampItem == null)
		{
			return;
		}

		// Both hour arguments are the next hour capped at 23: at 10:40 they are 11, at 23:15 they
		// are 23. Both minute arguments are 0.
		DateTime now = DateTimeEx.Now;
		// The icon ID is the list index times StampViewer.StampCountPerList plus the position in
		// the list. Each list/position pair maps to its own ID as long as positions stay below
		// that count.
		CalendarEventStoreData.EventData eventData = CalendarEventStoreData.EventData.Create (
			stampItem.GetEventName (),	// 予定の名前はスタンプの名前と同じにする
			StampViewer.StampCountPerList * stampItem.StampListIndex + stampItem.MyIndex,	// IconIDは同じものが存在しないように計算して設定する
			true, 	// 表示状態の初期値はtrueにする
			year, month, day, Mathf.Min(now.Hour + 1, 23), 0, Mathf.Min(now.Hour + 1, 23), 0, false);

		// The event is stored before UpdatedEvent re-reads CalendarSystem, so the new stamp
		// appears at once if a slot is free.
		Singleton<CalendarSystem>.Instance.AddEvent (eventData);

		// 予定の表示を更新する
		UpdatedEvent ();
	}



	/// <summary>
	/// 自分の日付を選択する
	/// </summary>
	public void Select(bool updateEventView = true)
	{
		// The month item decides which cells react; this cell only passes its own date.
		monthItem.SelectDayItem (year, month, day, updateEventView);
	}

	/// <summary>
	/// マンスアイテムの選択判定用
	/// </summary>
	public bool UpdateSelect(int year, int month, int day)
	{
		// Writing the static selection here changes the selected date for all cells, not just this
		// one. The return value tells the caller whether this cell is the selected one.
		selectedYear = year;
		selectedMonth = month;
		selectedDay = day;

		// 選択判定
		bool isSelect = false;
		if (this.year == year && this.month == month && this.day == day)
		{
			isSelect = true;
		}
		if (isSelect)
		{
			todayEffectAnimator.SetTrigger("Start");
		}
		else
		{
			todayEffectAnimator.SetTrigger("Hide");
		}

		return isSelect;
	}

	/// <summary>
	/// 更新処理（最適化中の一時処理）
	/// </summary>
	private void Update()
	{
		// 選択判定
		bool isSelect = false;
		// Runs every frame, so a cell still showing the effect after the selection moved elsewhere
		// is sent "Hide" here, even if UpdateSelect was called only on other cells.
		if (year == selectedYear && month == selectedMonth && day == selectedDay)
		{
			isSelect = true;
		}
		if (!isSelect)
		{
			todayEffectAnimator.SetTrigger("Hide");
		}
	}

	/// <summary>
	/// クリック時に呼ばれる
	/// </summary>
	public void OnClick()
	{
		// スタンプビューが開いていたら閉じる（スワイプ中は無視する）
		stampViewer.Close(false, true);

		// 日付を選択する
		Select();
	}

	/// <summary>
	/// 長押し時に呼ばれる
	/// </summary>
	public void OnLongTap()
	{
	}

	/// <summary>
	/// 固定の祝日かどうか判定する
	/// </summary>
	/// <returns><c>true</c>, if fixed holiday was checked, <c>false</c> otherwise.</returns>
	/// <param name="year">Year.</param>
	/// <param name="month">Month.</param>
	/// <param name="day">Day.</param>
	private bool CheckFixedHoliday(int year, int month, int day)
	{
		// 元旦
		if (month == 1 && day == 1)
		{
			// Only dates that never move are checked here; date-dependent holidays come from
			// FlexibleHolidayList in Init.
			return true;
		}

		// 建国記念の日
		if (month == 2 && day == 11)
		{
			return true;
		}

		// 昭和の日
		if (month == 4 && day == 29)
		{
			return true;
		}

		// 憲法記念日
		if (month == 5 && day == 3)
		{
			return true;
		}

		// みどりの日
		if (year >= 2007 && month == 5 && day == 4)
		{
			// Some dates count only from a given year: May 4 from 2007, August 11 from 2016.
			return true;
		}

		// こどもの日
		if (month == 5 && day == 5)
		{
			return true;
		}

		// 山の日
		if (year >= 2016 && month == 8 && day == 11)
		{
			return true;
		}

		// 文化の日
		if (month == 11 && day == 3)
		{
			return true;
		}

		// 勤労感謝の日
		if (month == 11 && day == 23)
		{
			return true;
		}

		// 天皇誕生日
		if ((year < 2019 && month == 12 && day == 23) || (year > 2019 && month == 2 && day == 23))
		{
			// December 23 is used before 2019 and February 23 after it; in 2019 neither date
			// matches.
			return true;
		}


		return false;
	}
}
