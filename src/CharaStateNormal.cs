/*
 * Runs the character's normal state. It reacts to gyro input, shake, and detected voice or noise
 * by tweening the root transform with DOTween, setting Animator parameters, and starting gyro
 * talks through StateData.TalkManager. Initialize must run before any other member, because Start,
 * End and the gyro callbacks all use rootTransform. The callbacks share four flags (nowGyro,
 * nowShaking, isAllowTiltInfluence, isEnableGyroAction) and the two follow tweeners, and they
 * publish the current reaction through StateData.GyroState. Start turns reactions and BGM on; End
 * turns them off and tweens the pose back to neutral.
 */
using DG.Tweening;
using UnityEngine;

/// <summary>
/// 通常状態
/// </summary>
public class CharaStateNormal : CharaStateBase
{
    /// <summary>
    /// 相槌アニメの番号
    /// </summary>
    private const int DetectedVoiceAnimationNumber = 39;

    /// <summary>
    /// 騒音アニメの番号
    /// </summary>
    private const int DetectedNoiseAnimationNumber = 40;

    /// <summary>
    /// キャラクターのルート要素
    /// </summary>
    private Transform rootTransform;

    /// <summary>
    /// 振動中かどうか
    /// </summary>
    private bool nowShaking;

    /// <summary>
    /// ジャイロ反応の再生中かどうか
    /// </summary>
    private bool nowGyro;

    /// <summary>
    /// 傾きに反応させるか
    /// </summary>
    private bool isAllowTiltInfluence = true;

    /// <summary>
    /// ジャイロでの傾き反応が有効かどうか
    /// </summary>
    private bool isEnableGyroAction = true;

    /// <summary>
    /// タップ地点を受け取るオブジェクト
    /// </summary>
    private GameObject inputObj;

    /// <summary>
    /// タップ地点を受け取るオブジェクトの子
    /// </summary>
    private Transform[] inputHitRects;

    /// <summary>
    /// 移動させる際に使用する初期位置
    /// </summary>
    private float initialPositionY;

    /// <summary>
    /// 回転に使うTweener
    /// </summary>
    private Tweener rotateTweener;

    /// <summary>
    /// 移動に使うTweener
    /// </summary>
    private Tweener translateTweener;

    /// <summary>
    /// コンストラクタ
    /// </summary>
    /// <param name="state"></param>
    /// <param name="stateData"></param>
    public CharaStateNormal(Character.State state, CharacterStateData stateData) : base(state, stateData)
    {
    }

    /// <summary>
    /// 視線を向けるかどうか
    /// </summary>
    public override bool IsLookAt { get { return true; } }

    /// <summary>
    /// 初期化処理
    /// </summary>
    /// <param name="rootTransform">対象となる要素のルート</param>
    /// <param name="inputObj">タップを受け取る親オブジェクト</param>
    public void Initialize(Transform rootTransform, GameObject inputObj)
    {
        // Caches every direct child of inputObj in order; if inputObj has no children,
        // inputHitRects is an empty array. The local Y position is also captured here, so call
        // this only after the root is placed.
        this.rootTransform = rootTransform;
        this.inputObj = inputObj;
        this.inputHitRects = new Transform[inputObj.transform.childCount];
        for(int i = 0; i < inputObj.transform.childCount; ++i)
        {
            this.inputHitRects[i] = inputObj.transform.GetChild(i);
        }

        // 初期化位置Y保持
        this.initialPositionY = this.rootTransform.localPosition.y;
    }

    /// <summary>
    /// タップ判定が可能かどうか
    /// </summary>
    public bool IsInputRectCanHit()
    {
        // Gate shared by the gyro and shake handlers: reactions are allowed only while StateData
        // reports no high-priority execution.
        return (!(StateData.IsHightPriorityExecute()));
    }

