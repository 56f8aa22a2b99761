/*
 * Keeps calendar events in a serializable list. Setup builds two lookups that are not serialized:
 * one keyed by event ID, and seven keyed by the weekday of each event's date. The lookups change
 * only when Setup runs, so they match eventList as it stood at the last call.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class CalendarEventStoreData
{
	[Serializable]
	public class EventData
	{
		/// <summary>
		/// Every new instance gets a fresh GUID. Clone copies it, so a clone resolves to the same
		/// dictionary key as its source.
		/// </summary>
		public string ID = Guid.NewGuid().ToString(); // 管理用番号
		public string name = string.Empty;	// イベント名
		public int iconID = -1;			// アイコンID
		public bool isEndDate = false;			// 終了時刻のオンオフ
		public int year;					// 開始日
		public int month;					// 開始日
		public int day;					// 開始日
		public int startDateTimeHour;		// 開始時刻　何時
		public int startDateTimeMinute;		// 開始時刻　何分 (30分単位) 
		public int endDateTimeHour;			// 終了時刻　何時
		public int endDateTimeMinute;		// 終了時刻　何分
		public bool isVisibleOnCalendar = true;	// カレンダーに表示するかどうか（全削除だったが，特定の予定を削除するために，キーを持たせた）
		public bool isRepeatEveryWeek = false;		// 毎週繰り返し

		/// <summary>
		/// Captured when the object is constructed. Create does not overwrite it, so it holds the
		/// moment Create ran.
		/// </summary>
		public long createdTimeTick = DateTimeEx.Now.Ticks;  // 作成時刻 作成順にソートするため

		/// <summary>
		/// ID, createdTimeTick and isVisibleOnCalendar keep their field defaults here: a new GUID,
		/// the current ticks, and true.
		/// </summary>
		public static EventData Create(
			string name,
			int iconID,
			bool isEndDate,
			int year,
			int month,
			int day,
			int startDateTimeHour,
			int startDateTimeMinute,
			int endDateTimeHour,
			int endDateTimeMinute,
			bool isRepeatEveryWeek
		)
		{
			EventData eventData = new EventData ();
			eventData.name = name;
			eventData.iconID = iconID;
			eventData.isEndDate = isEndDate;
			eventData.year = year;
			eventData.month = month;
			eventData.day = day;
			eventData.startDateTimeHour = startDateTimeHour;
			eventData.endDateTimeHour = endDateTimeHour;
			eventData.startDateTimeMinute = startDateTimeMinute;
			eventData.endDateTimeMinute = endDateTimeMinute;
			eventData.isRepeatEveryWeek = isRepeatEveryWeek;

			return eventData;
		}

		/// <summary>
		/// Copies every field, including ID and createdTimeTick, so the copy is a separate object
		/// that still has the same identity. The new GUID made by the constructor is overwritten.
		/// </summary>
		public EventData Clone()
		{
			EventData clonedEventData = new EventData ();
			clonedEventData.ID = ID;
			clonedEventData.isVisibleOnCalendar = isVisibleOnCalendar;
			clonedEventData.createdTimeTick = createdTimeTick;
			clonedEventData.name = name;
			clonedEventData.iconID = iconID;
			clonedEventData.isEndDate = isEndDate;
			clonedEventData.year = year;
			clonedEventData.month = month;
			clonedEventData.day = day;
			clonedEventData.startDateTimeHour = startDateTimeHour;
			clonedEventData.endDateTimeHour = endDateTimeHour;
			clonedEventData.startDateTimeMinute = startDateTimeMinute;
			clonedEventData.endDateTimeMinute = endDateTimeMinute;
			clonedEventData.isRepeatEveryWeek = isRepeatEveryWeek;

			return clonedEventData;
		}
	}

	public List<EventData> eventList = new List<EventData>();

	[NonSerialized]
	public Dictionary<string, EventData> eventIDDictionary = new Dictionary<string, EventData>();	// keyはEventDataの中のID

	[NonSerialized]
	public Dictionary<string, EventData>[] eventIDDictionarysByDayOfWeek = new Dictionary<string, EventData>[7];	// keyはEventDataの中のID、7つ作る

	public void Setup()
	{
		// eventIDDictionary
		eventIDDictionary = new Dictionary<string, EventData> ();
		// Setup replaces both lookups with fresh ones on each call, so earlier contents never leak
		// into a rebuild.
		eventIDDictionarysByDayOfWeek = new Dictionary<string, EventData>[7];
		for (int i=0; i<7; i++) {
			eventIDDictionarysByDayOfWeek [i] = new Dictionary<string, EventData> ();
		}

		foreach (EventData data in eventList) {
			// Dictionary.Add throws on a duplicate key. Two events sharing an ID therefore stop
			// Setup partway through the list.
			eventIDDictionary.Add (data.ID, data);

			// The DateTime constructor throws for an impossible date, such as month 0. Each event
			// is filed only under the weekday of its stored date, even when isRepeatEveryWeek is
			// set.
			int dayOfWeek = (int)(new DateTime (data.year, data.month, data.day)).DayOfWeek;
			eventIDDictionarysByDayOfWeek[dayOfWeek].Add (data.ID, data);
		}
	}
}
