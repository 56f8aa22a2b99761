/*
 * Implements a looping vertical picker that shows heightPer.Length-1 reused item objects over the
 * numbers 0 to maxContentCount-1. Dragging adds to moveY, measured in items, where 1 means the
 * next item is centred. On release, the average of the recent drag deltas becomes flick momentum,
 * which decays until UpdateFit snaps moveY to 0 or 1. Each UpdateExe folds whole steps of moveY
 * into centerNo, moves itemsParent, blends item heights between neighbouring heightPer entries,
 * renumbers items when the centre shifts, and invokes onValueChanged when the current item
 * changes. Awake creates the items and Start measures the layout. CenterContent and
 * MaxContentCount take effect on the next Update through nextUpdateForce.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;

public class VerticalScroll : MonoBehaviour, IDragHandler, IPointerDownHandler, IPointerUpHandler
{
    #region クラス定義

    [Serializable]
    public class OnValueChangedCB : UnityEvent<int> { }

    #endregion

    #region SerializeField
    [SerializeField]
    [Label("項目プレハブ")]
    private GameObject itemPrefab;

    [SerializeField]
    [Label("項目の親")]
    private RectTransform itemsParent;

    [SerializeField]
    [Label("項目数")]
    private int maxContentCount = 24;

    [SerializeField]
    [Label("中央項目の番号")]
    private int centerNo;

    /// <summary>
    /// Each entry is a fraction of the area height. Item i blends from heightPer[i] at moveY 0 to
    /// heightPer[i+1] at moveY 1. With these five entries there are 4 items and centerItemIdx is 1.
    /// </summary>
    [SerializeField]
    private float[] heightPer = new float[]{
        0.10f,
        0.20f,
        0.60f,
        0.20f,
        0.10f
    };

    [SerializeField]
    private SoundSe valueChangedSE;

    [SerializeField]
    private OnValueChangedCB onValueChanged = new OnValueChangedCB();  

    #endregion

    #region プロパティ

    public OnValueChangedCB OnValueChanged { get { return onValueChanged; } }

    /// <summary>
    /// 現在の項目を取得する。
    /// </summary>
    public RectTransform CurrentItem { get { return moveY <= 0.5f ? items[centerItemIdx] : items[centerItemIdx+1]; } }

    /// <summary>
    /// The number is parsed back from the item name that UpdateItemNo assigns.
    /// </summary>
    public int CurrectContentNo { get { return NameToNowNo(CurrentItem.name); } }

    /// <summary>
    /// Reads the content of the centre slot. int.Parse throws if that content is not integer text.
    /// </summary>
    public int CurrentContentInt { get { return int.Parse(scrollItems[centerItemIdx].GetContent()); } }

    public int GetContentNo(int content)
    {
        // Returns 0 until Awake has created the items.
        if (scrollItems == null) { return 0; }
        return scrollItems[centerItemIdx].GetContentNo(content.ToString());
    }

    /// <summary>
    /// 操作の有効化を行う
    /// </summary>
    public bool IsInput { get { return isInput; } set { isInput = value; } }

    /// <summary>
    /// 中央項目の番号を設定する。
    /// </summary>
    public int CenterContent
    {
        set
        {
            centerNo = value;
            // The next Update runs UpdateExe in forced mode even when moveY is 0, which renumbers
            // the items.
            nextUpdateForce = true;
        }
    }

    /// <summary>
    /// 最大項目数を設定する。
    /// </summary>
    public int MaxContentCount
    {
        get { return maxContentCount; }
        set
        {
            if (maxContentCount != value)
            {
                maxContentCount = value;
                // Pulls centerNo back into range. For example, centerNo 30 with a new count of 24
                // becomes 23.
                centerNo = Mathf.Min(centerNo, maxContentCount - 1);
                nextUpdateForce = true;
            }
        }
    }

    #endregion

    #region 内部変数

    /// <summary>
    /// （強制）更新フラグ。
    /// </summary>
    bool nextUpdateForce;

    /// <summary>
    /// 初期化フラグ。
    /// </summary>
    bool isInitialized;

    /// <summary>
    /// 現在の項目リスト。
    /// </summary>
    RectTransform[] items;
    IScrollItem[] scrollItems;

    /// <summary>
    /// 中心からのY方向の移動量。（※要単位注意 -1で上の項目。1で下の項目が中心に来る。）
    /// </summary>
    float moveY;

    /// <summary>
    /// 中心項目の中心Y座標。
    /// </summary>
    float centerY;

    /// <summary>
    /// 移動量1の時の中心項目の中心Y座標。
    /// </summary>
    float nextCenterY;

    /// <summary>
    /// 項目1つ分のY座標差。。
    /// </summary>
    float centerDiffY;

    /// <summary>
    /// 最後のタップ位置をスクロールエリアのローカル座標のY値。
    /// </summary>
    float lastDragPosY;

    /// <summary>
    /// ポインタ状態。0：押下直後、1：ドラッグ中, 2：指離し直後,
    /// </summary>
    int pointerState;

    /// <summary>
    /// フリック時の減衰量。
    /// </summary>
    float flicAtteuation;

    /// <summary>
    /// 一番中心の項目添え字。
    /// </summary>
    int centerItemIdx;

    /// <summary>
    /// 位置を補正するか。
    /// </summary>
    bool isFit;

    /// <summary>
    /// タップ中か。
    /// </summary>
    bool isTap;

    /// <summary>
    /// フリックパワー。
    /// </summary>
    float flicPow;

    /// <summary>
    /// 直近に移動した値。
    /// </summary>
    float[] beforeDelta = new float[5];
    /// <summary>
    /// This is the write index into the beforeDelta ring buffer.
    /// </summary>
    int nowBeforeDelta = 0;

    /// <summary>
    /// 操作を可能にする
    /// </summary>
    bool isInput = true;

    /// <summary>
    /// Starts as null, so the first UpdateCurrentItem always invokes onValueChanged.
    /// </summary>
    RectTransform lastCurrentItem;

    #endregion

    #region パラメータ

    [Header("動作パラメータ")]
    [SerializeField]
    [Label("フリック時減衰の大きさ(速)")]
    private float FlicAtteuation_60 = 0.2f;

    [SerializeField]
    [Label("フリック時減衰の大きさ(遅)")]
    private float FlicAtteuation_24 = 1.0f;

    #endregion

    #region メソッド

    /// <summary>
    /// Awake処理。
    /// </summary>
    void Awake()
    {
        List<IScrollItem> siList = new List<IScrollItem>();
        IScrollItem si = null;
        // There is one item fewer than heightPer entries, because each item spans two adjacent
        // fractions.
        int itemCnt = heightPer.Length - 1;
        items = new RectTransform[itemCnt];
        for (int i = 0; i < itemCnt; i++)
        {
            items[i] = Instantiate(itemPrefab, itemsParent, false).transform as RectTransform;
            si = items[i].GetComponent<IScrollItem>();
            siList.Add(si);
        }
        scrollItems = siList.ToArray();
        // nor is 0 at 24 items and 1 at 60. For example, 42 items gives 0.5 and, with the
        // defaults, an attenuation of 0.6. The lerp is unclamped, so other counts extrapolate. The
        // value is set only here, and the MaxContentCount setter does not recompute it.
        float nor = (maxContentCount - 24f) / 36f;
        flicAtteuation = Mathf.LerpUnclamped(FlicAtteuation_24, FlicAtteuation_60, nor);
    }

    // Start is called before the first frame update
    void Start()
    {
        float areaHeight = itemsParent.rect.height;
        Vector2 size = Vector2.zero;
        //各項目の縦幅を計算する
        for (var i = 0; i < items.Length; i++)
        {
            size = items[i].sizeDelta;
            size.y = areaHeight * heightPer[i];
            items[i].sizeDelta = size;
        }

        int centerIdx = heightPer.Length / 2;
        centerItemIdx = centerIdx - 1;

        // If each rect height equals its assigned size, and the area height is H with default
        // fractions: centerY = 0.2H+0.3H-0.5H = 0, nextCenterY = 0.1H+0.2H+0.3H-0.5H = 0.1H, and
        // centerDiffY is 0.1H.
        float heightToCenter = 0;
        for (int i = 1; i <= centerIdx; i++)
        {
            if (i == centerIdx)
            {
                heightToCenter += items[i].rect.height * 0.5f;
            }
            else
            {
                heightToCenter += items[i].rect.height;
            }
        }
        centerY = heightToCenter - areaHeight * 0.5f;

        heightToCenter = 0;
        for (int i = 0; i <= centerIdx; i++)
        {
            if (i == centerIdx)
            {
                heightToCenter += items[i].rect.height * 0.5f;
            }
            else
            {
                heightToCenter += items[i].rect.height;
            }
        }
        nextCenterY = heightToCenter - areaHeight * 0.5f;
        centerDiffY = nextCenterY - centerY;

        // Forces the first layout and numbering. isInitialized, set afterwards, gates the drag
        // sound.
        UpdateExe(true);
        isInitialized = true;
    }

    // Update is called once per frame
    void Update()
    {
        UpdateExe(nextUpdateForce);
        if (nextUpdateForce)
        {
            nextUpdateForce = false;
        }
    }

    /// <summary>
    /// 更新処理。
    /// </summary>
    private void UpdateExe(bool force = false)
    {
        // A resting picker with moveY exactly 0 does no work unless forced.
        if (moveY == 0 && !force)
        {
            return;
        }

        // Flick and fit change moveY first. UpdateItemPos then removes whole steps, so the size
        // blend uses only the fraction and the renumbering uses the steps.
        UpdateFlic();
        UpdateFit();
        int checkToCenter = UpdateItemPos();
        UpdateItemSize();

        if (checkToCenter != 0 || force)
        {
            centerNo += checkToCenter;
            // Wraps centerNo into range. For example, with 24 items, -1 becomes 23 and 24 becomes
            // 0.
            if (Mathf.Abs(centerNo) >= maxContentCount) { centerNo %= maxContentCount; }
            if (centerNo < 0) { centerNo += maxContentCount; }
            UpdateItemNo();
        }

        UpdateCurrentItem();
    }

    private void UpdateCurrentItem()
    {
        RectTransform now = CurrentItem;
        if (lastCurrentItem != now)
        {
            onValueChanged.Invoke(NameToNowNo(now.name));
        }
        lastCurrentItem = now;
    }

    /// <summary>
    /// 項目の位置を更新する。
    /// </summary>
    /// <returns>
    /// 中心項目の番号。（-：前、+：次の移動量）
    /// </returns>
    private int UpdateItemPos()
    {
        // FloorToInt splits off whole steps. For example, 1.3 yields step 1 and leaves 0.3, while
        // -0.2 yields step -1 and leaves 0.8, one item back. The remainder is in [0, 1).
        int centerCheck = Mathf.FloorToInt(moveY);
        int centerCheckAbs = Mathf.Abs(centerCheck);
        moveY = moveY >= 0 ? moveY-centerCheckAbs : moveY+centerCheckAbs;
        // The container sits at centerY when moveY is 0 and moves toward nextCenterY as moveY
        // grows.
        float posY = centerY + (moveY*centerDiffY);
        Vector2 pos = itemsParent.anchoredPosition;
        pos.y = posY;
        itemsParent.anchoredPosition = pos;

        return centerCheck;
    }

    /// <summary>
    /// 項目のサイズを更新する。
    /// </summary>
    private void UpdateItemSize()
    {
        float areaHeight = itemsParent.rect.height;
        Vector2 size = Vector2.zero;
        //各項目の縦幅を計算する
        for (var i = 0; i < items.Length; i++)
        {
            size = items[i].sizeDelta;
            // With moveY 0.5 and default fractions, item 1 becomes H*(0.6+0.2)/2 = 0.4H.
            size.y = areaHeight * Mathf.Lerp(heightPer[i + 1], heightPer[i], moveY);
            items[i].sizeDelta = size;
        }
    }

    /// <summary>
    /// 項目の番号を更新する。
    /// </summary>
    private void UpdateItemNo()
    {
        // addNo starts at -centerItemIdx so items[centerItemIdx] gets centerNo. For example,
        // centerNo 0 with 24 items numbers the 4 items 23, 0, 1, 2.
        for (int i = 0, addNo = -centerItemIdx; i < items.Length; i++, addNo++)
        {
            int nowNo = centerNo + addNo;
            if (Mathf.Abs(nowNo) >= maxContentCount) { nowNo %= maxContentCount; }
            if (nowNo < 0) { nowNo += maxContentCount; }
            items[i].name = NowNoToName(nowNo);
            if (scrollItems[i] != null)
            {
                scrollItems[i].OnChange(nowNo);
            }
        }
    }

    /// <summary>
    /// 慣性時の更新処理。
    /// </summary>
    void UpdateFlic()
    {
        if (flicPow != 0)
        {
            if (flicPow > 0)
            {
                // The decay is linear in time, and magnitudes at or below 0.005 snap to 0 so the
                // motion ends.
                flicPow -= flicAtteuation * Time.deltaTime;
                if (flicPow <= 0.005f) { flicPow = 0; }
            }
            else
            {
                flicPow += flicAtteuation * Time.deltaTime;
                if (flicPow >= -0.005f) { flicPow = 0; }
            }
            // flicPow is added once per frame without a deltaTime factor, so it acts as items per
            // frame.
            moveY += flicPow;
        }
    }

    /// <summary>
    /// 項目を中央に補正する処理。
    /// </summary>
    void UpdateFit()
    {
        if (!isTap && isFit && flicPow == 0)
        {
            // Moves toward the nearer whole step at 2 items per second. The clamp stops it exactly
            // at 0 or 1, and at 1 the next UpdateItemPos shifts the centre and resets moveY to 0.
            moveY += (moveY <= 0.5f ? -2 : 2) * Time.deltaTime;
            moveY = Mathf.Clamp01(moveY);
        }
    }

    /// <summary>
    /// タッチによる動作をストップする。
    /// </summary>
    public void MoveStop()
    {
        // Acts like a release with no flick, so the picker just snaps.
        isTap = false;
        isFit = true;
        flicPow = 0;
    }

    #region IPointerDownHandler 実装

    /// <summary>
    /// 項目をタップした時の処理。
    /// </summary>
    public void OnPointerDown(PointerEventData eventData)
    {
        if (!isInput) { return; }
        isTap = true;
        isFit = false;
        flicPow = 0;
        // The history is cleared so deltas from an earlier drag do not feed this release's flick.
        for (int i = 0; i < beforeDelta.Length; i++)
        {
            beforeDelta[i] = 0;
        }
        nowBeforeDelta = 0;
        lastDragPosY = ScreenToLocal(eventData.position).y;
        pointerState = 0;
    }

    #endregion

    #region IDragHandler 実装

    /// <summary>
    /// 項目をドラッグした時の処理。
    /// </summary>
    public void OnDrag(PointerEventData eventData)
    {
        if (!isInput) { return; }
        // Dividing the local distance by centerDiffY converts it to items, so a move upward in
        // local space raises moveY.
        moveY += AddTapPos(ScreenToLocal(eventData.position)) / centerDiffY;
        if (pointerState == 0)
        {
            // The sound plays only on the first drag event after a press, and never before Start.
            if (isInitialized && valueChangedSE != null)
            {
                valueChangedSE.Play();
            }
        }
        pointerState = 1;
    }

    #endregion

    #region IPointerUpHandler 実装

    /// <summary>
    /// 項目から指を離した時の処理。
    /// </summary>
    public void OnPointerUp(PointerEventData eventData)
    {
        if (!isInput) { return; }
        isTap = false;
        isFit = true;
        flicPow = 0;
        // Averages all five slots, including zeros from a short drag, then scales by 0.01. For
        // example, deltas 10, 12, 8, 10 and 10 give 0.1.
        foreach (float delta in beforeDelta)
        {
            flicPow += delta;
        }
        flicPow /= beforeDelta.Length;
        flicPow *= 0.01f;
        pointerState = 2;
    }

    #endregion

    /// <summary>
    /// スクリーンポジションをこのオブジェクトからみたローカル座標に変換する。
    /// </summary>
    private Vector2 ScreenToLocal(Vector2 screenPos)
    {
        Vector2 ret = Vector2.zero;
        // The conversion is relative to this object's RectTransform and uses Camera.main.
        RectTransformUtility.ScreenPointToLocalPointInRectangle(transform as RectTransform, screenPos, Camera.main, out ret);
        return ret;
    }

    /// <summary>
    /// 有効無効を設定する。
    /// </summary>
    public void EnableInput(bool flg)
    {
        // Unlike the IsInput setter, this also switches the color of child texts that have a
        // SkinColor.
        isInput = flg;
        TMPro.TextMeshProUGUI[] texts = GetComponentsInChildren<TMPro.TextMeshProUGUI>();
        foreach (TMPro.TextMeshProUGUI text in texts)
        {
            SkinColor skinColor = text.GetComponent<SkinColor>();
            if (skinColor)
            {
                skinColor.Change(flg ? SkinInfo.Types.Color.Normal : SkinInfo.Types.Color.Lock);
            }
        }
    }

    /// <summary>
    /// タップ位置を履歴に追加する。
    /// </summary>
    /// <param name="locPos">項目の位置。</param>
    /// <returns>追加したタップ差分量。</returns>
    private float AddTapPos(Vector2 locPos)
    {
        float def = locPos.y - lastDragPosY;
        // Overwrites the oldest of the five stored deltas.
        beforeDelta[nowBeforeDelta] = def;
        nowBeforeDelta++;
        if (nowBeforeDelta >= beforeDelta.Length)
        {
            nowBeforeDelta = 0;
        }
        lastDragPosY = locPos.y;
        return def;
    }

    #endregion


    /// <summary>
    /// Item names carry their numbers, which NameToNowNo parses back.
    /// </summary>
    private string NowNoToName(int nowNo) {
        return nowNo.ToString();
    }
    private int NameToNowNo(string name) {
        return int.Parse(name);
    }
}
