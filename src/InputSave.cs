using UnityEngine;

/// <summary>
/// ユーザー情報の入力欄（決定時に保存する）
/// </summary>
public abstract class InputSave : MonoBehaviour
{
	/// <summary>
	/// 入力を保存する
	/// </summary>
	/// <returns>入力が正しく保存できたか</returns>
	public abstract bool Save();
}
