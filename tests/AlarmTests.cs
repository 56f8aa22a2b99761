using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The alarm screen ("AlarmSettings"), ringing, situation alarms and reminders.
/// </summary>
public class AlarmTests : HomeScreenTest
{
	/// <summary>A part of the scene: its references filled, then what the scene file adds, then it wakes.</summary>
	static T Part<T>(GameObject root, Action<T> wire = null) where T : Component
	{
		var go = new GameObject(typeof(T).Name);
		// Inactive first, so AddComponent only fills the part's references; wire can then set its
		// own before the SetActive(true) below runs Awake.
		go.SetActive(false);
		go.transform.SetParent(root.transform, false);
		var part = go.AddComponent<T>();
		wire?.Invoke(part);
		go.SetActive(true);
		return part;
	}

	static Toggle[] Toggles(GameObject parent, string name, int count, bool radio)
	{
		// Radio toggles share one group, so only one is on at a time; the others get no group and
		// switch on their own.
		var group = radio ? Add<ToggleGroup>(parent, name + "Group") : null;
		return Enumerable.Range(0, count).Select(i => { var t = Add<Toggle>(parent, name + i); t.group = group; return t; }).ToArray();
	}

	// Unity copies a prefab with the listeners on its own controls, retargeted to the copy; the stand-in's copy drops
	// them. This part, held by the item prefabs, is copied with them and wires each copy as it wakes (GetComponents:
	// a stand-in object's GetComponent would make the item it lacks).
	class ItemEvents : MonoBehaviour
	{
		void Awake()
		{
			foreach (var sound in GetComponents<AlarmSoundItem>()) Get<Toggle>(sound, "toggle").onValueChanged.AddListener(sound.OnClick);
			foreach (var situation in GetComponents<SituationAlarmItem>())
			{
				GetComponent<Button>().onClick.AddListener(situation.OnClick);
				Get<Toggle>(situation, "enable").onValueChanged.AddListener(situation.OnToggle);
				Get<Button>(situation, "checkBox").onClick.AddListener(situation.OnClickCheckBox);
			}
		}
	}

