using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>
/// The home screen ("Game") with what its scene file holds beyond the stand-in's filling, and what the user does there.
/// </summary>
public abstract class HomeScreenTest : SceneTest
{
	protected static GameObject Root { get { return GameObject.Find("Game"); } }
	protected static T Part<T>() where T : Component { return Root.GetComponentInChildren<T>(true); }

	/// <summary>Home at that time on Friday 11th, the tutorial done, the user named, today's high touch done or not.</summary>
	protected static void Home(int hour, bool highTouchDone = true, Action<GameObject> wire = null)
	{
		DateTimeEx.Now = new DateTime(2026, 12, 11, hour, 0, 0);
		Boot();
		Save.TutorialState = TutorialSystem.TutoState.End;
		Save.UserData.Name = "ユウ";
		if (highTouchDone) Save.UserData.HighTouchBonusTime = DateTimeEx.Now;
		Load("Game", root => wire?.Invoke(root));
	}

	/// <summary>The line in the talk window.</summary>
	protected static string Says { get { return Part<TalkController>().GetComponentInChildren<TMPro.TextMeshProUGUI>(true).text; } }

	/// <summary>Reads the line to its end, taps the talk window to go on, then lets a second pass.</summary>
	protected static void TapTalk()
	{
		Player.RunUntil(() => Part<TalkController>().LastFullShow);
		Part<TalkController>().OnSkip();
		Player.Run(1.5f);
	}

	/// <summary>Picks the shown talk choice with that label; the choices' closing animation ends.</summary>
	protected static void Choose(string label)
	{
		var items = Part<TalkChoice>().GetComponentsInChildren<TalkChoiceItem>(true);
		items.Last(i => i.Text.gameObject.activeInHierarchy && i.Text.text == label).OnClick();
		ChoicesClosed();
		Player.Frame();
	}

	/// <summary>The closing animation of the choices that were put away ends.</summary>
	protected static void ChoicesClosed()
	{
		foreach (var item in Part<TalkChoice>().GetComponentsInChildren<TalkChoiceItem>(true))
		{
			if (!item.GetComponentInChildren<Animator>(true).GetBool("Enable")) item.OnEnd();
		}
	}
}
