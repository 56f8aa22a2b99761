/*
 * Colours each tab label Normal if its toggle is on, else Main; the arrays pair by index.
 */
using UnityEngine;
using UnityEngine.UI;

public class MemoTab : MonoBehaviour
{

	public Toggle[] tabs;

	public SkinColor[] textColors;

	public void ChangeChecked()
	{
		for (int i = 0; i < tabs.Length; i++)
		{
			textColors[i].Change(tabs[i].isOn ? SkinInfo.Types.Color.Normal : SkinInfo.Types.Color.Main);
		}
	}
}
