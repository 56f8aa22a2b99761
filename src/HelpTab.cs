/*
 * Shows the help panel while its toggle is on.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 設定項目のヘルプ.
/// トグルで説明の表示を開閉します
/// </summary>
public class HelpTab : MonoBehaviour
{
	[SerializeField]
	private Toggle toggle;
	// 説明
	[SerializeField]
	private GameObject help;

	private void Awake()
	{
		toggle.onValueChanged.AddListener(OnValueChanged);
		// Applies the starting state, because onValueChanged only fires on later changes.
		OnValueChanged(toggle.isOn);
	}

	/// <summary>
	/// 開閉する
	/// </summary>
	public void SetToggle(bool isOn)
	{
		toggle.isOn = isOn;
		// Called directly too, because setting isOn to its current value raises no event.
		OnValueChanged(isOn);
	}

	private void OnValueChanged(bool isOn)
	{
		help.SetActive(isOn);
	}
}
