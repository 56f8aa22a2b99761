/*
 * Slides the album screen's pages sideways with DOTween, and animates a photo growing from its
 * grid cell to the full-width detail view or shrinking back. Page and tab positions are multiples
 * of one canvas width, so each page sits exactly one screen away from its neighbour.
 * StartOpenAnimation or StartCloseAnimation records the start and end rectangles and a callback.
 * Update then interpolates position and size over 0.25 seconds, hides the animation object and
 * invokes the callback. Open and close share the same endpoint fields, timer and callback, so
 * starting one while the other runs replaces them.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class AlbumUITweenManager : MonoBehaviour
{
    /// <summary>
    /// Zero makes tab changes jump instantly instead of sliding.
    /// </summary>
    private const float ChangeTabDurationSec = 0f;
    private const float ChangeUIPageDurationSec = 0.25f;
    private const float OpenAnimationDurationSec = 0.25f;

    public Canvas canvas;

    public RectTransform mainUI;

    public RectTransform letterUI;

    public RectTransform albumListUI;

    public RectTransform reminiscenceListUI;

    public RectTransform letterListUI;

    public GameObject openAnimationObject;

    public GameObject closeAnimationObject;

    /// <summary>
    /// Start and end of the current open or close animation; both kinds of animation use these same
    /// fields.
    /// </summary>
    private Vector3 originalPos = Vector3.zero;

    private Vector2 originalSize = Vector2.zero;

    private Vector3 targetPos = Vector3.zero;

    private Vector2 targetSize = Vector2.zero;

    private bool isEnableOpenAnimation = false;

    private bool isEnableCloseAnimation = false;

    [SerializeField]
    private SoundSe[] soundSE;

    /// <summary>
    /// Seconds since the current animation started; it is reset to zero when an animation starts
    /// and when it ends.
    /// </summary>
    private float elapsedTime = 0.0f;

    private System.Action completedCB;

    private RectTransform targetRect;

    //----------------------------------------------------------------------
    // LIFECYCLE
    //----------------------------------------------------------------------

    // ページオフセット
    private float UIPageOffsetX
    {
        // Canvas width in canvas units: pixel width divided by the scale factor. For example, 1080
        // pixels at scale 1.5 gives 720, which is one page step.
        get { return this.canvas.pixelRect.width * (1.0f / this.canvas.scaleFactor); }
    }

    // 写真引き伸ばしサイズ
    private float PhotoWH
    {
        // Same value as the page offset, used for both sides of the enlarged photo so it becomes a
        // square as wide as the canvas.
        get { return this.canvas.pixelRect.width * (1.0f / this.canvas.scaleFactor); }
    }

    void Start()
    {
        // Zero-duration tweens place the pages at once: the main page on screen, the letter page
        // one width to the right, and the three list tabs laid out left to right at 0, one and two
        // widths.
        this.mainUI.DOAnchorPosX(0f, 0f);

        this.letterUI.DOAnchorPosX(this.UIPageOffsetX, 0f);

        this.albumListUI.DOAnchorPosX(0.0f, 0f);

        this.reminiscenceListUI.DOAnchorPosX(this.UIPageOffsetX, 0f);

        this.letterListUI.DOAnchorPosX(this.UIPageOffsetX * 2f, 0f);
    }

    //----------------------------------------------------------------------
    // INTERFACE
    //----------------------------------------------------------------------

    // タブ遷移
    public void ChangeTab(int index)
    {
        this.soundSE[0].Play();

        // Moves the three lists together so the tab at index lands on screen. For index 1 the
        // album list goes to minus one width, reminiscences to 0 and letters to one width.
        this.albumListUI.DOAnchorPosX(-this.UIPageOffsetX * index, ChangeTabDurationSec);

        this.reminiscenceListUI.DOAnchorPosX(-this.UIPageOffsetX * index + this.UIPageOffsetX, ChangeTabDurationSec);

        this.letterListUI.DOAnchorPosX(-this.UIPageOffsetX * index + this.UIPageOffsetX * 2f, ChangeTabDurationSec);
    }

    // お手紙ページオープン
    public void OpenLetterUI()
    {
        // The main and letter pages move by the same width over the same 0.25 seconds, so they
        // stay side by side while sliding.
        this.mainUI.DOAnchorPosX(-this.UIPageOffsetX, ChangeUIPageDurationSec);

        this.letterUI.DOAnchorPosX(0f, ChangeUIPageDurationSec);
    }

    // お手紙ページクローズ
    public void CloseLetterUI()
    {
        this.mainUI.DOAnchorPosX(0f, ChangeUIPageDurationSec);

        this.letterUI.DOAnchorPosX(this.UIPageOffsetX, ChangeUIPageDurationSec);
    }

    // オープン開始
    public void StartOpenAnimation(RectTransform originalRect, Texture originalTexture, System.Action completedCB)
    {
        // The open animation starts at the grid photo's world position with the animation object's
        // own current size. It heads for the world origin and a canvas-wide square.
        openAnimationObject.SetActive(true);

        RawImage openAnimationRawImage = openAnimationObject.GetComponent<RawImage>();
        openAnimationRawImage.texture = originalTexture;

        this.openAnimationObject.transform.position = originalRect.position;

        this.isEnableOpenAnimation = true;

        RectTransform objectRectTransform = openAnimationObject.GetComponent<RectTransform>();
        originalSize = objectRectTransform.sizeDelta;
        originalPos = openAnimationObject.transform.position;

        targetSize = new Vector2(PhotoWH, PhotoWH);
        targetPos = new Vector3(0f, 0f, openAnimationObject.transform.position.z);

        this.completedCB = completedCB;

        this.elapsedTime = 0;
    }

    // クローズ開始
    public void StartCloseAnimation(RectTransform originalRect, RectTransform targetRect, Texture originalTexture, System.Action completedCB)
    {
        // Unlike the open animation, the close object first takes the detail photo's size, so it
        // starts exactly matching the enlarged photo.
        closeAnimationObject.SetActive(true);

        RawImage closeAnimationRawImage = closeAnimationObject.GetComponent<RawImage>();
        closeAnimationRawImage.texture = originalTexture;

        this.closeAnimationObject.transform.position = originalRect.position;

        RectTransform objectRectTransform = closeAnimationObject.GetComponent<RectTransform>();
        objectRectTransform.sizeDelta = originalRect.sizeDelta;

        this.isEnableCloseAnimation = true;

        originalSize = objectRectTransform.sizeDelta;
        originalPos = closeAnimationObject.transform.position;

        targetSize = targetRect.sizeDelta;
        targetPos = targetRect.position;

        // The target rect is kept so Update can reread its position and size every frame, letting
        // the shrinking photo follow the grid cell if it moves.
        this.targetRect = targetRect;

        this.completedCB = completedCB;

        this.elapsedTime = 0;
    }

    // アニメーション更新
    void Update()
    {
        // Interpolation runs only while an animation flag is set; the DOTween page slides are
        // independent of this.
        if (this.isEnableOpenAnimation || this.isEnableCloseAnimation)
        {
            this.elapsedTime += Time.deltaTime;
            // On the first frame past 0.25 seconds the object is hidden without a last
            // interpolation step, and the callback runs.
            if (this.elapsedTime > OpenAnimationDurationSec)
            {
                // オープンアニメーション終了
                if(this.isEnableOpenAnimation)
                {
                    RectTransform objectRectTransform = openAnimationObject.GetComponent<RectTransform>();
                    // Restoring the starting size means the next open animation begins from that
                    // size rather than from the enlarged square.
                    objectRectTransform.sizeDelta = originalSize;

                    openAnimationObject.SetActive(false);

                    if (this.completedCB != null)
                    {
                        this.completedCB();
                    }
                }

                // クローズアニメーション終了
                if (this.isEnableCloseAnimation)
                {
                    closeAnimationObject.SetActive(false);

                    if (this.completedCB != null)
                    {
                        this.completedCB();
                    }
                }

                this.isEnableOpenAnimation = false;

                this.isEnableCloseAnimation = false;

                this.elapsedTime = 0;
            } else
            {

                // Defaults to the open object and is switched to the close object below when
                // closing.
                RectTransform objectRectTransform = openAnimationObject.GetComponent<RectTransform>();
                // オープンアニメーション
                if (this.isEnableOpenAnimation)
                {
                    // Targets are recomputed each frame, so a change in canvas size during the
                    // open animation is followed.
                    targetSize = new Vector2(PhotoWH, PhotoWH);
                    targetPos = new Vector3(0f, 0f, openAnimationObject.transform.position.z);
                }
                // クローズアニメーション
                if (this.isEnableCloseAnimation)
                {
                    objectRectTransform = closeAnimationObject.GetComponent<RectTransform>();
                    targetSize = this.targetRect.sizeDelta;
                    targetPos = this.targetRect.position;
                }

                // Linear interpolation by the fraction elapsed/0.25. For example, at 0.1 seconds
                // the object is 40 percent of the way from start to target in both position and
                // size.
                objectRectTransform.position = new Vector3(Mathf.Lerp(originalPos.x, targetPos.x, elapsedTime / OpenAnimationDurationSec), Mathf.Lerp(originalPos.y, targetPos.y, elapsedTime / OpenAnimationDurationSec), Mathf.Lerp(originalPos.z, targetPos.z, elapsedTime / OpenAnimationDurationSec));
                objectRectTransform.sizeDelta = new Vector2(Mathf.Lerp(originalSize.x, targetSize.x, elapsedTime / OpenAnimationDurationSec), Mathf.Lerp(originalSize.y, targetSize.y, elapsedTime / OpenAnimationDurationSec));
            }
        }
    }
}
