/// <summary>
/// Android用のポップアップメッセージシステムのアダプタ
/// </summary>
public class AndroidPopupMessanger : AndroidAdapter, IPopupMessanger
{
    public AndroidPopupMessanger()
        : base()
    {
        Initialize("jp.jalratia.makessei.popupmessage.PopupMessage");
        CallMethod("Initialize", Singleton<AndroidSystem>.Instance.Activity);
    }

    public void PopupMessage(string title, string message)
    {
        // Title and message go to the Java-side PopupMessage in that order, and the method returns
        // nothing, so callers get no result back.
        CallMethod("PopupMessage", title, message);
    }
}
