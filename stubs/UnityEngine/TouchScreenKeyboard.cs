// Stand-in for UnityEngine.TouchScreenKeyboard: the user types by setting text on the keyboard the app opened last,
// and finishes by setting done (the keyboard then closes: active false).
namespace UnityEngine
{
	public enum TouchScreenKeyboardType { Default }

	public class TouchScreenKeyboard
	{
		/// <summary>The keyboard the app opened last, null before any: the host types into it.</summary>
		public static TouchScreenKeyboard LastOpened;

		public string text;
		public bool active;
		bool doneValue;
		public bool done
		{
			get { return doneValue; }
			set { doneValue = value; if (value) active = false; }
		}

		public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType keyboardType, bool autocorrection, bool multiline, bool secure, bool alert, string textPlaceholder)
		{
			return LastOpened = new TouchScreenKeyboard { text = text ?? "", active = true };
		}

		internal static void Reset() { LastOpened = null; }
	}
}
