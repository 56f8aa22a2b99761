/*
 * Builds the closet type tabs from the parser's clothes info and skips types with no clothes. Init
 * stores the parser before the base Init so that CreateItem can query it.
 */
using UnityEngine;

/// <summary>
/// 着せ替えUIコントローラー
/// </summary> 
public class ClosetSelector : TabSelector
{
    private ClosetParser parser;

    public void Init(ClosetParser parser, ClothesInfo.Types.Type startType)
    {
        this.parser = parser;
        // Passes the last valid index of the types sheet, for example 5 for a sheet of 6 types.
        Init((int) startType, parser.ClothesInfo.TypesSheet.Param.Length - 1);
    }

    public override TabSelectorItem CreateItem(int idx)
    {
        // 該当アイテムを持たない場合は追加しない
        if (parser.GetClothesCount((ClothesInfo.Types.Type) idx) <= 0)
        {
            // A type with no clothes gets no tab.
            return null;
        }

        var item = Instantiate(ItemPrefab, ItemParent).GetComponent<ClosetSelectorItem>();
        
        var itemName = parser.ClothesInfo.TypesSheet.Param[idx].name;
        
        // The tab index equals the type's enum value, and its label is the sheet row at that
        // index.
        item.Init(idx, itemName, OnSelect);
        return item;
    }
}
