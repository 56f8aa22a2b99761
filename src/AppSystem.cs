/*
 * Turns off Unity logging before the first scene loads, reports network reachability, and builds
 * the platform singletons in a fixed order, the Android one first.
 */
using UnityEngine;

/// <summary>
/// アプリケーションシステム
/// </summary>
public class AppSystem : SingletonMono<AppSystem>
{

	[RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]
	static void PreInitialize()
	{
		UnityEngine.Debug.logger.logEnabled = false;
	}

	protected override void Awake()
	{
		base.Awake();
	}

	/// <summary>
	/// ネットワーク接続中
	/// </summary>
	public static bool IsNetworkConnect()
	{
		return (Application.internetReachability != NetworkReachability.NotReachable);
	}

	/// <summary>
	/// システム初期化
	/// </summary>
	public static void InitializeSystem()
	{
		// インスタンス生成
		Singleton<AndroidSystem>.CreateInstance();
		Singleton<DeviceSystem>.CreateInstance();
		Singleton<VibrateSystem>.CreateInstance();
		// A repeated call keeps the existing skin instance and resets it instead of creating a
		// second one.
		if (Singleton<SkinSystem>.Instance == null)
		  Singleton<SkinSystem>.CreateInstance();
		else
		  Singleton<SkinSystem>.Instance.Reset();
	}
}
