/*
 * Asset holding two serializable tables: text rows that pair a key with its text, and tag rows
 * that pair a tag with its display text.
 */
using System;
using UnityEngine;

/// <summary>
/// テキストとタグの情報
/// </summary>
public class LocalizeInfo : ScriptableObject
{
	public Text TextSheet;
	public Tag TagSheet;

	[Serializable]
	public class Text
	{
		public TextParam[] Param;

		[Serializable]
		public class TextParam
		{
			public string key;
			public string text;
		}
	}

	[Serializable]
	public class Tag
	{
		public TagParam[] Param;

		[Serializable]
		public class TagParam
		{
			public string tag;
			public string tagText;
		}
	}
}
