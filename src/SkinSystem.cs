/*
 * Loads the table of skin ids from Resources, tracks the current id, loads the matching SkinData
 * and answers sprite and color lookups for SkinColor and SkinImage. Initialize must run before
 * ChangeSkinExe, because an id is accepted only if it is in that table. With forceUpdate set, a
 * skin switch makes every loaded SkinComponent re-read its values.
 */
using ClassTemplate.CustomMonoBehaviour;
using MiniJSON;
using System.Collections.Generic;
using UnityEngine;

public class SkinSystem : Singleton<SkinSystem>
{
    private SkinData skinData = null;

    private Dictionary<int, SkinInfo.Data.DataParam> skinInfo = new Dictionary<int, SkinInfo.Data.DataParam>();

    public Dictionary<int, SkinInfo.Data.DataParam> SkinInfo
    {
        get
        {
            return skinInfo;
        }
    }

    /// <summary>
    /// Starting id, replaced by the saved skin id whenever SaveSystem is available during
    /// Initialize.
    /// </summary>
    private int nowId = 20000;

    public int NowId
    {
        get { return nowId; }
    }

    public SkinSystem()
    {
        Initialize();
        // Components are not refreshed here; each one reads its values when its own Awake or
        // OnValidate runs.
        ChangeSkinExe(nowId, false);
    }

    /// <summary>
    /// リセット
    /// </summary>
    public void Reset()
    {
        Initialize();
        ChangeSkinExe(nowId, true);
    }

    /// <summary>
    /// スキンシステム初期化
    /// </summary>
    private void Initialize()
    {
        if (SaveSystem.Instance)
        {
            nowId = SaveSystem.Instance.SaveData.UserData.SkinId;
        }
        
        skinInfo.Clear();
        skinData = null;

        var infoData = Resources.Load<SkinInfo>("Assets/SkinInfo");

        foreach (var dat in infoData.DataSheet.Param)
        {
            skinInfo.Add(dat.id, dat);
        }
    }

    /// <summary>
    /// スキンを変更
    /// </summary>
    /// <param name="no"></param>
    public void ChangeSkin(int no)
    {
        ChangeSkinExe(no, true);
    }
    private void ChangeSkinExe(int no, bool forceUpdate)
    {
        // An id absent from the table changes nothing. After Initialize this leaves skinData null,
        // so lookups fall back to a null sprite and white.
        if (skinInfo.ContainsKey(no))
        {
            nowId = no;

            skinData = Resources.Load<SkinData>("UI/" + skinInfo[nowId].path);
            skinData.Init();

            if (forceUpdate)
            {
                // FindObjectsOfTypeAll also returns inactive objects, so hidden UI is updated too.
                var components = Resources.FindObjectsOfTypeAll<SkinComponent>();
                foreach (var component in components)
                {
                    component.Refresh();
                }
            }
        }
    }
    public Sprite GetSprite(SkinInfo.Types.Image spriteTag)
    {
        Sprite outSprite;
        if(skinData != null && skinData.ImageData.TryGetValue((int)spriteTag, out outSprite))
        {
            return outSprite;
        }
        else
        {
            return null;
        }
    }

    public Color GetColor(SkinInfo.Types.Color colorTag)
    {
        Color outColor;

        if (skinData != null && skinData.ColorData != null && skinData.ColorData.TryGetValue((int)colorTag, out outColor))
        {
            return outColor;
        }
        else
        {
            return Color.white;
        }
    }
}