	// What the scene file holds: the page controller on the root with its four pages and two tabs, the pages' lists
	// (week days, categories, sounds), the drums' sizes, the toggles' and the volume slider's events, the pages' buttons,
	// the item prefabs' (a sound's toggle, a situation's button, switch and check box) and the header's back button (to
	// the controller's back).
	internal static void Wire(GameObject root)
	{
		var controller = root.AddComponent<AlarmPageController>();
		var sound = Part<AlarmSoundPage>(root, p =>
		{
			// Each copy of the item prefab takes its ItemEvents along, which hooks up that copy's
			// controls as it wakes.
			Get<AlarmSoundItem>(p, "itemPrefab").gameObject.AddComponent<ItemEvents>();
			Get<Slider>(p, "volumeSlider").onValueChanged.AddListener(p.OnVolumeChanged);
		});
		var wake = Part<WakeUpAlarmSettings>(root, p =>
		{
			var week = Toggles(p.gameObject, "week", 7, false);
			foreach (var t in week)
			{
				// o is declared inside the loop, so each listener reports its own day's
				// ToggleObject.
				var o = t.gameObject.AddComponent<ToggleObject>();
				t.onValueChanged.AddListener(v => p.OnAlarmDayChanged(o));
			}
			Set(p, "week", week);
			Set(p, "soundSe", new[] { Add<SoundSe>(p.gameObject, "on"), Add<SoundSe>(p.gameObject, "off") });
			var total = Get<Toggle>(p, "alarmTotal");
			// Both toggles share one new group, so turning one on turns the other off.
			total.group = Get<Toggle>(p, "alarmTotalOff").group = Add<ToggleGroup>(p.gameObject, "totalGroup");
			total.onValueChanged.AddListener(v => p.OnAlarmTotalChanged());
			Get<Toggle>(p, "sleepBGM").onValueChanged.AddListener(v => p.OnSleepBgmChange());
			Get<VerticalScroll>(p, "minuteScroll").MaxContentCount = 60;
			Get<VerticalScroll>(p, "scheduleMinuteScroll").MaxContentCount = 60;
		});
		var info = Part<SituationAlarmSettingsPage>(root, p =>
		{
			Set(p, "situation", Toggles(p.gameObject, "category", 6, true));
			// One text per category index: index 1 gives "終電時刻を設定", as A3 checks.
			Set(p, "timeSettingText", new[] { "出発", "終電", "終了", "起床", "終了", "時刻" }.Select(s => s + "時刻を設定").ToArray());
			Set(p, "hour", Drum(p.gameObject, "hour", 24));
			Set(p, "minute", Drum(p.gameObject, "minute", 60));
		});
		var list = Part<SituationAlarmPage>(root, p =>
		{
			var item = Get<SituationAlarmItem>(p, "itemPrefab");
			item.gameObject.AddComponent<Button>();
			item.gameObject.AddComponent<ItemEvents>();
			Add<Image>(item.transform.Find("checkBox").gameObject, "Image").gameObject.SetActive(false);
		});
		Add<Button>(wake.gameObject, "soundButton").onClick.AddListener(wake.OnSoundEdit);
		Add<Button>(wake.gameObject, "saveButton").onClick.AddListener(wake.OnSave);
		Add<Button>(info.gameObject, "soundButton").onClick.AddListener(info.OnSoundEdit);
		Add<Button>(info.gameObject, "decideButton").onClick.AddListener(info.OnDecide);
		Add<Button>(list.gameObject, "deleteModeButton").onClick.AddListener(list.OnDeleteMode);
		foreach (var (button, onClick) in new (GameObject, UnityAction)[] { (Get<GameObject>(info, "deleteButon"), info.OnDelete), (Get<GameObject>(list, "addButton"), list.OnAdd), (Get<GameObject>(list, "deleteButton"), list.OnDelete) })
		{
			button.AddComponent<Button>().onClick.AddListener(onClick);
		}
		// The order is the PageType order: A2 reads the index of NowPage as a PageType, with Sound
		// fourth.
		Set(controller, "pages", new Page[] { wake, list, info, sound });
		// Set before the AlarmTab listeners below exist, so no AlarmTab hears this change.
		controller.tab1Toggle.isOn = true;
		foreach (var tab in new[] { controller.tab1Toggle, controller.tab2Toggle })
		{
			var alarmTab = Part<AlarmTab>(root, t => { Set(t, "toggle", tab); Set(t, "page", tab == controller.tab1Toggle ? AlarmPageController.PageType.WakeUp : AlarmPageController.PageType.SituList); });
			tab.onValueChanged.AddListener(alarmTab.OnValueChanged);
			// The first pass gives tab 1 a new group; the second puts tab 2 into that same group.
			tab.group = controller.tab1Toggle.group ?? Add<ToggleGroup>(root, "tabs");
		}
		var header = Add<AlarmHeader>(root, "header");
		// The back button calls the header's OnBack, whose onBack event then goes on to the
		// controller.
		SceneFiles.Back(Get<GameObject>(header, "backObject"), header.OnBack);
		Get<UnityEvent>(header, "onBack").AddListener(controller.OnBack);
	}

	static AlarmPageController Controller { get { return GameObject.Find("AlarmSettings").GetComponent<AlarmPageController>(); } }
	static T Page<T>() where T : Page { return GameObject.Find("AlarmSettings").GetComponentInChildren<T>(); }

	/// <summary>アラーム in the home menu: the alarm screen opens with no error.</summary>
	static void TapAlarm()
	{
		Tap("アラーム");
		WaitLoaded();
		Assert.Equal("AlarmSettings", Scene);
		Assert.DoesNotContain("続ける", Showing());
	}

	/// <summary>Home at that hour, then the alarm screen from its menu, its first-visit tip closed.</summary>
	static void OpenAlarm(int hour = 12)
	{
		Home(hour);
		TapAlarm();
		Tap("OK");
	}

