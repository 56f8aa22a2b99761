/*
 * Contract for scheduling, cancelling and clearing device notifications by id, with repeat and
 * sound options.
 */
using System;

/// <summary>
/// 端末の通知
/// </summary>
public interface INotificator
{
	void SetNotification(int id, string title, string text, DateTime time, NotificationSystem.Repeat repeat, string soundPath);
	void CancelNorification(int id);
	void ClearReceivedNotification();
	void CancelAllNorification();
}