    /// <summary>
    /// スタート
    /// </summary>
    public override void Start()
    {
        // The base Start writes this state into the Animator's "State" integer and fires "Reset"
        // if the previous value was Sleep. Clearing isAllowTiltInfluence means continuous tilt
        // follow stays off until the device is first held near the centre ratio.
        base.Start();

        // 会話オブジェクトの有効化
        StateData.CharaReaction.Valid = true;

        // 一応有効化する
        this.isEnableGyroAction = true;

        // ジャイロ再生中のリセット
        this.nowGyro = false;

        // ジャイロ状態をリセット
        StateData.GyroState = CharacterStateData.GyroStateEnum.None;

        // 傾き反応は最初無効
        this.isAllowTiltInfluence = false;

        // BGM再生
        StateData.Bgm.Play();
    }

    /// <summary>
    /// 終わり
    /// </summary>
    public override void End()
    {
        // The base End is empty. All flags are cleared so the gyro handlers ignore input until the
        // next Start.
        base.End();

        // 会話オブジェクトの無効化
        StateData.CharaReaction.Valid = false;

        // 有効化状態解除
        isEnableGyroAction = false;

        // 運動再生中フラグ
        this.nowGyro = false;

        // 傾き反応無効
        this.isAllowTiltInfluence = false;
        
        // 回転Tweenerが再生中なら破棄する
        if(this.rotateTweener != null)
        {
            // Kill stops the follow tween where it is, so the revert tween below is the only one
            // driving the transform.
            this.rotateTweener.Kill();
        }

        // 移動Tweenerが再生中なら破棄する
        if(this.translateTweener != null)
        {
            this.translateTweener.Kill();
        }

        // 復帰アニメーション
        this.rootTransform.DORotate(new Vector3(0.0f, 0.0f, 0.0f), CharaStateNormalStaticValues.RevertTiltMoveTimeSec1);
        // These revert tweens are not stored in rotateTweener or translateTweener, so later Kill
        // calls on those fields leave them running.
        this.rootTransform.DOLocalMoveX(0.0f, CharaStateNormalStaticValues.RevertTiltMoveTimeSec1);

        // BGM停止
        StateData.Bgm.Stop();
    }

    /// <summary>
    /// 傾き幅更新時に呼び出される
    /// </summary>
    public void OnUpdatedTiltRatio(float ratio)
    {
        // 再生中なら反応はさせない
        if(this.nowGyro == true)
        {
            // nowGyro stays true from a left, right or inverted reaction until its talk callback
            // clears it, so continuous tilt does not fight that animation.
            return;
        }

        // isEnableGyroAction is false between End and the next Start.
        if(isEnableGyroAction == false)
        {
            return;
        }

        // 傾き反応は基準位置に戻って初めて起きる用にする
        if(this.isAllowTiltInfluence == false && StateData.TalkManager.IsTalk == false)
        {
            // 0.5f(中心)の周辺で戻って初めて起きる用にする
            if((ratio > 0.5f - CharaStateNormalStaticValues.TiltResetRatioThreshold) && 
               (ratio < 0.5f + CharaStateNormalStaticValues.TiltResetRatioThreshold))
            {
                // Follow is re-armed only when ratio is strictly within TiltResetRatioThreshold of
                // 0.5. A ratio of exactly 0.5 re-arms whenever the threshold is positive; 0.0 or
                // 1.0 re-arm only if the threshold is above 0.5.
                this.isAllowTiltInfluence = true;
            }
            // Returns even on the update that re-arms, so following starts with the next ratio
            // update. If a talk is running while follow is disarmed, control falls through to the
            // block below, which does nothing and returns.
            return;
        }

        // 会話中とタッチ可能でない場合は復帰
        if (StateData.TalkManager.IsTalk == true || this.IsInputRectCanHit() == false)
        {
            // 反応可能状態でだけ復帰する
            if (isAllowTiltInfluence == true)
            {
                // Tweenerを破棄する
                if (this.rotateTweener != null)
                {
                    // Stops any follow tween in progress before the pose is returned to neutral.
                    this.rotateTweener.Kill();
                }
                if (this.translateTweener != null)
                {
                    this.translateTweener.Kill();
                }

                // 基準位置に戻す
                this.rootTransform.DORotate(new Vector3(0f, 0f, 0f), CharaStateNormalStaticValues.RevertTiltMoveTimeSec1);
                this.rootTransform.DOLocalMoveX(0f, CharaStateNormalStaticValues.RevertTiltMoveTimeSec1);
                // Disarming here means that after the talk or blocking condition ends, the ratio
                // has to come back near centre before following resumes.
                this.isAllowTiltInfluence = false;
            }
            // Returns whether or not a revert ran, so no follow offset is applied while talking or
            // blocked.
            return;
        }

        // オフセット値を計算
        float posX = Mathf.Lerp(
            -CharaStateNormalStaticValues.TiltPositionXOffset1,
            CharaStateNormalStaticValues.TiltPositionXOffset1,
            ratio);
        // Mathf.Lerp clamps ratio to the range 0 to 1. At ratio 0 the root moves to
        // -TiltPositionXOffset1 and turns +TiltAngleZDegreeOffset1; at 0.5 both are 0; at 1 both
        // signs flip. The position and the rotation always move in opposite directions.
        float rotateZ = Mathf.Lerp(
            CharaStateNormalStaticValues.TiltAngleZDegreeOffset1,
            -CharaStateNormalStaticValues.TiltAngleZDegreeOffset1,
            ratio);
        float posY = Mathf.Lerp(
            this.initialPositionY,
            this.initialPositionY - 0.1f,
            ratio);

        // 回転Tweenerが再生中なら破棄する
        if (this.rotateTweener != null)
        {
            // Each update kills the previous follow tween so only the newest target is animated,
            // instead of several tweens stacking on the same transform.
            this.rotateTweener.Kill();
        }

        // 移動Tweenerが再生中なら破棄する
        if (this.translateTweener != null)
        {
            this.translateTweener.Kill();
        }

        // 指定位置に向けてアニメーション
        this.rotateTweener = this.rootTransform.DORotate(new Vector3(0, 0, rotateZ), CharaStateNormalStaticValues.PreTiltMoveTime);
        // The new tweens are kept so the next update, End, a gesture or OnStartupConcierge can
        // kill them.
        this.translateTweener = this.rootTransform.DOLocalMoveX(posX, CharaStateNormalStaticValues.PreTiltMoveTime);
    }

