/*
 * Binds to an Android-side media player through AndroidAdapter, passing it the current activity,
 * then forwards load, play, stop and release calls to it by method name.
 */
using UnityEngine;

public class AndroidAlarmSound : AndroidAdapter, IAlarmSound
{
    public AndroidAlarmSound()
    {
        Initialize("jp.jalratia.makessei.mediaplayer.MediaPlayer");
        CallMethod("Initialize", AndroidSystem.Instance.Activity);
    }

    public void Load(string path)
    {
        // Load blocks the calling thread until the download finishes, then passes the raw bytes
        // across.
        var wav = new WWW(path);
        while (!wav.isDone) { }

        Debug.Log("leng:" + wav.bytes.Length);
        CallMethod("Load", wav.bytes);
        wav.Dispose();
    }

    public void Release()
    {
        CallMethod("Release");
    }

    public void Play()
    {
        CallMethod("Play");
    }

    public void Stop()
    {
        CallMethod("Stop");
    }
}
