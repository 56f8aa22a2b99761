/*
 * Drives the shop's buy button and its skinned look, and loads the Closet scene. The button starts
 * disabled in Awake. EnableBuy and DisableBuy switch the button's interactability, its image and
 * the colour of its child text together.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// ショップフッター
/// </summary>
public class ShopFooter : MonoBehaviour
{
    [SerializeField] private Button buyButton;
    [SerializeField] private SkinImage buyImage;

    void Awake()
    {
        DisableBuy();
    }

    public void EnableBuy()
    {
        buyButton.interactable = true;
        buyImage.Change(SkinInfo.Types.Image.Button_yes_S);
        // The child text, when present, must carry a SkinColor component, since the result of
        // GetComponent is used directly.
        TextMeshProUGUI tmp = buyImage.GetComponentInChildren<TextMeshProUGUI>();
        if(tmp)
        {
            tmp.GetComponent<SkinColor>().Change(SkinInfo.Types.Color.Yes_sub);
        }
    }

    public void DisableBuy()
    {
        buyButton.interactable = false;
        buyImage.Change(SkinInfo.Types.Image.deactive_S);
        TextMeshProUGUI tmp = buyImage.GetComponentInChildren<TextMeshProUGUI>();
        if (tmp)
        {
            tmp.GetComponent<SkinColor>().Change(SkinInfo.Types.Color.Deactive_sub);
        }
    }

    public void OnCloset()
    {
        SceneSystem.Instance.Load(SceneSystem.Type.SCENE, "Closet");
    }
}
