/*
 * Base for components told through OnSwtich whether reactions are enabled.
 */
using UnityEngine;

/// <summary>
/// Reactionシステム有効無効で切りかえるUI
/// </summary>
public abstract class ReactionSwitchUI : MonoBehaviour {
	public abstract void OnSwtich(bool enable);
}
