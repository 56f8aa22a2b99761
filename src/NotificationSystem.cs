/*
 * Wraps the Android notification adapter behind a singleton, so callers can set, cancel and clear
 * scheduled notifications. Only the surviving instance creates the adapter. Every method checks it
 * for null first, so on a duplicate object each call does nothing.
 */
using System;
using UnityEngine;

/// <summary>
/// 通知システム
/// </summary>
public class NotificationSystem : SingletonMono<NotificationSystem>
{
    // 繰り返し設定
    public enum Repeat
    {
        /// <summary>
        /// The adapter sends this value as an int, so the order matters: None is 0 through Day,
        /// which is 4.
        /// </summary>
        None,
        Year,
        Month,
        Week,
        Day,
    }

    // アダプタ
    private INotificator notificator;

    protected override void Awake()
    {
        base.Awake();

        if (this == SingletonMono<NotificationSystem>.Instance)
        {
            // Creating the adapter also calls Initialize on the Android side with the current
            // activity.
            notificator = new AndroidNotificator();
        }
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
    public void SetNotification(int id, string title, string text, DateTime time, Repeat repeat, string soundPath)
    {
        if (notificator != null)
        {
            // The adapter passes the time as separate year, month, day, hour and minute values, so
            // seconds are not sent.
            notificator.SetNotification(id, title, text, time, repeat, soundPath);
        }
    }

    /// <summary>
    /// 通知をキャンセルする。
    /// </summary>
    /// <param name="id">ID。</param>
    public void CancelNorification(int id)
    {
        if (notificator != null)
        {
            notificator.CancelNorification(id);
        }
    }

    /// <summary>
    /// 全ての通知をキャンセルする。
    /// </summary>
    public void CancelAllNorification()
    {
        if (notificator != null)
        {
            notificator.CancelAllNorification();
        }
    }

    /// <summary>
    /// 受信済みの通知をクリアする。
    /// </summary>
    public void ClearReceivedNotification()
    {
        if (notificator != null)
        {
            notificator.ClearReceivedNotification();
        }
    }
}
