/*
 * A sub-page that OnClick opens with a left slide and OnBack closes with a right slide. Closing
 * also finds the option scene's tab controller and calls OnBackButton on that controller's current
 * page.
 */
using UnityEngine;

public class ItemPage : OptionPage
{

	[SerializeField]
	private GameObject backObject;

	[SerializeField]
	private SoundSe soundSE;
	public void OnClick()
	{
		Enable( FadeType.SlideLeft );
	}

	public void OnBack()
	{
		Disable( FadeType.SlideRight );
		OptionScene option = FindObjectOfType<OptionScene>();
		if ( option ) {
			OptionTabController tabController = option.GetComponentInChildren<OptionTabController>( true );
			if ( tabController ) {
				OptionPage current = tabController.GetCurrentOptionPage();
				current.OnBackButton();
			}
		}
	}
	public override Animator Enable( PageAnimator.FadeType type )
	{
		return base.Enable( type );
	}

	public override Animator Disable( PageAnimator.FadeType type )
	{
		return base.Disable( type );
	} 
	
		

		void Update()
	{
		// Escape closes the page only when backObject is the raycast target.
		if ( InputSystem.GetEscapeDown() ) {
			if(InputSystem.RaycastTarget(backObject)){
				OnBack();
			}
		}
		
	}
}
