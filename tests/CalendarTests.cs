using System;
using Xunit;

public class CalendarTests : AppTest
{
	[Fact]
	public void StoredEventsAreReadBackInTimeOrderByANewInstance()
	{
		var late = CalendarEventStoreData.EventData.Create("夕食", 1, false, 2026, 12, 20, 19, 0, 20, 0, false);
		var early = CalendarEventStoreData.EventData.Create("会議", 2, true, 2026, 12, 20, 9, 30, 10, 30, false);
		// Added latest first. A fresh instance must read them back sorted by start time.
		Assert.True(Singleton<CalendarSystem>.Instance.AddEvent(late));
		Assert.True(Singleton<CalendarSystem>.Instance.AddEvent(early));

		Singleton<CalendarSystem>.CreateInstance();
		var events = Singleton<CalendarSystem>.Instance.GetNormalEvent(new DateTime(2026, 12, 20));

		Assert.Equal(new[] { "会議", "夕食" }, events.ConvertAll(e => e.name));
		Assert.Equal(30, events[0].startDateTimeMinute);
		// A day with no events gives an empty list.
		Assert.Empty(Singleton<CalendarSystem>.Instance.GetNormalEvent(new DateTime(2026, 12, 21)));
	}
}
