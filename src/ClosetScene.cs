/*
 * Runs the closet scene. OnLoad loads the parser data, prepares the character and copies the saved
 * personality into a working value. OnLoadEnd passes the same parser to each panel and requests
 * the closet tutorial. OnSave writes the clothes, skin and personality back to save data and shows
 * a dialog. The IsChange methods compare the working state with the saved values. OnDestroy queues
 * a reapply of the saved skin when the current skin differs from it.
 */
using UnityEngine;

/// <summary>
/// クロゼットシーン
/// </summary> 
public class ClosetScene : SceneBase
{
    private const string AssetPath = "Assets/ClothesInfo";

    private const ClothesInfo.Types.Type StartType = ClothesInfo.Types.Type.Clothes;

    /// <summary>
    /// One parser shared by every panel. It is loaded in OnLoad, before OnLoadEnd hands it out.
    /// </summary>
    private ClosetParser parser = new ClosetParser();

    private ClothesInfo clothesInfo;

    [SerializeField, Rename("服タブ")]
    private ClosetSelector clothSelector;

    [SerializeField, Rename("サブタブ")]
    private ClosetSubSelector clothSubSelector;

    [SerializeField, Rename("服キャラ")]
    private ClosetCharacter clothCharacter;

    [SerializeField, Rename("クロゼットレベル")]
    private ClosetLevel closetLevel;

    [SerializeField, Rename("クロゼットレベル詳細")]
    private ClosetLevelDetail closetDetail;

    [SerializeField, Rename("着せ替え説明")]
    private ClosetDescription closetDescription;

    /// <summary>
    /// Working personality, written to save data only in OnSave.
    /// </summary>
    private int personality;
    public int Personality
    {
        get
        {
            return personality;
        }

        set
        {
            this.personality = value;
        }
    }


    /// <summary>
    /// ロード時に呼ばれる
    /// </summary>
    public override void OnLoad(int slotNo)
    {
        base.OnLoad(slotNo);
        parser.Load();
        clothCharacter.OnLoad();
        this.personality = SingletonMono<SaveSystem>.Instance.SaveData.CharacterData.Personality;
    }

    /// <summary>
    /// ロード終了時に呼ばれる
    /// </summary>
    public override void OnLoadEnd()
    {
        base.OnLoadEnd();
        // Runs after OnLoad has loaded the parser, which every Init here reads.
        clothCharacter.Init(parser);
        closetDescription.Init();
        clothSelector.Init(parser, ClothesInfo.Types.Type.Clothes);
        closetLevel.Init(parser);
        closetDetail.Init(parser);
        clothSubSelector.Init(parser, ClothesInfo.Types.Type.Clothes);

        // チュートリアル再生の確認
        SingletonMono<TutorialSystem>.Instance.PlayTutorialEx(TutorialInfo.Ex.TutoEx.Closet);
    }

    private void OnDestroy()
    {
        // Does nothing when there is no SaveSystem instance.
        if (SingletonMono<SaveSystem>.Instance != null)
        {
            var userData = SingletonMono<SaveSystem>.Instance.SaveData.UserData;

            if (userData.SkinId != Singleton<SkinSystem>.Instance.NowId)
            {
                // The done check returns true, so the job counts as finished once the skin change
                // has run.
                SingletonMono<LoadSystem>.Instance.AddLoadJob(
                    new LoadFuncData(
                        () => { Singleton<SkinSystem>.Instance.ChangeSkin(userData.SkinId); },
                        () => { return true; }));
            }
        }
    }

    /// <summary>
    /// セーブ時に呼ばれる
    /// </summary>
    public void OnSave()
    {
        var userData = SingletonMono<SaveSystem>.Instance.SaveData.UserData;
        // Clothes take precedence: if both clothes and skin changed, ClothesChange is recorded. If
        // neither changed, the flag is left as it was.
        if (IsChangeClothes())
        {
            userData.IsChangeClothes = Tutorial.ChangeClothes.ClothesChange;
        }
        else if (IsChangeSkin())
        {
            userData.IsChangeClothes = Tutorial.ChangeClothes.SkinChange;
        }
        // The checks above must run before SkinId is overwritten. After that line SkinId equals
        // NowId, so IsChangeSkin would return false.
        clothCharacter.Save();
        userData.SkinId = Singleton<SkinSystem>.Instance.NowId;
        SingletonMono<SaveSystem>.Instance.SaveData.CharacterData.Personality = this.personality;
        SingletonMono<SaveSystem>.Instance.Save();

        SingletonMono<DialogSystem>.Instance.Show("着せ替えアイテムを\n変更しました", "OK", null, DialogSystem.Layout.Title, 0);
    }

    public bool IsChanged()
    {
        var userData = SingletonMono<SaveSystem>.Instance.SaveData.UserData;
        // True if any one of the clothes, skin or personality differs from the saved value.
        return (clothCharacter.IsChanged() ||
                userData.SkinId != Singleton<SkinSystem>.Instance.NowId ||
                this.personality != SingletonMono<SaveSystem>.Instance.SaveData.CharacterData.Personality);
    }
    public bool IsChangeClothes()
    {
        var userData = SingletonMono<SaveSystem>.Instance.SaveData.UserData;
        return clothCharacter.IsChanged();
    }
    public bool IsChangeSkin()
    {
        var userData = SingletonMono<SaveSystem>.Instance.SaveData.UserData;
        return (userData.SkinId != Singleton<SkinSystem>.Instance.NowId);
    }
}
