/*
 * Keeps a stack of pages whose last entry is the page on screen; Start pushes pages[0] without
 * animation. SetPage replaces the top page, AddPage pushes one and RemovePage pops one. Each
 * starts fade animations and disables the GraphicRaycaster, which blocks UI input until Update
 * sees the fades settle. OnBack asks the top page whether it has unsaved changes, shows a yes/no
 * dialog if so, and calls the overridable GoBack only when the top page allows ending.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// ページコントローラ
/// </summary>
public class PageController : MonoBehaviour
{
    /// <summary>
    /// An animator in a state with this tag counts as finished; any other state means a fade is
    /// still running.
    /// </summary>
    private const string AnimLoopTag = "Loop";
    private const string DialogCheckText = "設定が変更されています<br>保存せずに画面を移動しますか？"; // 画面移動時アラート展開メッセージ

    /// <summary>
    /// メンバ
    /// </summary>
    [SerializeField]
    private Page[] pages;
    private readonly string[] DialogButtons = { "はい", "いいえ" };
    [SerializeField]
    private GraphicRaycaster raycaster;

    /// <summary>
    /// Start must run before CanEnd, NowPage, OnBack or the page methods are used, since they all
    /// read the last entry.
    /// </summary>
    List<Page> pageHierarchy = new List<Page>();
    /// <summary>
    /// Animators from the latest transition: slot 0 is the outgoing page (or the only animated
    /// one), slot 1 the incoming page or null.
    /// </summary>
    Animator[] fadeAnimators = new Animator[2];

    /// <summary>
    /// 終了することが出来るかどうか
    /// </summary>
    public bool CanEnd { get { return pageHierarchy[pageHierarchy.Count - 1].CheckEnd(); } }

    /// <summary>
    /// 初期化
    /// </summary>
    void Start()
    {
        Page page = pages[0];
        page.Enable(PageAnimator.FadeType.Immidiate);
        pageHierarchy.Add(page);
    }

    /// <summary>
    /// 更新
    /// </summary>
    protected virtual void Update()
    {
        // Input is only off during a transition, so polling happens only then.
        if (!raycaster.enabled)
        {
            bool isAnimating = false;
            foreach (var anim in fadeAnimators)
            {
                if (anim != null)
                {
                    if (!anim.GetCurrentAnimatorStateInfo(0).IsTag(AnimLoopTag))
                    {
                        isAnimating = true;
                        break;
                    }
                }
            }

            // Input returns once every non-null animator is in a Loop-tagged state, e.g. both the
            // outgoing and incoming fades of a SetPage have finished.
            if (!isAnimating) raycaster.enabled = true;
        }
    }

    /// <summary>
    /// 戻るを押した時
    /// </summary>
    public void OnBack()
    {
        if (pageHierarchy[pageHierarchy.Count-1].IsSave())
        {
            SingletonMono<DialogSystem>.Instance.Show(
                DialogCheckText,DialogButtons,
                (int v) =>
                {
                    // Index 0 is the first entry of DialogButtons; CanEnd is checked again when
                    // the answer arrives.
                    if (v == 0 && CanEnd)
                    {
                        GoBack();
                    }
                },
                DialogSystem.Layout.Title);
        }
        else if (CanEnd)
        {
            GoBack();
        }
    }

    /// <summary>
    /// 戻るを押した時
    /// 各クラスで実装する
    /// </summary>
    protected virtual void GoBack()
    {
    }

    /// <summary>
    /// アニメーション中かどうかを取得する
    /// </summary>
    public bool IsAnimation { get { return !raycaster.enabled; } }

    public bool SetPage(int pageNo, PageAnimator.FadeType type)
    {
        Page page = pages[pageNo];

        int tailIndex = pageHierarchy.Count - 1;
        // Switching to the page already on top does nothing and returns false, leaving input
        // enabled.
        if (pageHierarchy[tailIndex] != page)
        {
            fadeAnimators[0] = pageHierarchy[tailIndex].Disable(type);

            fadeAnimators[1] = page.Enable(type);

            pageHierarchy[tailIndex] = page;

            raycaster.enabled = false;
            return true;
        }
        return false;
    }

    public void AddPage(int pageNo, PageAnimator.FadeType type)
    {
        Page page = pages[pageNo];

        fadeAnimators[0] = page.Enable(type);
        // Clearing slot 1 stops an animator left over from an earlier SetPage from keeping input
        // blocked.
        fadeAnimators[1] = null;

        pageHierarchy.Add(page);
        raycaster.enabled = false;
    }

    public void RemovePage(PageAnimator.FadeType type)
    {
        int tailIndex = pageHierarchy.Count - 1;
        fadeAnimators[0] = pageHierarchy[tailIndex].Disable(type);
        fadeAnimators[1] = null;

        // The popped page keeps fading through fadeAnimators[0] after it leaves the stack.
        pageHierarchy.RemoveAt(tailIndex);
        raycaster.enabled = false;
    }

    public Page NowPage { get { return pageHierarchy[pageHierarchy.Count - 1]; } }
}
