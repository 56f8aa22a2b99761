/*
 * Scroll item that shows an hour or minute as two digits and tints itself by state: gray when
 * disabled, the warning color when flagged, and the normal color otherwise.
 */
using UnityEngine;
using TMPro;

/// <summary>
/// 予定の開始・終了時刻のスクロール項目（時・分の値をそのまま表示する）
/// </summary>
public class StartEndTimeScrollItem : MonoBehaviour, IScrollItem
{
	private TextMeshProUGUI tex;

	private bool isEnable = true;

	private bool isWarning;

	/// <summary>
	/// 終了時刻が開始時刻より前の警告表示
	/// </summary>
	public bool IsWarning
	{
		set
		{
			isWarning = value;
			UpdateColor();
		}
	}

	/// <summary>
	/// 入力できるか（終日ならグレー表示）
	/// </summary>
	public bool IsEnable
	{
		set
		{
			isEnable = value;
			UpdateColor();
		}
	}

	private void Awake()
	{
		tex = GetComponent<TextMeshProUGUI>();
	}

	// スクロールされている時呼ばれる
	public void OnChange(int no)
	{
		// For example, 5 shows "05", and GetContentNo parses it back to 5.
		tex.text = no.ToString("00");
	}

	private void UpdateColor()
	{
		SkinColor skinColor = GetComponent<SkinColor>();
		// Disabled wins over warning, so a disabled item stays gray even when flagged.
		if (!isEnable)
		{
			skinColor.Change(SkinInfo.Types.Color.Deactive_main);
		}
		else if (isWarning)
		{
			skinColor.Change(SkinInfo.Types.Color.Warn_main);
		}
		else
		{
			skinColor.Change(SkinInfo.Types.Color.Yes_main);
		}
	}

	public string GetContent()
	{
		return tex.text;
	}
	public int GetContentNo(string content)
	{
		return int.Parse(content);
	}
}
