/*
 * Tests the Option scene, reached from home's menu. SceneFiles calls Wire on each load of that
 * scene to build the sounds and the listeners from sliders and toggles to ConfigPage. It also adds
 * one tab toggle per page in a shared group, the profile form and the back buttons. Every page
 * gets Slid, so a page that is slid out takes no raycasts. The tests check options saved across
 * Restart, the two-step reset of the character's relation level and personality, the opened links,
 * the license dialog, profile editing and the debug tilt slider.
 */
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Xunit;

public class OptionTests : HomeScreenTest
{

	// What the Option scene file holds: the settings page with its two sounds, its sliders and switches calling its
	// handlers (a switch also its sound), the about and developer pages, the three pages' tabs, the profile page with
	// its form, the back buttons' images, and every page off the screen while slid out.
	internal static void Wire(GameObject root)
	{
		var config = Add<ConfigPage>(root, "config");
		Set(config, "soundSe", new[] { Add<SoundSe>(root, "ok"), Add<SoundSe>(root, "cancel") });
		// Each slider's value change calls the matching ConfigPage handler with the new value.
		foreach (var (slider, handler) in new (string, UnityAction<float>)[] { ("bgmVolume", config.BGMOnValueChanged), ("seVolume", config.SEOnValueChanged), ("voiceVolume", config.VoiceOnValueChanged), ("textSpeed", config.TextOnValueChanged) })
		{
			Get<Slider>(config, slider).onValueChanged.AddListener(handler);
		}
		foreach (var toggle in new[] { "bgmCheck", "seCheck", "voiceCheck", "textManual", "energySaving", "vibration", "gyro" })
		{
			// Every toggle plays the config sound first. The six in the next loop then also get
			// their own handler, while textManual only plays the sound.
			Get<Toggle>(config, toggle).onValueChanged.AddListener(config.PlaySe);
		}
		foreach (var (toggle, handler) in new (string, UnityAction<bool>)[] { ("bgmCheck", config.BGMOnValueChanged), ("seCheck", config.SEOnValueChanged), ("voiceCheck", config.VoiceOnValueChanged),
			("energySaving", config.OnClickEnergySaving), ("vibration", config.OnClickVibration), ("gyro", config.OnClickGyro) })
		{
			Get<Toggle>(config, toggle).onValueChanged.AddListener(handler);
		}
		var aboutRect = Add<RectTransform>(root, "about");
		// AboutPage sits on its own RectTransform, which is also its tabTarget.
		var about = aboutRect.gameObject.AddComponent<AboutPage>();
		Set(about, "tabTarget", aboutRect);
		Set(about, "soundSe", new[] { Add<SoundSe>(root, "ok"), Add<SoundSe>(root, "cancel") });
		var development = Add<DevelopmentPage>(root, "development");
		Add<ItemPage>(root, "item");
		Add<DisplayText>(about.gameObject, "terms");
		var profile = Add<UserMaking>(root, "profile");
		// The profile page's inputSaves are the first-run profile form built on it.
		Set(profile, "inputSaves", FirstRunSceneFiles.ProfileForm(profile));
		// the tabs of the settings, about and developer pages: a switch each in one group, the settings' on
		var tabs = Add<ToggleGroup>(root, "tabs");
		foreach (var page in new OptionPage[] { config, about, development })
		{
			var tab = Add<OptionTab>(tabs.gameObject, "tab");
			Set(tab, "optionPage", page);
			var toggle = tab.gameObject.AddComponent<Toggle>();
			// Only the settings tab starts on; the shared group keeps one tab on at a time.
			toggle.isOn = page == config;
			toggle.group = tabs;
			toggle.onValueChanged.AddListener(tab.OnValueChanged);
		}
		var scene = root.GetComponent<OptionScene>();
		SceneFiles.Back(Get<GameObject>(scene, "backObject"), scene.OnChangeScene);
		// Inactive pages are included so each gets Slid. The config and profile pages get no back
		// button here; the item and BGM pages go back through their own OnBack, and the rest leave
		// the scene.
		foreach (var page in root.GetComponentsInChildren<OptionPage>(true))
		{
			page.gameObject.AddComponent<SceneFiles.Slid>();
			if (!(page is ConfigPage || page is UserMaking)) SceneFiles.Back(Get<GameObject>(page, "backObject"), page is ItemPage item ? item.OnBack : page is BGMPage bgm ? bgm.OnBack : scene.OnChangeScene);
		}
	}

