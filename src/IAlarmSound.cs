/// <summary>
/// アラーム音
/// </summary>
public interface IAlarmSound
{
	void Load(string path);
	void Release();
	void Play();
	void Stop();
}
