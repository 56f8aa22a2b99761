/*
 * Shows the warning text; nothing here hides it again.
 */
using UnityEngine;

public class UserInputWarning : MonoBehaviour
{
    [SerializeField]
    private TMPro.TextMeshProUGUI warningText = default;

    public void Warning()
    {
        warningText.enabled = true;
    }
}
