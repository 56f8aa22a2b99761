/*
 * Shows the saved coin and ticket counts and sends the player back to the Game scene. UpdateInfo
 * runs once in Awake and can be called again to refresh the counts.
 */
using UnityEngine;
using TMPro;

/// <summary>
/// ショップヘッダー
/// </summary>
public class ShopHeader : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI coinText;
    [SerializeField] private TextMeshProUGUI ticketText;
    [SerializeField] private GameObject backObject;

    void Awake()
    {
        UpdateInfo();
    }

    void Update()
    {
        // Escape only acts when InputSystem.RaycastTarget reports true for the back object.
        if (InputSystem.GetEscapeDown() && InputSystem.RaycastTarget(backObject))
        {
            OnBack();
        }
    }

    public void OnBack()
    {
        GoHome();
    }

    private void GoHome()
    {
        // During the tutorial, the tutorial moves to its Last state before the scene load.
        if (TutorialSystem.Instance.IsTutorial)
        {
            TutorialSystem.Instance.GoTutorial(TutorialSystem.TutoState.Last);
        }
        SceneSystem.Instance.Load(SceneSystem.Type.SCENE, "Game");
    }

    public void UpdateInfo()
    {
        ItemData item = SaveSystem.Instance.SaveData.ItemData;
        coinText.text = item.GetItemCount(ItemInfo.Item.ID.Coin).ToString();
        ticketText.text = item.GetItemCount(ItemInfo.Item.ID.Ticket).ToString();
    }
}
