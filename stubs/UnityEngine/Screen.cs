// Stand-in for UnityEngine.Screen and SleepTimeout: a phone screen of 1080x1920 whose values the host may set.
namespace UnityEngine
{
	public static class SleepTimeout
	{
		public const int NeverSleep = -1;
		public const int SystemSetting = -2;
	}

	public static class Screen
	{
		public static int width = 1080;
		public static int height = 1920;
		public static float dpi = 480f;
		public static int sleepTimeout = SleepTimeout.SystemSetting;

		internal static void Reset()
		{
			width = 1080;
			height = 1920;
			dpi = 480f;
			sleepTimeout = SleepTimeout.SystemSetting;
		}
	}
}
