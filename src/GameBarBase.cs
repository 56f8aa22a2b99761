using UnityEngine;

/// <summary>
/// ホームのバー（アラーム、勉強）の基底
/// </summary>
public class GameBarBase : MonoBehaviour
{
	// バーの表示部分
	[SerializeField]
	private GameObject bar;

	protected virtual void Awake()
	{
	}

	/// <summary>
	/// 表示切り替え
	/// </summary>
	public void OnChange(bool show)
	{
		bar.SetActive(show);
	}
}
