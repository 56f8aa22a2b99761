/*
 * Shows the before and after values of one lottery figure, adding the arrow and the after value
 * only when the two differ. The row hides when either value is not positive. Sync values are
 * printed as percentages with two decimals.
 */
using TMPro;
using UnityEngine;

public class StudyLotteryItem : MonoBehaviour
{
    [SerializeField]
    private TextMeshProUGUI beforeText;
    [SerializeField]
    private GameObject arrow;
    [SerializeField]
    private TextMeshProUGUI afterText;

    public void Initialize(int before, int after, bool isSync = false)
    {
        if (before > 0 && after > 0)
        {
            beforeText.text = GetDisplayText(before, isSync);

            // Equal values show only the before text, for example 40 and 40.
            if (before != after)
            {
                afterText.text = GetDisplayText(after, isSync);
                arrow.SetActive(true);
                afterText.gameObject.SetActive(true);
            }
            else
            {
                arrow.SetActive(false);
                afterText.gameObject.SetActive(false);
            }

            gameObject.SetActive(true);
        }
        else
        {
            gameObject.SetActive(false);
        }
    }

    private string GetDisplayText(int val, bool isSync)
    {
        if (!isSync)
        {
            return val.ToString();
        }
        // Integer division gives the whole part, and the remainder is padded to two digits: 1234
        // becomes 12.34% and 5 becomes 0.05%.
        return $"{val / 100}.{val % 100:00}%";
    }

    public void Disable()
    {
        gameObject.HxSetActive(false);
    }
}
