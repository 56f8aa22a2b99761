/*
 * Stores calendar events as JSON under the app's persistent data folder and answers queries for a
 * given day, today, tomorrow and the next upcoming event. Each method that reads the store first
 * calls LoadEventStore when eventStore is null, and gives an empty or failing result if loading
 * does not produce a store. AddEvent and RemoveEvent keep eventList, eventIDDictionary and the
 * per-weekday dictionaries in step, then SaveEventStore re-sorts, calls Setup, recomputes the
 * cached nearestEvent and rewrites the file. Weekly events match by weekday alone and are cloned
 * with the queried date, while one-time events must match the full date.
 */
using System;
using System.IO;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// カレンダーシステム
/// </summary>
public class CalendarSystem : Singleton<CalendarSystem>
{
	/// <summary>
	/// Slashes on both ends make Directory end in a separator, so Path.Combine appends FileName
	/// directly beneath it.
	/// </summary>
	public const string DirectoryName = "/Calendar/";
	public const string FileName = "CalendarEventStoreData.ces";

	/// <summary>
	/// Null means the store has not been loaded yet, which is what triggers the lazy LoadEventStore
	/// calls.
	/// </summary>
	CalendarEventStoreData eventStore = null;
	/// <summary>
	/// Cached next event. It is refreshed by LoadEventStore, SaveEventStore and GetNearestEvent()
	/// once its time has passed, and may be a clone carrying a shifted occurrence date.
	/// </summary>
	CalendarEventStoreData.EventData nearestEvent = null;

	#region プロパティ

	/// <summary>
	/// データディレクトリのパス
	/// </summary>
	public string Directory
	{
		get
		{
			// Computed on every access; LoadEventStore and SaveEventStore check for this folder
			// and create it if it is missing.
			return Application.persistentDataPath + DirectoryName;
		}
	}
	#endregion
	#region パブリック関数

	/// <summary>
	/// カレンダーイベント追加（同じIDの場合は上書き）
	/// </summary>
	public bool AddEvent(CalendarEventStoreData.EventData eventData)
	{
		try
		{
			// Lazy load; if loading still leaves no store, nothing is changed and false is
			// returned.
			if (eventStore == null)
			{
				LoadEventStore();
				if (eventStore == null)
				{
					return false;
				}
			}

			// 編集対象の探索
			CalendarEventStoreData.EventData targetData = null;
			// Without a match targetData stays null and the event is simply added; with a match
			// the old entry is taken out of every collection first, so the Add calls below do not
			// hit a duplicate key.
			eventStore.eventIDDictionary.TryGetValue(eventData.ID, out targetData);

			// 編集対象の存在チェック
			if (targetData != null)
			{
				// EventStore から編集対象削除
				eventStore.eventList.Remove(targetData);
				eventStore.eventIDDictionary.Remove(targetData.ID);

				// 編集対象を曜日別エベントEventStoreから削除
				foreach (var dictionary in eventStore.eventIDDictionarysByDayOfWeek)
				{
					// Every weekday dictionary is checked because the replaced event may have been
					// stored under a different weekday than the new one.
					if (dictionary.ContainsKey(targetData.ID))
					{
						dictionary.Remove(targetData.ID);
					}
				}
			}
			// コレクションに追加
			eventStore.eventList.Add(eventData);
			eventStore.eventIDDictionary.Add(eventData.ID, eventData);

			// この日の曜日のEventStoreに追加
			DayOfWeek dayOfWeek = new DateTime(eventData.year, eventData.month, eventData.day).DayOfWeek;
			// DayOfWeek casts to 0 for Sunday through 6 for Saturday, indexing the seven weekday
			// buckets; an invalid year/month/day throws here, after the event is already in
			// eventList and eventIDDictionary, and the catch returns false.
			eventStore.eventIDDictionarysByDayOfWeek[(int)dayOfWeek].Add(eventData.ID, eventData);

			// The save result becomes the method's result; saving also re-sorts and refreshes
			// nearestEvent.
			return SaveEventStore();
		}
		catch
		{
			return false;
		}
	}

	/// <summary>
	/// カレンダーイベント削除
	/// </summary>
	public bool RemoveEvent(string ID) 
	{
		try
		{
			if (eventStore == null)
			{
				LoadEventStore();
				if (eventStore == null)
				{
					return false;
				}
			}

			// 削除対象の探索
			CalendarEventStoreData.EventData targetData = null;
            eventStore.eventIDDictionary.TryGetValue(ID, out targetData);

			// 削除対象の存在チェック
			if (targetData == null)
			{
				// An unknown ID returns false without saving anything.
				return false;
			}

			// EventStore から削除
			eventStore.eventList.Remove(targetData);
			eventStore.eventIDDictionary.Remove(targetData.ID);

			// 曜日別エベントEventStoreから削除
			foreach (var dictionary in eventStore.eventIDDictionarysByDayOfWeek)
			{
				if (dictionary.ContainsKey(targetData.ID))
				{
					dictionary.Remove(targetData.ID);
				}
			}

			return SaveEventStore();
		}
		catch
		{
			return false;
		}
	}

