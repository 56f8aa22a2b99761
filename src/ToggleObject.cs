/*
 * Shows one of two objects based on a Toggle's state: Start reads the sibling Toggle's isOn,
 * OnChangeValue applies later values, and both go through SetDisplay.
 */
using UnityEngine;
using UnityEngine.UI;

public class ToggleObject : MonoBehaviour
{
    [SerializeField]
    private GameObject onObject;

    [SerializeField]
    private GameObject offObject;

    public GameObject OnObject { get { return onObject; } }

    public GameObject OffObject { get { return offObject; } }

    // Start is called before the first frame update
    void Start()
    {
        Toggle toggle = GetComponent<Toggle>();
        SetDisplay(toggle.isOn);
    }

    public void OnChangeValue(bool toggle)
    {
        SetDisplay(toggle);
    }

    private void SetDisplay(bool toggle)
    {
        // SetActive is called only when an object's state differs, avoiding redundant activation
        // calls.
        if (toggle)
        {
            if (!onObject.activeSelf) { onObject.SetActive(true); }
            if (offObject.activeSelf) { offObject.SetActive(false); }
        }
        else
        {
            if (onObject.activeSelf) { onObject.SetActive(false); }
            if (!offObject.activeSelf) { offObject.SetActive(true); }
        }
    }
}
