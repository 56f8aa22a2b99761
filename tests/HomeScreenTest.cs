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

	/// <summary>Home at that time, the tutorial done, the user named; wire adds to the scene file's part.</summary>
	protected static void Home(int hour, Action<GameObject> wire = null)
	{
		DateTimeEx.Now = new DateTime(2026, 12, 11, hour, 0, 0);
		Boot();
		Save.TutorialState = TutorialSystem.TutoState.End;
		Save.UserData.Name = "ユウ";
		Load("Game", root => { Wire(root); wire?.Invoke(root); });
	}

	// The scene file's arrays: the touch effects on both hands.
	static void Wire(GameObject root)
	{
		var data = root.GetComponentInChildren<CharacterStateData>(true);
		foreach (var field in new[] { "tapEffect", "tapRemindEffect" })
		{
			Set(data, field, new[] { Add<ParticleSystem>(data.gameObject, field + "L"), Add<ParticleSystem>(data.gameObject, field + "R") });
		}
	}

	protected static void Set(object owner, string field, object value)
	{
		owner.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(owner, value);
	}

	/// <summary>The line in the talk window.</summary>
	protected static string Says { get { return Part<TalkController>().GetComponentInChildren<TMPro.TextMeshProUGUI>(true).text; } }

	/// <summary>Taps the talk window (to skip or go on), then lets a second pass.</summary>
	protected static void TapTalk()
	{
		Part<TalkController>().OnSkip();
		Player.Run(1.5f);
	}

	/// <summary>Picks the shown talk choice with that label.</summary>
	protected static void Choose(string label)
	{
		Part<TalkChoice>().GetComponentsInChildren<TalkChoiceItem>().Last(i => i.gameObject.activeInHierarchy && i.Text.text == label && i.Value != null).OnClick();
		Player.Frame();
	}
}
