/*
 * Lists the products of one category from the parser's ShowProducts in pooled ShopSubSelectorItem
 * rows, and previews the chosen product on a ShopCharacter. OnChange sets the category, clears the
 * selection, fills the rows and refreshes the panels. A row click reaches OnSelect and then
 * UpdateSelect, which routes each contained item to a per-kind action, updates the buy button and
 * starts the character load. UpdateInfo redraws the row states, skin, description and product
 * panel, and runs either at once or from the load-end callback set in Init. nowType, nowProduct,
 * nowSkinId and nowFuncId are the state these steps share.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;


public class ShopSubSelector : MonoBehaviour
{
    private const string NoSelectTitle = "未選択";
    private const string NoSelectDescript = "気になる商品を選択してください。";
    [SerializeField] private GameObject itemPrefab;
    [SerializeField] private RectTransform itemParent;
    [SerializeField] private ScrollRect scrollRect;
    [SerializeField] private ShopCharacter character;

    private ProductInfo.Types.Category nowType;
    private ProductInfo.Table.TableParam nowProduct;
    private int nowSkinId = -1;
    private int nowFuncId = -1;
    private List<ShopSubSelectorItem> items = new List<ShopSubSelectorItem>();
    [SerializeField] private ShopFooter footer;
    [SerializeField] private ClosetDescription description;
    private delegate void ItemAction(int id);
    private ItemAction[] itemActions;
    private ShopParser parser;
    [SerializeField] private SoundSe soundSe;
    [SerializeField] private ShopProductInfo productInfo;


    private bool isShowBonus = true;

    [SerializeField] private UnityEvent selectCalblack;

    public ProductInfo.Table.TableParam NowProduct
    {
        get
        {
            return nowProduct;
        }
    }

    void Awake()
    {
        // The array is indexed by the Contains value cast to int, so the three Contains values
        // assigned here must fall in 0 to 2.
        itemActions = new ItemAction[3];
        itemActions[(int)ProductInfo.Item.Contains.Clothes] = ClotheAction;
        itemActions[(int)ProductInfo.Item.Contains.Skin] = SkinAction;
        itemActions[(int)ProductInfo.Item.Contains.Function] = FuncAction;
    }

    public void Init(ShopParser parser, ProductInfo.Types.Category startType)
    {
        this.parser = parser;

        // When a character load is running, UpdateInfo waits for this callback. Awake must already
        // have filled itemActions before Init selects anything.
        character.SetLoadEndCallback(() => UpdateInfo());
        OnChange((int)startType);
    }

    public void PurcashUpdate()
    {
        // Reloads the current category, which also clears the selection.
        OnChange((int)nowType);
    }

    public void OnChange(int type)
    {
        nowType = (ProductInfo.Types.Category)type;
        UpdateSelect(-1);
        ChangeItem();
        UpdateInfo();
        // The layout is rebuilt at once so the content position set next applies to the new rows.
        // Setting x to 0 scrolls back to the start.
        LayoutRebuilder.ForceRebuildLayoutImmediate(itemParent);

        Vector2 anchor = scrollRect.content.anchoredPosition;
        anchor.x = 0.0f;
        scrollRect.content.anchoredPosition = anchor;
    }

    private void CreateItem(int cnt)
    {
        // The pool only grows: with 3 rows and cnt 5, two rows are added. Each new row takes the
        // current bonus visibility.
        while (cnt > items.Count)
        {
            ShopSubSelectorItem item = Instantiate(itemPrefab, itemParent).GetComponent<ShopSubSelectorItem>();
            item.OnChangeBonusUI(isShowBonus);
            items.Add(item);
        }
    }
    private void ChangeItem()
    {
        int entryCnt = 0;
        List<List<ProductInfo.Table.TableParam>> products = parser.ShowProducts;
        // A category index past the end of ShowProducts leaves entryCnt at 0, so every pooled row
        // is hidden.
        if ((int)nowType < products.Count)
        {
            List<ProductInfo.Table.TableParam> lstPrd = products[(int)nowType];
            CreateItem(lstPrd.Count);

            int entry = lstPrd.Count;
            for (; entryCnt < entry; ++entryCnt)
            {
                items[entryCnt].Init(entryCnt, lstPrd[entryCnt], OnSelect, parser);
                items[entryCnt].Enable();
            }
        }

        // Rows past the product count are hidden. For example, with 7 pooled rows and 4 products,
        // rows 4 to 6 are hidden.
        for (int i = items.Count; entryCnt < i; ++entryCnt)
        {
            items[entryCnt].Disable();
        }
    }

    private void OnSelect(int no)
    {
        ProductInfo.Table.TableParam product =
            no >= 0 ?
            parser.ShowProducts[(int)nowType][no] :
            null;

        // Clicking the product that is already selected does nothing, so no sound plays and the
        // preview is not reloaded.
        if(nowProduct != product)
        {
            soundSe.Play();
            UpdateSelect(no);
        }
    }

    private void UpdateSelect(int no)
    {
        // While the character is loading, the selection request is dropped and the previous
        // product stays in place.
        if (!character.IsLoading)
        {
            nowSkinId = -1;
            nowFuncId = -1;
            if (no >= 0)
            {
                List<List<ProductInfo.Table.TableParam>> products = parser.ShowProducts;
                ProductInfo.Table.TableParam product = products[(int)nowType][no];
                for (int i = 0; i < product.containsType.Length; ++i)
                {
                    ProductInfo.Item.Contains containType = product.containsType[i];
                    ItemAction action = itemActions[(int)containType];
                    if (action != null)
                    {
                        // Clothes queue a model load. The skin and function actions keep only the
                        // first id seen since the reset above.
                        action(product.containsId[i]);
                    }
                }
                this.nowProduct = product;

                if(parser.IsBuyProducts(product.id))
                {
                    footer.EnableBuy();
                }
                else
                {
                    footer.DisableBuy();
                }
            }
            else
            {
                this.nowProduct = null;

                footer.DisableBuy();
            }
            character.AddReset();
            // If Execute returns false, this call refreshes the panels directly; otherwise the
            // load-end callback set in Init does it.
            if (!character.Execute())
            {
                UpdateInfo();
            }
        }
    }

    public void OnSwitcher()
    {
        // The flag is kept so rows created later in CreateItem follow it. Hidden pooled rows are
        // switched too.
        isShowBonus = !isShowBonus;
        foreach (ShopSubSelectorItem item in items)
        {
            item.OnChangeBonusUI(isShowBonus);
        }
    }

    #region
    private void ClotheAction(int id)
    {
        ClothesInfo.Table.TableParam param = parser.GetCloth(id);
        character.AddLoad(param);
    }
    private void SkinAction(int id)
    {
        if (nowSkinId < 0)
        {
            this.nowSkinId = id;
        }
    }
    private void FuncAction(int id)
    {
        if (nowFuncId < 0)
        {
            this.nowFuncId = id;
        }
    }
    #endregion

    private void UpdateInfo()
    {
        UpdateItem();
        UpdateSkin();
        if (nowProduct == null)
        {
            description.Set(NoSelectTitle, NoSelectDescript, null, null);
        }
        else if (nowProduct.containsType.Length == 1 && string.IsNullOrEmpty(nowProduct.description))
        {
            ProductInfo.Item.Contains typ = nowProduct.containsType[0];
            int id = nowProduct.containsId[0];
            string desc = string.Empty;
            int[] voice = null;
            switch (typ)
            {
                case ProductInfo.Item.Contains.Clothes:
                    ClothesInfo.Table.TableParam clothes = parser.GetCloth(id);
                    desc = clothes.description;
                    voice = clothes.voiceId;
                    break;

                case ProductInfo.Item.Contains.Skin:
                    SkinInfo.Data.DataParam skin = parser.GetSkin(id);
                    desc = skin.description;
                    voice = skin.voiceId;
                    break;

                case ProductInfo.Item.Contains.Function:
                    FunctionInfo.Table.TableParam func = parser.GetFunction(id);
                    desc = func.description;
                    voice = func.voiceId;
                    break;
            }

            description.Set(nowProduct.name, desc, voice, null);
        }
        else
        {
            description.Set(nowProduct.name, nowProduct.description, nowProduct.voiceId, null);
        }
        // Listeners run after every refresh, whether or not a product is selected.
        selectCalblack.Invoke();
    }

    private void UpdateItem()
    {
        List<List<ProductInfo.Table.TableParam>> list = parser.ShowProducts;
        List<ProductInfo.Table.TableParam> lstPrd = (int)nowType < list.Count ?
            list[(int)nowType] : null;
        if (lstPrd != null)
        {
            ShopSubSelectorItem selectItem = null;
            Dictionary<int, ShopCharacter.ModelInfo> dic = character.ModelDic;
            int index = 0, cnt = lstPrd.Count;
            for (; index < cnt; ++index)
            {
                // Rows are matched to nowProduct by reference, so only the row holding that same
                // table entry is marked selected.
                if (nowProduct == list[(int)nowType][index])
                {
                    selectItem = items[index];
                    selectItem.CheckUIEnable();
                }
                else
                {
                    items[index].CheckUIDisable();
                }
            }

            if (selectItem != null)
            {
                selectItem.SetProductInfo(productInfo);
            }
            else
            {
                // With no selected row, the product panel is set to 0, 0 and an empty string.
                productInfo.Set(0, 0, string.Empty);
            }
        }
    }

    private void UpdateSkin()
    {
        // Previews the selected product's skin, or else the saved skin. For example, with no skin
        // selected, saved skin 2 and skin 5 showing, this calls ChangeSkin(2).
        int id = nowSkinId >= 0 ?
            nowSkinId :
            SaveSystem.Instance.SaveData.UserData.SkinId;
        SkinSystem skinSys = SkinSystem.Instance;
        if (id != skinSys.NowId)
        {
            skinSys.ChangeSkin(id);
        }
    }
}
