using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// What the scene files would hold beyond what the stand-in fills (arrays, a second object of a kind, event wiring):
/// supplied for every load of these scenes, however the app gets there.
/// </summary>
static class SceneFiles
{
	static readonly Dictionary<string, Action<GameObject>> Wiring = new Dictionary<string, Action<GameObject>>
	{
		{ "Tutorial", FirstRunSceneFiles.Tutorial },
		{ "UserMaking", FirstRunSceneFiles.UserMaking },
		{ "Calendar", CalendarSceneTests.Wire },
		{ "Memo", MemoSceneTests.Wire },
		{ "Closet", ClosetTests.Wire },
		{ "Shop", ShopTests.Wire },
		{ "Option", OptionTests.Wire },
		{ "Study", StudyTests.Wire },
	};

	[ModuleInitializer]
	internal static void Init()
	{
		SceneManager.sceneLoaded += (scene, mode) =>
		{
			if (Wiring.TryGetValue(scene.name, out var wire)) wire(GameObject.Find(scene.name));
		};
	}
}
