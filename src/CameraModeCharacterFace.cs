/*
 * Shows a chosen facial expression on the character through Animator layer 1. Init caches the
 * Animator on modelParent's first child and must run first. SelectFace turns the layer fully on
 * and sets SubSelectNo. UnselectFace only zeroes the layer weight.
 */
using UnityEngine;

public class CameraModeCharacterFace : MonoBehaviour
{
    const int FaceAnimatorLayerIndex = 1;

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

    public void SelectFace(int faceID)
    {
        characterAnimator.SetLayerWeight(FaceAnimatorLayerIndex, 1f);

        int currentFaceID = characterAnimator.GetInteger("SubSelectNo");
        // Writes the parameter only when the value differs, so selecting the same face again does
        // not set it.
        if (currentFaceID != faceID)
        {
            characterAnimator.SetInteger("SubSelectNo", faceID);
        }
    }

    public void UnselectFace()
    {
        characterAnimator.SetLayerWeight(FaceAnimatorLayerIndex, 0f);
    }
}
