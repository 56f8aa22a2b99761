/*
 * Base for home UI panels: every UiActive assignment, even of the same value, calls
 * OnChangeUiActive for subclasses.
 */
using UnityEngine;

/// <summary>
/// ホームのUIパネルの基底.
/// ダイアログなどの表示中はUiActiveになります
/// </summary>
public class HomeUIBase : MonoBehaviour
{
	private bool uiActive;

	public bool UiActive
	{
		get { return uiActive; }
		set
		{
			uiActive = value;
			OnChangeUiActive();
		}
	}

	public virtual void OnChangeUiActive()
	{
	}
}
