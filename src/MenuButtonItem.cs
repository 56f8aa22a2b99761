/*
 * Shows the on object or the off object according to the given Type, never both.
 */
using UnityEngine;

/// <summary>
/// オンオフのあるメニューボタン
/// </summary>
public class MenuButtonItem : MonoBehaviour
{
	public enum Type
	{
		On,
		Off,
	}

	[SerializeField]
	private GameObject onObject;
	[SerializeField]
	private GameObject offObject;

	public void OnChange(Type type)
	{
		onObject.SetActive(type == Type.On);
		offObject.SetActive(type == Type.Off);
	}
}
