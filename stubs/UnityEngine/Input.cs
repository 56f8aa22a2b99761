// Stand-in for UnityEngine.Input, Touch, KeyCode and Gyroscope: plain state that the host (a test, the example) sets;
// a pressed key is down during the next frame only, and touches age as Unity's do at the end of each frame.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum KeyCode { Escape = 27 }
	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch
	{
		public TouchPhase phase;
		public Vector2 position;
	}

	public class Gyroscope
	{
		public bool enabled;
		// The phone lies face up on a table until the host tilts it.
		public Vector3 gravity = new Vector3(0f, 0f, -1f);
		public Vector3 userAcceleration;
	}

	public static class Input
	{
		static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
		static Gyroscope gyroValue = new Gyroscope();

		public static Vector3 mousePosition;
		public static Vector3 acceleration;
		/// <summary>The fingers on the screen, which the host sets; Ended and Canceled ones leave at the end of the frame.</summary>
		public static readonly List<Touch> Touches = new List<Touch>();

		public static Gyroscope gyro { get { return gyroValue; } }
		public static int touchCount { get { return Touches.Count; } }
		public static Touch GetTouch(int index) { return Touches[index]; }
		public static bool GetKeyDown(KeyCode key) { return keysDown.Contains(key); }

		/// <summary>The user presses a key: it is down until the end of the next frame.</summary>
		public static void PressKey(KeyCode key) { keysDown.Add(key); }

		// Called by Player at the end of each frame.
		internal static void EndFrame()
		{
			keysDown.Clear();
			Touches.RemoveAll(t => t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled);
			for (int i = 0; i < Touches.Count; i++)
			{
				var t = Touches[i];
				t.phase = TouchPhase.Stationary;
				Touches[i] = t;
			}
		}

		// Called by Player.Reset: the host's and the user's part back to a fresh phone.
		internal static void Reset()
		{
			keysDown.Clear();
			Touches.Clear();
			mousePosition = Vector3.zero;
			acceleration = Vector3.zero;
			gyroValue = new Gyroscope();
			Screen.Reset();
			TouchScreenKeyboard.Reset();
			WebCamTexture.Reset();
		}
	}
}
