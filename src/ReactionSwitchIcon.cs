/*
 * Shows or hides its own GameObject when the reaction system is switched.
 */
using UnityEngine;

public class ReactionSwitchIcon : ReactionSwitchUI {

    public override void OnSwtich(bool enable) {
		gameObject.SetActive(enable);
    }
}