    /// <summary>
    /// 左方向に傾けられた時に呼ばれる
    /// </summary>
    public void OnTiltedLeft()
    {
        // 再生中なら反応はさせない
        if (this.nowGyro == true)
        {
            // Guards run in this order: a gyro reaction already playing, a high-priority block,
            // gyro disabled, then a talk in progress or an active shake.
            return;
        }

        // 会話可能でない場合は無視
        if(this.IsInputRectCanHit() == false)
        {
            return;
        }

        if (isEnableGyroAction == false)
        {
            return;
        }

        // 会話中とタッチ可能でない場合は何もしない
        if (StateData.TalkManager.IsTalk == true || nowShaking == true)
        {
            return;
        }
        
        // 回転Tweenerが再生中なら破棄する
        if (this.rotateTweener != null)
        {
            // Stops the continuous follow tween so the full-tilt pose below is not overridden.
            this.rotateTweener.Kill();
        }

        // 移動Tweenerが再生中なら破棄する
        if (this.translateTweener != null)
        {
            this.translateTweener.Kill();
        }

        // 傾いた状態にする
        this.rootTransform.DORotate(
            new Vector3(0.0f, 0.0f, CharaStateNormalStaticValues.TiltAngleZDegreeOffset1),
            CharaStateNormalStaticValues.RevertTiltMoveTimeSec1 + CharaStateNormalStaticValues.RevertTiltMoveTimeSec2);
        // The full tilt takes the sum of both revert durations. It mirrors the follow math at
        // ratio 0: rotation +TiltAngleZDegreeOffset1 and X -TiltPositionXOffset1.
        this.rootTransform.DOLocalMoveX(
            -CharaStateNormalStaticValues.TiltPositionXOffset1,
            CharaStateNormalStaticValues.RevertTiltMoveTimeSec1 + CharaStateNormalStaticValues.RevertTiltMoveTimeSec2);

        // 傾き反応は無効に
        this.isAllowTiltInfluence = false;

        // 傾き再生中
        this.nowGyro = true;
        // The published state lets other code see that the left reaction is running until the
        // callback resets it to None.
        StateData.GyroState = CharacterStateData.GyroStateEnum.Tilt_Left;

        // 傾きで話をさせる
        StateData.TalkManager.Play(CharaInfo.Talk.Identifier.Gyro, 0, false, () =>
        {
            // 傾きを戻す
            this.rootTransform.DORotate(new Vector3(0.0f, 0.0f, CharaStateNormalStaticValues.TiltAngleZDegreeOffset2),
                CharaStateNormalStaticValues.RevertTiltMoveTimeSec1)
            .OnComplete(() => {
                // The callback passed to Play returns the pose in two stages: first to the partial
                // angle TiltAngleZDegreeOffset2, then to 0.
                this.rootTransform.DORotate(
                    new Vector3(0.0f, 0.0f, 0.0f), 
                    CharaStateNormalStaticValues.RevertTiltMoveTimeSec2);

                // 傾き再生中をfalseに
                this.nowGyro = false;
                // The rotation chain and the X chain both clear nowGyro, so gyro reactions open
                // again when the first of the two chains finishes.
                StateData.GyroState = CharacterStateData.GyroStateEnum.None;
            });

            // 横移動を戻す
            this.rootTransform.DOLocalMoveX(
                -CharaStateNormalStaticValues.TiltPositionXOffset2,
                CharaStateNormalStaticValues.RevertTiltMoveTimeSec1)
            .OnComplete(() => {
                // The X position likewise goes to -TiltPositionXOffset2 first, then to 0.
                this.rootTransform.DOLocalMoveX(0.0f, CharaStateNormalStaticValues.RevertTiltMoveTimeSec2);

                // 傾き再生中をfalseに
                this.nowGyro = false;
                StateData.GyroState = CharacterStateData.GyroStateEnum.None;
            });
        }, true);
    }

