/*
 * Lets the user drag the character with one finger and resize it with a two-finger pinch, then
 * clamps its position every frame. Update reads the touches and sets the state: a new single touch
 * enters Move and records its point, two touches enter Scale, and no touches return to Neutral.
 * OnPointerDrag, called through an EventTrigger, moves modelParent only while the state is Move.
 * Init must run before any pinch; otherwise initialScale stays zero and the x and y scale collapse
 * to zero. SwitchEnable and ForceOff gate both gestures, but the position clamp runs regardless.
 */
using UnityEngine;
using UnityEngine.EventSystems;                 // イベントシステムを扱う場合は必要
using UnityEngine.UI;
using Live2D.Cubism.Core;


public class CameraModeCharacterAdjust : MonoBehaviour
{
    public enum State
    {
        Neutral,
        Move,
        Scale
    }

    public Canvas canvas;
    public GameObject modelParent;
    public bool ForceOff { get; set; }

    const float MoveSpeed = 1f;
    const float ScalingSpeed = 0.4f;
    const float MinScale = 0.5f;
    const float MaxScale = 2f;
    bool isEnableAdjust;

    State state;
    float lastTwoTappedDistance;
    Vector2 lastTappedPoint = Vector2.zero;

    Vector3 initialScale = Vector3.zero;
    /// <summary>
    /// Multiplier applied to initialScale; the clamp in Update keeps it between 0.5 and 2.
    /// </summary>
    float userScale = 1f;

    float offsetY = -886f;
    float topOffsetY = -656f;
    float bottomOffsetY = -580f;
    float scalingOffsetY = 480f;

    public void Init(CubismModel model)
    {
        initialScale = this.modelParent.transform.localScale;
    }

    public void SwitchEnable(bool isEnableAdjust)
    {
        this.isEnableAdjust = isEnableAdjust;
    }

    // Editor上で便宜上登録してある。※EventTriggerから呼ばれる
    public void OnPointerDown(BaseEventData data)
    {
    }

    // Editor上で便宜上登録してある。
    public void OnPointerDrag(BaseEventData data)
    {
        // シングルタップによって移動を行う処理。
        if (this.isEnableAdjust == true && this.ForceOff == false)
        {
            if(state == State.Move)
            {
                PointerEventData mouseEvent = data as PointerEventData;

                // Because lastTappedPoint is updated on every drag event, each event moves the
                // model only by the distance since the previous event.
                Vector2 nextPosition = mouseEvent.position - this.lastTappedPoint;

                this.lastTappedPoint = mouseEvent.position;

                modelParent.transform.localPosition += new Vector3(nextPosition.x, nextPosition.y, 0f) * MoveSpeed;
            }
        }
    }

    // Editor上で便宜上登録してある。
    public void OnPointerUp(BaseEventData data)
    {
    }

    public void Update()
    {
        // 二本指によって拡大縮小を行う処理。
        if (this.isEnableAdjust == true && this.ForceOff == false
            && Input.touchCount >= 2)
        {
            state = State.Scale;
            Touch touchFirst = Input.GetTouch(0);
            Touch touchSecond = Input.GetTouch(1);

            // 指が触れた瞬間。
            if (touchSecond.phase == TouchPhase.Began)
            {
                this.lastTwoTappedDistance = Vector2.Distance(touchFirst.position, touchSecond.position);
            }
            // 指を触れ続けている状態かつ一歩でも動いたら。
            else if (touchFirst.phase == TouchPhase.Moved
                && touchSecond.phase == TouchPhase.Moved)
            {
                // 前回の指の距離と今回の指の距離の差を算出する。
                float nowTwoTappedDistance = Vector2.Distance(touchFirst.position, touchSecond.position);
                // Compares against the previous frame's distance, so the ratio is the change per
                // frame, not since the pinch began.
                float distanceRate = nowTwoTappedDistance / lastTwoTappedDistance;
                // This equals userScale times (0.6 + 0.4 × rate): a rate of 1.5 scales by 1.2, and
                // a rate of 1 leaves it unchanged.
                this.userScale = this.userScale * 0.6f + this.userScale * distanceRate * ScalingSpeed;

                // Maxで2.0倍。Minで0.5倍になるように丸める。
                this.userScale = Mathf.Clamp(this.userScale, MinScale, MaxScale);
                // Z keeps its initial value, so only width and height grow.
                this.modelParent.transform.localScale = new Vector3(this.initialScale.x * this.userScale, this.initialScale.y * this.userScale, this.initialScale.z);

                this.lastTwoTappedDistance = Vector2.Distance(touchFirst.position, touchSecond.position);
            }
        }
        else if (this.isEnableAdjust == true && this.ForceOff == false
                && Input.touchCount == 1)
        {
            Touch touche = Input.GetTouch(0);

            // Only a fresh touch enters Move. When one finger lifts after a pinch, the state stays
            // Scale, so the remaining finger cannot drag.
            if (touche.phase == TouchPhase.Began)
            {
                state = State.Move;
                this.lastTappedPoint = touche.position;
            }
        }
        else if (Input.touchCount == 0)
        {
            state = State.Neutral;
            lastTappedPoint = Vector2.zero;
        }

        Vector3 leftTop = Camera.main.ScreenToWorldPoint(Vector3.zero);
        leftTop.Scale(new Vector3(1, -1, 1));
        Vector3 rightBottom = Camera.main.ScreenToWorldPoint(new Vector3(Screen.width, Screen.height, 0));
        rightBottom.Scale(new Vector3(1, -1, 1));

        // On a 1080×1920 screen this is -0.75 + 0.5625 = -0.1875.
        float offset = -0.75f + (float)Screen.width / Screen.height;

        RectTransform _model= modelParent.GetComponent<RectTransform>();

        Vector3 _modelPos = _model.localPosition;
        // X may range over one screen width either side, in local units.
        _modelPos.x = Mathf.Clamp(_modelPos.x,-Screen.width, Screen.width);

        // With offset -0.1875 and userScale 1, y is held between -886 + 123 = -763 and 108.75. At
        // userScale 2, the bounds become -1243 and 588.75.
        _modelPos.y = Mathf.Clamp(_modelPos.y,
            offsetY + topOffsetY * offset - scalingOffsetY * (userScale - 1), // 大きくするほどスライドできる範囲を狭くする計算
            bottomOffsetY * offset + scalingOffsetY * (userScale - 1));  // 小さくするほどスライドできる範囲を狭くする計算
        _model.localPosition = _modelPos;
    }
}
