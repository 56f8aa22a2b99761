/*
 * One calendar row of seven day items that starts on a Sunday. Init creates the day items on its
 * first call and fills them with consecutive dates. Copy mirrors another row, and the getters
 * return one day cell or the row's Saturday.
 */
using System;
using UnityEngine;

/// <summary>
/// カレンダーの1週分（日曜日から土曜日まで）のアイテム
/// </summary>
public class CalendarWeekItem : MonoBehaviour
{
	private const int DayCount = 7;

	// 日付アイテム（0:日曜日 ～ 6:土曜日）
	private CalendarDayItem[] dayItems = new CalendarDayItem[DayCount];

	// 日曜日の日付
	private DateTime sunday;

	/// <summary>
	/// 日曜日の年月日から初期化する
	/// </summary>
	public void Init(CalendarMonthItem monthItem, StampViewer stampViewer, int year, int month, int day, int weekIndex)
	{
		// No check is made that this date is a Sunday; whatever date is passed becomes column 0.
		sunday = new DateTime(year, month, day);

		// 初回は日付アイテムを並べる
		if (dayItems[0] == null)
		{
			for (int i = 0; i < DayCount; i++)
			{
				// Day items are created only on the first Init; later calls reuse them.
				dayItems[i] = Instantiate(monthItem.dayItemPrefab, transform).GetComponent<CalendarDayItem>();
			}
		}

		// 表示される週か否か
		bool isActiveWeek = CalendarMonthItem.TopWeekIndex <= weekIndex && weekIndex < CalendarMonthItem.TopWeekIndex + 5;
		// A week is active when its index is one of the five starting at
		// CalendarMonthItem.TopWeekIndex. With TopWeekIndex 2, weeks 2 to 6 are active, and each
		// day item is told which case applies.
		for (int i = 0; i < DayCount; i++)
		{
			// AddDays crosses month and year ends, so a row starting on Sunday Dec 29 ends on
			// Saturday Jan 4.
			DateTime date = sunday.AddDays(i);
			dayItems[i].Init(monthItem, stampViewer, date.Year, date.Month, date.Day, isActiveWeek);
		}
	}

	/// <summary>
	/// 週の情報をコピーする
	/// </summary>
	public void Copy(CalendarWeekItem item)
	{
		sunday = item.sunday;
		for (int i = 0; i < DayCount; i++)
		{
			// Both rows must have been initialised, because this reads the day items of each.
			dayItems[i].Copy(item.dayItems[i]);
		}
	}

	/// <summary>
	/// 予定の表示を更新する
	/// </summary>
	public void UpdatedEvent()
	{
		foreach (CalendarDayItem dayItem in dayItems)
		{
			dayItem.UpdatedEvent();
		}
	}

	/// <summary>
	/// 曜日の日付アイテム（0:日曜日 ～ 6:土曜日）
	/// </summary>
	public CalendarDayItem GetDayItem(int dayOfWeek)
	{
		// Expects 0 (Sunday) to 6 (Saturday); any other value throws an index error.
		return dayItems[dayOfWeek];
	}

	/// <summary>
	/// 週の土曜日
	/// </summary>
	public DateTime GetDateTimeAtSaturday()
	{
		// Sunday plus six days; with DayCount 7 this is the seventh column.
		return sunday.AddDays(DayCount - 1);
	}
}
