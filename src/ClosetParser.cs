/*
 * Loads the clothes, closet level and function master assets through the LoadSystem job queue,
 * then builds lookup tables filtered by the save data's unlock keys. Load must be called first. It
 * starts three async requests, polls until all are done, and then sets clothesInfo and
 * closetLevels. The LoadEnd callback then builds the clothes, skin and function tables. The
 * getters read those tables and, for ids or types never registered, either throw or return null or
 * 0.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// クロゼットのExcelマスター
/// </summary> 
public class ClosetParser : ClosetParserBase
{
    private const string AssetPath = "Assets/ClothesInfo";
    private const string ProductAssetPath = "Assets/ProductInfo";
    private const string ClosetLevelAssetPath = "Assets/ClosetLevelInfo";
    private const string FunctionAssetPath = "Assets/FunctionInfo";

    /// <summary>
    /// These are set by the job's start step and read by its poll step and by LoadEnd. They are
    /// null until that start step runs.
    /// </summary>
    private ResourceRequest clothesLoadReq;
    private ResourceRequest closetLevelReq;
    private ResourceRequest functionReq;

    private ClothesInfo clothesInfo;
    public ClothesInfo ClothesInfo
    {
        get
        {
            return clothesInfo;
        }
    }

    /// <summary>
    /// These ids are checked as Function unlock keys when counting the Voice type.
    /// </summary>
    public readonly int[] VoiceList =
    {
        30010,
        30020,
    };

    /// <summary> <Id, ClothesParam> </summary>
    private Dictionary<int, ClothesInfo.Table.TableParam> clothes = new Dictionary<int, ClothesInfo.Table.TableParam>();

    /// <summary> <ClothesType, List(ClothesInfo) > </summary>
    private Dictionary<ClothesInfo.Types.Type, List<ClothesInfo.Table.TableParam>> canClothesByType
        = new Dictionary<ClothesInfo.Types.Type, List<ClothesInfo.Table.TableParam>>();

    /// <summary>
    /// Keyed by level. A repeated level in the sheet makes Add throw.
    /// </summary>
    private Dictionary<int, ClosetLevelInfo.Table.TableParam> closetLevels = new Dictionary<int, ClosetLevelInfo.Table.TableParam>();

    public void Load()
    {
        SingletonMono<LoadSystem>.Instance.AddLoadJob(
            new LoadFuncData(
                () =>
                {
                    // The first delegate starts all three loads at once. The second delegate is
                    // polled and returns false until every request is done, so no asset is read
                    // before it completes.
                    clothesLoadReq = Resources.LoadAsync(AssetPath);
                    closetLevelReq = Resources.LoadAsync(ClosetLevelAssetPath);
                    functionReq = Resources.LoadAsync(FunctionAssetPath);
                },
                () =>
                {
                    if (!clothesLoadReq.isDone ||
                        !closetLevelReq.isDone ||
                        !functionReq.isDone)
                    {
                        return false;
                    }

                    clothesInfo = clothesLoadReq.asset as ClothesInfo;
                    var cInfo = closetLevelReq.asset as ClosetLevelInfo;
                    foreach (var param in cInfo.TableSheet.Param)
                    {
                        closetLevels.Add(param.level, param);
                    }

                    return true;
                }));

        // LoadEnd runs after the job, so functionReq.asset is ready there.
        SingletonMono<LoadSystem>.Instance.AddLoadEndCallBack(LoadEnd, -1);
    }

    private void LoadEnd()
    {
        InitClothes();
        InitSkins();
        var functionInfo = functionReq.asset as FunctionInfo;
        InitFunctions(functionInfo);
    }

    private void InitClothes()
    {
        var saveData = SingletonMono<SaveSystem>.Instance.SaveData;

        foreach (var param in clothesInfo.TableSheet.Param)
        {
            // Every row goes into clothes, locked ones included, so GetCloth finds any id. Only
            // rows that are not locked, or that have a Clothes unlock key, reach canClothesByType.
            // A repeated id makes Add throw.
            clothes.Add(param.id, param);

            if (param.isLock &&
                !saveData.ProductData.HasItemUnlockKey(ProductInfo.Item.Contains.Clothes, param.id))
                continue;

            var type = param.type;
            if (!canClothesByType.ContainsKey(type))
            {
                canClothesByType.Add(type, new List<ClothesInfo.Table.TableParam>());
            }

            canClothesByType[type].Add(param);
        }
    }

    public override ClothesInfo.Table.TableParam GetCloth(int clothId)
    {
        return clothes[clothId];
    }

    public ClothesInfo.InnerTypes.InnerType GetClothesInnerType(int id)
    {
        return clothes[id].innerType;
    }

    public List<ClothesInfo.Table.TableParam> GetCanClothesByType(ClothesInfo.Types.Type type)
    {
        // Returns null, not an empty list, for a type with no available clothes.
        return canClothesByType.ContainsKey(type)
            ? canClothesByType[type]
            : null;
    }

    public SkinInfo.Data.DataParam GetSkin(int skinId)
    {
        return skins[skinId];
    }

    public List<SkinInfo.Data.DataParam> GetCanSkins()
    {
        return canSkins;
    }

    public FunctionInfo.Table.TableParam GetFunction(int functionId)
    {
        return functions[functionId];
    }

    #region クロゼットレベル関連

    public override ClosetLevelInfo.Table.TableParam GetClosetLevelInfo(int level)
    {
        if (closetLevels.ContainsKey(level))
        {
            return closetLevels[level];
        }

        return null;
    }

    public override int GetClosetLevelMax()
    {
        // Throws InvalidOperationException if no levels were loaded.
        return closetLevels.Max(_ => _.Key);
    }

    #endregion

    #region クロゼットのアイテム数を返すメソッド

    /// <summary>
    /// 服アイテムの数を取得
    /// </summary>
    public override int GetClothesCount()
    {
        var count = 0;
        // Sums only the available clothes in canClothesByType; skins and functions are not
        // included here.
        foreach (var clothesOfType in canClothesByType)
        {
            count += clothesOfType.Value.Count;
        }

        return count;
    }

    public int GetClothesCount(ClothesInfo.Types.Type type)
    {
        // Skin and Voice are counted from other sources: Skin from canSkins, Voice from VoiceList
        // unlocks. For example, if only 30010 has a Function unlock key, Voice gives 1. Other
        // types fall back to canClothesByType, or 0 if the type is absent.
        if (type == ClothesInfo.Types.Type.Skin)
        {
            return canSkins.Count;
        }

        if (type == ClothesInfo.Types.Type.Voice)
        {
            var count = 0;
            var productData = SingletonMono<SaveSystem>.Instance.SaveData.ProductData;
            foreach (var id in VoiceList)
            {
                if (productData.HasItemUnlockKey(ProductInfo.Item.Contains.Function, id))
                {
                    count++;
                }
            }

            return count;
        }

        return canClothesByType.ContainsKey(type) ? canClothesByType[type].Count : 0;
    }

    #endregion
}
