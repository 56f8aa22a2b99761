using System;

/// <summary>
/// Android用の通知システム
/// </summary>
public class AndroidNotificator : AndroidAdapter, INotificator
{
    /// <summary>
    /// インスタンスを作成する。
    /// </summary>
    public AndroidNotificator()
        : base()
    {
        Initialize("jp.jalratia.makessei.notification.Notification");
        CallMethod("Initialize", Singleton<AndroidSystem>.Instance.Activity);
    }

    /// <summary>
    /// 通知を行う。
    /// </summary>
    /// <param name="id">ID。</param>
    /// <param name="title">タイトル。</param>
    /// <param name="text">メッセージ。</param>
    /// <param name="time">時間。</param>
    /// <param name="repeat">繰り返し設定。</param>
    /// <param name="soundPath">音声のパス。</param>
    public void SetNotification(int id, string title, string text, DateTime time, NotificationSystem.Repeat repeat, string soundPath)
    {
        CallMethod("SetNotification", id, title, text, time.Year, time.Month, time.Day, time.Hour, time.Minute, (int)repeat, soundPath);
    }

    /// <summary>
    /// 通知をキャンセルする。
    /// </summary>
    /// <param name="id">ID。</param>
    public void CancelNorification(int id)
    {
        CallMethod("CancelNotification", id);
    }

    /// <summary>
    /// 受信済みの通知をクリアする。
    /// </summary>
    public void ClearReceivedNotification()
    {
        CallMethod("ClearReceivedNotification");
    }

    public void CancelAllNorification()
    {
    }

}
