/// <summary>
/// ポップアップメッセージシステム
/// </summary>
public class PopupMessageSystem : Singleton<PopupMessageSystem>
{
    // ポップアップメッセージシステム
    private IPopupMessanger popupMessanger;

    public PopupMessageSystem()
    {
        // Every instance uses the Android adapter, which calls Initialize with the current
        // activity.
        popupMessanger = new AndroidPopupMessanger();
    }

    /// <summary>
    /// The message defaults to an empty string, so a popup can show a title only.
    /// </summary>
    public void PopupMessage(string title, string message = "")
    {
        if (popupMessanger != null)
        {
            popupMessanger.PopupMessage(title, message);
        }
    }
}