    /// <summary>
    /// 右方向に傾けられた時に呼ばれる
    /// </summary>
    public void OnTiltedRight()
    {
        // 再生中なら反応はさせない
        if (this.nowGyro == true)
        {
            // Mirror of OnTiltedLeft, with the angle and X signs flipped and gyro talk index 1
            // instead of 0.
            return;
        }

        // 会話可能でない場合は無視
        if (this.IsInputRectCanHit() == false)
        {
            return;
        }

        if (isEnableGyroAction == false)
        {
            return;
        }

        // 会話中とタッチ可能でない場合は何もしない
        if (StateData.TalkManager.IsTalk == true || nowShaking == true)
        {
            return;
        }

        // 回転Tweenerが再生中なら破棄する
        if (this.rotateTweener != null)
        {
            this.rotateTweener.Kill();
        }

        // 移動Tweenerが再生中なら破棄する
        if (this.translateTweener != null)
        {
            this.translateTweener.Kill();
        }

        // 傾いた状態にする
        this.rootTransform.DORotate(
            new Vector3(0.0f, 0.0f, -CharaStateNormalStaticValues.TiltAngleZDegreeOffset1),
            CharaStateNormalStaticValues.RevertTiltMoveTimeSec1 + CharaStateNormalStaticValues.RevertTiltMoveTimeSec2);
        this.rootTransform.DOLocalMoveX(
            CharaStateNormalStaticValues.TiltPositionXOffset1,
            CharaStateNormalStaticValues.RevertTiltMoveTimeSec1 + CharaStateNormalStaticValues.RevertTiltMoveTimeSec2);

        // 傾き反応は無効に
        this.isAllowTiltInfluence = false;

        // 傾き再生中
        this.nowGyro = true;
        // While the right reaction plays, GyroState is Tilt_Right.
        StateData.GyroState = CharacterStateData.GyroStateEnum.Tilt_Right;

        // 傾きで話をさせる
        StateData.TalkManager.Play(CharaInfo.Talk.Identifier.Gyro, 1, false, () =>
        {
            // 傾きを戻す
            this.rootTransform.DORotate(
                new Vector3(0.0f, 0.0f, -CharaStateNormalStaticValues.TiltAngleZDegreeOffset2),
                CharaStateNormalStaticValues.RevertTiltMoveTimeSec1)
            .OnComplete(() => {
                // Second stage of the rotation return, from -TiltAngleZDegreeOffset2 to 0.
                this.rootTransform.DORotate(
                    new Vector3(0.0f, 0.0f, 0.0f),
                    CharaStateNormalStaticValues.RevertTiltMoveTimeSec2);

                // 傾き再生中をfalseに
                this.nowGyro = false;
                StateData.GyroState = CharacterStateData.GyroStateEnum.None;
            });

            // 横移動を戻す
            this.rootTransform.DOLocalMoveX(
                CharaStateNormalStaticValues.TiltPositionXOffset2,
                CharaStateNormalStaticValues.RevertTiltMoveTimeSec1)
            .OnComplete(() => {
                // Second stage of the X return, from +TiltPositionXOffset2 to 0.
                this.rootTransform.DOLocalMoveX(0.0f, CharaStateNormalStaticValues.RevertTiltMoveTimeSec2);

                // 傾き再生中をfalseに
                this.nowGyro = false;
                StateData.GyroState = CharacterStateData.GyroStateEnum.None;
            });
        }, true);
    }

