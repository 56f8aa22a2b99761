/*
 * Keeps the camera-mode character's expression in step with a set of toggles. The index of the
 * first toggle that is on becomes the face id. If no toggle is on, the selected face is cleared.
 * Init adds the listeners only once, guarded by isInitialized, so repeated calls don't stack them,
 * and then applies the current selection right away.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 表情の一覧.
/// 表情アイテム（トグルの順が表情のid）を選ぶと表情を変え、どれも選ばれていなければ元の表情に戻します
/// </summary>
public class FaceList : MonoBehaviour
{
	// 開閉するパネル
	[SerializeField]
	private GameObject panel;

	// 表情を変更するクラス
	[SerializeField]
	private CameraModeCharacterFace cameraModeCharacterFace;

	// 表情アイテム
	[SerializeField]
	private Toggle[] items;

	private bool isInitialized = false;

	/// <summary>
	/// 初期化.読み込み時と撮影後に呼ばれ、選ばれている表情にします
	/// </summary>
	public void Init()
	{
		if (!isInitialized)
		{
			foreach (var item in items)
			{
				item.onValueChanged.AddListener(_ => OnToggleChanged());
			}
			isInitialized = true;
		}
		OnToggleChanged();
	}

	/// <summary>
	/// パネルの開閉
	/// </summary>
	public void SwitchEnable(bool isEnable)
	{
		panel.SetActive(isEnable);
	}

	private void OnToggleChanged()
	{
		int faceID = System.Array.FindIndex(items, item => item.isOn);
		if (faceID < 0)
		{
			cameraModeCharacterFace.UnselectFace();
		}
		else
		{
			cameraModeCharacterFace.SelectFace(faceID);
		}
	}
}
