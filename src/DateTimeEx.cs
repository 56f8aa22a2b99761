/*
 * The clock the app reads: it returns the set override once one exists, and otherwise the system
 * time.
 */
using System;

/// <summary>
/// アプリの現在時刻.
/// 設定すると時計をその時刻に合わせます（テスト用）
/// </summary>
public static class DateTimeEx
{
	private static DateTime? now;

	public static DateTime Now
	{
		get { return now ?? DateTime.Now; }
		set { now = value; }
	}

	/// <summary>
	/// Today follows the override too.
	/// </summary>
	public static DateTime Today { get { return Now.Date; } }
}
