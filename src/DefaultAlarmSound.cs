/*
 * Plays a single clip on a Unity AudioSource that Init supplies, fetching the clip through WWW and
 * blocking until the fetch completes.
 */
using UnityEngine;

public class DefaultAlarmSound : IAlarmSound
{
    private AudioClip audioClip;
    public AudioClip AudioClip
    {
        get
        {
            return audioClip;
        }
    }

    private AudioSource audioSource;

    public void Init(AudioSource source)
    {
        audioSource = source;
    }

    public void Load(string path)
    {
        var wav = new WWW(path);
        while (!wav.isDone) { }
        audioClip = wav.GetAudioClip();
        wav.Dispose();
    }

    public void Release()
    {

    }

    public void Play()
    {
        // Init must run before Play or Stop, since both use the source it stores.
        audioSource.clip = audioClip;
        audioSource.Play();
    }

    public void Stop()
    {
        audioSource.Stop();
    }
}