	/// <summary>
	/// 特定の年月日で絞込
	/// </summary>
	public List<CalendarEventStoreData.EventData> GetNormalEvent(DateTime theDay)
	{
		List<CalendarEventStoreData.EventData> eventDataList = new List<CalendarEventStoreData.EventData>(8);

		if (eventStore == null)
		{
			LoadEventStore();
			if (eventStore == null)
			{
				return eventDataList;
			}
		}

		// Only the bucket for the day's weekday is scanned, and weekly events are excluded because
		// GetRepeatEvent supplies them separately.
		foreach (var eventData in eventStore.eventIDDictionarysByDayOfWeek[(int)theDay.DayOfWeek].Values)
		{
			if (eventData.year == theDay.Year && eventData.month == theDay.Month && eventData.day == theDay.Day && !eventData.isRepeatEveryWeek)
			{
				eventDataList.Add(eventData);
			}
		}

		return eventDataList;
	}

	/// <summary>
	/// 今日存在する、すでに終了しているスケジュール
	/// </summary>
	public List<CalendarEventStoreData.EventData> GetTodayFinishedEvent()
	{
		// 現在日時
		DateTime nowDateTime = DateTimeEx.Now;

		// One-time events dated today plus weekly events for today's weekday.
		List<CalendarEventStoreData.EventData> eventDataList = GetNormalEvent(nowDateTime);
		eventDataList.AddRange(GetRepeatEvent(nowDateTime.DayOfWeek));

		List<CalendarEventStoreData.EventData> todayEventDataList = new List<CalendarEventStoreData.EventData>();
		foreach (var eventData in eventDataList)
		{
			// Each entry gets today's date on its clone, so weekly events are reported as today's
			// occurrence whatever date they were stored with.
			var todayEventData = eventData.Clone();
			todayEventData.year = nowDateTime.Year;
			todayEventData.month = nowDateTime.Month;
			todayEventData.day = nowDateTime.Day;

			todayEventDataList.Add(todayEventData);
		}

		// Sorts into date-then-time order, with all-day (isEndDate) entries ahead of timed ones.
		SortEvent(todayEventDataList);

		// すでに終了しているイベント
		List<CalendarEventStoreData.EventData> finishedEventDataList = todayEventDataList.FindAll(eventData =>
		{
			// All-day entries never count as finished during the day.
			if (eventData.isEndDate)
			{
					return false;
			}

			if (nowDateTime.Hour > eventData.endDateTimeHour)
			{
				return true;
			}
			// Example: at 14:30 an event ending 14:30 counts as finished, while one ending 14:31
			// does not.
			if (nowDateTime.Hour == eventData.endDateTimeHour && nowDateTime.Minute >= eventData.endDateTimeMinute)
			{
				return true;
			}

			return false;
		});

		return finishedEventDataList;
	}

	/// <summary>
	/// 今日存在する、まだ始まっていないスケジュール
	/// </summary>
	public List<CalendarEventStoreData.EventData> GetTodayNotStartedEvent()
	{
		// 現在日時
		DateTime nowDateTime = DateTimeEx.Now;

		List<CalendarEventStoreData.EventData> eventDataList = GetNormalEvent(nowDateTime);
		eventDataList.AddRange(GetRepeatEvent(nowDateTime.DayOfWeek));

		List<CalendarEventStoreData.EventData> todayEventDataList = new List<CalendarEventStoreData.EventData>();
		foreach (var eventData in eventDataList)
		{
			var todayEventData = eventData.Clone();
			todayEventData.year = nowDateTime.Year;
			todayEventData.month = nowDateTime.Month;
			todayEventData.day = nowDateTime.Day;

			todayEventDataList.Add(todayEventData);
		}

		SortEvent(todayEventDataList);

		// まだ始まっていないイベント
		List<CalendarEventStoreData.EventData> notStartedEventDataList = todayEventDataList.FindAll(eventData =>
		{
			// All-day entries count as not started for the whole day.
			if (eventData.isEndDate)
			{
				return true;
			}

			if (nowDateTime.Hour > eventData.startDateTimeHour)
			{
				return false;
			}
			// Example: at 9:05 an event starting 9:05 has started and is dropped, while one
			// starting 9:06 is kept.
			if (nowDateTime.Hour == eventData.startDateTimeHour && nowDateTime.Minute >= eventData.startDateTimeMinute)
			{
				return false;
			}

			return true;
		});
		return notStartedEventDataList;
	}

