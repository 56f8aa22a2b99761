using UnityEngine;

/// <summary>
/// ポーズの一覧.
/// 子のポーズアイテム（非表示のものも）を初期化し、パネルを開閉します
/// </summary>
public class PoseList : MonoBehaviour
{
	// 開閉するパネル
	[SerializeField]
	private GameObject panel;

	/// <summary>
	/// 初期化.読み込み時と撮影後に呼ばれます
	/// </summary>
	public void Init()
	{
		foreach (var item in GetComponentsInChildren<PoseListItem>(true))
		{
			item.Init();
		}
	}

	/// <summary>
	/// パネルの開閉
	/// </summary>
	public void SwitchEnable(bool isEnable)
	{
		panel.SetActive(isEnable);
	}
}
