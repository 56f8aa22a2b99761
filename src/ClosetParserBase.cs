/*
 * Holds the skin and function tables shared by closet parsers and rebuilds the lists of items the
 * save data makes available. Subclasses supply the clothes and level data. InitSkins and
 * InitFunctions fill skins, canSkins, functions and canFunctions, and GetItemsCount adds those
 * list sizes to the subclass's clothes count.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// クロゼットマスターの基底クラス
/// </summary> 
public abstract class ClosetParserBase
{
    #region クロゼットレベル関連

    public abstract ClosetLevelInfo.Table.TableParam GetClosetLevelInfo(int level);

    public abstract int GetClosetLevelMax();

    #endregion

    #region クロゼットのアイテム数を返すメソッド

    /// <summary>
    /// アイテムの数を取得
    /// </summary>
    public int GetItemsCount()
    {
        // Before InitSkins and InitFunctions have run, the skin and function lists are empty and
        // add 0 to the total.
        var clothesCount = GetClothesCount(); // 服
        var skinCount = canSkins.Count; // スキン
        var functionNum = canFunctions.Count; // 機能系
        return clothesCount + skinCount + functionNum;
    }

    /// <summary>
    /// 服アイテムの数を取得
    /// </summary>
    public abstract int GetClothesCount();

    #endregion
    
    public abstract ClothesInfo.Table.TableParam GetCloth(int clothId);

    protected Dictionary<int, SkinInfo.Data.DataParam> skins = new Dictionary<int, SkinInfo.Data.DataParam>();
    protected List<SkinInfo.Data.DataParam> canSkins = new List<SkinInfo.Data.DataParam>();

    protected Dictionary<int, FunctionInfo.Table.TableParam> functions = new Dictionary<int, FunctionInfo.Table.TableParam>();
    protected List<FunctionInfo.Table.TableParam> canFunctions = new List<FunctionInfo.Table.TableParam>();

    protected void InitSkins()
    {
        canSkins.Clear();
        var saveData = SingletonMono<SaveSystem>.Instance.SaveData;
        // skins is replaced by the SkinSystem's dictionary, while canSkins is cleared and
        // refilled, so calling this again picks up new unlock keys.
        skins = Singleton<SkinSystem>.Instance.SkinInfo;
        foreach (var param in skins)
        {
            // A skin is available when it is not locked, or when it is locked but has a Skin
            // unlock key.
            if (param.Value.isLock)
            {
                if (!saveData.ProductData.HasItemUnlockKey(ProductInfo.Item.Contains.Skin, param.Value.id))
                {
                    continue;
                }
            }

            canSkins.Add(param.Value);
        }
    }
    
    protected void InitFunctions(FunctionInfo functionInfo)
    {
        // A null info adds no rows and only refilters the existing functions, which is how
        // UpdateCanFuncs works. A repeated id makes Add throw.
        if (functionInfo != null)
        {
            foreach (var param in functionInfo.TableSheet.Param)
            {
                functions.Add(param.id, param);
            }
        }

        canFunctions.Clear();
        var saveData = SingletonMono<SaveSystem>.Instance.SaveData;
        foreach (var param in functions)
        {
            // Unlike skins, there is no isLock check here: every function needs a Function unlock
            // key to be available.
            if (!(saveData.ProductData.HasItemUnlockKey(ProductInfo.Item.Contains.Function, param.Value.id)))
            {
                continue;
            }

            canFunctions.Add(param.Value);
        }
    }

    protected void UpdateCanFuncs()
    {
        InitFunctions(null);
    }
    
    protected void UpdateCanSkins()
    {
        InitSkins();
    }
}
