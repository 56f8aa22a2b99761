// Stand-in for the maio ads SDK (global class Maio): Start initializes at once, and Show plays a blank ad that finishes
// at once (OnFinishedAd), or fails (OnFailed) while a test has set Maio.Fail.
using System;

public static class Maio
{
	public enum FailReason { Unknown, VideoPlayback }

	public static event Action OnInitialized;
	public static event Action<string, int, bool, string> OnFinishedAd;
	public static event Action<string, FailReason> OnFailed;

	/// <summary>Set by a test: every ad shown fails.</summary>
	public static bool Fail;

	static bool started;

	public static void Start(string mediaId)
	{
		started = true;
		OnInitialized?.Invoke();
	}

	public static bool CanShow(string zoneId) { return started; }

	public static void Show(string zoneId)
	{
		if (!started) return;
		if (Fail) OnFailed?.Invoke(zoneId, FailReason.VideoPlayback);
		else OnFinishedAd?.Invoke(zoneId, 0, false, "");
	}

	internal static void Reset()
	{
		OnInitialized = null; OnFinishedAd = null; OnFailed = null;
		Fail = false;
		started = false;
	}
}
