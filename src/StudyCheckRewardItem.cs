/*
 * Displays one reward's possible range, and hides the row when the rate or the maximum is not
 * positive.
 */
using TMPro;
using UnityEngine;

public class StudyCheckRewardItem : MonoBehaviour
{
    [SerializeField]
    private TextMeshProUGUI name;
    [SerializeField]
    private TextMeshProUGUI minText;
    [SerializeField]
    private TextMeshProUGUI maxText;

    public void Initialize(int rate, int min, int max)
    {
        if (rate > 0 && max > 0)
        {
            int displayMin = min;
            // Any rate below 100 shows the minimum as 0: rate 50, min 5, max 10 displays 0 and 10,
            // while rate 100 displays 5 and 10.
            if (rate < 100)
            {
                displayMin = 0;
            }

            if (minText != null)
            {
                minText.text = displayMin.ToString();
            }
            if (maxText != null)
            {
                maxText.text = max.ToString();
            }
            gameObject.SetActive(true);
        }
        else
        {
            gameObject.SetActive(false);
        }
    }
}
