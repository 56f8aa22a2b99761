/*
 * On Awake, the sibling TextMeshProUGUI text is replaced once by LocalizeSystem.ApplyTag's result.
 */
using UnityEngine;
using TMPro;

public class TagApplyer : MonoBehaviour
{
    private void Awake()
    {
        var textComp = gameObject.GetComponent<TextMeshProUGUI>();
        textComp.text = SingletonMono<LocalizeSystem>.Instance.ApplyTag(textComp.text);
    }
}
