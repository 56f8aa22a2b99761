/*
 * Selects a character pose through the SelectNo integer on the Animator of modelParent's first
 * child. Init must run first to cache it, and SwitchEnable does nothing.
 */
using UnityEngine;

public class CameraModeCharacterPose : MonoBehaviour
{
    public GameObject modelParent;
    Animator characterAnimator;

    public void Init(Live2D.Cubism.Core.CubismModel model)
    {
        GameObject parentCharacter = modelParent.transform.GetChild(0).gameObject;
        characterAnimator = parentCharacter.GetComponent<Animator>();
    }

    public void SwitchEnable(bool isEnable)
    {
    }

    public void SelectPose(int poseID)
    {
        int currentPoseId = characterAnimator.GetInteger("SelectNo");
        // Sets the parameter only when it differs from the current pose.
        if (currentPoseId != poseID)
        {
            characterAnimator.SetInteger("SelectNo", poseID);
        }
    }
}
