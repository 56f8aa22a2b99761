/*
 * Shows or hides two inspector-assigned groups of UI objects. The AllUI methods switch every
 * object in switchOffUi on or off, and the Bar methods do the same for switchOnUi.
 */
using UnityEngine;

public class TutorialUI : MonoBehaviour
{
    [SerializeField]
    private GameObject[] switchOffUi= default;

    [SerializeField]
    private GameObject[] switchOnUi = default;

    public void OnChangeAllUIEnable()
    {
        foreach (var obj in switchOffUi)
        {
            obj.SetActive(true);
        }
    }

    public void OnChangeAllUIInEnable()
    {
        foreach (var obj in switchOffUi)
        {
            obj.SetActive(false);
        }
    }

    /// <summary>
    /// Acts only on switchOnUi, so switchOffUi objects keep their state.
    /// </summary>
    public void OnChangeBarEnable()
    {
        foreach (var obj in switchOnUi)
        {
            obj.SetActive(true);
        }
    }

    public void OnChangeBarInEnable()
    {
        foreach (var obj in switchOnUi)
        {
            obj.SetActive(false);
        }
    }

}
