using System;
using Xunit;

public class CalendarTests : AppTest
{
	[Fact]
	public void StoredEventsAreReadBackInTimeOrderByANewInstance()
	{
		var late = CalendarEventStoreData.EventData.Create("夕食", 1, false, 2026, 12, 20, 19, 0, 20, 0, false);
		var early = CalendarEventStoreData.EventData.Create("会議", 2, true, 2026, 12, 20, 9, 30, 10, 30, false);
		Assert.True(Singleton<CalendarSystem>.Instance.AddEvent(late));
		Assert.True(Singleton<CalendarSystem>.Instance.AddEvent(early));

		Singleton<CalendarSystem>.CreateInstance();
		var events = Singleton<CalendarSystem>.Instance.GetNormalEvent(new DateTime(2026, 12, 20));

		Assert.Equal(new[] { "会議", "夕食" }, events.ConvertAll(e => e.name));
		Assert.Equal(30, events[0].startDateTimeMinute);
		Assert.Empty(Singleton<CalendarSystem>.Instance.GetNormalEvent(new DateTime(2026, 12, 21)));
	}

	[Fact]
	public void AnEventWithTheSameIdReplacesTheOldOneAndRemoveDeletesIt()
	{
		var ev = CalendarEventStoreData.EventData.Create("旅行", 0, false, 2026, 12, 24, 8, 0, 9, 0, false);
		CalendarSystem calendar = Singleton<CalendarSystem>.Instance;
		calendar.AddEvent(ev);
		var edited = ev.Clone();
		edited.ID = ev.ID;
		edited.name = "旅行（変更）";
		calendar.AddEvent(edited);

		Assert.Equal(new[] { "旅行（変更）" }, calendar.GetNormalEvent(new DateTime(2026, 12, 24)).ConvertAll(e => e.name));
		Assert.True(calendar.RemoveEvent(ev.ID));
		Singleton<CalendarSystem>.CreateInstance();
		Assert.Empty(Singleton<CalendarSystem>.Instance.GetNormalEvent(new DateTime(2026, 12, 24)));
	}
}
