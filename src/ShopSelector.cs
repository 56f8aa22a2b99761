/*
 * Builds one shop category tab for each row of the product types sheet, giving the base selector
 * the starting category and the last valid index.
 */
using static ProductInfo.Table;
using UnityEngine;

public class ShopSelector : TabSelector
{
    private ShopParser parser;

    public void Init(ShopParser parser, ProductInfo.Types.Category startType)
    {
        this.parser = parser;
        Init((int)startType, parser.ProductInfo.TypesSheet.Param.Length - 1);
    }

    public override TabSelectorItem CreateItem(int idx)
    {
        ProductInfo.Types.Category type = (ProductInfo.Types.Category)idx;

        ShopSelectorItem item =
            Instantiate(ItemPrefab, ItemParent).GetComponent<ShopSelectorItem>();

        //セリフタグのみ、取得状況により「？？？」表記
        string title = parser.ProductInfo.TypesSheet.Param[idx].name;
        // The Voice tab shows "????" only while it has no products and the relation level is below
        // 11; every other tab shows its sheet name.
        if (type == ProductInfo.Types.Category.Voice &&
            parser.GetProductCount(type) <= 0 &&
            SingletonMono<SaveSystem>.Instance.SaveData.CharacterData.RelationLevel < 11)
        {
            title = "????";
        }

        item.Init(idx, title, OnSelect);
        item.InitNew(parser);
        return item;
    }

    public void OnChildSelect()
    {
        UpdateItemUI();
    }
}