	/// <summary>
	/// 明日存在するスケジュール
	/// </summary>
	public List<CalendarEventStoreData.EventData> GetTomorrowEvent()
	{
		// Uses DateTimeEx.Now, like the other queries, instead of DateTime.Now.
		DateTime nextDateTime = DateTimeEx.Now.AddDays(1);

		List<CalendarEventStoreData.EventData> eventDataList = GetNormalEvent(nextDateTime);
		eventDataList.AddRange(GetRepeatEvent(nextDateTime.DayOfWeek));

		// Despite the name, this list holds tomorrow's entries, each stamped with tomorrow's date.
		List<CalendarEventStoreData.EventData> todayEventDataList = new List<CalendarEventStoreData.EventData>();
		foreach (var eventData in eventDataList)
		{
			var todayEventData = eventData.Clone();
			todayEventData.year = nextDateTime.Year;
			todayEventData.month = nextDateTime.Month;
			todayEventData.day = nextDateTime.Day;

			todayEventDataList.Add(todayEventData);
		}

		SortEvent(todayEventDataList);
		return todayEventDataList;
	}

	/// <summary>
	/// NOTE:DateTime.Today使わないようにするため引数にしている
	/// 指定された日付以降のイベントで繰り返しではないもの
	/// </summary>
	/// <returns></returns>
	public List<CalendarEventStoreData.EventData> GetEventAfterTheDay(DateTime theDay)
	{
		List<CalendarEventStoreData.EventData> eventDataList = new List<CalendarEventStoreData.EventData>();
		if (eventStore == null)
		{
			LoadEventStore();
			if (eventStore == null)
			{
				return eventDataList;
			}
		}

		eventDataList.AddRange(eventStore.eventList.FindAll(eventData =>
		{
			// The event's date at midnight is compared with theDay's full ticks, so if theDay
			// carries a time, events on that same date are excluded; GetNearestEvent passes
			// midnight so they are included.
			return new DateTime(eventData.year, eventData.month, eventData.day).Ticks >= theDay.Ticks && !eventData.isRepeatEveryWeek;
		}));
		return eventDataList;
	}

	/// <summary>
	/// 直近のイベント取得
	/// </summary>
	public CalendarEventStoreData.EventData GetNearestEvent()
	{
		// A lazy load here also recomputes nearestEvent as part of LoadEventStore.
		if (eventStore == null)
		{
			LoadEventStore();
			if (eventStore == null)
			{
				return null;
			}
		}

		// 次のイベントが存在しない
		if (nearestEvent == null)
		{
			return null;
		}

		// 現在日時
		DateTime nowDateTime = DateTimeEx.Now;

		// 次のイベント日時
		DateTime nearestDateTime = new DateTime(nearestEvent.year, nearestEvent.month, nearestEvent.day);
		// An event's moment is its start time, or 23:59:59 of its date for all-day entries,
		// matching GetNearestEvent(DateTime).
		if (!nearestEvent.isEndDate)
		{
			nearestDateTime = nearestDateTime.AddHours(nearestEvent.startDateTimeHour).AddMinutes(nearestEvent.startDateTimeMinute);
		}
		else
		{
			//NOTE:時間が設定されていないので終日扱いになってしまっているため
			nearestDateTime = nearestDateTime.AddHours(23).AddMinutes(59).AddSeconds(59);
		}

		// 現在の時刻のほうが次のイベント以降の場合、次のひとつを再取得
		if (nowDateTime.Ticks > nearestDateTime.Ticks)
		{
			// Once the cached event's moment has passed, the next one after now is searched and
			// cached.
			nearestEvent = GetNearestEvent(nowDateTime);
		}

		return nearestEvent;
	}

