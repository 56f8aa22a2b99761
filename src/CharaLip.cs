/*
 * Moves a Live2D mouth-opening value toward a target that Talk sets, once per frame in LateUpdate.
 * Text mode opens the mouth linearly and then closes it again, while Voice mode eases toward the
 * latest target by a gap-dependent step.
 */
using UnityEngine;
using Live2D.Cubism.Core;
using Live2D.Cubism.Framework.MouthMovement;

/// <summary>
/// キャラクターを喋らせる
/// </summary>
public class CharaLip : MonoBehaviour
{
    public enum OpenType
    {
        /// <summary>
        /// 音声再生.
        /// </summary>
        Voice,
        /// <summary>
        /// テキスト再生.
        /// </summary>
        Text,
    }

    /// <summary>
    /// テキスト再生時の開閉時間.
    /// </summary>
    const float Speed = 0.14f;

    /// <summary>
    /// Model.
    /// </summary>
    [SerializeField]
    CharacterLoader loader = null;

    /// <summary>
    /// パラメーター.
    /// </summary>
    CubismMouthController mouth = null;

    //!<値
    float nowParam = 0;
    //!<遅れる値
    float targetParam = 0;
    //!<自然な開閉を制御するための値
    //!<スピードは[急-自然-緩]
    float errorMargin = 0.25f;
    /// <summary>
    /// Voice-mode blend factors per frame: normalSpeed applies to gaps from 0.1 up to errorMargin,
    /// closeSpeed when closing by more than errorMargin, and openSpeed when opening by more.
    /// </summary>
    float normalSpeed = 0.15f;
    float closeSpeed = 0.25f;
    float openSpeed = 0.4f;
    OpenType openType = OpenType.Voice;

    /// <summary>
    /// キャラクターの口パク
    /// </summary>
    /// <param name="type"></param>
    /// <param name="open"></param>
    public void Talk(OpenType type, float open)
    {
        openType = type;
        targetParam = open;
    }

    private void LateUpdate()
    {
        //ターゲット情報不完全.
        if (mouth == null)
        {
            // The mouth is looked up again each frame until the loader's linker exists, and the
            // frame in which it is found is skipped.
            if (loader != null && loader.Linker != null)
            {
                mouth = loader.Linker.Mouth;
            }
            return;
        }

        // When both values are zero the mouth is at rest and the controller is left untouched.
        if ((nowParam != 0) || (targetParam != 0))
        {
            mouth.enabled = true;

            if (openType == OpenType.Text)
            {
                UpdateText();
            }
            else
            {
                UpdateVoice();
            }
        }
    }

    private void UpdateText()
    {
        if (nowParam < targetParam)
        {
            // Steps 1/Speed per second, so a full 0 to 1 opening takes 0.14 seconds.
            nowParam += Time.deltaTime / Speed;
            if (nowParam >= targetParam)
            {
                nowParam = targetParam;
                // Reaching a nonzero target resets it to 0, so the following frames close the
                // mouth and each Talk call in Text mode gives one open-and-close cycle.
                if (targetParam != 0)
                {
                    targetParam = 0;
                }
            }
            mouth.MouthOpening = nowParam;
        }
        else if (nowParam > targetParam)
        {
            nowParam -= Time.deltaTime / Speed;
            if (nowParam <= targetParam)
            {
                nowParam = targetParam;
                if (targetParam != 0)
                {
                    targetParam = 0;
                }
            }
            mouth.MouthOpening = nowParam;
        }
    }

    private void UpdateVoice()
    {
        // Example: opening from 0 toward 1 gives a gap of 1, which is above errorMargin and
        // negative, so openSpeed 0.4 applies and nowParam becomes 0.4 on the first frame. The
        // blend is applied per frame and is not scaled by deltaTime.
        float speed = 1;
        if (Mathf.Abs(nowParam - targetParam) < 0.1f)
        {
            speed = 0.05f;
        }
        else if (Mathf.Abs(nowParam - targetParam) < errorMargin)
        {
            speed = normalSpeed;
        }
        else if ((nowParam - targetParam) > errorMargin)
        {
            speed = closeSpeed;
        }
        else
        {
            speed = openSpeed;
        }
        //時間短縮１倍にして補完する
        nowParam = (nowParam * Mathf.Max(0, 1 - speed)) + (targetParam * speed);

        // Snapping tiny values to zero lets the rest check in LateUpdate stop updating once the
        // target is 0.
        if (nowParam < 0.001f) nowParam = 0;
        nowParam = Mathf.Min(1, nowParam);

        mouth.MouthOpening = nowParam;
    }
}