	/// <summary>From home's menu.</summary>
	static ConfigPage OpenOptions()
	{
		Tap("オプション");
		WaitLoaded();
		return Object.FindObjectOfType<ConfigPage>();
	}

	/// <summary>Taps the tab of that page.</summary>
	static void Tab(OptionPage page)
	{
		// Finds the one tab whose optionPage is that page and turns its toggle on.
		Object.FindObjectsOfType<OptionTab>().Single(t => Get<OptionPage>(t, "optionPage") == page).GetComponent<Toggle>().isOn = true;
		Player.Frame();
	}

	static void Leave()
	{
		Click(Get<GameObject>(Object.FindObjectOfType<OptionScene>(), "backObject"));
		WaitLoaded();
		Assert.Equal("Game", Scene);
	}

	[Fact]
	public void EachOptionIsSavedOnLeavingAndCanBeSetBackToTheDefaults()
	{
		Home(12);
		var config = OpenOptions();
		Get<Slider>(config, "bgmVolume").value = 0.3f;
		Get<Toggle>(config, "seCheck").isOn = false;
		Get<Toggle>(config, "textManual").isOn = false;
		Get<Slider>(config, "textSpeed").value = 0.2f;
		Get<Toggle>(config, "vibration").isOn = false;
		Get<Toggle>(config, "gyro").isOn = false;
		// a switch takes effect at once
		Get<Toggle>(config, "energySaving").isOn = true;
		Player.Frame();
		Assert.Equal(30, Application.targetFrameRate);

		// the home BGM: the list of songs, a preview, the choice shown on return by the back key
		config.OnBGMEdit();
		// Only active BGM items are counted: three songs, with the first one on.
		var items = Object.FindObjectsOfType<BGMItem>().Where(i => i.gameObject.activeInHierarchy).ToArray();
		Assert.Equal(new[] { "チューリングの水族館", "おやすみ、また明日", "電気が落ちる日" }, items.Select(i => i.Param.name));
		Assert.True(items[0].IsOn);
		items[2].GetComponentInChildren<Toggle>().isOn = true;
		// Turning on the third item and clicking it plays its clip as a preview.
		items[2].OnClick(true);
		Assert.Contains(Object.FindObjectsOfType<AudioSource>(), a => a.isPlaying && a.clip != null && a.clip.name.Contains("Electricity_falling_day"));
		// The back key returns with the chosen song's name shown; after running 1 the scene is
		// still Option.
		BackKey();
		Assert.Contains("電気が落ちる日", Showing());
		Player.Run(1f);
		Assert.Equal("Option", Scene);
		Leave();

		Restart();
		var option = Save.OptionData;
		// After Restart the saved options hold BGMId 2, the slider values, the switches as set and
		// energy saving on.
		Assert.Equal((2, 0.3f, false, false, 0.2f, false, false, true), (option.BGMId, option.BGMVolume, option.SECheck, option.TextManual, option.TextSpeed, option.Vibration, option.Gyro, option.EnergySaving));

		config = OpenOptions();
		Assert.Equal(0.3f, Get<Slider>(config, "bgmVolume").value);
		// OnClickConfigInfo puts the controls back to the defaults, with bgmVolume at 0.87.
		// Leaving then saves options equal in JSON to a new OptionData.
		config.OnClickConfigInfo();
		Assert.Equal(0.87f, Get<Slider>(config, "bgmVolume").value);
		Leave();
		Assert.Equal(JsonUtility.ToJson(new OptionData()), JsonUtility.ToJson(Save.OptionData));
	}

	[Fact]
	public void SeiIsResetAfterTwoConfirmations()
	{
		Home(12);
		// Two level-ups and Personality 2 give a state that the reset visibly clears.
		Save.CharacterData.LevelUp();
		Save.CharacterData.LevelUp();
		Save.CharacterData.Personality = 2;
		var config = OpenOptions();
		config.OnClickSei_Init();
		Tap("初期化");
		Assert.Contains("<color=#ea4681>【最終通告】<br></color>", Showing());
		// Cancel at the final warning keeps the relation level at 2.
		Tap("キャンセル");
		Assert.Equal(2, Save.CharacterData.NowRelationLevel);

		config.OnClickSei_Init();
		// Confirming both steps loads home with relation level 1 and personality 0.
		Tap("初期化");
		Tap("初期化");
		WaitLoaded();
		Assert.Equal("Game", Scene);
		Assert.Equal((1, 0), (Save.CharacterData.NowRelationLevel, Save.CharacterData.Personality));
	}

