/*
 * Walks the first-run tutorial. FirstRunSceneFiles adds the tutorial's BGMs and the profile form
 * and removes the tutorial's home menu. The tests boot a new save, fill in the profile, and step
 * through the tutorial states by tapping and choosing, then check where the save and the scene end
 * up. Says, Arrives and Reaches run the player until a line shows, a scene is loaded or a state is
 * saved. They fail after 20 seconds with that line, scene or state as the message. TapScreen waits
 * for its state before tapping, so the taps must follow the order in which the tutorial reaches
 * the states.
 */
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// What the first-run scene files hold beyond the stand-in's filling: the tutorial talk's two BGMs (start-up, after
/// the reboot), no home menu beside its relation manager, and the profile form's three inputs (name, birthday drums,
/// four job toggles). Every run on a new save comes here, so they are wired for the whole test run.
/// </summary>
static class FirstRunSceneFiles
{


	internal static void Tutorial(GameObject root)
	{
		var talk = root.GetComponentInChildren<TutorialTalk>(true);
		var tags = new[] { SoundInfo.BgmTag.Tag.Turing_aquarium, SoundInfo.BgmTag.Tag.Electricity_falling_day };
		// One SoundBgm child is made per tag, in the listed order.
		AppTest.Set(talk, "soundBgm", tags.Select(tag => { var bgm = AppTest.Add<SoundBgm>(talk.gameObject, "bgm"); bgm.SetTag(tag); return bgm; }).ToArray());
		// DestroyImmediate removes the menu during wiring, so no alarm entry shows in the
		// tutorial.
		Object.DestroyImmediate(AppTest.Get<Menu>(root.GetComponentInChildren<RelationManager>(true), "menu").gameObject);
	}

	internal static void UserMaking(GameObject root)
	{
		var making = root.GetComponent<UserMakingScene>();
		AppTest.Set(making, "inputSaves", ProfileForm(making));
		// The warning text starts disabled; an empty name turns it on.
		AppTest.Get<TextMeshProUGUI>(AppTest.Get<UserInputWarning>(making, "userInputWarning"), "warningText").enabled = false;
	}

	/// <summary>The name fields, the birthday drums (12 months, 31 days) and the job toggles.</summary>
	internal static InputSave[] ProfileForm(Component parent)
	{
		var name = AppTest.Add<UserInputName>(parent.gameObject, "name");
		var birthday = AppTest.Add<UserInputBirthday>(parent.gameObject, "birthday");
		AppTest.Get<VerticalScroll>(birthday, "birthdayMonth").MaxContentCount = 12;
		// The day drum starts at 31 entries; choosing February shortens it to 29.
		AppTest.Get<VerticalScroll>(birthday, "birthdayDay").MaxContentCount = 31;
		var job = AppTest.Add<UserInputJob>(parent.gameObject, "job");
		var group = AppTest.Add<ToggleGroup>(job.gameObject, "jobs");
		// All four toggles share one group, so only one job is on at a time.
		AppTest.Set(job, "toggleGroup", Enumerable.Range(0, 4).Select(i => { var t = AppTest.Add<Toggle>(group.gameObject, "job" + i); t.group = group; return t; }).ToArray());
		return new InputSave[] { name, birthday, job };
	}
}

public class TutorialTests : HomeScreenTest
{
	const string AlarmTip = "起きたい時間と曜日を設定しましょう。\nシチュエーションアラームでは予定に合わせたアラームも設定できます。";
	static TutorialTalk Talk { get { return Object.FindObjectOfType<TutorialTalk>(); } }

	/// <summary>
	/// This hides the inherited Says and waits for the line to show instead.
	/// </summary>
	static new void Says(string line)
	{
		Assert.True(Player.RunUntil(() => Showing().Contains(line), 20f), line);
	}

	static void Arrives(string scene)
	{
		Assert.True(Player.RunUntil(() => Scene == scene && !SingletonMono<LoadSystem>.Instance.IsLoadingUI, 20f), scene);
	}

	static void Reaches(TutorialSystem.TutoState state)
	{
		Assert.True(Player.RunUntil(() => Save.TutorialState == state, 20f), state.ToString());
	}

	/// <summary>The user taps the screen (the tutorial scene's tap area goes on with the talk).</summary>
	static void TapScreen(TutorialSystem.TutoState state)
	{
		Reaches(state);
		Talk.TalkStart();
		Player.Frame();
	}

