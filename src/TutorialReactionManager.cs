/*
 * Reaction manager with its cooldown update overridden to do nothing.
 */
using UnityEngine;

public class TutorialReactionManager : ReactionManager
{
	protected override void UpdateCooltime()
	{
		// なんもしない
	}
}
