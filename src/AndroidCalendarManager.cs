using UnityEngine;

/// <summary>
/// カレンダー
/// </summary>
public class AndroidCalendarManager : AndroidAdapter, ICalendarManager
{
	/// <summary>
	/// コンストラクタ
	/// </summary>
	public AndroidCalendarManager()
	{
		Initialize("jp.jalratia.makessei.calendarmanager.CalendarManager");
		CallMethod("Initialize", Singleton<AndroidSystem>.Instance.Activity);
	}

	/// <summary>
	/// カレンダー表示
	/// </summary>
	public void ShowCalendar()
	{
		CallMethod("ShowCalendar");
	}
}
