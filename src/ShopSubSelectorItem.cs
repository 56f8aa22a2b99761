/*
 * Draws one product row of the shop list and reports clicks back by its index. Init stores the
 * row's index, product and callback. It then sets the icon and its opacity, which depends on
 * whether the product can be bought, plus the two ownership markers and the summed clothing bonus
 * labels. CheckUIEnable and CheckUIDisable show the selected or new highlight and record seen
 * products in save data.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;
using TMPro;

public class ShopSubSelectorItem : MonoBehaviour
{
    private const float EnableAlpha = 1.0f;
    private const float DisableAlpha = 0.5f;
    private const string BonusFormat = "+{0}%";
    private enum Bonus
    {
        Coin,
        Sync,
        Exp,
    }
    [SerializeField] private Image icon;
    [SerializeField] private SkinColor selectUi;
    [SerializeField] private GameObject alreadyObj;
    [SerializeField] private GameObject deactiveObj;
    private int no;
    private ProductInfo.Table.TableParam product;
    private Action<int> selectCallBack;
    private bool isBuy;

    [SerializeField] private GameObject bonusParent;
    /// <summary>
    /// These labels are indexed by the Bonus enum, with coin, sync and exp at 0, 1 and 2.
    /// </summary>
    [SerializeField] private TextMeshProUGUI[] bonus;

    public int No
    {
        get
        {
            return no;
        }
    }

    public void Init(int no, ProductInfo.Table.TableParam product, Action<int> selectCallBack, ShopParser parser)
    {
        this.no = no;
        this.product = product;
        this.selectCallBack = selectCallBack;

        string icname = string.Empty;
        // A single-content product with no icon of its own uses the icon of that cloth, skin or
        // function. The name is loaded from Resources under Icon/.
        if(product.containsType.Length == 1 && string.IsNullOrEmpty(product.icon))
        {
            int id = product.containsId[0];
            switch(product.containsType[0])
            {
                case ProductInfo.Item.Contains.Clothes:
                    icname = parser.GetCloth(id).icon;
                    break;

                case ProductInfo.Item.Contains.Skin:
                    icname = parser.GetSkin(id).icon;
                    break;

                case ProductInfo.Item.Contains.Function:
                    icname = parser.GetFunction(id).icon;
                    break;
            }
        }
        else
        {
            icname = product.icon;
        }
        icon.sprite = Resources.Load<Sprite>("Icon/" + icname);

        if (parser.IsBuyProducts(product.id))
        {
            icon.color = new Color(1.0f, 1.0f, 1.0f, EnableAlpha);
        }
        else
        {
            icon.color = new Color(1.0f, 1.0f, 1.0f, DisableAlpha);
        }
        GameObjectExtension.HxSetActive(alreadyObj, parser.IsHasProducts(product.id));
        GameObjectExtension.HxSetActive(deactiveObj, parser.IsAlreadyProducts(product.id));

        int coinB = 0, syncB = 0, expB = 0;
        HashSet<ClothesInfo.InnerTypes.InnerType> innerTypes = new HashSet<ClothesInfo.InnerTypes.InnerType>();

        // Only clothes add bonuses, and only the first cloth of each innerType counts. For
        // example, two clothes of one inner type with coin bonuses 5 and 3 give +5%, not +8%. A
        // cloth the parser does not return is skipped.
        for (int i = 0, iMax = product.containsType.Length; i < iMax; ++i)
        {
            if(product.containsType[i] == ProductInfo.Item.Contains.Clothes)
            {
                ClothesInfo.Table.TableParam clothes = parser.GetCloth(product.containsId[i]);
                if(clothes != null && !innerTypes.Contains(clothes.innerType))
                {
                    innerTypes.Add(clothes.innerType);
                    coinB += clothes.coinBonus;
                    syncB += clothes.syncBonus;
                    expB += clothes.expBonus;
                }
            }
        }

        SetBonus(bonus[(int)Bonus.Coin], coinB);
        SetBonus(bonus[(int)Bonus.Sync], syncB);
        SetBonus(bonus[(int)Bonus.Exp], expB);
    }

    private void SetBonus(TextMeshProUGUI tmp,int value)
    {
        // A positive value shows the label's parent with the value formatted, so 10 shows as +10%.
        // Zero or less hides the parent.
        if(value > 0)
        {
            tmp.text = string.Format(BonusFormat, value);
            tmp.transform.parent.gameObject.SetActive(true);
        }
        else
        {
            tmp.transform.parent.gameObject.SetActive(false);
        }
    }

    public void OnSelect()
    {
        // Passes back the index given in Init, which the owner uses to look up the product.
        selectCallBack(no);
    }

    public void CheckUIEnable()
    {
        selectUi.Change(SkinInfo.Types.Color.Yes_main);
        ItemData itemData = SaveSystem.Instance.SaveData.ItemData;
        // Selecting a row records the product as seen and saves at once, which keeps its new
        // marker off in later CheckUIDisable calls.
        itemData.ProductSelected.Add(product.id);
        SaveSystem.Instance.Save();
        GameObjectExtension.HxSetActive(selectUi.gameObject, true);
    }

    public void CheckUIDisable()
    {
        ItemData itemData = SaveSystem.Instance.SaveData.ItemData;
        // The new marker shows only for a product that was never selected and shows neither the
        // already nor the deactive marker, so Init must run first.
        if (!itemData.ProductSelected.Contains(product.id) && !alreadyObj.activeSelf && !deactiveObj.activeSelf)
        {
            selectUi.Change(SkinInfo.Types.Color.New_main);
            GameObjectExtension.HxSetActive(selectUi.gameObject, true);
        }
        else
        {
            GameObjectExtension.HxSetActive(selectUi.gameObject, false);
        }
    }



    public void Enable()
    {
        GameObjectExtension.HxSetActive(gameObject, true);
    }

    public void Disable()
    {
        GameObjectExtension.HxSetActive(gameObject, false);
    }

    public void SetProductInfo(ShopProductInfo productInfo)
    {
        SaveData saveData = SaveSystem.Instance.SaveData;
        ProductData productData = saveData.ProductData;

        // Sends the product's coin, ticket and storeId values to the panel.
        productInfo.Set(product.coin, product.ticket,product.storeId);
    }

    public void OnChangeBonusUI(bool enable)
    {
        GameObjectExtension.HxSetActive(bonusParent, enable);
    }
}
