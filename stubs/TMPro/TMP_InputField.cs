// Stand-in for TextMeshPro's input controls (TMP_InputField, TMP_Dropdown): they keep their text or value; what the user
// does with them (selecting, ending an edit) is the host invoking onSelect/onEndEdit as the field would.
using System;
using UnityEngine.Events;
using UnityEngine.UI;

namespace TMPro
{
	public class TMP_InputField : Selectable
	{
		[Serializable] public class SelectionEvent : UnityEvent<string> { }
		[Serializable] public class SubmitEvent : UnityEvent<string> { }

		string textValue = "";
		SelectionEvent onSelectValue = new SelectionEvent();
		SubmitEvent onEndEditValue = new SubmitEvent();

		public string text { get { return textValue; } set { textValue = value ?? ""; } }
		public SelectionEvent onSelect { get { return onSelectValue; } set { onSelectValue = value; } }
		public SubmitEvent onEndEdit { get { return onEndEditValue; } set { onEndEditValue = value; } }
	}

	public class TMP_Dropdown : Selectable
	{
		/// <summary>
		/// There is no clamping and no onValueChanged here, unlike TextMeshPro's dropdown.
		/// </summary>
		public int value { get; set; }
	}
}
