/*
 * Marks a stamp-list tab as selected by showing its marker and using the Yes_main text color, or
 * hides the marker and uses Deactive_main otherwise.
 */
using UnityEngine;

/// <summary>
/// スタンプ設定のリスト切り替えタブ
/// </summary>
public class StampEditListTab : MonoBehaviour
{
	// 選択中の表示
	public GameObject selectedObject;

	// タブのテキストの色
	public SkinColor textSkinColor;

	/// <summary>
	/// 選択中の表示を切り替える
	/// </summary>
	public void SetIsActiveTab(bool isActive)
	{
		selectedObject.SetActive(isActive);
		textSkinColor.Change(isActive ? SkinInfo.Types.Color.Yes_main : SkinInfo.Types.Color.Deactive_main);
	}
}
