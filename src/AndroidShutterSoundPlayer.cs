/// <summary>
/// Android用のシャッター音再生システムのアダプタ
/// </summary>
public class AndroidShutterSoundPlayer : AndroidAdapter, IShutterSoundPlayer
{
    public AndroidShutterSoundPlayer()
        : base()
    {
        Initialize("jp.jalratia.makessei.playshuttersound.PlayShutterSound");
        CallMethod("Initialize",Singleton<AndroidSystem>.Instance.Activity);
    }

    public void PlayShutterSound()
    {
        CallMethod("PlayShutterSound");
    }

    public void ReleaseResource()
    {
        // Maps to the Java method named Release rather than one matching this method's name,
        // unlike PlayShutterSound, which keeps the same name on both sides.
        CallMethod("Release");
    }
}
