/*
 * Rewrites the header every frame from DateTimeEx.Now: "H:mm" gives, for example, 7:05 in Time
 * mode, and "M/d" gives 3/14 otherwise.
 */
using TMPro;
using UnityEngine;

/// <summary>
/// ヘッダー.時刻か日付を表示します
/// </summary>
public class HeaderSystem : SingletonMono<HeaderSystem>
{
	public enum DisplayMode
	{
		Time,
		Calender,
	}

	[SerializeField]
	private TextMeshProUGUI text;

	private DisplayMode mode = DisplayMode.Time;

	public void SetDisplayMode(DisplayMode mode)
	{
		this.mode = mode;
	}

	private void Update()
	{
		text.text = DateTimeEx.Now.ToString(mode == DisplayMode.Time ? "H:mm" : "M/d");
	}
}
