/*
 * Scroll list entry that shows a number taken from its GameObject's name plus one, and hands that
 * text back as its content.
 */
using UnityEngine;
using TMPro;

public class DateScrollItem : MonoBehaviour, IScrollItem
{
	private TextMeshProUGUI tex;

	private void Awake()
	{
		tex = GetComponent<TextMeshProUGUI>();
	}

	// スクロールされている時呼ばれる
	public void OnChange(int no)
	{
		// Example: an object named "4" pads to "04", parses to 4 and shows "5"; the padding is
		// lost on reparse.
		tex.text = gameObject.name.PadLeft(2, '0');

		int date = int.Parse(tex.text);
		date++;
		tex.text = date.ToString();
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
		return int.Parse(content);
	}
}
