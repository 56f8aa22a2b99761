/*
 * Tests the concierge on home by stepping through its talk menus with Choose and reading each line
 * through Says, while Player advances time between steps. Open sets the relation level through the
 * wire callback, checks that the startup button shows, and starts the concierge. Event adds a
 * one-hour calendar event at a given day and hour in the month that Home sets. The tests then
 * follow one menu path each, ending in another scene, the saved data or a state of the concierge.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// H11 the concierge: its menus, the events it speaks, the screens it opens.
/// </summary>
public class ConciergeTests : HomeScreenTest
{
	static ConciergeManager Concierge { get { return Part<ConciergeManager>(); } }

	static void Open(int level = 2)
	{
		// The level is set in the callback Load runs on the scene root, so the startup button
		// check sees it.
		Home(12, wire: _ => Save.CharacterData.NowRelationLevel = level);
		Player.Frame();
		Assert.True(Concierge.startupButton.activeSelf);
		Concierge.StartupConcierge(true);
		Player.Frame();
	}

	static void Event(string name, int day, int hour)
	{
		// The event runs from hour:00 to one hour later. AddEvent must return true, so a rejected
		// event fails here.
		Assert.True(Singleton<CalendarSystem>.Instance.AddEvent(CalendarEventStoreData.EventData.Create(name, 0, false, 2026, 12, day, hour, 0, hour + 1, 0, false)));
	}

	[Fact]
	public void TheCalendarMenuSpeaksTodaysAndTheNextEventsThenOpensTheCalendar()
	{
		// Lunch is on the day Home uses as today and the movie two days later, so today's list
		// holds one event and the upcoming list two.
		Event("ランチ", 11, 13);
		Event("映画", 13, 18);
		Open();
		Assert.Equal("何かお手伝いしようか？", Says);
		Choose("カレンダー");
		Assert.Equal("予定のことだね", Says);

		Choose("本日の予定");
		Assert.Equal("1件目、13時00分から「ランチ」があるよ", Says);
		// After the first line has had 1.5 seconds, a tap brings the line that ends today's list.
		Player.Run(1.5f);
		Concierge.OnTap();
		Player.Frame();
		Assert.Equal("今日の予定はこれで全部だよ", Says);
		Player.Run(2f);

		Choose("これからの予定");
		// Upcoming events start with the earliest, and "他の予定を見る" moves on to the movie.
		Assert.Equal("2026年12月11日、13時00分から「ランチ」があるよ", Says);
		Player.Run(2.5f);
		Choose("他の予定を見る");
		Assert.Equal("2026年12月13日、18時00分から「映画」があるよ", Says);
		Player.Run(2.5f);
		Choose("考える");
		Choose("カレンダーを開く");
		Assert.Equal("カレンダーを開くね", Says);
		TapTalk();
		WaitLoaded();
		Assert.Equal("Calendar", Scene);
		// The path into the calendar leaves HighTouchBonus at 1.
		Assert.Equal(1, Save.UserData.HighTouchBonus);
		Assert.DoesNotContain("続ける", Showing());
	}

	[Fact]
	public void TheButtonShowsAboveLevelOneAndTheLinesFollowTheLevel()
	{
		Home(12, wire: _ => Save.CharacterData.NowRelationLevel = 1);
		Player.Frame();
		// At level 1 the button stays hidden. Raising the level to 6 and starting the concierge
		// again shows it, with a greeting that uses the name.
		Assert.False(Concierge.startupButton.activeSelf);
		Save.CharacterData.NowRelationLevel = 6;
		Concierge.StartupConcierge(true);
		Player.Frame();
		Assert.True(Concierge.startupButton.activeSelf);
		Assert.Equal("ユウ、何をしようか？", Says);
		Choose("終わる");
		Assert.Equal("また呼んでね", Says);
		TapTalk();
		// After the goodbye line, the touch receiver stops taking raycasts.
		Assert.False(Concierge.rayReciever.raycastTarget);
	}

	[Fact]
	public void TurningTheSituationAlarmsOffSavesThemOffAndGoesBackToTheAlarmMenu()
	{
		Open();
		// Every situation alarm is switched on first so the menu has something to turn off, and
		// Restart then shows the off state was saved.
		Save.AlarmSettings.Situation.ForEach(a => a.Enable = true);
		Choose("アラーム");
		Choose("状況アラームをオフにする");
		Assert.Equal("状況アラームを全部オフにしたよ", Says);
		Concierge.OnTap();
		Assert.Equal("アラームだね。どうする？", Says);
		Assert.Contains("状況アラームをオフにする", Showing());
		Restart();
		Assert.NotEmpty(Save.AlarmSettings.Situation);
		Assert.All(Save.AlarmSettings.Situation, a => Assert.False(a.Enable));
	}

	[Fact]
	public void TheMemoMenuNamesTheTabsAndOpensTheMemoScreen()
	{
		Open();
		// The second tab's name appears in the choice label. The memo screen opens on TabIndex 1
		// with its editor active.
		Save.Tab2Name = "買い物";
		Choose("メモ帳");
		Choose("メモを作る");
		Assert.Contains("買い物に作る", Showing());
		Choose("買い物に作る");
		Assert.Equal("二つ目のタブに作るね", Says);
		Player.RunUntil(() => Part<TalkController>().LastFullShow);
		Part<TalkController>().OnSkip();
		// The wait's result is asserted, so a memo screen that never appears fails here.
		Assert.True(Player.RunUntil(() => GameObject.Find("Memo") != null));
		WaitLoaded();
		Assert.Equal("Memo", Scene);
		var ui = GameObject.Find("Memo").GetComponentInChildren<MemoUI>();
		var edit = ui.memoEditUI;
		Assert.Equal(1, ui.TabIndex);
		Assert.True(edit.gameObject.activeInHierarchy);
		Assert.DoesNotContain("続ける", Showing());
	}

	[Fact]
	public void OpenedWhileThePhoneShakesSheStillAnswersTheChoices()
	{
		User(s => s.CharacterData.NowRelationLevel = 2);
		Home();
		Player.Run(4);
		// A strong sideways shake is held for 0.5 seconds as the concierge starts. Once cleared,
		// the choices still answer and the gyro state ends at None.
		Input.gyro.userAcceleration = new Vector3(2f, 0f, 0f);
		Player.Run(0.5f);
		Concierge.StartupConcierge(true);
		Player.Frame();
		Input.gyro.userAcceleration = Vector3.zero;
		Choose("カレンダー");
		Assert.Equal("予定のことだね", Says);
		Assert.Equal(CharacterStateData.GyroStateEnum.None, Part<CharacterStateData>().GyroState);
	}

	[Fact]
	public void TheVideoLotteryDrawsAnItemAndSavesIt()
	{
		Event("ランチ", 11, 13);
		Open();
		Choose("写真とセイ");
		Choose("動画でくじを引く");
		TapTalk();
		Tap("動画視聴");
		Player.Frame();
		Assert.Contains(Showing(), t => t.EndsWith("を手に入れました！"));
		var items = Save.ItemData;
		// One of the three study items is drawn, so their counts add up to 1, and MaioCount rises
		// to 1.
		Assert.Equal(1, items.GetItemCount(ItemInfo.Item.ID.Study1) + items.GetItemCount(ItemInfo.Item.ID.Study2) + items.GetItemCount(ItemInfo.Item.ID.Study3));
		Assert.Equal(1, Save.AdsSettings.MaioCount);

		Tap("OK");
		// After the draw, the concierge starts again and its calendar menu still works.
		Concierge.StartupConcierge(true);
		Player.Frame();
		Choose("カレンダー");
		Choose("本日の予定");
		Player.Run(1.5f);
		Concierge.OnTap();
		Player.Frame();
		Assert.Equal("今日の予定はこれで全部だよ", Says);
	}
}
