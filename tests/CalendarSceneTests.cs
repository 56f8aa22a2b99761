using System;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class CalendarSceneTests : HomeScreenTest
{
	static CalendarEventStoreData.EventData Event(string name, int day, bool weekly = false)
	{
		// Adds an event with zero times on that day of December 2026. Every call must be accepted,
		// or the test fails at once.
		var ev = CalendarEventStoreData.EventData.Create(name, 0, true, 2026, 12, day, 0, 0, 0, 0, weekly);
		Assert.True(Singleton<CalendarSystem>.Instance.AddEvent(ev));
		return ev;
	}

	/// <summary>
	/// Reads the store file from disk, so the checks see what was written rather than what is held
	/// in memory.
	/// </summary>
	static CalendarEventStoreData.EventData[] Stored { get { return JsonUtility.FromJson<CalendarEventStoreData>(System.IO.File.ReadAllText(Application.persistentDataPath + "/Calendar/CalendarEventStoreData.ces")).eventList.ToArray(); } }

	// What the scene file holds: the object names the concierge finds, the three pages side by side (the calendar, the
	// stamp settings, the event form) with their back buttons, the form's four time drums and two switches, a second
	// stamp viewer for the form, the stamp pages, a day cell's stamps and a Sunday's date colour, the calendar grid's size,
	// the stamp settings' lists and tabs, the calendar's stamp button opening and closing its viewer, the drop area off
	// until a drag.
	internal static void Wire(GameObject root)
	{
		var scene = root.GetComponent<CalendarScene>();
		scene.calendarViewer.gameObject.name = "CalendarView";
		var main = root.GetComponentInChildren<CalendarMainUI>();
		var settings = root.GetComponentInChildren<CalendarStampSettingUI>();
		var form = root.GetComponentInChildren<CalendarEventSettingUI>();
		// The three pages get the root as parent so they sit side by side for the tween manager to
		// slide.
		foreach (var page in new Component[] { main, settings, form }) page.transform.SetParent(root.transform, false);
		form.eventViewer.transform.SetParent(main.transform, false);
		form.gameObject.name = "EventSettingUI";
		scene.calendarEventSettingUI = form.gameObject;
		form.startTimeHour = Drum(form.gameObject, "startHour", 24);
		form.startTimeMinute = Drum(form.gameObject, "startMinute", 60);
		form.endTimeHour = Drum(form.gameObject, "endHour", 24);
		form.endTimeMinute = Drum(form.gameObject, "endMinute", 60);
		form.endDateButton = Add<CalendarEventYesNoToggle>(form.gameObject, "endDate");
		form.endDateButton.startHour = form.startTimeHour;
		form.endDateButton.startMinute = form.startTimeMinute;
		form.endDateButton.endHour = form.endTimeHour;
		form.endDateButton.endMinute = form.endTimeMinute;
		form.everyWeekButton = Add<CalendarEventYesNoToggle>(form.gameObject, "everyWeek");
		// The week switch drives no drums; only the end-date switch holds the four time drums.
		form.everyWeekButton.startHour = null;
		scene.stampViewerForEdit = form.stampViewer = Add<StampViewer>(form.gameObject, "stampViewerForEdit");
		// Each viewer gets four stamp pages, which ChangeList turns through.
		foreach (var viewer in new[] { scene.stampViewer, scene.stampViewerForEdit }) viewer.stampLists = Enumerable.Range(0, 4).Select(i => Add<RectTransform>(viewer.gameObject, "page" + i)).ToArray();
		// 720 by 600 is the grid DropStamp aims at: seven columns across 720 and five rows of 120.
		scene.stampViewer.dropArea.viewerRect.sizeDelta = new Vector2(720f, 600f);
		var cell = scene.calendarViewer.monthItem.dayItemPrefab.AddComponent<CalendarDayItem>();
		cell.stampImages = Enumerable.Range(0, 3).Select(i => Add<RawImage>(cell.gameObject, "stamp" + i)).ToArray();
		cell.colorSet.text = cell.dayNumberText;
		cell.colorSet.evenColorTagSet.sundayTextColor = new Color(1f, 0f, 0f, 1f);
		settings.stampEditList = Enumerable.Range(0, 4).Select(i => { var l = Add<StampEditList>(settings.gameObject, "list" + i); l.stampListIndex = i; return l; }).ToArray();
		settings.stampEditListTab = Enumerable.Range(0, 4).Select(i => Add<StampEditListTab>(settings.gameObject, "tab" + i)).ToArray();
		var tween = scene.stampViewer.UITweenManager;
		tween.mainUI = (RectTransform)main.transform;
		tween.stampSettingUI = (RectTransform)settings.transform;
		tween.eventSettingUI = (RectTransform)form.transform;
		tween.stampView = (RectTransform)scene.stampViewer.transform;
		tween.stampViewForEdit = (RectTransform)scene.stampViewerForEdit.transform;
		tween.stampList = scene.stampViewer.stampLists;
		tween.stampListForEdit = scene.stampViewerForEdit.stampLists;
		tween.stampEditList = settings.stampEditList.Select(l => (RectTransform)l.transform).ToArray();
		SceneFiles.Back(main.backObject, main.OnBack);
		SceneFiles.Back(settings.backObject, settings.OnBack);
		SceneFiles.Back(form.backObject, form.OnBack);
		Add<Button>(main.gameObject, "stampButton").onClick.AddListener(main.OnStamp);
		scene.stampViewer.dropArea.enabled = false;
	}

	/// <summary>Home at that hour, then the menu's カレンダー.</summary>
	static CalendarScene Open(int hour = 12)
	{
		Home(hour);
		Enter();
		Tap("OK"); // the first visit's guide
		return GameObject.Find("Calendar").GetComponent<CalendarScene>();
	}

	static void Enter()
	{
		Tap("カレンダー");
		WaitLoaded();
		Assert.Equal("Calendar", Scene);
		Assert.DoesNotContain("続ける", Showing());
	}

	static CalendarMonthItem Month { get { return GameObject.Find("CalendarView").GetComponent<CalendarViewer>().monthItem; } }

	static CalendarDayItem Day(int month, int day)
	{
		// The grid also holds days of the next and previous month, so the month is matched as well
		// as the day. Returns null when the day is not on the shown grid.
		for (int w = 0; w < 7; w++)
			for (int d = 0; d < 7; d++)
				if (Month.GetDayItem(w, d).Month == month && Month.GetDayItem(w, d).Day == day) return Month.GetDayItem(w, d);
		return null;
	}

	static PointerEventData Pointer(float dx = 0f, float dy = 0f) { return new PointerEventData(null) { delta = new Vector2(dx, dy) }; }

	/// <summary>Drags a stamp of the open viewer and lets it go over the cell of the shown row (0-4) and weekday
	/// (with the stand-in's camera the drop area's grid spans x 720-1440 and y 960 downwards, 120 a row).</summary>
	static void DropStamp(CalendarScene scene, int iconID, int row, int weekday)
	{
		StampListItem stamp = scene.stampViewer.GetStamp(iconID);
		stamp.OnDragStart(Pointer());
		// For row 1 and weekday 5: x = 720 + 5.5 * 720 / 7 ≈ 1285.7 and y = 960 - 1.5 * 120 = 780.
		// In December 2026 that is Friday the 11th.
		Input.mousePosition = new Vector3(720f + (weekday + 0.5f) * 720f / 7f, 960f - (row + 0.5f) * 120f);
		stamp.OnDrag(Pointer());
		stamp.OnDragEnd(Pointer());
		Player.Frame();
	}

	static CalendarEventSettingUI Form { get { return GameObject.Find("Calendar").GetComponentInChildren<CalendarEventSettingUI>(true); } }

	static void SetTimes(int startHour, int startMinute, int endHour, int endMinute)
	{
		// the user turns the four drums
		Form.startTimeHour.CenterContent = startHour;
		Form.startTimeMinute.CenterContent = startMinute;
		Form.endTimeHour.CenterContent = endHour;
		Form.endTimeMinute.CenterContent = endMinute;
		Player.Frame();
	}

	[Fact]
	public void TheCalendarOpensOnTodayShowsTheDaysEventsBrowsesWeeksAndMonthsTheBackKeyGoesHomeAndItReopensUnderAFinger()
	{
		Event("会議", 11);
		Event("ジム", 7, true);
		Open();
		Assert.Contains("2026", Showing());
		Assert.Contains("12月", Showing());
		Assert.Contains("会議", Showing());
		// ジム repeats weekly from Monday the 7th. It is not on today, Friday the 11th, but it is on
		// Monday the 14th.
		Assert.DoesNotContain("ジム", Showing());
		Assert.True(Day(12, 11).todayRect.activeSelf);
		// 13 December 2026 is a Sunday, which Wire colours red.
		Assert.Equal(new Color(1f, 0f, 0f, 1f), Day(12, 13).dayNumberText.color);
		Assert.False(Day(12, 23).IsHoliday);

		Day(12, 14).OnClick();
		Player.Frame();
		Assert.Contains("ジム", Showing());
		Assert.DoesNotContain("会議", Showing());
		Assert.Equal(new DateTime(2026, 12, 14), Month.SelectedDay);

		// A leftward drag moves one month on.
		Month.OnDragStart(Pointer(-10f));
		Month.OnDrag(Pointer(-400f));
		Month.OnDragEnd(Pointer());
		Assert.True(Player.RunUntil(() => Showing().Contains("1月"), 3f));
		Assert.Contains("2027", Showing());
		// 11 January 2027 is the second Monday of January. The day after it is an ordinary day.
		Assert.True(Day(1, 11).IsHoliday);
		Assert.False(Day(1, 12).IsHoliday);
		Month.OnDragStart(Pointer(-10f));
		Month.OnDrag(Pointer(-400f));
		Month.OnDragEnd(Pointer());
		Assert.True(Player.RunUntil(() => Showing().Contains("2月"), 3f));
		Assert.True(Day(2, 23).IsHoliday);

		GameObject.Find("CalendarView").GetComponent<CalendarViewer>().OnPushToday();
		Assert.True(Player.RunUntil(() => Showing().Contains("12月"), 3f));
		Assert.Contains("会議", Showing());

		BackKey();
		WaitLoaded();
		Assert.Equal("Game", Scene);
		Input.mousePosition = new Vector3(1000f, 800f); // over the calendar while it loads
		Enter();
	}

	[Fact]
	public void AnEventIsAddedWithTheFormRefusedWhenItEndsBeforeItStartsThenEditedAndDeleted()
	{
		var scene = Open();
		var main = scene.gameObject.GetComponentInChildren<CalendarMainUI>();
		Day(12, 24).OnClick();
		main.OnAdd();
		Player.Run(0.5f);
		Form.inputField.text = "旅行";
		Form.endDateButton.OnClickNO();
		// With the end-date switch on NO, ending at 9:00 before the 10:30 start is refused, and
		// nothing is stored.
		SetTimes(10, 30, 9, 0);
		Form.OnSave();
		Assert.Contains("終了時間が開始時間より前に\n設定されています", Showing());
		Tap("OK");
		Assert.Empty(Stored);

		SetTimes(10, 30, 11, 0);
		Form.OnSave();
		Player.Run(0.5f);
		var saved = Assert.Single(Stored);
		Assert.Equal(("旅行", 24, false, 10, 30, 11, 0), (saved.name, saved.day, saved.isEndDate, saved.startDateTimeHour, saved.startDateTimeMinute, saved.endDateTimeHour, saved.endDateTimeMinute));
		Assert.Contains("10:30", Showing());

		scene.gameObject.GetComponentInChildren<CalendarEventItem>().OpenEventSettingUI();
		Player.Run(0.5f);
		Assert.Equal("旅行", Form.inputField.text);
		Form.inputField.text = "";
		// An empty name is saved as 新規イベント under the same ID, so the event is edited in place
		// rather than added again.
		Form.OnSave();
		Player.Run(0.5f);
		Assert.Equal(saved.ID, Assert.Single(Stored).ID);
		Assert.Equal("新規イベント", Stored[0].name);
		Assert.Contains("新規イベント", Showing());

		// the back key leaves the unchanged form for the calendar
		scene.gameObject.GetComponentInChildren<CalendarEventItem>().OpenEventSettingUI();
		Player.Run(0.5f);
		Assert.False(main.gameObject.activeInHierarchy);
		BackKey();
		Player.Run(0.5f);	// the page slides out
		Assert.False(Form.gameObject.activeInHierarchy);
		Assert.True(main.gameObject.activeInHierarchy);

		scene.gameObject.GetComponentInChildren<CalendarEventItem>().OpenEventSettingUI();
		Player.Run(0.5f);	// the page slides in
		Form.OnDelete();
		Tap("はい");
		Assert.Empty(Stored);
		Assert.DoesNotContain("新規イベント", Showing());
		Player.Run(0.5f);
		Click(main.backObject);
		WaitLoaded();
		Assert.Equal("Game", Scene);
	}

	[Fact]
	public void StampPagesTurnAndAStampDroppedOnADayBecomesAnAllDayEventShownThereUpToTenADayTheStampButtonReopeningTheViewer()
	{
		// Opened at 23:00, the event a dropped stamp makes starts at hour 23.
		var scene = Open(23);
		var pages = scene.stampViewer.stampLists;
		scene.stampViewer.ChangeList(true);
		Player.Run(0.2f);
		scene.stampViewer.ChangeList(true);
		Player.Run(0.2f);
		// After two turns page 2 is at x 0. Turning back once brings page 1 there.
		Assert.Equal(0f, pages[2].anchoredPosition.x);
		Assert.NotEqual(0f, pages[1].anchoredPosition.x);
		scene.stampViewer.ChangeList(false);
		Player.Run(0.2f);
		Assert.Equal(0f, pages[1].anchoredPosition.x);

		DropStamp(scene, 1, 1, 5);
		var ev = Assert.Single(Stored);
		Assert.Equal(("仕事", 1, 11, true, 23), (ev.name, ev.iconID, ev.day, ev.isEndDate, ev.startDateTimeHour));
		Assert.Contains("仕事", Showing());
		Assert.Equal(scene.stampViewer.GetStamp(1).iconImage.texture, Day(12, 11).stampImages[0].texture);

		DropStamp(scene, 2, 3, 0);
		// Row 3, weekday 0 is Sunday the 20th. A drop also selects the day it lands on.
		Assert.Equal(new DateTime(2026, 12, 20), Month.SelectedDay);
		Assert.Contains("会議", Showing());

		// a tap on a day closes the viewer, the stamp button opens it again
		Day(12, 14).OnClick();
		Click(GameObject.Find("stampButton"));
		// Nine more plus the 仕事 dropped earlier makes ten on the 11th. The next drop is refused
		// and the count stays at ten.
		for (int i = 0; i < 9; i++) Event("予定" + i, 11);
		DropStamp(scene, 3, 1, 5);
		Assert.Contains("１日の登録上限を超えています\nこれ以上は登録できません", Showing());
		Assert.Equal(10, Stored.Count(e => e.day == 11));
	}

	[Fact]
	public void AnEventsIconIsChosenFromTheFormsStampsAndTheEventIsHiddenAndShownOnTheCalendar()
	{
		var scene = Open();
		scene.gameObject.GetComponentInChildren<CalendarMainUI>().OnAdd();
		Player.Run(0.5f);
		Form.OnClickIcon();
		// 2 * 24 + 3 = 51: slot 3 of page 2, whose texture is stamp_2_03 and whose stored iconID
		// is 51.
		StampListItem stamp = scene.stampViewerForEdit.GetStamp(2 * 24 + 3);
		stamp.OnClick();
		Assert.Equal("stamp_2_03", Form.iconImage.texture.name);
		Form.OnSave();
		Player.Frame();
		Assert.Equal(51, Assert.Single(Stored).iconID);
		Assert.Equal("stamp_2_03", Day(12, 11).stampImages[0].texture.name);

		var item = scene.gameObject.GetComponentInChildren<CalendarEventItem>();
		Assert.Equal(stamp.iconImage.color, item.stampIconImage.color);
		item.ChangeVisibleOnCalendar();
		Assert.False(Stored[0].isVisibleOnCalendar);
		// A hidden event's icon takes another colour in the list, and its day cell loses the
		// stamp.
		Assert.NotEqual(stamp.iconImage.color, item.stampIconImage.color);
		Assert.Null(Day(12, 11).stampImages[0].texture);
		item.ChangeVisibleOnCalendar();
		Assert.True(Stored[0].isVisibleOnCalendar);
		Assert.Equal("stamp_2_03", Day(12, 11).stampImages[0].texture.name);
	}

	[Fact]
	public void RenamedStampsAreSavedAndNameTheEventsTheyMakeAndTheBackKeyLeavesTheSettings()
	{
		var scene = Open();
		var main = scene.gameObject.GetComponentInChildren<CalendarMainUI>();
		main.OnStampSetting();
		Player.Run(0.5f);
		var settings = scene.gameObject.GetComponentInChildren<CalendarStampSettingUI>();
		var item = settings.stampEditList[0].stampEditListItemList[1];
		Assert.Equal("仕事", item.Name);
		item.inputField.text = "出勤";
		settings.OnSave();
		Player.Run(0.5f);
		Assert.Equal("出勤", Save.StampList1Names[1]);

		DropStamp(scene, 1, 1, 5);
		Assert.Equal("出勤", Assert.Single(Stored).name);

		main.OnStampSetting();
		Player.Run(0.5f);
		BackKey();
		Player.Run(0.5f);	// the page slides out
		Assert.False(settings.gameObject.activeInHierarchy);
		Assert.True(main.IsOpen);
		Assert.Equal("Calendar", Scene);
	}

	[Fact]
	public void AnEventEditedFromTheConciergeOpensInTheFormOnItsMonthAndIsSavedInPlace()
	{
		var weekly = Event("ジム", 7, true);
		// The relation level is set before home starts.
		Home(12, wire: _ => Save.CharacterData.NowRelationLevel = 2);
		// on the last day of the year (the wake alarm missed meanwhile is closed) the weekly event comes next on 4 January
		DateTimeEx.Now = new DateTime(2026, 12, 31, 12, 0, 0);
		Player.Frame();
		Tap("OK");
		Part<ConciergeManager>().StartupConcierge(true);
		Player.Frame();
		Choose("カレンダー");
		Choose("これからの予定");
		// The weekly event began on Monday 7 December. After Thursday the 31st, the next Monday is
		// 4 January 2027.
		Assert.StartsWith("2027年1月4日", Says);
		Player.Run(2.5f);
		Choose("予定を編集する");
		TapTalk();
		WaitLoaded();
		Assert.Equal("Calendar", Scene);
		Assert.DoesNotContain("続ける", Showing());

		Assert.Equal("ジム", Form.inputField.text);
		Assert.Equal(new DateTime(2027, 1, 4), Month.SelectedDay);
		Assert.Contains("2027", Showing());
		Form.inputField.text = "ヨガ";
		Form.OnSave();
		Player.Frame();
		var saved = Assert.Single(Stored);
		// Editing keeps the ID and the weekly flag; only the name changes.
		Assert.Equal((weekly.ID, "ヨガ", true), (saved.ID, saved.name, saved.isRepeatEveryWeek));
		Assert.Contains("ヨガ", Showing());

		// the rows dragged a week on still follow January
		Month.OnDragStart(Pointer(0f, 10f));
		foreach (float dy in new[] { 100f, 0f, 0f, 0f, 0f, 0f }) Month.OnDrag(Pointer(0f, dy));
		Month.OnDragEnd(Pointer());
		Player.Run(1f);
		Assert.Contains("1月", Showing());
		Assert.NotNull(Day(2, 13));
	}
}