	/// <summary>
	/// 指定された日以降で最も近い日のイベント探索
	/// </summary>
	public CalendarEventStoreData.EventData GetNearestEvent(DateTime theDateTime)
	{
		CalendarEventStoreData.EventData nearestEventData = null;
		if (eventStore == null)
		{
			LoadEventStore();
			if (eventStore == null)
			{
				return nearestEventData;
			}
		}

		// A value of -1 means nothing has been found yet; any positive span replaces it.
		double minGap = -1;
		// メインループ(曜日ごとに8日先まで探索)
		for (int daysAhead = 0; daysAhead < 8;daysAhead++)
		{
			// Eight days covers the starting weekday twice, so a weekly event whose time today has
			// passed is found seven days later; for example, at Monday 10:00 a Monday 9:00 event
			// is negative at daysAhead 0 and positive at daysAhead 7.
			List<CalendarEventStoreData.EventData> eventDataList = GetRepeatEvent((DayOfWeek)(((int)theDateTime.DayOfWeek + daysAhead) % 7));
			if (eventDataList != null)
			{
				// 曜日ループ
				foreach (var eventData in eventDataList)
				{
					// Midnight of the starting date shifted by daysAhead, to which the event's
					// time is added below.
					DateTime nearestDatetime = new DateTime(theDateTime.Year, theDateTime.Month, theDateTime.Day).AddDays(daysAhead);
					if (!eventData.isEndDate)
					{
						nearestDatetime = nearestDatetime.AddHours(eventData.startDateTimeHour).AddMinutes(eventData.startDateTimeMinute);
					}
					else
					{
						//NOTE:時間が設定されていないので終日扱いになってしまっているため
						nearestDatetime = nearestDatetime.AddHours(23).AddMinutes(59).AddSeconds(59);
					}

					TimeSpan span = nearestDatetime - theDateTime;
					// Only strictly later moments count, so an event starting exactly at
					// theDateTime is skipped.
					if (span.Ticks > 0)
					{
						// A strict comparison keeps the first candidate on ties, so a weekly event
						// beats a one-time event at the same moment.
						if (minGap > span.Ticks || minGap < 0)
						{
							// 先にある次一番近いイベントを一時的にセット
							minGap = span.Ticks;
							// The clone is given the concrete occurrence date, so callers see when
							// it next happens.
							nearestEventData = eventData.Clone();
							nearestEventData.year = nearestDatetime.Year;
							nearestEventData.month = nearestDatetime.Month;
							nearestEventData.day = nearestDatetime.Day;
						}
					}
				}
			}
		}

		// 日付指定分も探索
		List<CalendarEventStoreData.EventData> calendarOnetimeList = GetEventAfterTheDay(new DateTime(theDateTime.Year, theDateTime.Month, theDateTime.Day));
		// One-time events already carry their real date, so the stored entry itself is returned
		// rather than a clone.
		foreach (var eventData in calendarOnetimeList)
		{
			var tempDatetime = new DateTime(eventData.year, eventData.month, eventData.day);
			if (!eventData.isEndDate)
			{
				tempDatetime = tempDatetime.AddHours(eventData.startDateTimeHour).AddMinutes(eventData.startDateTimeMinute);
			}
			else
			{
				//NOTE:時間が設定されていないので終日扱いになってしまっているため
				tempDatetime = tempDatetime.AddHours(23).AddMinutes(59).AddSeconds(59);
			}


			TimeSpan span = tempDatetime - theDateTime;
			if (span.Ticks > 0)
			{
				if (minGap > span.Ticks || minGap < 0)
				{
					// 先にある次一番近いイベントを一時的にセット
					minGap = span.Ticks;
					nearestEventData = eventData;
				}
			}
		}
		return nearestEventData;
	}

	/// <summary>
	/// 毎週繰り返し
	/// </summary>
	public List<CalendarEventStoreData.EventData> GetRepeatEvent(DayOfWeek dayOfWeek)
	{
		List<CalendarEventStoreData.EventData> eventDataList = new List<CalendarEventStoreData.EventData>(8);

		if (eventStore == null)
		{
			LoadEventStore();
			if (eventStore == null)
			{
				return eventDataList;
			}
		}

	    // Only this weekday's bucket is scanned, keeping weekly events and leaving one-time ones
	    // to GetNormalEvent.
	    foreach(var eventData in eventStore.eventIDDictionarysByDayOfWeek[(int)dayOfWeek].Values)
		{
		    if(eventData.isRepeatEveryWeek)
		    {
				eventDataList.Add(eventData);
		    }
		}

		return eventDataList;
	}

	#endregion

