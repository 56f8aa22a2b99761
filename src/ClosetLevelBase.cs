/*
 * Slides the target panel horizontally with a 0.3-second OutQuad tween when a toggle changes. On:
 * the panel moves left so only a 52-unit strip stays visible. Off: it moves back to x 0. Awake
 * must run before OnChange, because it computes both positions.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using DG.Tweening;

// 画面を閉じたリする処理
public abstract class ClosetLevelBase : MonoBehaviour
{
    private const float OffPositionX = 52f;
    private const float Duration = 0.3f;

    [SerializeField] private RectTransform target = null;
    private Tweener nowTweener = null;

    private float dragPosX;
    private float rightPosX;
    private float leftPosX;
    private float offPosX;

    protected virtual void Awake()
    {
        rightPosX = 0f;
        // Example: a width of 300 gives -248, leaving 52 units of the panel on screen.
        leftPosX = -target.rect.width + OffPositionX;
        target.anchoredPosition = new Vector2(rightPosX, target.anchoredPosition.y);
    }

    // トグル切り替わり
    protected virtual void OnChange( bool isOn )
    {
        // The new tween is stored in nowTweener. A tween that is already running is not stopped
        // here.
        if ( isOn )
        {
            nowTweener = target.DOAnchorPosX(leftPosX, Duration).SetEase(Ease.OutQuad);
        }
        else
        {
            nowTweener = target.DOAnchorPosX(rightPosX, Duration).SetEase(Ease.OutQuad);
        }
    }

    public void OnPointerUp( BaseEventData data )
    {
    }

    public void OnBeginDrag( BaseEventData data )
    {
    }

    public void OnDrag( BaseEventData data )
    {
    }

    public void OnEndDrag( BaseEventData data )
    {
    }
}