	/// <summary>The alarms the phone holds now: "id y/M/d H:m" of each SetAlarm after the last clearing.</summary>
	static List<string> PhoneAlarms()
	{
		var calls = AndroidPhone.Calls;
		int from = calls.FindLastIndex(c => c.Method == "CancelAlarm");
		// With no CancelAlarm, FindLastIndex gives -1 and every call counts. Args 0 to 5 are year,
		// month, day, hour, minute and id, as in "1 2026/12/14 6:30".
		return calls.Skip(from + 1).Where(c => c.Method == "SetAlarm").Select(c => $"{c.Args[5]} {c.Args[0]}/{c.Args[1]}/{c.Args[2]} {c.Args[3]}:{c.Args[4]:D2}").ToList();
	}

	[Fact]
	public void A1_TheWakeUpAlarmIsSavedAndScheduledOnThePhone()
	{
		OpenAlarm();
		var page = Page<WakeUpAlarmSettings>();
		Get<VerticalScroll>(page, "hourScroll").CenterContent = 6;
		Get<VerticalScroll>(page, "minuteScroll").CenterContent = 30;
		Get<Toggle[]>(page, "week")[6].isOn = true;	// Saturday
		Get<Toggle>(page, "snooze").isOn = true;
		Player.Frame();
		Press(page, "saveButton");

		var settings = Save.AlarmSettings;
		Assert.Equal(6, settings.AlarmHour);
		Assert.Equal(30, settings.AlarmMinute);
		Assert.True(settings.Snooze);
		// 0x7E sets bits 1 to 6, the day indexes Monday (1) to Saturday (6); Sunday's bit 0 stays
		// clear.
		Assert.Equal(0x7E, settings.AlarmWeek);
		Assert.Contains("設定を保存しました", Showing());
		// Each day's id is its index, dated that day's next date from Friday 12/11: Saturday 12/12
		// comes before Monday 12/14.
		Assert.Equal(new[] { "1 2026/12/14 6:30", "2 2026/12/15 6:30", "3 2026/12/16 6:30", "4 2026/12/17 6:30", "5 2026/12/18 6:30", "6 2026/12/12 6:30" }, PhoneAlarms());
	}

	static int PhoneCalls(string method) { return AndroidPhone.CallsTo(method).Count; }

	/// <summary>Taps that button of the page.</summary>
	static void Press(Component page, string button) { Click(page.transform.Find(button).gameObject); }

	/// <summary>On the sound page the user taps that sound and sets the volume, each previewed, then goes back with them.</summary>
	static void PickSound(string name, float volume)
	{
		int plays = PhoneCalls("Play");
		Get<Toggle>(UnityEngine.Object.FindObjectsOfType<AlarmSoundItem>().Single(i => i.Param.name == name), "toggle").isOn = true;
		Get<Slider>(Page<AlarmSoundPage>(), "volumeSlider").value = volume;
		// The tap and the volume change each play a preview.
		Assert.Equal(plays + 2, PhoneCalls("Play"));
		BackKey();
	}

	[Fact]
	public void A2_AnAlarmSoundIsPreviewedChosenWithItsVolumeAndSaved()
	{
		OpenAlarm();
		var page = Page<WakeUpAlarmSettings>();
		var soundText = Get<TextMeshProUGUI>(page, "soundText");
		Assert.Equal("セイの目覚まし", soundText.text);
		Press(page, "soundButton");
		Assert.Equal(AlarmPageController.PageType.Sound, (AlarmPageController.PageType)Array.IndexOf(Get<Page[]>(Controller, "pages"), Controller.NowPage));
		Assert.Contains("電子音", Showing());

		PickSound("ベル", 0.8f);	// back from the list keeps the choice
		Assert.True(PhoneCalls("Stop") >= 1);
		Assert.Same(page, Controller.NowPage);
		Assert.Equal("ベル", soundText.text);
		// Still the old sound: only the save button writes it, and after the restart it reads 1 at
		// 0.8.
		Assert.Equal(0, Save.AlarmSettings.SoundId);

		Press(page, "saveButton");
		Restart();
		Assert.Equal((1, 0.8f), (Save.AlarmSettings.SoundId, Save.AlarmSettings.Volume));
	}

