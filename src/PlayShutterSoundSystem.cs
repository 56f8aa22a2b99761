/// <summary>
/// シャッター音再生システム
/// </summary>
public class PlayShutterSoundSystem : Singleton<PlayShutterSoundSystem>
{
    // シャッター音再生システム
    private IShutterSoundPlayer shutterSoundPlayer;

    public PlayShutterSoundSystem()
    {
        // Every instance uses the Android player, whose constructor loads the Java class and calls
        // Initialize with the activity.
        shutterSoundPlayer = new AndroidShutterSoundPlayer();
    }

    /// <summary>
    /// シャッター音を再生する。
    /// </summary>
    public void PlayShutterSound()
    {
        if (shutterSoundPlayer != null)
        {
            // Does nothing if there is no player.
            shutterSoundPlayer.PlayShutterSound();
        }
    }

    /// <summary>
    /// リソースの解放を行う。
    /// </summary>
    public void ReleaseResource()
    {
        if (shutterSoundPlayer != null)
        {
            // Calls "Release" on the Android side.
            shutterSoundPlayer.ReleaseResource();
        }
    }
}
