/*
 * Shows the tickets just rewarded next to the player's ticket count read from save data when
 * opened; the button only hides the dialog.
 */
using UnityEngine;
using TMPro;

public class ShareRewardDialog : MonoBehaviour
{
    public GameObject dialogObject;
    public TextMeshProUGUI rewardTicketCountText;
    public TextMeshProUGUI nowTicketCountText;

    public void OnButton()
    {
        dialogObject.SetActive(false);
    }

    public void Open(int ticketCount)
    {
        dialogObject.SetActive(true);

        rewardTicketCountText.text = ticketCount.ToString();
        nowTicketCountText.text = SingletonMono<SaveSystem>.Instance.SaveData.ItemData.GetItemCount(ItemInfo.Item.ID.Ticket).ToString();
    }
}
