/*
 * Tests the sleep and wake-up flow of the home scene through GameScene's states. Asleep puts her
 * to sleep through the WaitAlarm state. Flicks or taps on Character then lead to choices that
 * return to WaitAlarm, go to Normal, or go to WakeUp. The morning tests open home at 7 with the
 * high touch pending and tap both hands through HighTouch. They check the daily bonus items, the
 * video doubling, HighTouchBonusTime, and the talk about the day's calendar events added by Event.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// H9 waking early while asleep; H10 the wake-up high touch, its daily bonus and the morning schedule talk.
/// </summary>
public class HomeWakeTests : HomeScreenTest
{
	/// <summary>
	/// The GameScene on the home root, looked up again on each use.
	/// </summary>
	static GameScene Scene_ { get { return Root.GetComponent<GameScene>(); } }

	/// <summary>Home at that hour, the day already rated; the alarm bar's sleep: tips, good night, asleep.</summary>
	static void Asleep(int hour)
	{
		Home(hour);
		Save.UserData.SleepBonusTime = DateTimeEx.Now;
		Scene_.ChangeState(GameScene.State.WaitAlarm);
		Player.Frame();
		// OK closes the sleep tips; the good-night line is then checked and tapped away so the
		// scene is left asleep.
		Tap("OK");
		Assert.Equal("アラームの時間になったら起こすね。おやすみ、ユウ", Says);
		TapTalk();
	}

	static void Event(string name, int day, int hour)
	{
		// Adds a one-hour event on that day of December 2026 from that hour; AddEvent returning
		// false fails the test at once.
		Assert.True(Singleton<CalendarSystem>.Instance.AddEvent(CalendarEventStoreData.EventData.Create(name, 0, false, 2026, 12, day, hour, 0, hour + 1, 0, false)));
	}

	static void HighTouch()
	{
		// Left hand then right hand; the morning test shows the bonus dialog appears only after
		// the second hand.
		Part<Character>().OnHandLTap(true);
		Part<Character>().OnHandRTap(true);
		Player.Run(1.5f);
	}

	[Fact]
	public void AFlickLongBeforeTheAlarmAsksAndGettingUpWakesHerAndSkipsThatAlarm()
	{
		// Asleep at 23 and flicked at once is long before the alarm. Getting up enters WakeUp and
		// sets LastAlarmTime to the next 7:00 alarm, so that alarm does not ring again.
		Asleep(23);
		Part<Character>().OnFlickToAwake();
		Player.Frame();
		Assert.Equal("まだ起きる時間じゃないよ？", Says);
		Assert.Contains("起床する", Showing());

		Choose("起床する");
		Assert.Equal(GameScene.State.WakeUp, Scene_.GetState);
		Assert.Equal("あんまり寝てないよね？大丈夫？", Says);
		Assert.DoesNotContain("起床する", Showing());
		Assert.Equal(new DateTime(2026, 12, 12, 7, 0, 0), Save.UserData.LastAlarmTime);
		Assert.DoesNotContain("続ける", Showing());
	}

	[Fact]
	public void NearTheAlarmATapOrFlickOffersGettingUpNowOrSleepingOn()
	{
		Asleep(23);
		// Half past five the next morning is near the 7:00 alarm, which gives the other prompt and
		// its two choices.
		DateTimeEx.Now = new DateTime(2026, 12, 12, 5, 30, 0);
		Part<Character>().OnFlickToAwake();
		Player.Frame();
		Assert.Equal("もうすぐ起きる時間だね", Says);
		Choose("設定時間まで寝る");
		Assert.Equal("じゃあ、時間まで寝ていてね", Says);
		TapTalk();
		Assert.Equal(GameScene.State.WaitAlarm, Scene_.GetState);

		// A tap gives the same near-alarm prompt as a flick.
		Part<Character>().OnTapToAwake();
		Player.Frame();
		Assert.Equal("もうすぐ起きる時間だね", Says);
		Choose("もう起きる");
		Assert.Equal(GameScene.State.WakeUp, Scene_.GetState);
	}

	[Fact]
	public void LongBeforeTheAlarmSheCanTalkOrSleepAgain()
	{
		Asleep(23);
		Part<Character>().OnFlickToAwake();
		Player.Frame();
		Choose("やっぱり寝る");
		Assert.Equal("じゃあ、もう少し寝ようか", Says);
		TapTalk();
		Assert.Equal(GameScene.State.WaitAlarm, Scene_.GetState);

		Part<Character>().OnFlickToAwake();
		Player.Frame();
		// Asking to talk leaves sleep for the Normal state with no talk running.
		Choose("お話したい");
		Assert.Equal(GameScene.State.Normal, Scene_.GetState);
		Assert.False(Part<TalkController>().IsTalk);
	}

	[Fact]
	public void TheMorningHighTouchGivesTheDailyBonusDoubledByAVideoThenTellsTheDaysSchedule()
	{
		// At 7 with the high touch pending the scene starts in WakeUp; HighTouchBonus 60 and two
		// events on the 11th are set before the greeting is tapped away.
		Home(7, highTouchDone: false);
		Save.UserData.HighTouchBonus = 60;
		Event("会議", 11, 9);
		Event("ジム", 11, 18);
		Assert.Equal(GameScene.State.WakeUp, Scene_.GetState);
		Assert.Equal("おはよう、ユウ！ハイタッチしよう", Says);
		TapTalk();

		Part<Character>().OnHandLTap(true);
		Player.Run(1.5f);
		Assert.DoesNotContain("ハイタッチボーナス", Showing());
		Part<Character>().OnHandRTap(true);
		Player.Run(1.5f);
		Assert.Contains("ハイタッチボーナス", Showing());
		// The offered coin amount is parsed from the one video-offer text: the part after the plus
		// sign up to its first newline.
		int coin = int.Parse(Showing().Single(t => t.StartsWith("動画を視聴することで")).Split('+')[1].Split('\n')[0]);

		Tap("動画視聴して倍にする");
		Assert.Contains(Showing(), t => t.StartsWith(CharaStateAwake.AdsMulText));
		var items = Save.ItemData;
		// The video doubles the coins to twice the parsed amount, the three study items total 6,
		// and HighTouchBonusTime is stamped with that day at 7:00.
		Assert.Equal(coin * 2, items.GetItemCount(ItemInfo.Item.ID.Coin));
		Assert.Equal(6, items.GetItemCount(ItemInfo.Item.ID.Study1) + items.GetItemCount(ItemInfo.Item.ID.Study2) + items.GetItemCount(ItemInfo.Item.ID.Study3));
		Assert.Equal(new DateTime(2026, 12, 11, 7, 0, 0), Save.UserData.HighTouchBonusTime);

		Tap("OK");
		// The schedule talk names the first event, then counts the one other; confirming opens the
		// Calendar scene.
		Assert.Equal("今日は「会議」の予定があるよ", Says);
		TapTalk();
		Assert.Equal("今日の予定はほかに1件あるよ。確認する？", Says);
		Choose("確認する");
		WaitLoaded();
		Assert.Equal("Calendar", Scene);
		Assert.DoesNotContain("続ける", Showing());
	}

	[Fact]
	public void TheBonusRowFollowsThePointsWithItsTicketsFixedItemsAndLotteryDraws()
	{
		Home(7, highTouchDone: false);
		Save.UserData.HighTouchBonus = 60;
		TapTalk();
		HighTouch();
		Tap("そのまま獲得");
		var items = Save.ItemData;
		// Taking the bonus without a video at HighTouchBonus 60 gives 2 tickets and 3 study items,
		// at least one of them Study1. The coins fall between 60*95*33/100 = 1881 and
		// 60*125*33/100 = 2475.
		Assert.Equal(2, items.GetItemCount(ItemInfo.Item.ID.Ticket));
		Assert.Equal(3, items.GetItemCount(ItemInfo.Item.ID.Study1) + items.GetItemCount(ItemInfo.Item.ID.Study2) + items.GetItemCount(ItemInfo.Item.ID.Study3));
		Assert.True(items.GetItemCount(ItemInfo.Item.ID.Study1) >= 1);
		Assert.InRange(items.GetItemCount(ItemInfo.Item.ID.Coin), 60 * 95 * 33 / 100, 60 * 125 * 33 / 100);
	}

	[Fact]
	public void ASecondHighTouchTheSameDayGivesNoBonusAndEndsTheMorning()
	{
		Home(7, highTouchDone: false);
		TapTalk();
		HighTouch();
		Tap("そのまま獲得");
		Tap("OK");
		Assert.Equal("今日の予定はないみたい", Says);
		TapTalk();
		Assert.Equal(GameScene.State.Normal, Scene_.GetState);
		int coin = Save.ItemData.GetItemCount(ItemInfo.Item.ID.Coin);
		// With HighTouchBonus not set by the test, coins fall in 313 to 412, which is 330 scaled
		// by 95% and by 125% in integer division.
		Assert.InRange(coin, 330 * 95 / 100, 330 * 125 / 100);

		// A second high touch the same day shows no bonus dialog and leaves the coins unchanged,
		// but the schedule talk still follows.
		Part<Alarm>().GoHighTouch();
		TapTalk();
		HighTouch();
		Assert.DoesNotContain("ハイタッチボーナス", Showing());
		Assert.Equal("今日の予定はないみたい", Says);
		Assert.Equal(coin, Save.ItemData.GetItemCount(ItemInfo.Item.ID.Coin));
	}
}
