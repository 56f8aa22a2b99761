/*
 * Activates the object on Begin, then runs the stored callback once, when the layer-0 animation
 * reaches its end.
 */
using UnityEngine;

public class StudyEffectChecker : MonoBehaviour
{
	System.Action action;

	[SerializeField]
	private Animator animator;

	public void Begin( System.Action action )
	{
		this.action = action;

		gameObject.SetActive( true );
	}

	void Update()
	{
		if( animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1f )
		{
			action();
			enabled = false;
		}
	}
}
