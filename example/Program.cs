// The host's part: starts the app as Unity would (the [RuntimeInitializeOnLoadMethod] methods, the first scene
// "Launch"), runs frames until the first screen has loaded, and prints what is showing.
// The save lives in UNITY_PERSISTENT_DATA_PATH (default: a folder under the system's temp folder).
using System;
using TMPro;
using UnityEngine;

Player.Boot();
Player.RunUntil(() => SingletonMono<SceneSystem>.Instance.mainName != null && !SingletonMono<LoadSystem>.Instance.IsLoadingUI);
Player.Run(args.Length > 0 ? float.Parse(args[0]) : 1f);

Console.WriteLine("scene: " + SingletonMono<SceneSystem>.Instance.mainName);
foreach (var text in Resources.FindObjectsOfTypeAll<TMP_Text>())
{
	if (text.gameObject.activeInHierarchy && !string.IsNullOrEmpty(text.text))
	{
		Console.WriteLine(text.transform.parent?.name + "/" + text.name + ": " + text.text.Replace("\n", " "));
	}
}
