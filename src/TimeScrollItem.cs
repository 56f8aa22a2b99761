/*
 * Scroll cell showing a two-digit number scaled by interval, such as minutes in steps.
 */
using UnityEngine;
using TMPro;

public class TimeScrollItem : MonoBehaviour, IScrollItem
{
	private TextMeshProUGUI tex;
	[SerializeField] private int interval = 1;

	private void Awake()
	{
		tex = GetComponent<TextMeshProUGUI>();
	}

	// スクロールされている時呼ばれる
	public void OnChange(int no)
	{
		// With interval 5, no 3 shows "15", and GetContentNo("15") returns 3 by integer division;
		// D2 pads single digits, so 1 shows "05".
		no *= interval;

		tex.text = no.ToString("D2");
	}

	public void SetEnable(bool isEnable)
	{
		SkinColor skinColor = GetComponent<SkinColor>();
		if (isEnable)
		{
			skinColor.Change(SkinInfo.Types.Color.Yes_main);
		}
		else
		{
			skinColor.Change(SkinInfo.Types.Color.Deactive_main);
		}
	}

	public string GetContent()
	{
		return tex.text;
	}
	public int GetContentNo(string content)
	{
		return int.Parse(content) / interval;
	}
}
