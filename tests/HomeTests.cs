/*
 * Tests what home does when it opens and as the relation gauge fills: greetings by time of day and
 * days away, evolution to the next level, level rewards, and the sleep path from the alarm bar.
 * Most tests shape the save through User's callback and then load with Restart or Home. Loading
 * the calendar and then Home makes home run its opening checks again. Playing reads the sound
 * system's private bgm tag and source to tell which music is on.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class HomeTests : HomeScreenTest
{
	[Fact]
	public void OpeningHomeGreetsByTheTimeOfDayShowsTheGaugeAndOnlySaysHelloAgainTheSameDay()
	{
		// With the last login a day back, the first line is the return greeting. Relation 5 puts
		// the gauge top at half height, and four seconds later the midday greeting follows.
		User(s => { s.UserData.LastLoginTime = DateTimeEx.Now.AddDays(-1); s.CharacterData.Relation = 5; });
		Restart();

		Assert.Equal("Game", Scene);
		Assert.Equal("おかえり、ユウ", Says);
		Assert.Equal(0.5f, Part<RelationManager>().GetTopWorldPositionObj.GetComponent<RectTransform>().anchorMax.y);
		Player.Run(4);
		Assert.Equal("こんにちは、ユウ", Says);
		// LastLoginTime moves to now, so a second restart on the same day gets the "again" line.
		Assert.Equal(DateTimeEx.Now, Save.UserData.LastLoginTime);

		Restart();
		Assert.Equal("また来てくれたんだね", Says);
	}

	[Theory]
	[InlineData(3, 8, "久しぶりだね。元気にしてた？")]
	[InlineData(7, 8, "一週間ぶりだね。さみしかったよ")]
	[InlineData(30, 8, "ずっと待ってたんだよ、ユウ")]
	public void TheSecondGreetingFollowsTheDaysAway(int days, int hour, string greeting)
	{
		User(s => s.UserData.LastLoginTime = DateTimeEx.Now.AddDays(-days));
		// The clock moves to 8:00 on the same day, so only the days away (3, 7 or 30) choose the
		// greeting.
		DateTimeEx.Now = DateTimeEx.Now.Date.AddHours(hour);
		Restart();
		Player.Run(4);
		Assert.Equal(greeting, Says);
	}

	[Fact]
	public void AFullGaugeEvolvesHerAndTheNextFullGaugeGivesTheLevelsReward()
	{
		User(s => s.CharacterData.Relation = 10);
		Home();
		var relation = Part<RelationManager>();
		// At Relation 10 the gauge bar's x sits at -35.
		Assert.Equal(-35f, Get<RectTransform>(relation, "gage").anchoredPosition.x);
		Player.Run(4);

		// Evolution sets both level fields to 1 and empties Relation before the last line is
		// spoken.
		relation.OnStartEvolution();
		Assert.Equal("これからもよろしくね", Says);
		WaitSays("あれ…なにか変わった気がする");
		Assert.Equal(1, Save.CharacterData.NowRelationLevel);
		Assert.Equal(1, Save.CharacterData.RelationLevel);
		Assert.Equal(0, Save.CharacterData.Relation);
		WaitSays("ユウのおかげで、少し成長できたみたい");

		// Relation 30 at level 1, then re-entering home, shows the reward: 100 coins and 1 ticket
		// in the save.
		Save.CharacterData.Relation = 30;
		Load("Calendar");
		Home();
		Assert.True(Part<RewardDialog>().IsShow());
		Assert.Equal("100", Part<RewardDialog>().memoryCountText.text);
		Assert.Equal("1", Part<RewardDialog>().ticketCountText.text);
		Assert.Equal(100, Save.ItemData.GetItemCount(ItemInfo.Item.ID.Coin));
		Assert.Equal(1, Save.ItemData.GetItemCount(ItemInfo.Item.ID.Ticket));
		Assert.Contains("Lv.1", Showing());
		Part<RewardDialog>().OnButton();
		Player.Run(1);
		Assert.Contains(Says, new[] { "どうしたの？ユウ", "ふふ、くすぐったいよ", "なになに？呼んだ？" });

		// A third entry shows no dialog and coins stay at 100, so the reward is given once.
		Load("Calendar");
		Home();
		Assert.False(Part<RewardDialog>().IsShow());
		Assert.Equal(100, Save.ItemData.GetItemCount(ItemInfo.Item.ID.Coin));
	}

	[Fact]
	public void AtLevelElevenTheLastDirectionPlaysAndEachFullGaugeRewardsAgain()
	{
		// At level 10 with its bonus taken and Relation 660, evolution plays a direction that
		// switches the music to one tag and then back to the option's BGMId.
		User(s => { s.CharacterData.NowRelationLevel = s.CharacterData.RelationLevel = 10; s.CharacterData.GetRelationLevelBonus[10] = true; s.CharacterData.Relation = 660; });
		Home();
		Player.Run(4);
		Part<RelationManager>().OnStartEvolution();
		WaitSays("ユウのおかげで、少し成長できたみたい");
		var bgm = Part<HomeData>().SoundBgm;
		Assert.True(Player.RunUntil(() => bgm.Tag == SoundInfo.BgmTag.Tag.Electricity_falling_day, 10));
		Assert.True(Player.RunUntil(() => !Part<HomeDirector>().IsPlaying));
		Assert.Equal((SoundInfo.BgmTag.Tag)Save.OptionData.BGMId, bgm.Tag);
		Assert.Equal(11, Save.CharacterData.NowRelationLevel);

		for (int i = 1; i <= 2; i++)
		{
			// Past level 11, each Relation of 780 gives 500 more coins (500, then 1000) and
			// empties Relation.
			Save.CharacterData.Relation = 780;
			Load("Calendar");
			Home();
			Assert.True(Part<RewardDialog>().IsShow());
			Assert.Equal(500 * i, Save.ItemData.GetItemCount(ItemInfo.Item.ID.Coin));
			Assert.Equal(0, Save.CharacterData.Relation);
			Part<RewardDialog>().OnButton();
		}
	}

	static bool Playing(SoundInfo.BgmTag.Tag tag)
	{
		var sound = SingletonMono<SoundSystem>.Instance;
		return Get<SoundInfo.BgmTag.Tag>(sound, "bgmTag") == tag && Get<AudioSource>(sound, "bgmSource").isPlaying;
	}

	[Fact]
	public void GoingToSleepFromTheAlarmBarRatesTheDayPlaysTheSleepMusicAndFaceDownTurnsTheDisplayOff()
	{
		User(s => { s.AlarmSettings.SleepBGM = true; s.AlarmSettings.SleepBGMTime = 1; });
		Home();
		Player.Run(4);

		Part<AlarmBar>().OnPress();
		Assert.Equal("もう寝る？", Says);
		Player.Run(2);
		Choose("寝る");
		Assert.Equal("今日一日、どうだった？", Says);
		Player.Run(2);
		Choose("よかった");
		Assert.Equal("それはよかった！明日もいい日になるといいね", Says);
		// Rating the day as good sets HighTouchBonus to 20 and SleepBonusTime to now.
		Assert.Equal(20, Save.UserData.HighTouchBonus);
		Assert.Equal(DateTimeEx.Now, Save.UserData.SleepBonusTime);
		Player.Run(4);
		Tap("OK");
		Assert.Equal("アラームの時間になったら起こすね。おやすみ、ユウ", Says);
		Player.Run(4);
		Assert.True(Playing(SoundInfo.BgmTag.Tag.Good_night_see_you_tomorrow));
		Assert.True(Get<Animator>(Part<BG>(), "animator").GetBool("Night"));

		// Gravity pointing +1 on z switches to NoDisplay within 0.1 seconds, and -1 switches back
		// to Normal.
		Input.gyro.gravity = new Vector3(0f, 0f, 1f);
		Player.Run(0.1f);
		Assert.Equal(ProcessModeSystem.Mode.NoDisplay, SingletonMono<ProcessModeSystem>.Instance.NowMode);
		Input.gyro.gravity = new Vector3(0f, 0f, -1f);
		Player.Run(0.1f);
		Assert.Equal(ProcessModeSystem.Mode.Normal, SingletonMono<ProcessModeSystem>.Instance.NowMode);

		Restart();
		// The bonus is still 20 after a restart, so it was saved.
		Assert.Equal(20, Save.UserData.HighTouchBonus);
	}

	[Fact]
	public void AtBedtimeTheBarAsksNothingAndADayRatedWithinADayIsNotAskedAgain()
	{
		// The day was rated at 9:00 today and the clock reads 23:30. The bar shows its bedtime
		// text without asking about the day, gives no bonus, and leaves home in WaitAlarm.
		User(s => s.UserData.SleepBonusTime = DateTimeEx.Now.Date.AddHours(9));
		DateTimeEx.Now = DateTimeEx.Now.Date.AddHours(23).AddMinutes(30);
		Home();
		Player.Run(4);

		Part<AlarmBar>().OnPress();
		Player.Frame();
		Assert.Contains("おやすみ前に", Showing());
		Assert.NotEqual("今日一日、どうだった？", Says);
		Assert.Equal(0, Save.UserData.HighTouchBonus);
		Assert.Equal(GameScene.State.WaitAlarm, Part<GameScene>().GetState);
	}
}