	[Fact]
	public void TheAboutAndDeveloperPagesShowTheVersionAndOpenTheStoreAndTheLinks()
	{
		Home(12);
		OpenOptions();
		Assert.Contains("\nアプリバージョン:1.0.2", Showing());
		Object.FindObjectOfType<AboutPage>().OnClickReview();
		var development = Object.FindObjectOfType<DevelopmentPage>();
		development.OnClickHPUrl();
		development.OnClickTwitterUrl();
		development.OnClickLineUrl();
		development.OnClickHexaUrl();
		// a sub page of the about tab, back by the back key to the about page with its text scrolled back to the top
		var about = Object.FindObjectOfType<AboutPage>();
		Tab(about);
		about.OnClick();
		var item = Object.FindObjectOfType<ItemPage>();
		item.OnClick();
		var text = Get<RectTransform>(Object.FindObjectOfType<DisplayText>(), "content");
		// The text is scrolled down so the back key's return to the top can be seen.
		text.anchoredPosition = new Vector2(0f, 500f);
		BackKey();
		Assert.Equal(0f, text.anchoredPosition.y);
		Assert.True(Get<Animator>(about, "animator").GetBool("IsEnable"));
		Player.Run(1f);
		Assert.Equal("Option", Scene);
		// OpenedURLs records the five links in the order opened: the store review link, then the
		// developer page's four.
		Assert.Equal(new[] { "market://details?id=com.example.memoapp", "http://studio.example", "https://twitter.com/example_studio",
			"https://line.me/R/ti/p/%40LINE_ACCOUNT_ID", "http://developer.example/" }, Application.OpenedURLs);
		// the developer page's tab; its back key goes home
		Tab(development);
		// Leaving the about tab turns its animator's IsEnable off.
		Assert.False(Get<Animator>(about, "animator").GetBool("IsEnable"));
		BackKey();
		WaitLoaded();
		Assert.Equal("Game", Scene);
	}

	[Fact]
	public void TheTermsDialogAnswersYesNoOrTerms()
	{
		Boot();
		// The dialog's object gets an Animator first, since Show sets that animator's Enable flag.
		var dialog = new GameObject("license").AddComponent<Animator>().gameObject.AddComponent<LicenseDialog>();
		string answer = null;
		dialog.OnClickYes = () => answer = "yes";
		dialog.OnClickNo = () => answer = "no";
		dialog.OnClickTerms = () => answer = "terms";
		Player.Frame();
		dialog.Show(true);
		Assert.True(dialog.GetComponent<Animator>().GetBool("Enable"));
		// Each named button's click calls its own callback.
		foreach (var (button, expected) in new[] { ("DialogButtonYes", "yes"), ("DialogButtonNo", "no"), ("TermsButton", "terms") })
		{
			Get<Button>(dialog, button).onClick.Invoke();
			Assert.Equal(expected, answer);
		}
		dialog.Show(false);
		Assert.False(dialog.GetComponent<Animator>().GetBool("Enable"));
	}

	[Fact]
	public void TheProfileIsEditedFromTheOptionsAndAnEmptyNameKeepsThePageOpen()
	{
		Home(12);
		OpenOptions();
		var profile = Object.FindObjectOfType<UserMaking>();
		profile.OnClick();
		var name = profile.GetComponentsInChildren<TMP_InputField>().First(i => i.name == "input");
		// An empty name makes OnBack leave the profile page enabled.
		name.onEndEdit.Invoke("");
		profile.OnBack();
		Assert.True(Get<Animator>(profile, "animator").GetBool("IsEnable"));

		name.onEndEdit.Invoke("アオイ");
		profile.GetComponentsInChildren<TMP_InputField>().First(i => i.name == "inputFamilyName").onEndEdit.Invoke("星野");
		// With both names filled, OnBack closes the page, and the names survive Restart.
		profile.OnBack();
		Assert.False(Get<Animator>(profile, "animator").GetBool("IsEnable"));
		Restart();
		Assert.Equal(("星野", "アオイ"), (Save.UserData.FamilyName, Save.UserData.Name));
	}

	[Fact]
	public void TheDebugMenuSlidersSetTheTiltValues()
	{
		Boot();
		var menu = new GameObject("debug").AddComponent<DebugMenu>();
		// Moving the GyroXMax slider writes TiltPositionXOffset1 and updates the slider's label.
		menu.GyroXMax.value = 0.25f;
		Assert.Equal(0.25f, CharaStateNormalStaticValues.TiltPositionXOffset1);
		Assert.StartsWith("X ジャイロ左右移動量", menu.GyroXMaxText.text);
	}
}
