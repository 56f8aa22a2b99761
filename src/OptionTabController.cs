/*
 * Holds the RectTransform given to SetTarget and returns its OptionPage, or null when no target is
 * set.
 */
using UnityEngine;

public class OptionTabController : MonoBehaviour {

	private RectTransform target;


	public void SetTarget( RectTransform target ) {
		this.target = target;
	}


	public OptionPage GetCurrentOptionPage() {
		return target == null ? null : target.GetComponent<OptionPage> ();
	}
}
