using System;
using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using Xunit;

/// <summary>
/// Home ("Game") wired as its scene file would be, and what the user does there: touch セイ, pick a talk choice.
/// </summary>
public abstract class CharaHomeTest : SceneTest
{

	/// <summary>A user past the tutorial who was home earlier today (high touch taken), text going on by itself.</summary>
	protected static void User(Action<SaveData> change = null)
	{
		Boot();
		Save.TutorialState = TutorialSystem.TutoState.End;
		Save.UserData.Name = "ユウ";
		Save.UserData.HighTouchBonusTime = DateTimeEx.Now;
		Save.UserData.LastLoginTime = DateTimeEx.Now;
		Save.OptionData.TextManual = false;
		change?.Invoke(Save);
		SingletonMono<SaveSystem>.Instance.Save();
	}

	/// <summary>Opens home.</summary>
	protected static void Home(Action<GameObject> wire = null)
	{
		Load("Game", root => wire?.Invoke(root));
	}

	protected static T Find<T>() where T : Component { return GameObject.Find("Game").GetComponentInChildren<T>(true); }

	/// <summary>What セイ says now.</summary>
	protected static string Says() { return Get<TextMeshProUGUI>(Find<TalkController>(), "text").text; }

	/// <summary>A gesture on a part of セイ (the hit object's name), as the scene's EventTrigger hands it on; then some seconds.</summary>
	protected static void Touch(Action<PointerEventData> gesture, string part, float seconds = 2f)
	{
		var at = new Vector2(300, 600);
		gesture(new PointerEventData(null) { position = at, pressPosition = at, pointerPressRaycast = new RaycastResult { gameObject = new GameObject(part) } });
		Player.Run(seconds);
	}

	/// <summary>Waits until セイ says that (ten seconds at most).</summary>
	protected static void WaitSays(string text)
	{
		Player.RunUntil(() => Says() == text, 10f);
		Assert.Equal(text, Says());
	}

	/// <summary>Taps the shown talk choice with that label; its animation then ends.</summary>
	protected static void Choose(string label)
	{
		var items = Resources.FindObjectsOfTypeAll<TalkChoiceItem>().Where(i => i.Text.gameObject.activeInHierarchy).ToList();
		items.Last(i => i.Text.text == label).OnClick();
		items.ForEach(i => i.OnEnd());
		Player.Frame();
	}
}

public class HomeTests : CharaHomeTest
{
	[Fact]
	public void OpeningHomeGreetsByTheTimeOfDayShowsTheGaugeAndOnlySaysHelloAgainTheSameDay()
	{
		User(s => { s.UserData.LastLoginTime = DateTimeEx.Now.AddDays(-1); s.CharacterData.Relation = 5; });
		Restart();

		Assert.Equal("Game", Scene);
		Assert.Equal("おかえり、ユウ", Says());
		Assert.Equal(0.5f, Find<RelationManager>().GetTopWorldPositionObj.GetComponent<RectTransform>().anchorMax.y);
		Player.Run(4);
		Assert.Equal("こんにちは、ユウ", Says());
		Assert.Equal(DateTimeEx.Now, Save.UserData.LastLoginTime);

		Restart();
		Assert.Equal("また来てくれたんだね", Says());
	}

	[Theory]
	[InlineData(2, 20, "こんばんは、ユウ")]
	[InlineData(3, 8, "久しぶりだね。元気にしてた？")]
	[InlineData(7, 8, "一週間ぶりだね。さみしかったよ")]
	[InlineData(30, 8, "ずっと待ってたんだよ、ユウ")]
	public void TheSecondGreetingFollowsTheDaysAway(int days, int hour, string greeting)
	{
		User(s => s.UserData.LastLoginTime = DateTimeEx.Now.AddDays(-days));
		DateTimeEx.Now = DateTimeEx.Now.Date.AddHours(hour);
		Restart();
		Player.Run(4);
		Assert.Equal(greeting, Says());
	}

	[Fact]
	public void BackFromStudyTheQueuedEffectsPlay()
	{
		User();
		Load("Study");
		HomeDirector.Add(new ItemDirection(GetItemEffectManager.Icon.Coin, "30"));
		HomeDirector.Add(new ItemDirection(GetItemEffectManager.Icon.Ticket, "2"));
		Home();

		Assert.Contains("+30", Showing());
		Assert.Contains("+2", Showing());
		Assert.False(Find<HomeDirector>().IsPlaying);
	}

