// Stand-in for the phone behind AndroidJavaObject/AndroidJavaClass (the app's Java plugins jp.jalratia.makessei.* and the OS):
// never throws, records every call in AndroidPhone.Calls, and answers from AndroidPhone.Answers as a plain phone would.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public class AndroidJavaObject : IDisposable
	{
		readonly string className;

		public AndroidJavaObject(string className, params object[] args)
		{
			this.className = className;
			AndroidPhone.Record(className, "<init>", args);
		}

		public void Call(string methodName, params object[] args) { AndroidPhone.Answer<object>(className, methodName, args); }
		public T Call<T>(string methodName, params object[] args) { return AndroidPhone.Answer<T>(className, methodName, args); }
		public void CallStatic(string methodName, params object[] args) { AndroidPhone.Answer<object>(className, methodName, args); }
		public T CallStatic<T>(string methodName, params object[] args) { return AndroidPhone.Answer<T>(className, methodName, args); }
		public T GetStatic<T>(string fieldName) { return AndroidPhone.Answer<T>(className, fieldName, null); }
		public void Dispose() { }
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className) { }
	}

	/// <summary>One call to the phone: the Java class, the method (or field; "&lt;init&gt;" for a constructor) and the arguments.</summary>
	public sealed class AndroidCall
	{
		public readonly string ClassName;
		public readonly string Method;
		public readonly object[] Args;

		internal AndroidCall(string className, string method, object[] args)
		{
			ClassName = className; Method = method; Args = args;
		}

		public override string ToString() { return ClassName + "." + Method + "(" + string.Join(", ", Array.ConvertAll(Args, a => a == null ? "null" : a.ToString())) + ")"; }
	}

	/// <summary>The phone: what the app asked of it, and how it answers.</summary>
	public static class AndroidPhone
	{
		/// <summary>Every call made to the phone, in order.</summary>
		public static readonly List<AndroidCall> Calls = new List<AndroidCall>();

		/// <summary>
		/// The answers, keyed by method (or static field) name; a call without an entry answers default(T).
		/// A test changes one, e.g. <c>AndroidPhone.Answers["CheckCameraPermission"] = args => false;</c>
		/// </summary>
		public static readonly Dictionary<string, Func<object[], object>> Answers = new Dictionary<string, Func<object[], object>>();

		/// <summary>The folder where the external-storage plugin keeps its files: ExternalStorage under persistentDataPath.</summary>
		public static string ExternalStorageFolder { get { return Path.Combine(Application.persistentDataPath, "ExternalStorage"); } }

		static AndroidPhone() { PlainAnswers(); }

		/// <summary>The calls made to the given method, in order.</summary>
		public static List<AndroidCall> CallsTo(string method) { return Calls.FindAll(c => c.Method == method); }

		internal static void Reset()
		{
			Calls.Clear();
			Answers.Clear();
			PlainAnswers();
			// The ad SDKs are the phone's too.
			Maio.Reset();
			Advertisements.Advertisement.Reset();
		}

		// A plain phone: no current activity (so "currentActivity" has no entry), permissions granted, shares complete,
		// and an external storage that really keeps files.
		static void PlainAnswers()
		{
			Answers["CheckCameraPermission"] = args => true;
			Answers["CheckWriteExternalStoragePermission"] = args => true;
			Answers["ShareTwitter"] = args => true;
			Answers["ShareLine"] = args => true;
			Answers["ShareFacebook"] = args => true;
			Answers["SaveJpegImageFile"] = args => WriteFile((string)args[0], (byte[])args[1]);
		}

		static string StoragePath(string fileName) { return Path.Combine(ExternalStorageFolder, fileName); }

		static bool WriteFile(string fileName, byte[] data)
		{
			string path = StoragePath(fileName);
			Directory.CreateDirectory(Path.GetDirectoryName(path));
			File.WriteAllBytes(path, data);
			return true;
		}

		internal static void Record(string className, string method, object[] args)
		{
			Calls.Add(new AndroidCall(className, method, args == null ? new object[0] : (object[])args.Clone()));
		}

		internal static T Answer<T>(string className, string method, object[] args)
		{
			Record(className, method, args);
			if (!Answers.TryGetValue(method, out var answer)) return default(T);
			try
			{
				object value = answer(args ?? new object[0]);
				if (value is T t) return t;
				if (value == null) return default(T);
				return (T)Convert.ChangeType(value, typeof(T));
			}
			catch (Exception e)
			{
				Debug.LogWarning("AndroidJavaException: " + className + "." + method + ": " + e.Message);
				return default(T);
			}
		}
	}
}
