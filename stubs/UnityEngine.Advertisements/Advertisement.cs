// Stand-in for Unity Ads (UnityEngine.Advertisements): Initialize makes it ready, and Show plays a blank ad whose
// resultCallback fires at once with Finished, or with Failed while a test has set Advertisement.Fail.
using System;

namespace UnityEngine.Advertisements
{
	public enum ShowResult { Failed, Finished }

	public class ShowOptions
	{
		public Action<ShowResult> resultCallback { get; set; }
	}

	public static class Advertisement
	{
		/// <summary>Set by a test: every ad shown fails.</summary>
		public static bool Fail;

		static bool initialized;

		public static bool isSupported { get { return true; } }

		public static void Initialize(string gameId, bool testMode) { initialized = true; }

		public static bool IsReady(string placementId) { return initialized; }

		public static void Show(string placementId, ShowOptions showOptions)
		{
			if (!initialized) return;
			showOptions?.resultCallback?.Invoke(Fail ? ShowResult.Failed : ShowResult.Finished);
		}

		internal static void Reset()
		{
			Fail = false;
			initialized = false;
		}
	}
}
