/*
 * Result dialog for a finished study. Initialize fills the coin, exp and ticket rows from an
 * ItemResult. Show and Disable set the animator's Enable flag and switch the input graphic's
 * raycast target the opposite way, so it is off while the dialog is shown.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class StudyResultDialog : MonoBehaviour
{
    [SerializeField]
    private Animator animator = null;
    [SerializeField]
    private StudyCheckRewardItem coinUI = null;
    [SerializeField]
    private StudyCheckRewardItem expUI = null;
    [SerializeField]
    private StudyCheckRewardItem ticketUI = null;
    [SerializeField]
    private Graphic input = null;

    public void Initialize(ItemResult result)
    {
        // Each row is optional; a missing reference is skipped rather than filled.
        if (coinUI != null)
        {
            // A rate of 100 keeps the first value as the minimum shown; the row still hides when
            // the last value is not positive.
            coinUI.Initialize(100, result.Coint, result.LastCoin);
        }
        if (expUI != null)
        {
            expUI.Initialize(100, result.Exp, result.LastExp);
        }
        if (ticketUI != null)
        {
            ticketUI.Initialize(100, result.Ticket, result.LastTicket);
        }
    }

    public void Show()
    {
        animator.SetBool("Enable", true);
        InputDisable();
    }

    public void Disable()
    {
        animator.SetBool("Enable", false);
        InputEnable();
    }

    public void InputEnable()
    {
        input.raycastTarget = true;
    }

    public void InputDisable()
    {
        input.raycastTarget = false;
    }

    public void OnExit()
    {
    }
}
