/*
 * A shop category tab that draws its label in the "new" color whenever its category holds an
 * unseen product, and otherwise in the enabled or disabled color. InitNew must supply the parser
 * before either check runs.
 */
using static ProductInfo.Table;
using System.Collections.Generic;
using UnityEngine;

public class ShopSelectorItem : TabSelectorItem
{
    private ShopParser parser;

    public void InitNew(ShopParser parser)
    {
        this.parser = parser;
    }

    private bool IsNewProduct()
    {
        var products = parser.ShowProducts;
        // No is treated as the category's position in ShowProducts, and a position past the end of
        // the list counts as nothing new.
        if (No < products.Count)
        {
            List<TableParam> list = products[No];
            for (int i = 0, count = list.Count; i < count; i++)
            {
                TableParam param = list[i];
                // A product counts as new only when it is unselected in the save data and both
                // parser checks are false; the first such product ends the search.
                if (!SingletonMono<SaveSystem>.Instance.SaveData.ItemData.ProductSelected.Contains(param.id)
                 && !parser.IsHasProducts(param.id)
                 && !parser.IsAlreadyProducts(param.id))
                {
                    return true;
                }
            }
        }
        return false;
    }

    public override void CheckUIEnable()
    {
        SelectUi.HxSetActive(true);
        if (IsNewProduct())
        {
            TextSkinColor.Change(SkinInfo.Types.Color.New_main);
        }
        else
        {
            TextSkinColor.Change(SkinInfo.Types.Color.Yes_main);
        }
    }

    public override void CheckUIDisable()
    {
        SelectUi.HxSetActive(false);
        if (IsNewProduct())
        {
            TextSkinColor.Change(SkinInfo.Types.Color.New_main);
        }
        else
        {
            TextSkinColor.Change(SkinInfo.Types.Color.No_main);
        }
    }
}
