/*
 * Shows a reward summary whose rows appear only for positive counts, grouped into a first group
 * (memory, ticket), an item group (three slots) and a letter, with separators only between groups
 * that are present. Open fills and lays out the dialog and stores a callback; OnButton hides it
 * and invokes that callback with 0.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class RewardDialog : MonoBehaviour
{
    public GameObject dialogObject;
    public RectTransform layoutRoot;
    public GameObject memoryObject;
    public TextMeshProUGUI memoryCountText;
    public GameObject ticketObject;
    public TextMeshProUGUI ticketCountText;
    public GameObject item1Object;
    public TextMeshProUGUI item1CountText;
    public GameObject item2Object;
    public TextMeshProUGUI item2CountText;
    public GameObject item3Object;
    public TextMeshProUGUI item3CountText;
    public GameObject letterObject;
    public GameObject letterObject2;
    public GameObject separate1Object;
    public GameObject separate2Object;

    /// <summary>
    /// Replaced on each Open, so only the most recent caller's callback runs.
    /// </summary>
    DialogSystem.SelectCallback buttonCB;

    public class RewardItemInfo
    {
        public int memoryCount { get; set; }
        public int ticketCount { get; set; }
        public int item1Count { get; set; }
        public int item2Count { get; set; }
        public int item3Count { get; set; }
        public bool receiveLetter { get; set; }
    }

    public void OnButton()
    {
        dialogObject.SetActive(false);

        if (buttonCB != null)
        {
            buttonCB(0);
        }
    }

    public void Open(RewardItemInfo rewardItemInfo, DialogSystem.SelectCallback cb = null)
    {
        dialogObject.SetActive(true);

        bool isFirstCollection = false;
        bool isSecondCollection = false;
        bool isThirdCollection = false;

        memoryObject.SetActive(0 < rewardItemInfo.memoryCount);
        // Counts are written even when the row is hidden; a zero or negative count hides the row.
        memoryCountText.text = rewardItemInfo.memoryCount.ToString();
        isFirstCollection |= (0 < rewardItemInfo.memoryCount);

        ticketObject.SetActive(0 < rewardItemInfo.ticketCount);
        ticketCountText.text = rewardItemInfo.ticketCount.ToString();
        isFirstCollection |= (0 < rewardItemInfo.ticketCount);

        item1Object.SetActive(0 < rewardItemInfo.item1Count);
        item1CountText.text = rewardItemInfo.item1Count.ToString();
        isSecondCollection |= (0 < rewardItemInfo.item1Count);

        item2Object.SetActive(0 < rewardItemInfo.item2Count);
        item2CountText.text = rewardItemInfo.item2Count.ToString();
        isSecondCollection |= (0 < rewardItemInfo.item2Count);

        item3Object.SetActive(0 < rewardItemInfo.item3Count);
        item3CountText.text = rewardItemInfo.item3Count.ToString();
        isSecondCollection |= (0 < rewardItemInfo.item3Count);

        letterObject.SetActive(rewardItemInfo.receiveLetter);
        // letterObject2 is optional, so it is toggled only when assigned.
        if (letterObject2)
        {
            letterObject2.SetActive(rewardItemInfo.receiveLetter);
        }
        isThirdCollection |= rewardItemInfo.receiveLetter;

        // Both separators are reset first so a reused dialog drops separators from a previous
        // Open.
        separate1Object.SetActive(false);
        separate2Object.SetActive(false);

        if (isFirstCollection && isSecondCollection)
        {
            separate1Object.SetActive(true);
        }

        if (isSecondCollection && isThirdCollection)
        {
            separate2Object.SetActive(true);
        }

        // With the item group empty, separate1 divides the first group from the letter; for
        // example memory 3, no items and a letter show separate1 only.
        if (isFirstCollection && !isSecondCollection && isThirdCollection)
        {
            separate1Object.SetActive(true);
        }

        //コールバック
        buttonCB = cb;

        // Recalculates the layout at once so the row and separator toggles above are reflected
        // immediately.
        LayoutRebuilder.ForceRebuildLayoutImmediate(layoutRoot);
    }

    public bool IsShow()
    {
        // activeSelf reports the dialog's own flag, regardless of whether its parents are active.
        return dialogObject.activeSelf;
    }
}
