/*
 * Property attribute that only stores a label string for the inspector.
 */
using UnityEngine;

/// <summary>
/// インスペクタでのラベル
/// </summary>
public class LabelAttribute : PropertyAttribute
{
	public string Label { get; private set; }

	public LabelAttribute(string label)
	{
		Label = label;
	}
}
