/*
 * Base page whose hooks default to nothing to save, ending allowed and back ignored.
 */
using UnityEngine;

public class OptionPage : PageAnimator
{
	public virtual bool IsSave()
	{
		return false;
	}

	public virtual void OnSave()
	{
		
	}
	public virtual bool CheckEnd()
	{
		return true;
	} 
	public virtual void OnBackButton()
	{

	} 
}
