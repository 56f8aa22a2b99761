/// <summary>
/// 端末のポップアップメッセージ
/// </summary>
public interface IPopupMessanger
{
	void PopupMessage(string title, string message);
}
