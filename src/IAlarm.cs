/// <summary>
/// 端末のアラーム
/// </summary>
public interface IAlarm
{
	void Clear();
	/// <summary>
	/// Schedules a device alarm under an id for the given time and settings.
	/// </summary>
	void SetAlarm(int id, System.DateTime time, AlarmSettings settings);
	void SetSituationAlarm(int id, System.DateTime time, AlarmSettings.SituationAlarm situation);
	int GetAppStartAlarmId();
}
