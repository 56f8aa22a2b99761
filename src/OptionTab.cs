/*
 * Toggle callback for one tab. When on, it shows its page at once, moves tabObject under
 * parentObject and sets the Yes color; when off, it hides the page and sets the No color without
 * moving tabObject back.
 */
using UnityEngine;
using UnityEngine.UI;

public class OptionTab : MonoBehaviour {

	[ SerializeField ]
	private OptionPage optionPage;

	[ SerializeField ]
	private SkinColor textSkin;

	[ SerializeField ]
	private GameObject tabObject;

	[ SerializeField ]
	private GameObject parentObject;

	public void OnValueChanged( bool val ) {
		if ( val ) {
            optionPage.Enable(PageAnimator.FadeType.Immidiate);
            tabObject.transform.SetParent(parentObject.transform, false);
            textSkin.Change(SkinInfo.Types.Color.Yes_main);
		} else {
            optionPage.Disable(PageAnimator.FadeType.Immidiate);
            textSkin.Change(SkinInfo.Types.Color.No_main);
		}
	}

}