    /// <summary>
    /// 左右いずれかに90度以上傾けられて、反転するときに呼ばれる
    /// </summary>
    public void OnInverted()
    {
        // 再生中なら反応はさせない
        if (this.nowGyro == true)
        {
            // Same guard chain as the left and right tilt handlers.
            return;
        }

        // 会話可能でない場合は無視
        if (this.IsInputRectCanHit() == false)
        {
            return;
        }

        if (isEnableGyroAction == false)
        {
            return;
        }

        // 会話中とタッチ可能でない場合は何もしない
        if (StateData.TalkManager.IsTalk == true || nowShaking == true)
        {
            return;
        }

        // 傾き再生中
        this.nowGyro = true;
        // Inversion starts no tween; it only plays gyro talk index 2, and nowGyro blocks other
        // gyro reactions until the callback runs.
        StateData.GyroState = CharacterStateData.GyroStateEnum.Inverted;

        // 傾きで話をさせる
        StateData.TalkManager.Play(CharaInfo.Talk.Identifier.Gyro, 2, false, () =>
        {
            // 傾き再生中をfalseに
            this.nowGyro = false;
            // Only this callback releases nowGyro after an inversion.
            StateData.GyroState = CharacterStateData.GyroStateEnum.None;
        }, true);

        // 傾き反応は無効に
        this.isAllowTiltInfluence = false;
    }

    /// <summary>
    /// 振動し始めたときに呼ばれる
    /// </summary>
    public void OnShakeStart()
    {
        // Unlike the tilt handlers, this does not check nowGyro, so a shake can begin during a
        // tilt or inversion reaction.
        if (this.IsInputRectCanHit() == false)
        {
            return;
        }

        if (isEnableGyroAction == false)
        {
            return;
        }

        // 会話中とタッチ可能でない場合は何もしない
        if (StateData.TalkManager.IsTalk == true)
        {
            return;
        }

        // 悩みモーション再生
        StateData.Animator.SetInteger("SelectNo", 38);
        // SelectNo is set before the "Talk" trigger so the Animator reads the new number when the
        // trigger fires.
        StateData.Animator.SetTrigger("Talk");
        // Talk suppression stays on until OnShakeEnd or OnStartupConcierge turns it off.
        StateData.TalkManager.SetSuppressTalkFlag(true);

        // 傾き反応は無効に
        this.isAllowTiltInfluence = false;

        // nowShaking blocks the left, right and inversion handlers, and it is what lets OnShakeEnd
        // act.
        this.nowShaking = true;
        StateData.GyroState = CharacterStateData.GyroStateEnum.Shake;
    }

    /// <summary>
    /// 振動が終わったときに呼ばれる
    /// </summary>
    public void OnShakeEnd()
    {
        // A shake end with no matching start, or one after End, is ignored.
        if (this.isEnableGyroAction == false || this.nowShaking == false)
        {
            return;
        }

        // The shake flag and talk suppression are cleared before the talk below, so that talk is
        // not suppressed.
        StateData.Animator.SetTrigger("ShakeEnd");
        this.nowShaking = false;

        // Lifts the suppression set in OnShakeStart.
        StateData.TalkManager.SetSuppressTalkFlag(false);

        // If a high-priority block began during the shake, no talk plays and GyroState stays Shake
        // until another handler or Start resets it.
        if (IsInputRectCanHit())
        {
            // 振動して動いてびっくり
            StateData.TalkManager.Play(CharaInfo.Talk.Identifier.Gyro, 3, false, () =>
            {
                StateData.GyroState = CharacterStateData.GyroStateEnum.None;
            }, true);
        }        
    }