	/// <summary>The notifications the phone holds now: "id H:mm text" of each SetNotification after the last clearing.</summary>
	static List<string> PhoneNotifications()
	{
		var calls = AndroidPhone.Calls;
		int from = calls.FindLastIndex(c => c.Method == "CancelNotification");
		// Args 0, 6, 7 and 2 are the id, hour, minute and text.
		return calls.Skip(from + 1).Where(c => c.Method == "SetNotification").Select(c => $"{c.Args[0]} {c.Args[6]}:{c.Args[7]:D2} {c.Args[2]}").ToList();
	}

	static SituationAlarmItem Item(int index)
	{
		// Items without AlarmInfo are skipped, so the index counts only the ones that hold an
		// alarm.
		return UnityEngine.Object.FindObjectsOfType<SituationAlarmItem>().Where(i => i.AlarmInfo != null).ElementAt(index);
	}

	static void Toggle(SituationAlarmItem item, bool on)
	{
		Get<Toggle>(item, "enable").isOn = on;
		Player.Frame();
		Player.Frame();
	}

	[Fact]
	public void A3_ASituationAlarmIsAddedEditedAndSwitchedAndItsNotificationScheduled()
	{
		// the concierge's 特定の状況でアラーム opens the list
		Home(12, wire: _ => Save.CharacterData.NowRelationLevel = 2);
		Part<ConciergeManager>().StartupConcierge(true);
		Player.Frame();
		Choose("アラーム");
		Choose("特定の状況でアラーム");
		TapTalk();
		WaitLoaded();
		Assert.DoesNotContain("続ける", Showing());
		Tap("OK");	// the first-visit tip
		Assert.Same(Page<SituationAlarmPage>(), Controller.NowPage);
		Assert.Contains("お出かけ", Showing());
		Assert.Contains("勉強", Showing());

		Press(Page<SituationAlarmPage>(), "addButton");
		var info = Page<SituationAlarmSettingsPage>();
		Assert.Same(info, Controller.NowPage);
		Get<Toggle[]>(info, "situation")[1].isOn = true;	// 終電
		Assert.Equal("終電時刻を設定", Get<TextMeshProUGUI>(info, "informationText").text);
		Get<VerticalScroll>(info, "hour").CenterContent = 23;
		Get<VerticalScroll>(info, "minute").CenterContent = 15;
		Press(info, "soundButton");
		PickSound("電子音", 0.3f);
		Press(info, "decideButton");
		Tap("OK");
		Assert.Same(Page<SituationAlarmPage>(), Controller.NowPage);
		// Added after the two alarms already there, it is the third.
		var added = Save.AlarmSettings.Situation[2];
		Assert.True(added.Enable);
		Assert.Equal((AlarmSettings.SituCategory.LastTrain, 2, 0.3f), (added.Category, added.SoundId, added.Volume));
		// A situation's id is 10 plus its index in the list, so the third is 12.
		Assert.Equal(new[] { "12 23:15 「終電」に間に合うための出発時間になりました" }, PhoneNotifications());

		// the user switches on "お出かけ", then moves "終電" to 23:40
		Toggle(Item(0), true);
		Assert.Equal(new[] { "10 0:00 「お出かけ」の時間になりました", "12 23:15 「終電」に間に合うための出発時間になりました" }, PhoneNotifications());
		Click(Item(2).gameObject);
		Assert.Same(info, Controller.NowPage);
		Assert.False(info.IsSave());
		Get<VerticalScroll>(info, "minute").CenterContent = 40;
		Player.Frame();
		Assert.True(info.IsSave());
		Press(info, "decideButton");
		Tap("OK");
		Assert.Equal(40, added.Minute);
		Assert.Contains("12 23:40 「終電」に間に合うための出発時間になりました", PhoneNotifications());
		Assert.Contains("40", Showing());
	}