	#region プライベート関数
	/// <summary>
	/// 既保存のイベントストア読み込み
	/// </summary>
	public bool LoadEventStore()
	{
		try
		{
			// ファイルパス
			string filePath = Path.Combine(this.Directory, FileName);

			// SaveEventStore creates the folder and writes the current store, or a new empty one
			// when none exists yet, before the file is read below.
			if (!System.IO.Directory.Exists(this.Directory))
			{
				SaveEventStore();
			}

			// If the file is gone but a store is in memory, that store is written as-is so it is
			// not lost on reload.
			if (!File.Exists(filePath))
			{
				// 前回コード野良ストアがあれば保存
				if (eventStore != null)
				{
					string tempJson = JsonUtility.ToJson(eventStore);
					File.WriteAllText(filePath, tempJson);
				}
				else
				{
					// ファイルが無いなら生成
					SaveEventStore();
				}
			}

			// ファイル読み込み
			string readString = File.ReadAllText(filePath);
			// The read replaces the in-memory store; a null result returns false with eventStore
			// null, so the next caller tries loading again.
			eventStore = JsonUtility.FromJson<CalendarEventStoreData>(readString);
			if (eventStore == null)
			{
				return false;
			}

			// ソートする
			SortEvent();
			// Setup runs after sorting, in the same order SaveEventStore uses.
			eventStore.Setup();

			// 次のイベント seek
			nearestEvent = GetNearestEvent(DateTimeEx.Now);
		}
		catch
		{
			return false;
		}

		return true;
	}

	/// <summary>
	/// EventStore上のカレンダーを保存する
	/// </summary>
	public bool SaveEventStore()
	{
		try
		{
			// ファイルパス
			string filePath = Path.Combine(this.Directory, FileName);

			if (!System.IO.Directory.Exists(this.Directory))
			{
				System.IO.Directory.CreateDirectory(this.Directory);
			}

			if (eventStore == null)
			{
				// With nothing loaded, an empty store is created and written, which gives
				// LoadEventStore a file to read.
				eventStore = new CalendarEventStoreData();
			}

			// ソートする
			SortEvent();
			eventStore.Setup();

			// 次のイベント seek
			nearestEvent = GetNearestEvent(DateTimeEx.Now);

			string tempJson = JsonUtility.ToJson(eventStore);
			// The file is written only after sorting, Setup and the nearestEvent refresh, so any
			// exception in those steps leaves the file unchanged and returns false.
			File.WriteAllText(filePath, tempJson);
		}
		catch
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// 日時でソートする
	/// </summary>
	void SortEvent()
	{
		// Requires eventStore to be non-null; every caller sets or checks it first.
		SortEvent(eventStore.eventList);
	}


	/// <summary>
	/// 日時でイベントのリストをソートする
	/// </summary>
	public static void SortEvent(List<CalendarEventStoreData.EventData> eventList)
	{
		try
		{
			if (eventList != null)
			{
				// Ordering: year, month, day, then all-day entries first, then start hour and
				// minute, end hour and minute, and finally createdTimeTick.
				eventList.Sort(delegate(CalendarEventStoreData.EventData left, CalendarEventStoreData.EventData right)
				{
					if (left.year < right.year) { return -1; }
					else if (left.year > right.year) { return 1; }
					else if (left.month < right.month) { return -1; }
					else if (left.month > right.month) { return 1; }
					else if (left.day < right.day) { return -1; }
					else if (left.day > right.day) { return 1; }
					else if (left.isEndDate && !right.isEndDate) { return -1; }
					else if (!left.isEndDate && right.isEndDate) { return 1; }
					else if (!left.isEndDate && !right.isEndDate)
					{
						if (left.startDateTimeHour < right.startDateTimeHour) { return -1; }
						else if (left.startDateTimeHour > right.startDateTimeHour) { return 1; }
						else if (left.startDateTimeHour == right.startDateTimeHour)
						{
							if (left.startDateTimeMinute < right.startDateTimeMinute) { return -1; }
							else if (left.startDateTimeMinute > right.startDateTimeMinute) { return 1; }
							else if (left.startDateTimeMinute == right.startDateTimeMinute)
							{
								if (left.endDateTimeHour < right.endDateTimeHour) { return -1; }
								else if (left.endDateTimeHour > right.endDateTimeHour) { return 1; }
								else if (left.endDateTimeHour == right.endDateTimeHour)
								{
									if (left.endDateTimeMinute < right.endDateTimeMinute) { return -1; }
									else if (left.endDateTimeMinute > right.endDateTimeMinute) { return 1; }
									else if (left.endDateTimeMinute == right.endDateTimeMinute)
									{
										if (left.createdTimeTick < right.createdTimeTick) { return -1; }
										else if (left.createdTimeTick > right.createdTimeTick) { return 1; }
										else { return 0; }
									}
								}
							}
						}
					}

					// Two all-day entries on the same date are ordered by creation tick alone.
					if (left.isEndDate && right.isEndDate)
					{
						// 時間なし同士の場合は作成順に入れ替え
						if (left.createdTimeTick < right.createdTimeTick) { return -1; }
						else if (left.createdTimeTick > right.createdTimeTick) { return 1; }
						else { return 0; }
					}

					return 0;
				});
			}
		}
		catch
		{
		}
	}
	#endregion
}
