/// <summary>
/// 端末のバッテリー
/// </summary>
public interface IBattery
{
	BatteryStatus GetBatteryStatus();
	int GetBatteryLevel();
}
