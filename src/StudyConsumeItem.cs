/*
 * Toggle row for a consumable item offered when starting a study. It shows the held count and
 * enables the toggle only when the save data allows removing one. Each toggle change is forwarded
 * to the action given in Initialize.
 */
using UnityEngine;
using TMPro;
using System;
using UnityEngine.UI;

public class StudyConsumeItem : MonoBehaviour
{
    private const int ConsumeCount = -1;
    private const float EnableAlpha = 1.0f;
    private const float DisableAlpha = 0.5f;
    [SerializeField]
    private Toggle input;
    [SerializeField]
    private CanvasGroup group;
    [SerializeField]
    private TextMeshProUGUI countText;

    private ItemInfo.Item.ID consumeItem;
    private Action tapAction;

    public ItemInfo.Item.ID ConsumeItem { get { return consumeItem; } }
    public bool IsOn { get { return input.isOn; } }

    public void Initialize(ItemInfo.Item.ID item, Action action)
    {
        consumeItem = item;
        tapAction = action;
        var itemData = SaveSystem.Instance.SaveData.ItemData;
        countText.text = itemData.GetItemCount(consumeItem).ToString();
        // Asks whether adding -1 of the item is allowed, which tells whether one can be consumed;
        // if not, the toggle is locked and the row is drawn at half alpha.
        var enable = itemData.IsAddItem(consumeItem, ConsumeCount);
        input.interactable = enable;
        group.alpha = enable ? EnableAlpha : DisableAlpha;
    }

    /// <summary>
    /// The new value is not passed on, so the callback has to read IsOn itself; Initialize must run
    /// first so that tapAction is set.
    /// </summary>
    public void OnValueChange(bool value)
    {
        tapAction.Invoke();
    }
}
