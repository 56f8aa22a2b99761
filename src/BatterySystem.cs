// バッテリー状態
public enum BatteryStatus
{
	Unknown,
	Charging,
	Discharging,
	NotCharging,
	Full,
};

/// <summary>
/// バッテリー
/// </summary>
public class AndroidBattery : AndroidAdapter, IBattery
{
	/// <summary>
	/// コンストラクタ
	/// </summary>
	public AndroidBattery()
	{
		Initialize("jp.jalratia.makessei.battery.Battery");
		CallMethod("Initialize", Singleton<AndroidSystem>.Instance.Activity);
	}

	/// <summary>
	/// バッテリー状態取得
	/// </summary>
	public BatteryStatus GetBatteryStatus()
	{
		int status = Plugin.Call<int>("BatteryState");
		return (BatteryStatus)status;
	}

	/// <summary>
	/// バッテリー残量
	/// </summary>
	public int GetBatteryLevel()
	{
	    int level = Plugin.Call<int>("BatteryLevel");
		return level;
	}
}

/// <summary>
/// バッテリーシステム
/// </summary>
public class BatterySystem : Singleton<BatterySystem>
{
	public BatterySystem() 
	{
		// バッテリーインスタンス作成 
		battery = new AndroidBattery();
	}

	// インスタンス
	IBattery battery;
	public IBattery Battery{ get { return battery; } }
}
