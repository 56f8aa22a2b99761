/*
 * One editable stamp row: Init sets the icon, its tint and the starting name, and Name returns
 * whatever text the field holds now, including the user's edits.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// スタンプ設定の項目（スタンプと名前の入力欄）
/// </summary>
public class StampEditListItem : MonoBehaviour
{
	// スタンプのアイコン
	public RawImage iconImage;

	// 名前の入力欄
	public TMP_InputField inputField;

	/// <summary>
	/// 入力されている名前
	/// </summary>
	public string Name { get { return inputField.text; } }

	public void Init(Texture texture, Color color, string name)
	{
		iconImage.texture = texture;
		iconImage.color = color;
		inputField.text = name;
	}
}