	static void Type(GameObject form, string field, string text)
	{
		var input = form.GetComponentsInChildren<TMP_InputField>().First(i => i.name == field);
		input.text = text;
		// Setting text does not raise onEndEdit, so it is invoked to let the form take the value.
		input.onEndEdit.Invoke(text);
	}

	[Fact]
	public void ANewUserIsAskedTheProfileThenSetsAnAlarmAndChoosesTheHairOnTheWayToTheCloset()
	{
		Boot();
		Save.OptionData.TextManual = false;
		Says("……起動完了。はじめまして、私はセイ。");
		Assert.DoesNotContain("アラーム", Showing());	// no home menu in the tutorial
		Arrives("UserMaking");
		var form = GameObject.Find("UserMaking");
		Type(form, "inputFamilyName", "星野");
		Type(form, "input", "ユウ");
		// The toggle's index is saved as the job: job3 gives Job 3 in the profile test.
		form.GetComponentsInChildren<Toggle>().First(t => t.name == "job2").isOn = true;
		form.GetComponent<UserMakingScene>().OnDecide();
		Says("ユウさんっていうんだね。よろしく！");
		Says("学生さんなんだ。一緒に勉強もがんばろうね。");

		TapScreen(TutorialSystem.TutoState.AskSei);
		Choose("MakeSって何の略？");
		Says("MakeSはね……ひみつ。そのうち教えてあげる。");
		Says("ほかに聞きたいことある？");
		// Waits until the answered choice is gone and "大丈夫" remains, so Choose picks from the new
		// list.
		Assert.True(Player.RunUntil(() => Showing().Contains("大丈夫") && !Showing().Contains("MakeSって何の略？")));
		Choose("大丈夫");
		TapScreen(TutorialSystem.TutoState.Alarm);
		Says("まずは起きる時間を決めよう。アラームの画面を開くね。");
		Arrives("AlarmSettings");
		Assert.DoesNotContain("続ける", Showing());
		// Neither the error dialog nor the alarm tip appears during the tutorial.
		Assert.DoesNotContain(AlarmTip, Showing());
		BackKey();
		Says("アラーム、設定できたね。");
		TapScreen(TutorialSystem.TutoState.ForSei1);
		TapScreen(TutorialSystem.TutoState.Calender);
		Choose("見てみたい");
		Says("あとでメニューから開いてみてね。");
		TapScreen(TutorialSystem.TutoState.ForSei2);
		Choose("あとで見てみる");
		TapScreen(TutorialSystem.TutoState.Memo);
		Says("期限を入れたメモは、私がお知らせするね。");
		TapScreen(TutorialSystem.TutoState.Hair);
		Choose("黒");
		Says("黒だね。さっそく着替えてみる！");
		Says("クローゼットで着替えてくるね。");
		Arrives("Closet");
		Assert.Equal(TutorialSystem.TutoState.Closet, Save.TutorialState);
		// Choosing black unlocks clothes key 12010.
		Assert.True(Save.ProductData.HasItemUnlockKey(ProductInfo.Item.Contains.Clothes, 12010));
		Assert.DoesNotContain(Showing(), s => s.Contains("Exception"));
	}

	[Fact]
	public void TheTutorialResumesWhereItStoppedRebootsSeiAndEndsAtHomeAfterTheShop()
	{
		Boot();
		Save.OptionData.TextManual = false;
		// A mid-tutorial state is saved and restarted, and the tutorial scene resumes from it.
		Save.TutorialState = TutorialSystem.TutoState.ClosetAf;
		SingletonMono<SaveSystem>.Instance.Save();
		Restart();
		Assert.Equal("Tutorial", Scene);
		Says("どうかな？似合ってる？");
		TapScreen(TutorialSystem.TutoState.Error);
		Says("アップデートエラー……システムが……");
		Says("再起動します。");
		TapScreen(TutorialSystem.TutoState.Restart);
		Says("……再起動完了。あれ、私どうしてたんだろう。");
		TapScreen(TutorialSystem.TutoState.Tap1);
		Says("ん？");
		TapScreen(TutorialSystem.TutoState.Tap2);
		TapScreen(TutorialSystem.TutoState.Tap3);
		TapScreen(TutorialSystem.TutoState.Tap4);
		Says("ふふ、もう大丈夫みたい。");
		// The four taps leave the reaction limit at 4.
		Assert.Equal(4, Save.UserData.ReactionLimit);
		TapScreen(TutorialSystem.TutoState.Extention);
		Says("拡張パックが届いてるみたい。上のバーから入れてみて。");
		Talk.OnExtension();
		Says("拡張完了！これでもっといろいろできるよ。");
		Arrives("Game");
		Assert.Equal(TutorialSystem.TutoState.Shop, Save.TutorialState);
		Assert.Equal(1, Save.CharacterData.RelationLevel);
		// The tutorial still counts as running until the last talk at home.
		Assert.True(SingletonMono<TutorialSystem>.Instance.IsTutorial);

		// to the shop from the menu and back (its header's back button): the last talk at home ends the tutorial
		Tap("ショップ");
		Arrives("Shop");
		Click(Get<GameObject>(Object.FindObjectOfType<ShopHeader>(), "backObject"));
		Arrives("Game");
		Says("ショップ、見てくれた？これで説明はおしまい。これからよろしくね。");
		Assert.False(SingletonMono<TutorialSystem>.Instance.IsTutorial);
		Restart();
		Assert.Equal("Game", Scene);
		Assert.Equal(TutorialSystem.TutoState.End, Save.TutorialState);
	}