	[Fact]
	public void SituationAlarmsAreDeletedOneOrSeveralAfterAskingAndTheListStopsAtTwelve()
	{
		OpenAlarm();
		foreach (var category in new[] { AlarmSettings.SituCategory.Task, AlarmSettings.SituCategory.Nap })
			Save.AlarmSettings.Situation.Add(new AlarmSettings.SituationAlarm(category) { Hour = 18, Enable = true });
		Controller.tab2Toggle.isOn = true;
		var list = Page<SituationAlarmPage>();
		Click(Item(3).gameObject);
		Player.Frame();
		BackKey();	// back from the detail goes to the list
		Assert.Same(list, Controller.NowPage);

		Click(Item(3).gameObject);
		Press(Page<SituationAlarmSettingsPage>(), "deleteButon");
		Tap("いいえ");
		Assert.Equal(4, Save.AlarmSettings.Situation.Count);
		Press(Page<SituationAlarmSettingsPage>(), "deleteButon");
		Tap("はい");
		Assert.Contains("アラームを削除しました", Showing());
		Tap("OK");
		Assert.Same(list, Controller.NowPage);
		// Only Task is on, third in the list, so its id is 12.
		Assert.Equal(new[] { "12 18:00 「タスク」終了の時間になりました" }, PhoneNotifications());

		// several at once: check boxes on the first two
		Press(list, "deleteModeButton");
		foreach (var item in new[] { Item(0), Item(1) }) Click(Get<Button>(item, "checkBox").gameObject);
		Press(list, "deleteButton");
		Tap("はい");
		Assert.Equal(AlarmSettings.SituCategory.Task, Save.AlarmSettings.Situation.Single().Category);
		// With the first two gone Task is first, so its id is now 10.
		Assert.Equal(new[] { "10 18:00 「タスク」終了の時間になりました" }, PhoneNotifications());
		Assert.DoesNotContain("勉強", Showing());

		// the phone clears ids 10..21 only: no more than twelve
		while (Save.AlarmSettings.Situation.Count < AlarmSettings.SituationMaxCount)
			Save.AlarmSettings.Situation.Add(new AlarmSettings.SituationAlarm(AlarmSettings.SituCategory.Free));
		// Leaving the list and coming back shows it with the twelve added straight to the save.
		Controller.tab1Toggle.isOn = true;
		Controller.tab2Toggle.isOn = true;
		Assert.False(Get<GameObject>(list, "addButton").activeSelf);
	}

	/// <summary>The app starts on home at that time (the tutorial and that day's high touch done, the user named, snooze on);
	/// with launchAlarm the phone has an activity that was started by that alarm.</summary>
	static void Home(DateTime now, int? launchAlarm = null, Action prepare = null)
	{
		Player.Reset();
		DateTimeEx.Now = now;
		Boot();
		prepare?.Invoke();
		Save.TutorialState = TutorialSystem.TutoState.End;
		Save.UserData.Name = "ユウ";
		Save.UserData.HighTouchBonusTime = now;
		Save.AlarmSettings.Snooze = true;
		SingletonMono<SaveSystem>.Instance.Save();
		// A second start reads the save written above, as a relaunch would.
		Player.Reset();
		// Set again: Player.Reset puts the app's static fields back to their first values.
		DateTimeEx.Now = now;
		if (launchAlarm.HasValue)
		{
			AndroidPhone.Answers["currentActivity"] = a => new AndroidJavaObject("com.unity3d.player.UnityPlayerActivity");
			AndroidPhone.Answers["GetLaunchAlarmId"] = a => launchAlarm.Value;
		}
		ModelArt();
		Player.Boot();
		WaitLoaded();
	}

