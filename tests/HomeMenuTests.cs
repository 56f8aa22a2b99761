/*
 * Covers three parts of home: the study bar's countdown and tap, the camera background switch, and
 * the menu labels that open other screens. Study sets the relation level and a study change time
 * some hours back, then taps past the opening line. ButtonOn reads the background button's
 * on-object by reflection. Popups collects the texts passed to the phone's PopupMessage call. The
 * camera tests fill WebCamTexture.devices and AndroidPhone.Answers to choose which branch
 * SwitchCameraMode takes.
 */
using System;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// H13 the study bar, H14 the camera background, H15 the home menu.
/// </summary>
public class HomeMenuTests : HomeScreenTest
{
	static void Study(int level, double hoursAgo)
	{
		Home(12, wire: _ => Save.CharacterData.RelationLevel = level);
		// Worked example: with Study(1, 1) one of the three hours has passed, so the bar shows
		// 02:00:01 and does not take taps.
		Save.UserData.StudyChangeTime = DateTimeEx.Now.AddHours(-hoursAgo);
		TapTalk();
	}

	[Fact]
	public void TheStudyBarCountsDownThreeHoursThenOpensStudyAfterItsTutorialTalk()
	{
		Study(1, 1);
		var bar = Part<StudyBar>();
		Assert.Contains("02:00:01", Showing());
		Assert.False(Get<Graphic>(bar, "rayreciever").raycastTarget);

		// Moving the clock two hours on ends the wait. The time text hides and the bar starts
		// taking raycasts.
		DateTimeEx.Now = DateTimeEx.Now.AddHours(2);
		Player.Frame();
		Assert.False(Get<TextMeshProUGUI>(bar, "timeText").enabled);
		Assert.True(Get<Graphic>(bar, "rayreciever").raycastTarget);
		// On the first tap, the tutorial line comes before Study opens, and the tutorial is then
		// marked as played.
		bar.OnClick();
		Assert.Equal("3時間ごとに一緒に勉強できるよ", Says);
		TapTalk();
		WaitLoaded();
		Assert.Equal("Study", Scene);
		Assert.True(SingletonMono<TutorialSystem>.Instance.ChekcTutorialEx(TutorialInfo.Ex.TutoEx.StudyBar));
		Assert.DoesNotContain("続ける", Showing());
	}

	[Fact]
	public void TheStudyBarIsHiddenBeforeLevelOneAndAfterItsTutorialOpensStudyAtOnce()
	{
		// At level 0 the bar stays hidden even though the four hours are over.
		Study(0, 4);
		Assert.False(Get<GameObject>(Part<StudyBar>(), "bar").activeSelf);

		Save.CharacterData.RelationLevel = 1;
		// With level 1 and the tutorial already played, a tap loads Study without the talk.
		SingletonMono<TutorialSystem>.Instance.PlayedTutorialEx(TutorialInfo.Ex.TutoEx.StudyBar);
		Player.Frame();
		Assert.True(Get<GameObject>(Part<StudyBar>(), "bar").activeSelf);
		Part<StudyBar>().OnClick();
		WaitLoaded();
		Assert.Equal("Study", Scene);
	}

	static bool ButtonOn { get { return Get<GameObject>(Get<MenuButtonItem>(Part<BG>(), "button"), "onObject").activeSelf; } }
	static string[] Popups { get { return AndroidPhone.Calls.Where(c => c.Method == "PopupMessage").Select(c => (string)c.Args[0]).ToArray(); } }

	[Fact]
	public void TheCameraBackgroundTurnsOnAndOffAndStaysOnOverAReturnHome()
	{
		// A back camera is listed before home loads, so the switch finds a device.
		WebCamTexture.devices = new[] { new WebCamDevice { name = "back" } };
		Home(12);
		var bg = Part<BG>();
		bg.SwitchCameraMode();
		Assert.True(bg.cameraBG.activeSelf);
		Assert.False(bg.originalBG.activeSelf);
		Assert.True(((WebCamTexture)bg.rawImage.texture).isPlaying);
		Assert.True(ButtonOn);
		// Its first frame come, the camera's 4:3 picture is cut to its middle square.
		Player.Frame();
		Assert.Equal(0.75f, bg.rawImage.uvRect.width);

		// Going to the calendar and back builds a new BG, and camera mode is still on and playing.
		Load("Calendar");
		Load("Game");
		bg = Part<BG>();
		Assert.True(bg.cameraBG.activeSelf);
		Assert.True(((WebCamTexture)bg.rawImage.texture).isPlaying);

		bg.SwitchCameraMode();
		Assert.False(bg.cameraBG.activeSelf);
		Assert.True(bg.originalBG.activeSelf);
		Assert.False(ButtonOn);
		Assert.DoesNotContain("続ける", Showing());
	}

	[Fact]
	public void WithoutACameraOrItsPermissionThePhoneSaysSoAndTheBackgroundStays()
	{
		Home(12);
		var bg = Part<BG>();
		bg.SwitchCameraMode();
		// With no devices listed there is exactly one popup, and the normal background stays.
		Assert.Equal(new[] { "カメラを認識できませんでした" }, Popups);
		Assert.True(bg.originalBG.activeSelf);
		Assert.False(bg.cameraBG.activeSelf);

		WebCamTexture.devices = new[] { new WebCamDevice { name = "back" } };
		// With a device but permission answered false, the last popup is the permission text and
		// the button stays off.
		AndroidPhone.Answers["CheckCameraPermission"] = a => false;
		bg.SwitchCameraMode();
		Assert.Equal("カメラへのアクセスが\n許可されていません", Popups.Last());
		Assert.True(bg.originalBG.activeSelf);
		Assert.False(ButtonOn);
	}

	[Fact]
	public void EachLabelOfTheMenuOpensItsScreenAndTheBackKeyOrButtonReturnsHome()
	{
		Home(12);
		// A fresh named user starts at Lv.0 on home.
		Assert.Contains("Lv.0", Showing());
		// A screen's first visit shows its tip, which the user closes.
		foreach (var (label, scene, tip) in new[] { ("アラーム", "AlarmSettings", true), ("カレンダー", "Calendar", true), ("メモ", "Memo", false), ("クローゼット", "Closet", true),
			("ショップ", "Shop", true), ("カメラ", "CameraMode", true), ("アルバム", "Album", false), ("オプション", "Option", false) })
		{
			Tap(label);
			WaitLoaded();
			Assert.Equal(scene, Scene);
			if (tip) Tap("OK");
			Assert.DoesNotContain("続ける", Showing());
			// the back button of the last, the back key of the others
			if (scene == "Option") Click(Get<GameObject>(UnityEngine.Object.FindObjectOfType<OptionScene>(), "backObject"));
			else BackKey();
			// Every label, whether left by the back key or the button, must return to Game before
			// the next one is tapped.
			WaitLoaded();
			Assert.Equal("Game", Scene);
		}
	}
}
