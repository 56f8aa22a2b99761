/// <summary>
/// 端末のカレンダー
/// </summary>
public interface ICalendarManager
{
	void ShowCalendar();
}
