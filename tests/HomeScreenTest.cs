using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

/// <summary>
/// The home screen ("Game") with what its scene file holds beyond the stand-in's filling, and what the user does there:
/// talk, pick a talk choice, touch セイ.
/// </summary>
public abstract class HomeScreenTest : SceneTest
{
	/// <summary>
	/// Looked up by name on each call, so it is null while "Game" is not loaded.
	/// </summary>
	protected static GameObject Root { get { return GameObject.Find("Game"); } }
	/// <summary>
	/// Includes inactive children, so hidden parts are found too.
	/// </summary>
	protected static T Part<T>() where T : Component { return Root.GetComponentInChildren<T>(true); }

	/// <summary>Home at that time on Friday 11th, the tutorial done, the user named, today's high touch done or not.</summary>
	protected static void Home(int hour, bool highTouchDone = true, Action<GameObject> wire = null)
	{
		// Friday 11 December 2026, the month the Event helpers add days in.
		DateTimeEx.Now = new DateTime(2026, 12, 11, hour, 0, 0);
		Named(highTouchDone);
		Load("Game", root => wire?.Invoke(root));
	}

	/// <summary>Opens home.</summary>
	protected static void Home() { Load("Game"); }

	/// <summary>Booted, the tutorial done, the user named, today's high touch done or not.</summary>
	static void Named(bool highTouchDone)
	{
		Boot();
		Save.TutorialState = TutorialSystem.TutoState.End;
		Save.UserData.Name = "ユウ";
		// Left unset, today's high touch is still owed, which is what lets a morning home start in
		// WakeUp.
		if (highTouchDone) Save.UserData.HighTouchBonusTime = DateTimeEx.Now;
	}

	/// <summary>A user past the tutorial who was home earlier today (high touch taken), text going on by itself.</summary>
	protected static void User(Action<SaveData> change = null)
	{
		Named(true);
		// Logged in today. HomeTests moves this back to get the other greetings.
		Save.UserData.LastLoginTime = DateTimeEx.Now;
		Save.OptionData.TextManual = false;
		change?.Invoke(Save);
		// Saved, so a following Restart or plain Load starts from these values.
		SingletonMono<SaveSystem>.Instance.Save();
	}

	/// <summary>The line in the talk window.</summary>
	protected static string Says { get { return Part<TalkController>().GetComponentInChildren<TMPro.TextMeshProUGUI>(true).text; } }

	/// <summary>Waits until セイ says that (ten seconds at most).</summary>
	protected static void WaitSays(string text)
	{
		// On a timeout, the assert reports the line she actually says.
		Player.RunUntil(() => Says == text, 10f);
		Assert.Equal(text, Says);
	}

	/// <summary>Reads the line to its end, taps the talk window to go on, then lets a second pass.</summary>
	protected static void TapTalk()
	{
		Player.RunUntil(() => Part<TalkController>().LastFullShow);
		Part<TalkController>().OnSkip();
		Player.Run(1.5f);
	}

	/// <summary>Picks the talk choice with that label once it shows; the choices' closing animation ends.</summary>
	protected static void Choose(string label)
	{
		// The label is the failure message, naming the choice that never showed.
		Assert.True(Player.RunUntil(() => Showing().Contains(label), 20f), label);
		var items = UnityEngine.Object.FindObjectOfType<TalkChoice>().GetComponentsInChildren<TalkChoiceItem>(true);
		// Only items whose text is active count. Of equal labels, the last is clicked.
		items.Last(i => i.Text.gameObject.activeInHierarchy && i.Text.text == label).OnClick();
		// Put-away choices are ended at once instead of waiting out their animation.
		ChoicesClosed();
		Player.Frame();
	}

	/// <summary>The closing animation of the choices that were put away ends.</summary>
	protected static void ChoicesClosed()
	{
		foreach (var item in UnityEngine.Object.FindObjectOfType<TalkChoice>().GetComponentsInChildren<TalkChoiceItem>(true))
		{
			// "Enable" off marks an item being put away. OnEnd finishes its close.
			if (!item.GetComponentInChildren<Animator>(true).GetBool("Enable")) item.OnEnd();
		}
	}

	/// <summary>A gesture on a part of セイ (the hit object's name), as the scene's EventTrigger hands it on; then some seconds.</summary>
	protected static void Touch(Action<PointerEventData> gesture, string part, float seconds = 2f)
	{
		var at = new Vector2(300, 600);
		// The hit object is a new bare GameObject; only its name tells the part touched.
		gesture(new PointerEventData(null) { position = at, pressPosition = at, pointerPressRaycast = new RaycastResult { gameObject = new GameObject(part) } });
		Player.Run(seconds);
	}
}
