using System;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

public class CalendarSceneTests : SceneTest
{
	static CalendarEventStoreData.EventData Event(string name, int day, bool weekly = false)
	{
		var ev = CalendarEventStoreData.EventData.Create(name, 0, true, 2026, 12, day, 0, 0, 0, 0, weekly);
		Assert.True(Singleton<CalendarSystem>.Instance.AddEvent(ev));
		return ev;
	}

	static CalendarEventStoreData.EventData[] Stored { get { return JsonUtility.FromJson<CalendarEventStoreData>(System.IO.File.ReadAllText(Application.persistentDataPath + "/Calendar/CalendarEventStoreData.ces")).eventList.ToArray(); } }

	// What the scene file holds: the object names the concierge finds, the form's four time drums and two switches,
	// the stamp pages, the calendar grid's size, the stamp settings' lists and tabs.
	internal static void Wire(GameObject root)
	{
		var scene = root.GetComponent<CalendarScene>();
		scene.calendarViewer.gameObject.name = "CalendarView";
		var form = root.GetComponentInChildren<CalendarEventSettingUI>();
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
		form.everyWeekButton.startHour = null;
		scene.stampViewer.stampLists = Enumerable.Range(0, 4).Select(i => Add<RectTransform>(scene.stampViewer.gameObject, "page" + i)).ToArray();
		scene.stampViewer.dropArea.viewerRect.sizeDelta = new Vector2(720f, 600f);
		var settings = root.GetComponentInChildren<CalendarStampSettingUI>();
		settings.stampEditList = Enumerable.Range(0, 4).Select(i => { var l = Add<StampEditList>(settings.gameObject, "list" + i); l.stampListIndex = i; return l; }).ToArray();
		settings.stampEditListTab = Enumerable.Range(0, 4).Select(i => Add<StampEditListTab>(settings.gameObject, "tab" + i)).ToArray();
	}

	static CalendarScene Open()
	{
		Boot();
		Load("Calendar");
		return GameObject.Find("Calendar").GetComponent<CalendarScene>();
	}

	static CalendarMonthItem Month { get { return GameObject.Find("CalendarView").GetComponent<CalendarViewer>().monthItem; } }

	static CalendarDayItem Day(int month, int day)
	{
		for (int w = 0; w < 7; w++)
			for (int d = 0; d < 7; d++)
				if (Month.GetDayItem(w, d).Month == month && Month.GetDayItem(w, d).Day == day) return Month.GetDayItem(w, d);
		return null;
	}

	static PointerEventData Pointer(float dx = 0f) { return new PointerEventData(null) { delta = new Vector2(dx, 0f) }; }

	/// <summary>Drags a stamp of the open viewer and lets it go over the cell of the shown row (0-4) and weekday
	/// (with the stand-in's camera the drop area's grid spans x 720-1440 and y 960 downwards, 120 a row).</summary>
	static void DropStamp(CalendarScene scene, int iconID, int row, int weekday)
	{
		StampListItem stamp = scene.stampViewer.GetStamp(iconID);
		stamp.OnDragStart(Pointer());
		Input.mousePosition = new Vector3(720f + (weekday + 0.5f) * 720f / 7f, 960f - (row + 0.5f) * 120f);
		stamp.OnDrag(Pointer());
		stamp.OnDragEnd(Pointer());
		Player.Frame();
	}

	static CalendarEventSettingUI Form { get { return GameObject.Find("EventSettingUI").GetComponent<CalendarEventSettingUI>(); } }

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
	public void TheCalendarOpensOnTodayShowsTheDaysEventsAndBrowsesWeeksAndMonths()
	{
		Event("会議", 11);
		Event("ジム", 7, true);
		Open();
		Assert.Equal("Calendar", Scene);
		Assert.Contains("2026", Showing());
		Assert.Contains("12月", Showing());
		Assert.Contains("会議", Showing());
		Assert.DoesNotContain("ジム", Showing());
		Assert.True(Day(12, 11).todayRect.activeSelf);

		Day(12, 14).OnClick();
		Player.Frame();
		Assert.Contains("ジム", Showing());
		Assert.DoesNotContain("会議", Showing());
		Assert.Equal(new DateTime(2026, 12, 14), Month.SelectedDay);

		Month.OnDragStart(Pointer(-10f));
		Month.OnDrag(Pointer(-400f));
		Month.OnDragEnd(Pointer());
		Assert.True(Player.RunUntil(() => Showing().Contains("1月"), 3f));
		Assert.Contains("2027", Showing());
		Assert.True(Day(1, 11).IsHoliday);
		Assert.False(Day(1, 12).IsHoliday);

		GameObject.Find("CalendarView").GetComponent<CalendarViewer>().OnPushToday();
		Assert.True(Player.RunUntil(() => Showing().Contains("12月"), 3f));
		Assert.Contains("会議", Showing());

		GameObject.Find("Calendar").GetComponentInChildren<CalendarMainUI>().OnBack();
		WaitLoaded();
		Assert.Equal("Game", Scene);
	}