	[Fact]
	public void TheProfileIsSavedWithItsNameBirthdayAndJobAndAnEmptyNameIsRefused()
	{
		Boot();
		Save.TutorialState = TutorialSystem.TutoState.End;
		Load("UserMaking");
		var form = GameObject.Find("UserMaking");
		Type(form, "input", "ユウ");
		form.GetComponent<UserMakingScene>().OnDecide();
		Assert.True(form.GetComponentInChildren<UserInputWarning>().GetComponentsInChildren<TextMeshProUGUI>().Single().enabled);
		Assert.Equal("UserMaking", Scene);
		Assert.NotEqual("ユウ", Save.UserData.Name);

		Type(form, "inputFamilyName", "ほしのほしの");
		// The family name is cut to five characters, and the yen sign U+00A5 is saved as the
		// full-width ￥.
		Type(form, "input", "ユウ\u00a5");
		var birthday = form.GetComponentInChildren<UserInputBirthday>();
		var month = Get<VerticalScroll>(birthday, "birthdayMonth");
		var day = Get<VerticalScroll>(birthday, "birthdayDay");
		// Drum positions are zero-based: centre 1 gives month 2 and centre 13 gives day 14. Month
		// 2 shortens the day drum to 29.
		month.CenterContent = 1;
		birthday.OnInputBirthMonth(1);	// the month drum's change event
		day.CenterContent = 13;
		Player.Frame();
		Assert.Equal(29, day.MaxContentCount);
		form.GetComponentsInChildren<Toggle>().First(t => t.name == "job3").isOn = true;
		form.GetComponent<UserMakingScene>().OnDecide();
		Arrives("Game");

		Restart();
		Assert.Equal("ほしのほし", Save.UserData.FamilyName);
		Assert.Equal("ユウ￥", Save.UserData.Name);
		Assert.Equal(2, Save.UserData.BirthMonth);
		Assert.Equal(14, Save.UserData.BirthDay);
		Assert.Equal(3, Save.UserData.Job);
	}

	[Fact]
	public void AnExtraTutorialIsShownOnTheFirstVisitAfterTheTutorialOnly()
	{
		Home(12);
		Tap("アラーム");
		WaitLoaded();
		Assert.Contains(AlarmTip, Showing());
		Tap("OK");
		// The first visit marks the alarm tip as seen, so after a restart it stays away.
		Restart();
		Tap("アラーム");
		WaitLoaded();
		Assert.DoesNotContain(AlarmTip, Showing());
		Assert.True(SingletonMono<TutorialSystem>.Instance.ChekcTutorialEx(TutorialInfo.Ex.TutoEx.Alarm));
	}

	[Fact]
	public void TheLastTalkIsGivenAtTheNextStartWhenTheAppClosedBeforeIt()
	{
		Boot();
		Save.OptionData.TextManual = false;
		// State Last is saved, so the restart goes to Game, gives the final talk, and then ends
		// the tutorial.
		Save.TutorialState = TutorialSystem.TutoState.Last;
		SingletonMono<SaveSystem>.Instance.Save();
		Restart();
		Assert.Equal("Game", Scene);
		Says("ショップ、見てくれた？これで説明はおしまい。これからよろしくね。");
		Assert.Equal(TutorialSystem.TutoState.End, Save.TutorialState);
	}
}