	static void At(int hour, int minute, int day = 11)
	{
		DateTimeEx.Now = new DateTime(2026, 12, day, hour, minute, 0);
		// One second of frames, 30 at the default step, lets the app see the new time.
		Player.Run(1f);
	}

	[Fact]
	public void A4_AtTheAlarmTimeSeiWakesTheUserWhoSnoozesFiveMinutesThenGetsUp()
	{
		Home(new DateTime(2026, 12, 10, 23, 30, 0));
		UnityEngine.Object.FindObjectOfType<AlarmBar>().OnPress();	// good night
		Assert.Equal(GameScene.State.WaitAlarm, UnityEngine.Object.FindObjectOfType<GameScene>().GetState);
		At(6, 59);
		// A minute early, nothing rings yet.
		Assert.Equal(0, PhoneCalls("Play"));

		At(7, 0);
		Assert.Contains("ユウ、朝だよ！起きて！", Showing());
		Assert.Equal(1, PhoneCalls("Play"));
		Choose("もう少し");
		Assert.Equal(1, PhoneCalls("Stop"));
		// Snoozed five minutes from 7:00, it stays quiet at 7:04 and rings again at 7:05.
		At(7, 4);
		Assert.Equal(1, PhoneCalls("Play"));
		At(7, 5);
		Assert.Equal(2, PhoneCalls("Play"));
		Choose("起きる");
		Assert.Equal(2, PhoneCalls("Stop"));
		Assert.Contains("おはよう、ユウ！ハイタッチしよう", Showing());
		// After getting up on Friday, the next alarm is Monday 12/14, with Saturday off.
		Assert.Equal(new[] { "Mon.", "12/14" }, new[] { "Mon.", "12/14" }.Intersect(Showing()));
	}

	[Fact]
	public void AnAlarmDueElsewhereShowsADialogAndOneThatLaunchedTheAppRingsOnHome()
	{
		OpenAlarm(6);
		At(7, 0);
		Assert.Contains("起床の時間になりました\n\nセイが呼んでいます。", Showing());
		Assert.Equal(1, PhoneCalls("Play"));
		Tap("OK");
		Assert.Equal(1, PhoneCalls("Stop"));

		// Id 5 is Friday's alarm, and 12/11 is a Friday.
		Home(new DateTime(2026, 12, 11, 7, 0, 0), 5);
		Assert.Equal(GameScene.State.Alarm, UnityEngine.Object.FindObjectOfType<GameScene>().GetState);
		Assert.Contains("ユウ、朝だよ！起きて！", Showing());
		Assert.Equal(1, PhoneCalls("Play"));
	}

	[Fact]
	public void AnAlarmReachedAcrossMidnightRingsForItsOwnDay()
	{
		OpenAlarm(23);	// Friday; Saturday is off
		var page = Page<WakeUpAlarmSettings>();
		Get<VerticalScroll>(page, "hourScroll").CenterContent = 23;
		Get<VerticalScroll>(page, "minuteScroll").CenterContent = 55;
		Player.Frame();
		Press(page, "saveButton");
		Tap("OK");
		At(23, 54);
		// Saturday's alarm is off, yet the one due Friday at 23:55 still rings after midnight.
		At(0, 1, 12);
		Assert.Contains("起床の時間になりました\n\nセイが呼んでいます。", Showing());
		Assert.Equal(1, PhoneCalls("Play"));
	}

	[Fact]
	public void A5_SeiRemindsBeforeASituationAlarmAndWhenItIsDueADialogRingsAndSheSaysIt()
	{
		Home(new DateTime(2026, 12, 11, 23, 0, 0), null, () => Save.AlarmSettings.Situation[1].Enable = true);	// 勉強 at 0:00
		var bar = UnityEngine.Object.FindObjectOfType<AlarmBar>();
		bar.OnPress();	// good night, then up again
		bar.OnPress();
		// Reminders come 30 and 10 minutes before 勉強 is due at 0:00.
		At(23, 30);
		Assert.Contains("勉強終了まで", Showing());
		Assert.Contains("30", Showing());
		Assert.Contains("あと30分だよ", Showing());
		TapTalk();
		At(23, 50);
		Assert.Contains("あと10分だよ", Showing());
		TapTalk();

		At(0, 0, 12);
		Assert.Contains("「勉強」の\n終了時間になりました", Showing());
		Assert.DoesNotContain("勉強終了まで", Showing());
		Assert.Equal(1, PhoneCalls("Play"));
		Tap("OK");
		Assert.Equal(1, PhoneCalls("Stop"));
		// A second after the dialog closes, Sei says it.
		Player.Run(1f);
		Assert.Contains("勉強の時間だよ", Showing());
	}

