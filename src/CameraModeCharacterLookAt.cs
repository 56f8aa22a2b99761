/*
 * Turns screen input into where a Live2D face looks. Taps, drags or LookAtPlayer calls set a point
 * from 0 to 1 on each axis, and LateUpdate blends the eye ball and head angle parameters toward it
 * every frame. A ratio ramps between 0 and 1 at a fixed rate, so the look fades in and out instead
 * of snapping. It rises only after a pointer-down while look mode is enabled, and ForceOff fades
 * it back to 0.
 */
using Live2D.Cubism.Core;
using UnityEngine;

public class CameraModeCharacterLookAt : MonoBehaviour
{
    /// <summary>
    /// Ramp speed per second for lookAtRatio; at 5 the ratio goes from 0 to 1 in 0.2 seconds.
    /// </summary>
    const float AddWeight = 5f;
    public Canvas canvas;
    public Transform lookCenterObj;

    /// <summary>
    /// Look AtをOffにする変数
    /// </summary>
    public bool ForceOff { get; set; }
    bool isEnableLookAt;

    float lookAtRatio;
    /// <summary>
    /// Latched true by the first pointer-down while enabled and never cleared here, so until then
    /// the ratio target stays 0 even in look mode.
    /// </summary>
    bool startedLookAt;
    bool isTapping;

    CubismParameter[] parameterX;
    CubismParameter[] parameterY;
    Vector2 lookParam = Vector2.zero;

    public void Init(CubismModel model)
    {
        parameterX = new CubismParameter[2];
        parameterY = new CubismParameter[2];

        foreach (var parameter in model.Parameters)
        {
            if (parameter.name == "PARAM_EYE_BALL_X")
            {
                parameterX[0] = parameter;
            }
            else if (parameter.name == "PARAM_ANGLE_X")
            {
                parameterX[1] = parameter;
            }
            else if (parameter.name == "PARAM_EYE_BALL_Y")
            {
                parameterY[0] = parameter;
            }
            else if (parameter.name == "PARAM_ANGLE_Y")
            {
                parameterY[1] = parameter;
            }
        }
    }

    public void SwitchEnable(bool isEnableLookAt)
    {
        this.isEnableLookAt = isEnableLookAt;
    }

    public void LateUpdate()
    {
        if (isEnableLookAt == true && this.ForceOff == false)
        {
            lookAtRatio = ToTarget(lookAtRatio, startedLookAt ? 1f : 0f);
        }
        else
        {
            lookAtRatio = ToTarget(lookAtRatio, 0f);
        }

        if (parameterX != null)
        {
            foreach (var parameter in parameterX)
            {
                // Maps the 0-to-1 point onto the parameter's range. With a range of -30 to 30 and
                // lookParam.x at 0.75 the target is 15, and Lerp moves the current value
                // lookAtRatio of the way there each frame.
                float target = parameter.MinimumValue + (parameter.MaximumValue - parameter.MinimumValue) * lookParam.x;
                parameter.Value = Mathf.Lerp(parameter.Value, target, lookAtRatio);
            }
        }

        if (parameterY != null)
        {
            foreach (var parameter in parameterY)
            {
                float target = parameter.MinimumValue + (parameter.MaximumValue - parameter.MinimumValue) * lookParam.y;
                parameter.Value = Mathf.Lerp(parameter.Value, target, lookAtRatio);
            }
        }
    }

    // 目標値へ徐々に近づける
    float ToTarget(float val, float target)
    {
        // Steps by AddWeight times the frame time and clamps at the target so it never overshoots;
        // an equal value comes back unchanged.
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

    public void LookAtPlayer(Vector2 position)
    {
        // Skipped while a pointer is held so a tap wins; unlike the pointer handlers it does not
        // check isEnableLookAt or ForceOff.
        if (isTapping == false)
        {
            // An x of 0 maps to 0.5 and half the screen width to 0.675; a y of 0 maps to 0.5 and
            // the full screen height to 1.0.
            position.x = (position.x * 0.35f + Screen.width * 0.5f) / Screen.width;
            position.y = (position.y * 0.5f / Screen.height) + 0.5f;
            lookParam = position;
        }
    }

    // Editor上で便宜上登録してある。
    public void OnPointerDown(UnityEngine.EventSystems.BaseEventData data)
    {
        if (!startedLookAt)
        {
            startedLookAt = isEnableLookAt;
        }

        if (this.isEnableLookAt == true && this.ForceOff == false)
        {
            UnityEngine.EventSystems.PointerEventData mouseEvent = data as UnityEngine.EventSystems.PointerEventData;
            this.lookParam = ChangeTapSpace(mouseEvent.position);
        }
        isTapping = true;
    }

    // Editor上で便宜上登録してある。
    public void OnPointerDrag(UnityEngine.EventSystems.BaseEventData data)
    {
        if (this.isEnableLookAt == true && this.ForceOff == false)
        {
            UnityEngine.EventSystems.PointerEventData mouseEvent = data as UnityEngine.EventSystems.PointerEventData;
            this.lookParam = ChangeTapSpace(mouseEvent.position);
        }
    }

    // Editor上で便宜上登録してある。
    public void OnPointerUp(UnityEngine.EventSystems.BaseEventData data)
    {
        isTapping = false;
    }

    Vector2 ChangeTapSpace(Vector2 tapPos)
    {
        Vector3 centerObjPos = Camera.main.WorldToScreenPoint(this.lookCenterObj.position);
        Rect rect = canvas.pixelRect;

        // x値を0.0~1.0に再変換したものを入れる
        if (tapPos.x <= centerObjPos.x)
        {
            // Each axis is split at the center object's screen position so that point maps to 0.5.
            // With the center at x 400 on a 1000-pixel canvas, a tap at 200 gives 0.25 and a tap
            // at 700 gives 0.5 + 300/600 * 0.5 = 0.75.
            tapPos.x = (tapPos.x / centerObjPos.x) * 0.5f;
        }
        else
        {
            tapPos.x = 0.5f + (tapPos.x - centerObjPos.x) / (rect.width - centerObjPos.x) * 0.5f;
        }

        // y値を0.0~1.0に再変換して入れる
        if (tapPos.y <= centerObjPos.y)
        {
            tapPos.y = (tapPos.y / centerObjPos.y) * 0.5f;
        }
        else
        {
            tapPos.y = 0.5f + (tapPos.y - centerObjPos.y) / (rect.height - centerObjPos.y) * 0.5f;
        }

        // Clamped because taps past the canvas edge can land outside 0 to 1.
        tapPos.x = Mathf.Clamp01(tapPos.x);
        tapPos.y = Mathf.Clamp01(tapPos.y);

        return tapPos;
    }
}
