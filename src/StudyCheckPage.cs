/*
 * Confirmation page shown before a study runs. Initialize fills the study summary, three reward
 * rows and three consumable rows for the items chosen for use. Escape over the back object, or
 * OnBack, returns to the select page with a right slide. OnExecute asks for confirmation and, on
 * the first choice, fades an overlay in before switching immediately to the execute page.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;

public class StudyCheckPage : Page
{
    /// <summary>
    /// Values index rewardItems, so the inspector array must hold the coin, exp and ticket rows in
    /// this order.
    /// </summary>
    enum Reward
    {
        Coint, Exp, Ticket,
    }
    /// <summary>
    /// Values index consumeItems, so that array must list the Study1, Study2 and Study3 rows in
    /// this order.
    /// </summary>
    enum Consume
    {
        Study1, Study2, Study3,
    }
    [SerializeField]
    private StudyPageController controller;
    [SerializeField]
    private StudyTypeItem studyTypeItem;
    [SerializeField]
    private StudyCheckRewardItem[] rewardItems;
    [SerializeField]
    private StudyCheckConsumeItem[] consumeItems;

    [SerializeField]
    private CanvasGroup fadeAnimator;

    [SerializeField]
    private GameObject backObject;

    public void Initialize(StudyInfo.Study.StudyParam param, int nowSync, HashSet<ItemInfo.Item.ID> useItems)
    {
        studyTypeItem.Initialize(param, nowSync, null);

        // Each row gets the smallest rate, the smallest minimum and the largest maximum across all
        // entries of each array, so it shows the widest range any entry allows.
        rewardItems[(int)Reward.Coint].Initialize(
            GetMinvalue(param.coinRate),
            GetMinvalue(param.coinMin),
            GetMaxvalue(param.coinMax)
            );
        rewardItems[(int)Reward.Exp].Initialize(
            GetMinvalue(param.expRate),
            GetMinvalue(param.expMin),
            GetMaxvalue(param.expMax));
        rewardItems[(int)Reward.Ticket].Initialize(
            GetMinvalue(param.ticketRate),
            GetMinvalue(param.ticketMin),
            GetMaxvalue(param.ticketMax));

        consumeItems[(int)Consume.Study1].Initialize(ItemInfo.Item.ID.Study1, useItems.Contains(ItemInfo.Item.ID.Study1));
        consumeItems[(int)Consume.Study2].Initialize(ItemInfo.Item.ID.Study2, useItems.Contains(ItemInfo.Item.ID.Study2));
        consumeItems[(int)Consume.Study3].Initialize(ItemInfo.Item.ID.Study3, useItems.Contains(ItemInfo.Item.ID.Study3));
    }

    private void Update()
    {
        // 戻るボタン
        if (InputSystem.GetEscapeDown() && InputSystem.RaycastTarget(backObject))
        {
            OnBack();
        }
    }

    /// <summary>
    /// For {30, 10, 20} this returns 10; an empty array skips the loop and returns int.MaxValue.
    /// </summary>
    public int GetMinvalue(int[] array)
    {
        int result = int.MaxValue;
        for (int i = 0, max = array.Length; i < max; ++i)
        {
            result = Mathf.Min(result, array[i]);
        }
        return result;
    }

    public int GetMaxvalue(int[] array)
    {
        // An empty array returns int.MinValue, which is not positive, so the reward row hides
        // itself.
        int result = int.MinValue;
        for (int i = 0, max = array.Length; i < max; ++i)
        {
            result = Mathf.Max(result, array[i]);
        }
        return result;
    }

    public void OnBack()
    {
        controller.SetPage((int)StudyPageController.PageType.Select, PageAnimator.FadeType.SlideRight);
    }

    public void OnExecute()
    {
        SingletonMono<DialogSystem>.Instance.Show("この学習を行ないます\nよろしいですか？", new string[] { "はい", "いいえ" }, (int v) =>
        {
            // Only the first button continues; any other choice leaves the page as it is.
            if (v == 0)
            {
                // The overlay is activated before the 0.2-second fade, and the page switch waits
                // for OnComplete, so it happens only once the overlay is fully opaque.
                fadeAnimator.gameObject.SetActive(true);
                fadeAnimator.DOFade(1.0f, 0.2f).OnComplete(() =>
                {
                    controller.SetPage((int)StudyPageController.PageType.Execute, PageAnimator.FadeType.Immidiate);
                });
            }
        });
    }
}
