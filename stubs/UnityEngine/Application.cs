// Stand-in for UnityEngine.Application, Time and Debug: the persistent data folder comes from the environment
// variable UNITY_PERSISTENT_DATA_PATH; Quit and OpenURL are recorded; the log goes to logMessageReceived.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public enum LogType { Error, Assert, Warning, Log, Exception }
	public enum RuntimePlatform { WindowsEditor = 7, Android = 11 }
	public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

	public static class Application
	{
		public delegate void LogCallback(string condition, string stackTrace, LogType type);
		public static event LogCallback logMessageReceived;

		/// <summary>The URLs opened, in order.</summary>
		public static readonly List<string> OpenedURLs = new List<string>();
		/// <summary>Set once the app asked to quit.</summary>
		public static bool QuitRequested;

		public static string persistentDataPath
		{
			get
			{
				string path = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
				if (string.IsNullOrEmpty(path)) path = Path.Combine(Path.GetTempPath(), "makessei");
				Directory.CreateDirectory(path);
				return path;
			}
		}
		public static NetworkReachability internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
		public static int targetFrameRate = -1;
		/// <summary>The app runs on the stand-in phone.</summary>
		public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }

		/// <summary>
		/// Unlike Unity, the process keeps running: only QuitRequested is set and a log line
		/// written.
		/// </summary>
		public static void Quit()
		{
			QuitRequested = true;
			Debug.Log("Application.Quit");
		}

		/// <summary>
		/// Opens nothing, unlike Unity; the URL is only recorded and logged.
		/// </summary>
		public static void OpenURL(string url)
		{
			OpenedURLs.Add(url);
			Debug.Log("Application.OpenURL " + url);
		}

		internal static void Log(string condition, string stackTrace, LogType type)
		{
			try { logMessageReceived?.Invoke(condition, stackTrace, type); }
			catch (Exception e) { Console.Error.WriteLine(e); }
		}

		internal static void Reset()
		{
			OpenedURLs.Clear();
			QuitRequested = false;
			logMessageReceived = null;
			internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
			targetFrameRate = -1;
			Debug.logger.logEnabled = true;
		}
	}

	public static class Time
	{
		public static float time, deltaTime;
		public static float timeScale = 1f;
		public static float fixedDeltaTime = 0.02f;
		public static int frameCount;
	}

	public interface ILogger
	{
		bool logEnabled { get; set; }
	}

	public static class Debug
	{
		class Logger : ILogger { public bool logEnabled { get; set; } = true; }
		static readonly ILogger unity = new Logger();

		public static ILogger logger { get { return unity; } }

		public static void Log(object message) { Write(message, LogType.Log); }
		public static void LogWarning(object message) { Write(message, LogType.Warning); }
		/// <summary>
		/// Unlike Unity, this ignores logger.logEnabled and also writes every exception to standard
		/// error.
		/// </summary>
		public static void LogException(Exception exception)
		{
			Console.Error.WriteLine(exception);
			Application.Log(exception.GetType().Name + ": " + exception.Message, exception.StackTrace ?? "", LogType.Exception);
		}

		static void Write(object message, LogType type)
		{
			if (!unity.logEnabled) return;
			if (Environment.GetEnvironmentVariable("UNITY_LOG") == "1") Console.Error.WriteLine(type + ": " + message);
			Application.Log(message?.ToString() ?? "Null", Environment.StackTrace, type);
		}
	}
}
