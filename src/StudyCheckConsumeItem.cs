/*
 * Shows one consumable item's row on the study check page: the held count and that count minus
 * one, or hides the row when the item is not chosen for use.
 */
using TMPro;
using UnityEngine;

public class StudyCheckConsumeItem : MonoBehaviour
{
    [SerializeField]
    private TextMeshProUGUI name;
    [SerializeField]
    private TextMeshProUGUI min;
    [SerializeField]
    private TextMeshProUGUI max;

    public void Initialize(ItemInfo.Item.ID type, bool consume)
    {
        if (consume)
        {
            var data = SaveSystem.Instance.SaveData.ItemData;
            min.text = data.GetItemCount(type).ToString();
            // With 3 held, the row reads 3 then 2, so the two texts show the stock before and
            // after one is used.
            max.text = (data.GetItemCount(type) - 1).ToString();
            gameObject.SetActive(true);
        }
        else
        {
            gameObject.SetActive(false);
        }
    }
}
