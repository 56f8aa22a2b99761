// The host's part: starts the app as Unity would (the [RuntimeInitializeOnLoadMethod] methods, the first scene
// "Launch"), runs frames until the first screen has loaded, and prints what is showing.
// The save lives in UNITY_PERSISTENT_DATA_PATH (default: a folder under the system's temp folder).
using System;
using Live2D.Cubism.Core;
using TMPro;
using UnityEngine;

// What the model file would hold (the art is not here): the parameters the app moves.
var model = Resources.Load<GameObject>("Character/sei/sei").GetComponent<CubismModel>();
foreach (var id in new[] { "PARAM_ANGLE_X", "PARAM_ANGLE_Y" }) model.AddParameter(id, -30f, 30f, 0f);
foreach (var id in new[] { "PARAM_EYE_BALL_X", "PARAM_EYE_BALL_Y" }) model.AddParameter(id, -1f, 1f, 0f);

// What the Tutorial scene file would hold: the tutorial talk's two BGMs (start-up, after the reboot), no home menu.
UnityEngine.SceneManagement.SceneManager.sceneLoaded += (scene, mode) =>
{
	if (scene.name != "Tutorial") return;
	UnityEngine.Object.DestroyImmediate(GameObject.Find("Tutorial").GetComponentInChildren<Menu>(true).gameObject);
	var talk = GameObject.Find("Tutorial").GetComponentInChildren<TutorialTalk>(true);
	var bgms = new[] { SoundInfo.BgmTag.Tag.Turing_aquarium, SoundInfo.BgmTag.Tag.Electricity_falling_day };
	typeof(TutorialTalk).GetField("soundBgm", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(talk,
		Array.ConvertAll(bgms, tag => { var bgm = new GameObject("bgm").AddComponent<SoundBgm>(); bgm.transform.SetParent(talk.transform, false); bgm.SetTag(tag); return bgm; }));
};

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
