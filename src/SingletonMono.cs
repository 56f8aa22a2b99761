/*
 * Keeps the first instance of T that wakes and carries it across scene loads. Any later instance
 * removes its own component but leaves its GameObject, and Instance stays null until the first
 * Awake runs.
 */
using UnityEngine;

/// <summary>
/// MonoBehaviourのシングルトン.
/// 最初に起動したものがシーンを跨いで残り、後から来たものは自分を破棄します.
/// </summary>
public class SingletonMono<T> : MonoBehaviour where T : MonoBehaviour
{
	private static T instance;

	/// <summary>
	/// インスタンス.起動前はnull
	/// </summary>
	public static T Instance { get { return instance; } }

	protected virtual void Awake()
	{
		if (instance == null)
		{
			instance = this as T;
			DontDestroyOnLoad(gameObject);
		}
		else if (instance != this)
		{
			Destroy(this);
		}
	}
}
