/*
 * Checks app-wide systems after Boot. These are the dialog system and its hold on the back key,
 * the error dialog for an exception thrown in Update, and the frame rates set by energy saving and
 * by the no-display mode. It also covers skin colours restored from the save, name tag
 * replacement, a back key blocked by a cover over the back button, and prefab scenes replacing one
 * another.
 */
using System;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class SystemTests : AppTest
{
	[Fact]
	public void ADialogShowsItsTextsAndCallsBackWithThePressedButtonAndBlocksTheBackKey()
	{
		Boot();
		int selected = -1;
		SingletonMono<DialogSystem>.Instance.Show(new[] { "削除", "本当によろしいですか？" }, new[] { "はい", "いいえ" }, v => selected = v);
		Assert.Contains("削除", Showing());
		Assert.Contains("本当によろしいですか？", Showing());
		Input.PressKey(KeyCode.Escape);
		// While the dialog shows, Escape is held back and GetEscapeDown reports false.
		Assert.False(InputSystem.GetEscapeDown());

		Tap("いいえ");
		// The callback gets the pressed button's index: "いいえ" is second, so 1.
		Assert.Equal(1, selected);
		Assert.False(SingletonMono<DialogSystem>.Instance.IsShowing);
		Assert.DoesNotContain("削除", Showing());
		Input.PressKey(KeyCode.Escape);
		Assert.True(InputSystem.GetEscapeDown());
	}

	class Broken : MonoBehaviour
	{
		/// <summary>
		/// Throws in every frame it updates, to trip the app's exception handling.
		/// </summary>
		void Update() { throw new InvalidOperationException("壊れた"); }
	}

	[Fact]
	public void AnExceptionShowsTheErrorDialogAndEndQuits()
	{
		Boot();
		var broken = new GameObject("broken").AddComponent<Broken>();
		Player.Frame();
		// It is removed after one frame, so later frames run without the throw.
		UnityEngine.Object.Destroy(broken.gameObject);
		Player.Frame();

		Assert.Contains("InvalidOperationException: 壊れた", Showing());
		Assert.Contains("続ける", Showing());
		Tap("終了");
		Assert.True(Application.QuitRequested);
	}

	[Fact]
	public void TheEnergyModeFollowsTheOptionAndTheDisplayGoesOffAndComesBack()
	{
		Boot();
		Assert.Equal(60, Application.targetFrameRate);
		Save.OptionData.EnergySaving = true;
		SingletonMono<SaveSystem>.Instance.Save();
		Restart();
		// The default is 60 fps; with energy saving saved and reloaded, it is 30.
		Assert.Equal(30, Application.targetFrameRate);

		var modes = SingletonMono<ProcessModeSystem>.Instance;
		modes.ChangeMode(ProcessModeSystem.Mode.NoDisplay);
		Player.Run(1f);
		// No-display mode drops to 1 fps and removes the main camera.
		Assert.Equal(1, Application.targetFrameRate);
		Assert.Null(Camera.main);

		modes.ChangeModeFromOption();
		Player.Run(1f);
		// Going back to the option's mode gives Low, with the camera and 30 fps.
		Assert.Equal(ProcessModeSystem.Mode.Low, modes.NowMode);
		Assert.NotNull(Camera.main);
		Assert.Equal(30, Application.targetFrameRate);
	}

	[Fact]
	public void ChangingTheSkinRecoloursTheScreenAndTheSavedSkinComesBackAfterARestart()
	{
		Boot();
		var main = new GameObject("label").AddComponent<SkinColor>();
		main.Change(SkinInfo.Types.Color.Main);
		Color standard = main.GetComponent<Graphic>().color;

		Singleton<SkinSystem>.Instance.ChangeSkin(20001);
		Assert.Equal(new Color(0.25f, 0.3f, 0.55f, 1f), main.GetComponent<Graphic>().color);
		Assert.NotEqual(standard, main.GetComponent<Graphic>().color);
		Singleton<SkinSystem>.Instance.ChangeSkin(99999);
		// The unknown id 99999 is ignored, and the current skin stays 20001.
		Assert.Equal(20001, Singleton<SkinSystem>.Instance.NowId);

		Save.UserData.SkinId = 20001;
		// The skin id is written to the save and saved explicitly, so Restart finds it.
		SingletonMono<SaveSystem>.Instance.Save();
		Restart();
		var again = new GameObject("label").AddComponent<SkinColor>();
		again.Change(SkinInfo.Types.Color.Main);
		Assert.Equal(new Color(0.25f, 0.3f, 0.55f, 1f), again.GetComponent<Graphic>().color);
	}

	[Fact]
	public void NameTagsAreReplacedWithTheUsersNames()
	{
		Boot();
		Save.UserData.Name = "ユウ";
		Save.UserData.FamilyName = "佐藤";
		Assert.Equal("佐藤ユウさん、おはよう", SingletonMono<LocalizeSystem>.Instance.ApplyTag("<family_name><name>さん、おはよう"));

		var go = new GameObject("text");
		go.SetActive(false);
		go.AddComponent<TextMeshProUGUI>().text = "<name>、いってらっしゃい";
		go.AddComponent<TagApplyer>();
		// The text and TagApplyer are added while the object is inactive; the tag is applied by
		// the time it becomes active.
		go.SetActive(true);
		Assert.Equal("ユウ、いってらっしゃい", go.GetComponent<TextMeshProUGUI>().text);
	}

	[Fact]
	public void EscapeOnTheBackButtonGoesBackUnlessItIsCovered()
	{
		Boot();
		Save.TutorialState = TutorialSystem.TutoState.End;
		Load("Game");
		Tap("アラーム");
		WaitLoaded();
		Tap("OK");
		// something drawn over the alarm screen's back button
		var cover = new GameObject("cover").AddComponent<Image>();
		// The cover sits at the back button's position, so BackKey starts no load.
		cover.transform.position = Get<GameObject>(UnityEngine.Object.FindObjectOfType<AlarmHeader>(), "backObject").transform.position;

		BackKey();
		Assert.False(SingletonMono<LoadSystem>.Instance.IsLoadingUI);

		UnityEngine.Object.Destroy(cover.gameObject);
		// Destroy takes effect at the end of the frame, so one frame passes before the back key is
		// tried again.
		Player.Frame();
		BackKey();
		WaitLoaded();
		Assert.Equal("Game", Scene);
	}

	[Fact]
	public void APrefabSceneIsDestroyedWhenAnotherTakesItsPlace()
	{
		Boot();
		foreach (var name in new[] { "Panel", "Panel2" })
		{
			SingletonMono<SceneSystem>.Instance.Load(SceneSystem.Type.PREFAB, name);
			WaitLoaded();
		}
		Assert.Equal("Panel2", Scene);
		// Loading Panel2 after Panel leaves only Panel2's clone in the scene.
		Assert.Null(GameObject.Find("Panel(Clone)"));
		Assert.NotNull(GameObject.Find("Panel2(Clone)"));
	}
}
