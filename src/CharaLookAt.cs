/*
 * Makes a Live2D character's eyes and head follow a pointer held on the screen. The pointer
 * handlers turn the touch position into a 0 to 1 look direction and move a particle effect to the
 * touch. LateUpdate ramps a blend weight toward 1 while the pointer is held and toward 0 after
 * release, then lerps the eye-ball and head-angle parameters toward that direction. Init must be
 * called with the loaded model before LateUpdate runs, because the loops read the parameter arrays
 * it fills.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using Live2D.Cubism.Core;

/// <summary>
/// キャラ目線追従
/// </summary>
public class CharaLookAt : MonoBehaviour
{
    /// <summary>
    /// 追加重み
    /// </summary>
    const float AddWeight = 5f;

    /// <summary>
    /// 起動キャンバス
    /// </summary>
    [SerializeField]
    Canvas canvas = null;

    /// <summary>
    /// 中心座標のオブジェクト
    /// </summary>
    [SerializeField]
    Transform lookCenterObj = null;

    /// <summary>
    /// エフェクト
    /// </summary>
    [SerializeField]
    ParticleSystem lookEffect = null;

    /// <summary>
    /// 目線追従フラグ
    /// </summary>
    bool isLookAt = false;

    /// <summary>
    /// 目線追従割合
    /// </summary>
    float lookAtRatio = 0;

    /// <summary>
    /// 方向
    /// </summary>
    Vector2 lookParam = Vector2.zero;

    /// <summary>
    /// パラメーター
    /// </summary>
    CubismParameter[] parameterX = null;

    /// <summary>
    /// パラメーター
    /// </summary>
    CubismParameter[] parameterY = null;

    /// <summary>
    /// ルックアットを許可するか？
    /// </summary>
    bool enableLookAt = true;

    /// <summary>
    /// ルックアットを許可するプロパティ
    /// </summary>
    /// <value>合否</value>
    public bool EnableLookAt
    {
        set
        {
            enableLookAt = value;
            // Disabling also drops a look already in progress, while enabling does not start one
            // until the next pointer down.
            isLookAt &= value;//Input情報を切る
        }
    }

    /// <summary>
    /// ロード後のデータを渡す
    /// </summary>
    public void Init(CubismModel model)
    {
        // For each axis, index 0 holds the eye-ball parameter and index 1 the head-angle
        // parameter. A name that is not found in the model leaves its slot null.
        parameterX = new CubismParameter[2];
        parameterY = new CubismParameter[2];

        foreach (var p in model.Parameters)
        {
            if (p.name == "PARAM_EYE_BALL_X")
            {
                parameterX[0] = p;
            }
            else if (p.name == "PARAM_ANGLE_X")
            {
                parameterX[1] = p;
            }
            else if (p.name == "PARAM_EYE_BALL_Y")
            {
                parameterY[0] = p;
            }
            else if (p.name == "PARAM_ANGLE_Y")
            {
                parameterY[1] = p;
            }
        }
    }

    /// <summary>
    /// 画面の位置に合わせて視点を変化
    /// </summary>
    public void LateUpdate()
    {
        // The weight moves by AddWeight per second, so starting or ending full following takes 0.2
        // seconds.
        lookAtRatio = ToTarget(lookAtRatio, isLookAt ? 1f : 0f);

        foreach (var param in parameterX)
        {
            // Maps the 0 to 1 direction onto the parameter's own range, so a range of -30 to 30
            // with lookParam.x 0.75 gives 15. At weight 0 the lerp leaves the current value as it
            // is.
            float range = param.MinimumValue + (param.MaximumValue - param.MinimumValue) * lookParam.x;
            param.Value = Mathf.Lerp(param.Value, range, lookAtRatio);
        }
        foreach (var param in parameterY)
        {
            float range = param.MinimumValue + (param.MaximumValue - param.MinimumValue) * lookParam.y;
            param.Value = Mathf.Lerp(param.Value, range, lookAtRatio);
        }
    }

    /// <summary>
    /// 目線を向ける
    /// </summary>
    /// <param name="val"></param>
    /// <param name="target"></param>
    private float ToTarget(float val, float target)
    {

        if (val < target)
        {
            val += AddWeight * Time.deltaTime;
            val = Mathf.Min(val, target);
        }
        else if (val > target)
        {
            val -= AddWeight * Time.deltaTime;
            val = Mathf.Max(val, target);
        }

        return val;
    }

    /// <summary>
    /// 突っついた時のイベント.
    /// </summary>
    /// <remarks>ドラッグでも起動する.</remarks>
    public void OnPointerDown(BaseEventData data)
    {
        // A pointer down while look-at is disabled does nothing.
        isLookAt = enableLookAt;

        if (isLookAt)
        {
            var pointData = data as PointerEventData;

            lookParam = ChangeTapSpace(pointData.position);

            //lookEffectを有効にする
            if (lookEffect.gameObject.activeSelf == false)
            {
                // The first press activates the effect object. Later presses restart it with Play,
                // because OnPointerUp only stops it and leaves it active.
                lookEffect.gameObject.SetActive(true);
            }
            else
            {
                lookEffect.Play();
            }

            // The effect is placed at the touch point in world space, with z forced to 0.
            Vector3 setPosition = pointData.pressEventCamera.ScreenToWorldPoint(pointData.position);
            setPosition.z = 0.0f;

            lookEffect.transform.position = setPosition;
        }
    }

    /// <summary>
    /// ドラッグした時のイベント.
    /// </summary>
    public void OnPointerDrag(BaseEventData data)
    {
        var pointData = data as PointerEventData;

        // The direction is updated even when look-at is off, but it only has an effect while the
        // weight is above 0.
        lookParam = ChangeTapSpace(pointData.position);

        Vector3 setPosition = pointData.pressEventCamera.ScreenToWorldPoint(pointData.position);
        setPosition.z = 0.0f;

        lookEffect.transform.position = setPosition;
    }

    /// <summary>
    /// 顔から指を離した時の反応.
    /// </summary>
    public void OnPointerUp(BaseEventData data)
    {
        //指を離したらlookEffectを無効にする.
        lookEffect.Stop();

        // LateUpdate then lowers the weight back to 0, ending the blend toward the pointer
        // direction.
        isLookAt = false;
    }

    /// <summary>
    /// xy値を0〜1スケールに変更する.
    /// </summary>
    /// <param name="tapPos">タッチポジション.</param>
    private Vector2 ChangeTapSpace(Vector2 tapPos)
    {
        // Each axis is split at the screen position of the center object, so that point maps to
        // 0.5. Example: with a 1000-pixel-wide canvas and the center at x 400, a tap at 200 gives
        // 0.25, and a tap at 700 gives 0.5 + 300/600*0.5 = 0.75.
        var center = Camera.main.WorldToScreenPoint(lookCenterObj.position);
        Rect rect = canvas.pixelRect;

        if (tapPos.x <= center.x)
        {
            tapPos.x = tapPos.x / center.x * 0.5f;
        }
        else
        {
            tapPos.x = 0.5f + (tapPos.x - center.x) / (rect.width - center.x) * 0.5f;
        }

        if (tapPos.y <= center.y)
        {
            tapPos.y = tapPos.y / center.y * 0.5f;
        }
        else
        {
            tapPos.y = 0.5f + (tapPos.y - center.y) / (rect.height - center.y) * 0.5f;
        }

        //値を0以上1以下にする.
        tapPos.x = Mathf.Clamp01(tapPos.x);
        tapPos.y = Mathf.Clamp01(tapPos.y);

        return tapPos;
    }
}
