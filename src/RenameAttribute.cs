/*
 * Carries the label a field should show under in the inspector.
 */
using UnityEngine;

/// <summary>
/// インスペクタでの表示名
/// </summary>
public class RenameAttribute : PropertyAttribute
{
	public string Name { get; private set; }

	public RenameAttribute(string name)
	{
		Name = name;
	}
}
