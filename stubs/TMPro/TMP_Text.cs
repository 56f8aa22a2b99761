// Stand-in for TextMeshPro's texts (TMP_Text, TextMeshProUGUI, TMP_TextInfo): they keep their text and settings;
// nothing is laid out or drawn. textInfo.characterCount counts the characters shown, rich text tags left out.
using System.Text.RegularExpressions;
using UnityEngine.UI;

namespace TMPro
{
	public abstract class TMP_Text : Graphic
	{
		static readonly Regex Tag = new Regex("<[^<>]*>");
		string textValue = "";
		TMP_TextInfo info;

		public virtual string text { get { return textValue; } set { textValue = value; } }
		public float fontSize { get; set; } = 36f;
		public float fontSizeMax { get; set; } = 72f;
		public int maxVisibleCharacters { get; set; } = 99999;
		public bool richText { get; set; } = true;

		public TMP_TextInfo textInfo
		{
			get
			{
				if (info == null || info.textComponent != this) info = new TMP_TextInfo(this);
				return info;
			}
		}

		// Builds the mesh in TextMeshPro: nothing is drawn here, and textInfo always follows the text.
		public void ForceMeshUpdate() { }

		internal int CountCharacters()
		{
			string s = textValue ?? "";
			if (richText) s = Tag.Replace(s.Replace("<br>", "\n"), "");
			return s.Length;
		}
	}

	public class TMP_TextInfo
	{
		public TMP_Text textComponent;
		public TMP_TextInfo(TMP_Text textComponent) { this.textComponent = textComponent; }
		public int characterCount { get { return textComponent.CountCharacters(); } }
	}

	public class TextMeshProUGUI : TMP_Text { }
}
