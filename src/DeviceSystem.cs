using UnityEngine;

/// <summary>
/// 端末システム
/// </summary>
public class DeviceSystem : Singleton<DeviceSystem>
{
	public DeviceSystem() 
	{
		//　端末情報の初期化
		DeviceSystem.SetSleep( true );
	}


	/// <summary>
	/// スリープ状態の切替
	/// </summary>
	public static void SetSleep( bool enable )
	{
		Screen.sleepTimeout = enable ? SleepTimeout.SystemSetting : SleepTimeout.NeverSleep;
	}
}