    /// <summary>
    /// 声を検知された時
    /// </summary>
    public void OnDetectedVoice()
    {
        // 会話中とタッチ可能でない場合は何もしない
        if (StateData.TalkManager.IsTalk == true)
        {
            // A running talk takes priority over the nod animation.
            return;
        }

        // 再生中のアニメが相槌か騒音なら止めない
        if (StateData.Animator.GetInteger("SelectNo") == DetectedVoiceAnimationNumber ||
            StateData.Animator.GetInteger("SelectNo") == DetectedNoiseAnimationNumber)
        {
            // SelectNo keeps its last value, so later detections are ignored while it still holds
            // 39 or 40.
            return;
        }

        // 相槌アニメ再生
        StateData.Animator.SetInteger("SelectNo", DetectedVoiceAnimationNumber);
        // Same two-step pattern as OnShakeStart: set the number first, then fire the trigger.
        StateData.Animator.SetTrigger("Talk");
    }

    /// <summary>
    /// 雑音を検知された時
    /// </summary>
    public void OnDetectedNoise()
    {
        // 会話中とタッチ可能でない場合は何もしない
        if (StateData.TalkManager.IsTalk == true)
        {
            // Same talk check as OnDetectedVoice.
            return;
        }

        // 再生中のアニメが騒音か相槌なら止めない
        if (StateData.Animator.GetInteger("SelectNo") == DetectedVoiceAnimationNumber ||
            StateData.Animator.GetInteger("SelectNo") == DetectedNoiseAnimationNumber)
        {
            return;
        }
        // Random.value lies between 0 and 1. Below 0.5 it picks 39 and otherwise 40, an even
        // split; for example, 0.3 gives 39 and 0.7 gives 40.
        float animationValue = UnityEngine.Random.value;
        if (animationValue < 0.5f)
        {
            // 相槌アニメ再生
            StateData.Animator.SetInteger("SelectNo", DetectedVoiceAnimationNumber);
        }
        else
        {
            // 騒音アニメ再生
            StateData.Animator.SetInteger("SelectNo", DetectedNoiseAnimationNumber);
        }
        // One trigger serves both choices because SelectNo has already been set.
        StateData.Animator.SetTrigger("Talk");
    }

    /// <summary>
    /// 対話が開始した時
    /// </summary>
    public void OnStartupConcierge()
    {
        // 回転Tweenerが再生中なら破棄する
        if (this.rotateTweener != null)
        {
            // Dialogue start cancels any continuous tilt follow before the neutral pose is
            // restored.
            this.rotateTweener.Kill();
        }

        // 移動Tweenerが再生中なら破棄する
        if (this.translateTweener != null)
        {
            this.translateTweener.Kill();
        }

        // 復帰アニメーション
        this.rootTransform.DORotate(new Vector3(0.0f, 0.0f, 0.0f), CharaStateNormalStaticValues.RevertTiltMoveTimeSec1);
        // These revert tweens are not stored in the tweener fields.
        this.rootTransform.DOLocalMoveX(0.0f, CharaStateNormalStaticValues.RevertTiltMoveTimeSec1);

        // 振動状態も止める
        StateData.Animator.SetTrigger("ShakeEnd");
        // The shake state is reset unconditionally, even if no shake was active. nowGyro is not
        // touched, so a running gyro reaction still ends through its own talk callback.
        this.nowShaking = false;
        // Turns off any suppression left from OnShakeStart so the dialogue can play.
        StateData.TalkManager.SetSuppressTalkFlag(false);
        // GyroState becomes None here, even while a tilt reaction's callback is still pending.
        StateData.GyroState = CharacterStateData.GyroStateEnum.None;
    }
}
