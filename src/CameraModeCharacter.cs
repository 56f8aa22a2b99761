/*
 * Drives a Live2D character for camera mode. Init passes the model to the look-at, adjust, pose
 * and face components and records where the character sits. DeactivateCharacter and
 * ActivateCharacter hide and restore it around a photo. The mode toggles keep two groups of
 * sub-components, adjust or look in one and pose or face in the other, and each group switches
 * independently of the other.
 */
using Live2D.Cubism.Core;
using UnityEngine;

public class CameraModeCharacter : MonoBehaviour
{
    public enum AdjustMode
    {
        Neutral,
        Adjust,
        Look,
    }
    public enum MotionMode
    {
        Neutral,
        Pose,
        Face,
    }

    public CameraModeCharacterLookAt lookAt;
    public CameraModeCharacterAdjust adjust;
    public CameraModeCharacterPose pose;
    public CameraModeCharacterFace face;

    public PoseList poseList;
    public FaceList faceList;
    public CharacterLoader characterLoader;

    AdjustMode nowAdjustMode;
    MotionMode nowMotionMode;
    Animator characterAnimator;

    // 保存しておく場所
    Vector2 savedPosition = Vector2.zero;

    private CubismParameter cheekParameter;
    private float oldCheekValue;

    public void Init(CubismModel model)
    {
        lookAt.Init(model);
        adjust.Init(model);
        pose.Init(model);
        face.Init(model);

        // 口パク設定の加算モード
        characterLoader.Linker.Mouth.BlendMode = Live2D.Cubism.Framework.CubismParameterBlendMode.Additive;

        foreach (var parameter in model.Parameters)
        {
            if (parameter.name == "PARAM_CHEEK")
            {
                this.cheekParameter = parameter;
                break;
            }
        }

        // The Animator is read from child index 0, so Init expects the model's root there; the
        // hide and restore methods set its speed.
        GameObject parentCharacter = this.transform.GetChild(0).gameObject;
        this.characterAnimator = parentCharacter.GetComponent<Animator>();

        RectTransform myRectTransform = this.GetComponent<RectTransform>();
        // Recorded here as well so that ActivateCharacter has a position to restore even if
        // DeactivateCharacter was never called.
        this.savedPosition = myRectTransform.anchoredPosition;
    }

    /// <summary>
    /// 非表示にする関数
    /// </summary>
    public void DeactivateCharacter()
    {
        // Look AtやAdjustを切る
        adjust.ForceOff = true;
        lookAt.ForceOff = true;

        RectTransform myRectTransform = this.GetComponent<RectTransform>();
        this.savedPosition = myRectTransform.anchoredPosition;
        // anchoredPositionで画面外に移動
        myRectTransform.anchoredPosition = new Vector2(-Screen.width, -Screen.height) * 1000.0f;

        // 再生速度を0にして見た目上キャラ動かないように
        this.characterAnimator.speed = 0.0f;
    }

    /// <summary>
    /// キャラクターを元に戻す関数
    /// </summary>
    public void ActivateCharacter()
    {
        this.adjust.ForceOff = false;
        this.lookAt.ForceOff = false;

        RectTransform myRectTransform = this.transform as RectTransform;
        myRectTransform.anchoredPosition = this.savedPosition;

        this.characterAnimator.speed = 1.0f;
    }


    public void SwitchAdjustMode(bool value)
    {
        OnChangedMode(value ? AdjustMode.Adjust : AdjustMode.Neutral);
    }

    public void SwitchLookMode(bool value)
    {
        OnChangedMode(value ? AdjustMode.Look : AdjustMode.Neutral);
    }

    public void SwitchPoseMode(bool value)
    {
        OnChangedMode(value ? MotionMode.Pose : MotionMode.Neutral);
    }

    public void SwitchFaceMode(bool value)
    {
        OnChangedMode(value ? MotionMode.Face : MotionMode.Neutral);
    }

    public void OnChangedMode(AdjustMode newMode)
    {
        // Choosing the active mode again turns it off. With Adjust active, SwitchAdjustMode(true)
        // passes Adjust and ends at Neutral, and SwitchAdjustMode(false) passes Neutral, which
        // also ends at Neutral.
        if (nowAdjustMode == newMode)
        {
            nowAdjustMode = AdjustMode.Neutral;
        }
        else
        {
            nowAdjustMode = newMode;
        }

        adjust.SwitchEnable(nowAdjustMode == AdjustMode.Adjust);
        lookAt.SwitchEnable(nowAdjustMode == AdjustMode.Look);
    }

    public void OnChangedMode(MotionMode newMode)
    {
        if (nowMotionMode == newMode)
        {
            nowMotionMode = MotionMode.Neutral;
        }
        else
        {
            nowMotionMode = newMode;
        }

        // Each component and its list are enabled together, so at most one of pose or face is on
        // at a time.
        pose.SwitchEnable(nowMotionMode == MotionMode.Pose);
        face.SwitchEnable(nowMotionMode == MotionMode.Face);
        poseList.SwitchEnable(nowMotionMode == MotionMode.Pose);
        faceList.SwitchEnable(nowMotionMode == MotionMode.Face);
    }
}