	[Fact]
	public void AFullGaugeEvolvesHerAndTheNextFullGaugeGivesTheLevelsReward()
	{
		User(s => s.CharacterData.Relation = 10);
		Home();
		var relation = Find<RelationManager>();
		Assert.Equal(-35f, Get<RectTransform>(relation, "gage").anchoredPosition.x);
		Player.Run(4);

		relation.OnStartEvolution();
		Assert.Equal("これからもよろしくね", Says());
		WaitSays("あれ…なにか変わった気がする");
		Assert.Equal(1, Save.CharacterData.NowRelationLevel);
		Assert.Equal(1, Save.CharacterData.RelationLevel);
		Assert.Equal(0, Save.CharacterData.Relation);
		WaitSays("ユウのおかげで、少し成長できたみたい");

		Save.CharacterData.Relation = 30;
		Load("Calendar");
		Home();
		Assert.True(Find<RewardDialog>().IsShow());
		Assert.Equal("100", Find<RewardDialog>().memoryCountText.text);
		Assert.Equal("1", Find<RewardDialog>().ticketCountText.text);
		Assert.Equal(100, Save.ItemData.GetItemCount(ItemInfo.Item.ID.Coin));
		Assert.Equal(1, Save.ItemData.GetItemCount(ItemInfo.Item.ID.Ticket));
		Assert.Contains("Lv.1", Showing());
		Find<RewardDialog>().OnButton();
		Player.Run(1);
		Assert.Contains(Says(), new[] { "どうしたの？ユウ", "ふふ、くすぐったいよ", "なになに？呼んだ？" });

		Load("Calendar");
		Home();
		Assert.False(Find<RewardDialog>().IsShow());
		Assert.Equal(100, Save.ItemData.GetItemCount(ItemInfo.Item.ID.Coin));
	}

	[Fact]
	public void AtLevelElevenTheLastDirectionPlaysAndEachFullGaugeRewardsAgain()
	{
		User(s => { s.CharacterData.NowRelationLevel = s.CharacterData.RelationLevel = 10; s.CharacterData.GetRelationLevelBonus[10] = true; s.CharacterData.Relation = 660; });
		Home();
		Player.Run(4);
		Find<RelationManager>().OnStartEvolution();
		WaitSays("ユウのおかげで、少し成長できたみたい");
		var bgm = Find<HomeData>().SoundBgm;
		Assert.True(Player.RunUntil(() => bgm.Tag == SoundInfo.BgmTag.Tag.Electricity_falling_day, 10));
		Assert.True(Player.RunUntil(() => !Find<HomeDirector>().IsPlaying));
		Assert.Equal((SoundInfo.BgmTag.Tag)Save.OptionData.BGMId, bgm.Tag);
		Assert.Equal(11, Save.CharacterData.NowRelationLevel);

		for (int i = 1; i <= 2; i++)
		{
			Save.CharacterData.Relation = 780;
			Load("Calendar");
			Home();
			Assert.True(Find<RewardDialog>().IsShow());
			Assert.Equal(500 * i, Save.ItemData.GetItemCount(ItemInfo.Item.ID.Coin));
			Assert.Equal(0, Save.CharacterData.Relation);
			Find<RewardDialog>().OnButton();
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

		Find<AlarmBar>().OnPress();
		Assert.Equal("もう寝る？", Says());
		Player.Run(2);
		Choose("寝る");
		Assert.Equal("今日一日、どうだった？", Says());
		Player.Run(2);
		Choose("よかった");
		Assert.Equal("それはよかった！明日もいい日になるといいね", Says());
		Assert.Equal(20, Save.UserData.HighTouchBonus);
		Assert.Equal(DateTimeEx.Now, Save.UserData.SleepBonusTime);
		Player.Run(4);
		Tap("OK");
		Assert.Equal("アラームの時間になったら起こすね。おやすみ、ユウ", Says());
		Player.Run(4);
		Assert.True(Playing(SoundInfo.BgmTag.Tag.Good_night_see_you_tomorrow));
		Assert.True(Get<Animator>(Find<BG>(), "animator").GetBool("Night"));

		Input.gyro.gravity = new Vector3(0f, 0f, 1f);
		Player.Run(0.1f);
		Assert.Equal(ProcessModeSystem.Mode.NoDisplay, SingletonMono<ProcessModeSystem>.Instance.NowMode);
		Input.gyro.gravity = new Vector3(0f, 0f, -1f);
		Player.Run(0.1f);
		Assert.Equal(ProcessModeSystem.Mode.Normal, SingletonMono<ProcessModeSystem>.Instance.NowMode);

		Restart();
		Assert.Equal(20, Save.UserData.HighTouchBonus);
	}

	[Fact]
	public void AtBedtimeTheBarAsksNothingAndADayRatedWithinADayIsNotAskedAgain()
	{
		User(s => s.UserData.SleepBonusTime = DateTimeEx.Now.Date.AddHours(9));
		DateTimeEx.Now = DateTimeEx.Now.Date.AddHours(23).AddMinutes(30);
		Home();
		Player.Run(4);

		Find<AlarmBar>().OnPress();
		Player.Frame();
		Assert.Contains("おやすみ前に", Showing());
		Assert.NotEqual("今日一日、どうだった？", Says());
		Assert.Equal(0, Save.UserData.HighTouchBonus);
		Assert.Equal(GameScene.State.WaitAlarm, Find<GameScene>().GetState);
	}
}
