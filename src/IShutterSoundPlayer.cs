/// <summary>
/// シャッター音
/// </summary>
public interface IShutterSoundPlayer
{
	void PlayShutterSound();
	void ReleaseResource();
}