	/// <summary>The header's back button, or the back key, goes home.</summary>
	static void BackHome(bool key = false)
	{
		if (key) BackKey();
		else Click(Get<GameObject>(UnityEngine.Object.FindObjectOfType<AlarmHeader>(), "backObject"));
		WaitLoaded();
		Assert.Equal("Game", Scene);
	}

	[Fact]
	public void A6_HomeShowsTheNextWakeUpAlarmAsSaved()
	{
		Home(12);
		// From Friday noon with Saturday off, the next alarm is Monday 12/14 at 7:00.
		Assert.Equal(new[] { "Mon.", "12/14", "07", "00" }, Showing().SkipWhile(t => t != "Mon.").Take(4));

		TapAlarm();
		Tap("OK");
		var page = Page<WakeUpAlarmSettings>();
		Get<VerticalScroll>(page, "hourScroll").CenterContent = 6;
		Get<VerticalScroll>(page, "minuteScroll").CenterContent = 30;
		Get<Toggle[]>(page, "week")[6].isOn = true;
		Player.Frame();
		Press(page, "saveButton");
		Tap("OK");
		BackHome();
		// Saturday switched on at 6:30 comes first, on the next day, 12/12.
		Assert.Equal(new[] { "Sat.", "12/12", "06", "30" }, Showing().SkipWhile(t => t != "Sat.").Take(4));
	}

	[Fact]
	public void AllDaysOffSwitchesTheAlarmOffKeepingTheLastDayForWhenItIsSwitchedBackOn()
	{
		OpenAlarm();
		var week = Get<Toggle[]>(Page<WakeUpAlarmSettings>(), "week");
		// With Monday to Friday off, the alarm switches itself off.
		for (int day = 1; day <= 5; day++) week[day].isOn = false;
		Assert.False(Get<Toggle>(Page<WakeUpAlarmSettings>(), "alarmTotal").isOn);
		Press(Page<WakeUpAlarmSettings>(), "saveButton");
		Tap("OK");
		Assert.False(Save.AlarmSettings.AlarmTotal);
		Assert.Equal((int)AlarmSettings.Week.Friday, Save.AlarmSettings.AlarmWeek);
		Assert.Empty(PhoneAlarms());
		BackHome(true);
		Assert.DoesNotContain("Mon.", Showing());

		// opened again with the alarm saved off: nothing has changed, and switching it on brings Friday back
		TapAlarm();
		Assert.False(Page<WakeUpAlarmSettings>().IsSave());
		Get<Toggle>(Page<WakeUpAlarmSettings>(), "alarmTotal").isOn = true;
		Assert.True(Get<Toggle[]>(Page<WakeUpAlarmSettings>(), "week")[5].isOn);
		Get<VerticalScroll>(Page<WakeUpAlarmSettings>(), "hourScroll").CenterContent = 8;
		Player.Frame();
		BackKey();
		// Leaving with an unsaved change asks first; いいえ stays on the page.
		Assert.Contains("設定が変更されています<br>保存せずに画面を移動しますか？", Showing());
		Tap("いいえ");
		Press(Page<WakeUpAlarmSettings>(), "saveButton");
		// Friday 12/11 at 8:00 has passed by noon, so the next one is 12/18.
		Assert.Equal(new[] { "5 2026/12/18 8:00" }, PhoneAlarms());
	}
}
