/*
 * On Awake, hides the shop button during the tutorial while the saved tutorial state is at or
 * before ClosetAf.
 */
using UnityEngine;
using UnityEngine.UI;

public class ClosetFooter : MonoBehaviour
{
    [SerializeField]
    private GameObject shopButton = null;

    void Awake()
    {
        if ( SingletonMono<TutorialSystem>.Instance.IsTutorial && SingletonMono<SaveSystem>.Instance.SaveData.TutorialState <= TutorialSystem.TutoState.ClosetAf )
        {
            // チュートリアル中はショップ見れない
            shopButton.HxSetActive(false);
        }
    }
}