	[Fact]
	public void AnEventIsAddedWithTheFormRefusedWhenItEndsBeforeItStartsThenEditedAndDeleted()
	{
		var scene = Open();
		Day(12, 24).OnClick();
		scene.gameObject.GetComponentInChildren<CalendarMainUI>().OnAdd();
		Player.Frame();
		Form.inputField.text = "旅行";
		Form.endDateButton.OnClickNO();
		SetTimes(10, 30, 9, 0);
		Form.OnSave();
		Assert.Contains("終了時間が開始時間より前に\n設定されています", Showing());
		Tap("OK");
		Assert.Empty(Stored);

		SetTimes(10, 30, 11, 0);
		Form.OnSave();
		Player.Frame();
		var saved = Assert.Single(Stored);
		Assert.Equal(("旅行", 24, false, 10, 30, 11, 0), (saved.name, saved.day, saved.isEndDate, saved.startDateTimeHour, saved.startDateTimeMinute, saved.endDateTimeHour, saved.endDateTimeMinute));
		Assert.Contains("10:30", Showing());

		scene.gameObject.GetComponentInChildren<CalendarEventItem>().OpenEventSettingUI();
		Player.Frame();
		Assert.Equal("旅行", Form.inputField.text);
		Form.inputField.text = "";
		Form.OnSave();
		Player.Frame();
		Assert.Equal(saved.ID, Assert.Single(Stored).ID);
		Assert.Equal("新規イベント", Stored[0].name);
		Assert.Contains("新規イベント", Showing());

		scene.gameObject.GetComponentInChildren<CalendarEventItem>().OpenEventSettingUI();
		Form.OnDelete();
		Tap("はい");
		Assert.Empty(Stored);
		Assert.DoesNotContain("新規イベント", Showing());
	}

	[Fact]
	public void AStampDroppedOnADayBecomesAnEventAtTheNextHourUpToTenADay()
	{
		DateTimeEx.Now = new DateTime(2026, 12, 11, 23, 30, 0);
		var scene = Open();
		DropStamp(scene, 1, 1, 5);
		var ev = Assert.Single(Stored);
		Assert.Equal(("仕事", 1, 11, false, 23), (ev.name, ev.iconID, ev.day, ev.isEndDate, ev.startDateTimeHour));
		Assert.Contains("仕事", Showing());

		DropStamp(scene, 2, 3, 0);
		Assert.Equal(new DateTime(2026, 12, 20), Month.SelectedDay);
		Assert.Contains("会議", Showing());

		for (int i = 0; i < 9; i++) Event("予定" + i, 11);
		DropStamp(scene, 3, 1, 5);
		Assert.Contains("１日の登録上限を超えています\nこれ以上は登録できません", Showing());
		Assert.Equal(10, Stored.Count(e => e.day == 11));
	}

	[Fact]
	public void AnEventsIconIsChosenFromTheStampsAndTheEventIsHiddenAndShownOnTheCalendar()
	{
		var scene = Open();
		scene.gameObject.GetComponentInChildren<CalendarMainUI>().OnAdd();
		Form.OnClickIcon();
		StampListItem stamp = scene.stampViewer.GetStamp(2 * 24 + 3);
		stamp.OnClick();
		Assert.Equal("stamp_2_03", Form.iconImage.texture.name);
		Form.OnSave();
		Player.Frame();
		Assert.Equal(51, Assert.Single(Stored).iconID);

		var item = scene.gameObject.GetComponentInChildren<CalendarEventItem>();
		Assert.Equal(stamp.iconImage.color, item.stampIconImage.color);
		item.ChangeVisibleOnCalendar();
		Assert.False(Stored[0].isVisibleOnCalendar);
		Assert.NotEqual(stamp.iconImage.color, item.stampIconImage.color);
		item.ChangeVisibleOnCalendar();
		Assert.True(Stored[0].isVisibleOnCalendar);
	}

	[Fact]
	public void RenamedStampsAreSavedAndNameTheEventsTheyMake()
	{
		var scene = Open();
		scene.gameObject.GetComponentInChildren<CalendarMainUI>().OnStampSetting();
		var settings = scene.gameObject.GetComponentInChildren<CalendarStampSettingUI>();
		var item = settings.stampEditList[0].stampEditListItemList[1];
		Assert.Equal("仕事", item.Name);
		item.inputField.text = "出勤";
		settings.OnSave();
		Assert.Equal("出勤", Save.StampList1Names[1]);

		DropStamp(scene, 1, 1, 5);
		Assert.Equal("出勤", Assert.Single(Stored).name);
	}

	[Fact]
	public void AnEventPassedOnByTheConciergeOpensInTheFormAndIsSavedInPlace()
	{
		var weekly = Event("ジム", 7, true);
		Boot();
		// as ConciergeManager does for the next event: a weekly one is a copy dated on its next day
		var next = weekly.Clone();
		next.day = 14;
		Singleton<ActionStoreSystem>.Instance.PushAction("EditEventByConcierge", delegate
		{
			GameObject.Find("CalendarView").GetComponent<CalendarViewer>().SetDay(new DateTime(next.year, next.month, next.day), true);
			GameObject objectEventSettingUI = GameObject.Find("EventSettingUI");
			objectEventSettingUI.SetActive(true);
			objectEventSettingUI.GetComponent<CalendarEventSettingUI>().Open(next.year, next.month, next.day, next);
		});
		Load("Calendar");

		Assert.Equal("ジム", Form.inputField.text);
		Assert.Equal(new DateTime(2026, 12, 14), Month.SelectedDay);
		Form.inputField.text = "ヨガ";
		Form.OnSave();
		Player.Frame();
		var saved = Assert.Single(Stored);
		Assert.Equal(("ヨガ", true), (saved.name, saved.isRepeatEveryWeek));
		Assert.Contains("ヨガ", Showing());
	}
}
