/*
 * Shows the closet level panel: the current level, the owned item count, a gauge toward the next
 * level, and which banner and extra objects appear near the maximum level. Init stores the parser
 * and calls UpdateUI. UpdateUI does nothing while the parser is null, so Init must come first. The
 * level is read from save data on every refresh, not cached. UpdateGage derives the bar and the
 * remaining count from level info counts. Show reactivates the panel, forces layout and refreshes
 * the gauge, while Hide only clears the animator flag.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// クロゼットレベル詳細
/// </summary>
public class ClosetLevelDetail : MonoBehaviour
{
    /// <summary>
    /// ClosetLevelItem uses these values as indexes into its sprite array (Coin 0, Ticket 1, Sync
    /// 2, Exp 3, Other 4), so reordering them changes which sprite each bonus shows.
    /// </summary>
    public enum Icon
    {
        Coin,
        Ticket,
        Sync,
        Exp,
        Other,
    }

    /// <summary>
    /// Animator bool that Show sets to true and Hide sets to false.
    /// </summary>
    private const string AnimatorParam = "Enable";
    private const string BonusTextFormat = "+{0}%";

    [SerializeField, Rename("レイアウト")]
    private RectTransform layoutRoot;

    [SerializeField, Rename("アニメーター")]
    private Animator animator;

    [SerializeField, Rename("レベルテキスト")]
    private TextMeshProUGUI levelText;

    [SerializeField, Rename("カウントテキスト")]
    private TextMeshProUGUI countText;

    [SerializeField, Rename("次のレベルまで")]
    private TextMeshProUGUI lastCountText;


    [SerializeField, Rename("ゲージバー")]
    private RectTransform gageActive;

    [SerializeField, Rename("ゲージベース")]
    private RectTransform gageInActive;

    [SerializeField, Rename("最大レベルで隠すもの配列")]
    private GameObject[] hideListAtLvMax;

    [SerializeField, Rename("バナー画像")]
    private Image banner;

    [SerializeField, Rename("バナー画像最大レベル")]
    private Image bannerLvMax;

    [SerializeField, Rename("アイテムアイコン配列")]
    private Sprite[] icons;


    private ClosetParserBase parser = null;

    public void Init(ClosetParserBase parser)
    {
        this.parser = parser;
        UpdateUI();
    }

    public void UpdateUI()
    {
        // Before Init there is no level table to read, so the displayed values are left untouched.
        if (parser == null)
        {
            return;
        }

        var saveData = SingletonMono<SaveSystem>.Instance.SaveData;
        var nowLevel = SingletonMono<SaveSystem>.Instance.SaveData.UserData.ClosetLevel;
        levelText.text = nowLevel.ToString();
        var nowCount = parser.GetItemsCount();
        countText.text = nowCount.ToString();

        // ゲージ更新
        UpdateGage();

        // レベルが上がった時に開放するものの更新
        var nextLevel = nowLevel + 1;

        // アイテム
        var item = gameObject.GetComponentInChildren<LevelUpItem>(true);
        if (item)
        {
            item.UpdateItemIcon(parser, -1);
        }

        // バナー画像
        var closetLv = SingletonMono<SaveSystem>.Instance.SaveData.UserData.ClosetLevel;
        var closetLvMax = parser.GetClosetLevelMax();

        // Strict less-than: with a max of 10, level 8 (next 9) shows the normal banner and level 9
        // (next 10) already shows the max-level banner.
        if (nextLevel < closetLvMax)
        {
            banner.gameObject.SetActive(true);
            bannerLvMax.gameObject.SetActive(false);
        }
        else
        {
            banner.gameObject.SetActive(false);
            bannerLvMax.gameObject.SetActive(true);
        }

        // 最大レベル時の非表示変更
        var maxLevel = parser.GetClosetLevelMax();
        // Uses less-than-or-equal, so with a max of 10 the listed objects stay visible at level 9
        // and are hidden only at level 10, one level later than the banner switch.
        if (nextLevel <= maxLevel)
        {
            if (hideListAtLvMax != null)
            {
                foreach (var obj in hideListAtLvMax)
                {
                    if (obj)
                    {
                        obj.SetActive(true);
                    }
                }
            }
        }
        else
        {
            if (hideListAtLvMax != null)
            {
                foreach (var obj in hideListAtLvMax)
                {
                    if (obj)
                    {
                        obj.SetActive(false);
                    }
                }
            }
        }

        // Rebuilds immediately so sizes reflect the children toggled above within the same frame.
        LayoutRebuilder.ForceRebuildLayoutImmediate(layoutRoot);
    }

    private void UpdateGage()
    {
        var nowLevel = SingletonMono<SaveSystem>.Instance.SaveData.UserData.ClosetLevel;
        var nextLevel = nowLevel + 1;

        // 現在レベルと次のレベル情報
        var nowLevelInfo = parser.GetClosetLevelInfo(nowLevel);
        var nextLevelInfo = parser.GetClosetLevelInfo(nextLevel);
        // A level with no info counts as needing 0 items.
        var nowLvGetCount = (nowLevelInfo != null ? nowLevelInfo.count : 0);
        var nextLvGetCount = (nextLevelInfo != null ? nextLevelInfo.count : 0);
        var lastCount = 0;
        if (nextLevelInfo != null)
        {
            // Items still needed for the next level, clamped at 0. With no next-level info it
            // stays 0.
            lastCount = Mathf.Max(0, nextLevelInfo.count - parser.GetItemsCount());
        }

        lastCountText.text = lastCount.ToString();

        // ゲージ更新
        var nowLvLastDifference = nextLvGetCount - nowLvGetCount;
        // Fill fraction of this level's span: now count 20, next 50, owned 35 gives lastCount 15,
        // difference 30, ratio 1 - 0.5 = 0.5. With no next-level info and a nonzero current count,
        // lastCount is 0 and the ratio is 1.
        var ratio = 1f - ((float) lastCount / (float) nowLvLastDifference);
        // Pins the left anchor to 0 and moves the right anchor to the ratio, so the bar spans that
        // fraction of its parent's width. The y anchors are kept.
        gageActive.anchorMin = new Vector2(0f, gageActive.anchorMin.y);
        gageActive.anchorMax = new Vector2(ratio, gageActive.anchorMax.y);
        var chil = gageActive.GetChild(0);
        if (chil)
        {
            // The first child is shown only while part of the bar is filled.
            chil.gameObject.SetActive(ratio > 0f);
        }
    }

    public void Show()
    {
        animator.SetBool(AnimatorParam, true);
        // The parent is activated before the rebuild so the layout is computed on active objects.
        layoutRoot.parent.gameObject.SetActive(true);
        LayoutRebuilder.ForceRebuildLayoutImmediate(layoutRoot);
        // The gauge is recomputed after the layout rebuild.
        UpdateGage();
    }

    public void Hide()
    {
        animator.SetBool(AnimatorParam, false);
    }

    private void OnExit()
    {
    }
}
