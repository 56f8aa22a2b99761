/*
 * Sets UiActive on every HomeUIBase under the root, inactive ones included, when something reports
 * a display through OnDisplay. A true report restarts a 3 second countdown that clears UiActive
 * when it runs out; a false report clears it at once.
 */
using UnityEngine;

/// <summary>
/// ホームのUI.
/// 何かが表示されたらパネルを出し、しばらくして戻します
/// </summary>
public class HomeUI : MonoBehaviour
{
	// パネルを出しておく時間
	private const float DisplayTime = 3f;

	public delegate void DisplayCallback(object sender, bool display);

	/// <summary>
	/// 表示を通知する
	/// </summary>
	public DisplayCallback OnDisplay;

	private float displayTime;

	private void Awake()
	{
		// OnDisplay is only assigned here, so it is null until Awake has run.
		OnDisplay = Display;
	}

	private void Display(object sender, bool display)
	{
		displayTime = display ? DisplayTime : 0f;
		SetUiActive(display);
	}

	private void Update()
	{
		if (displayTime > 0f)
		{
			displayTime -= Time.deltaTime;
			if (displayTime <= 0f)
			{
				SetUiActive(false);
			}
		}
	}

	private void SetUiActive(bool active)
	{
		foreach (var ui in transform.root.GetComponentsInChildren<HomeUIBase>(true))
		{
			ui.UiActive = active;
		}
	}
}
