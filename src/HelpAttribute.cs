/*
 * Property attribute that only stores the help text passed to it.
 */
using UnityEngine;

/// <summary>
/// インスペクタでの説明
/// </summary>
public class HelpAttribute : PropertyAttribute
{
	public string Text { get; private set; }

	public HelpAttribute(string text)
	{
		Text = text;
	}
}
