/*
 * At startup, builds the home menu by cloning a template button once per scene, labelling each
 * clone and wiring it to load its scene. It then hides the template and shows the relation level,
 * for example "Lv.3".
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// ホームのメニュー.
/// ボタンで各画面へ移動します
/// </summary>
public class Menu : MonoBehaviour
{
	// ボタンのテキストと移動先
	private static readonly string[] Labels = { "アラーム", "カレンダー", "メモ", "クローゼット", "ショップ", "カメラ", "アルバム", "オプション" };
	/// <summary>
	/// Labels and Scenes are matched by index, and the loop runs over Scenes, so Labels needs at
	/// least as many entries.
	/// </summary>
	private static readonly string[] Scenes = { "AlarmSettings", "Calendar", "Memo", "Closet", "Shop", "CameraMode", "Album", "Option" };

	// ボタンの雛形
	[SerializeField]
	private Button buttonPrefab;
	// 恋愛度レベル
	[SerializeField]
	private TextMeshProUGUI levelText;

	private void Awake()
	{
		for (int i = 0; i < Scenes.Length; i++)
		{
			var button = Instantiate(buttonPrefab, buttonPrefab.transform.parent, false);
			button.GetComponentInChildren<TextMeshProUGUI>().text = Labels[i];
			// Copied into a per-iteration local so each listener loads its own scene; capturing i
			// would give every button the loop's final value.
			string scene = Scenes[i];
			button.onClick.AddListener(() => SingletonMono<SceneSystem>.Instance.Load(SceneSystem.Type.SCENE, scene));
		}
		buttonPrefab.gameObject.SetActive(false);
		UpdateUI();
	}

	/// <summary>
	/// 恋愛度レベルの表示を更新
	/// </summary>
	public void UpdateUI()
	{
		levelText.text = "Lv." + SingletonMono<SaveSystem>.Instance.SaveData.CharacterData.RelationLevel;
	}
}
