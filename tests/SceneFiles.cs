using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// What the scene files would hold beyond what the stand-in fills (arrays, a second object of a kind, event wiring):
/// supplied for every load of these scenes, however the app gets there.
/// </summary>
static class SceneFiles
{
	/// <summary>
	/// Keyed by scene name; a scene not listed here loads as it is.
	/// </summary>
	static readonly Dictionary<string, Action<GameObject>> Wiring = new Dictionary<string, Action<GameObject>>
	{
		{ "Game", Home },
		{ "Tutorial", FirstRunSceneFiles.Tutorial },
		{ "UserMaking", FirstRunSceneFiles.UserMaking },
		{ "AlarmSettings", AlarmTests.Wire },
		{ "Calendar", CalendarSceneTests.Wire },
		{ "Memo", MemoSceneTests.Wire },
		{ "Closet", ClosetTests.Wire },
		{ "Shop", ShopTests.Wire },
		{ "Option", OptionTests.Wire },
		{ "Study", StudyTests.Wire },
		{ "CameraMode", CameraTests.Wire },
		{ "Album", AlbumTests.Wire },
		{ "Reminiscence", AlbumTests.Reminiscence },
	};

	// Home: the touch effects' arrays, the choice items' label and button inside their animated part, the events between
	// the alarm bar, the alarm, its notification, the relation gauge and the character, the reward dialog closed, the
	// part of セイ that a finger pulls (her front hair) and the centre her eyes turn from (her face).
	static void Home(GameObject root)
	{
		foreach (var item in root.GetComponentsInChildren<TalkChoiceItem>(true))
		{
			// The label and button move under the animated child so they move with it. Passing
			// false keeps their local layout.
			var animated = item.GetComponentInChildren<Animator>(true).transform;
			item.Text.transform.SetParent(animated, false);
			item.Button.transform.SetParent(animated, false);
		}
		var data = root.GetComponentInChildren<CharacterStateData>(true);
		foreach (var field in new[] { "tapEffect", "tapRemindEffect" })
		{
			// One system per side, L then R.
			AppTest.Set(data, field, new[] { AppTest.Add<ParticleSystem>(data.gameObject, field + "L"), AppTest.Add<ParticleSystem>(data.gameObject, field + "R") });
		}
		var reaction = root.GetComponentInChildren<CharaReaction>(true);
		AppTest.Set(reaction, "tapEffects", new[] { 0, 1, 2, 3 }.Select(i => AppTest.Add<ParticleSystem>(reaction.gameObject, "tap" + i)).ToArray());
		var alarm = root.GetComponentInChildren<Alarm>(true);
		var character = root.GetComponentInChildren<Character>(true);
		AppTest.Get<UnityEvent>(root.GetComponentInChildren<AlarmBar>(true), "onPress").AddListener(alarm.OnPress);
		AppTest.Get<Alarm.AlarmEvent>(alarm, "onAlarm").AddListener(root.GetComponentInChildren<AlarmNotification>(true).OnAlarm);
		AppTest.Get<UnityEvent>(root.GetComponentInChildren<RelationManager>(true), "onEvolution").AddListener(character.OnEvolution);
		root.GetComponentInChildren<RewardDialog>(true).dialogObject.SetActive(false);
		var hair = AppTest.Add<CharaTouchObj>(character.gameObject, "hair");
		AppTest.Set(hair, "parameterName", "PARAM_HAIR_FRONT");
		AppTest.Set(character, "touchObjs", new[] { hair });
		// Mid-width and 70% up: on a 1080×1920 screen that is (540, 1344).
		AppTest.Get<Transform>(root.GetComponentInChildren<CharaLookAt>(true), "lookCenterObj").position = new Vector3(Screen.width / 2f, Screen.height * 0.7f, 0f);
	}

	/// <summary>A back button, on top at its place in the header's corner: its image is what the back key's raycast hits,
	/// its click calls the handler that the back key calls.</summary>
	internal static void Back(GameObject back, UnityAction onClick)
	{
		back.AddComponent<Image>();
		back.AddComponent<Button>().onClick.AddListener(onClick);
		// Every back button lands here. A scene with several of them moves them apart afterwards.
		back.transform.position = new Vector3(100f, 1800f, 0f);
	}

	// A page's animation slides it off the screen while its animator's IsEnable is off: nothing on it is hit then.
	internal class Slid : MonoBehaviour, ICanvasRaycastFilter
	{
		/// <summary>
		/// Read on every raycast. Returning false makes the raycaster skip all of the page's
		/// graphics.
		/// </summary>
		public bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera) { return AppTest.Get<Animator>(GetComponent<PageAnimator>(), "animator").GetBool("IsEnable"); }
	}

	/// <summary>
	/// Runs once when the assembly loads, before any test, so loads made by the app itself are
	/// wired as well.
	/// </summary>
	[ModuleInitializer]
	internal static void Init()
	{
		SceneManager.sceneLoaded += (scene, mode) =>
		{
			// The scene's root object carries the scene's name.
			if (Wiring.TryGetValue(scene.name, out var wire)) wire(GameObject.Find(scene.name));
		};
	}
}
