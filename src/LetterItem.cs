/*
 * Drives one entry in the letter list. On start it reads save data to decide whether the entry is
 * unlocked, fills the player-name placeholders in the sender text, and then either greys the entry
 * out or shows its new marker. Clicking an unlocked entry marks it read in the saved opened-flag
 * list, saves, and passes the title and index to the letter viewer.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class LetterItem : MonoBehaviour
{
    public const int LetterFromSei = 50010;
    public const int LetterHeavyFromSei = 50020;

    public LetterUI letterUI;

    public TextMeshProUGUI nameText;

    public GameObject newNotification;

    /// <summary>
    /// Checked only when myIndex is 0, where the saved relation level must be at least this value.
    /// </summary>
    public int needRelationLevel;

    /// <summary>
    /// Picks the unlock rule, the slot in LetterOpenedFlagList, and the body entry that LetterUI
    /// shows.
    /// </summary>
    public int myIndex;

    public Image bg;

    public bool HasNew { get; set; }


    [SerializeField]
    private SoundSe[] soundSE;

    public void Start()
    {
        // Entries whose index is not 0, 1 or 2 never clear this flag, so they stay locked.
        bool isLock = true;

        // 手紙ロック解除条件判定
        if (myIndex == 0)
        {
            // かんけいのレベルが必要レベル以上で最初の手紙が解放
            if (SingletonMono<SaveSystem>.Instance.SaveData.CharacterData.RelationLevel >= needRelationLevel)
            {
                isLock = false;
            }
        }
        else if (myIndex == 1)
        {
            // SEIの手紙(ヘビー版)を購入していればロック解除
            if (SingletonMono<SaveSystem>.Instance.SaveData.ProductData.HasItemUnlockKey(ProductInfo.Item.Contains.Function, LetterHeavyFromSei))
            {
                isLock = false;
            }
        }
        else if (myIndex == 2)
        {
            // SEIの手紙(ライト版)を購入していればロック解除
            if (SingletonMono<SaveSystem>.Instance.SaveData.ProductData.HasItemUnlockKey(ProductInfo.Item.Contains.Function, LetterFromSei))
            {
                isLock = false;
            }
        }

        // 差出人名に含まれているキーワードを置き換え
        if (this.nameText.text.Contains("<name>"))
        {
            this.nameText.text = this.nameText.text.Replace("<name>", SingletonMono<SaveSystem>.Instance.SaveData.UserData.Name);
        }
        if (this.nameText.text.Contains("<fname>"))
        {
            this.nameText.text = this.nameText.text.Replace("<fname>", SingletonMono<SaveSystem>.Instance.SaveData.UserData.FamilyName);
        }

        if (isLock)
        {
            this.nameText.text = "？？？？？";
            this.newNotification.SetActive(false);
            this.gameObject.GetComponent<Button>().interactable = false;
            this.bg.color = Singleton<SkinSystem>.Instance.GetColor(SkinInfo.Types.Color.Deactive_sub);
            this.nameText.color = Singleton<SkinSystem>.Instance.GetColor(SkinInfo.Types.Color.Deactive_main);
        }
        else
        {
            // Pads the flag list with false until myIndex is a valid slot, saving after each
            // append; for example, with Count 0 and myIndex 2 it appends three entries and saves
            // three times.
            while (SingletonMono<SaveSystem>.Instance.SaveData.LetterOpenedFlagList.Count <= myIndex)
            {
                // まだ作っていない時は作る
                SingletonMono<SaveSystem>.Instance.SaveData.LetterOpenedFlagList.Add(false);

                SingletonMono<SaveSystem>.Instance.Save();
            }

            // A letter whose stored flag is still false counts as new.
            this.HasNew = !SingletonMono<SaveSystem>.Instance.SaveData.LetterOpenedFlagList[myIndex];

            this.newNotification.SetActive(this.HasNew);
        }
    }

    // リスト中クリックイベント
    public void Open()
    {
        this.soundSE[0].Play();

        // Relies on Start having already grown the list to include myIndex.
        SingletonMono<SaveSystem>.Instance.SaveData.LetterOpenedFlagList[myIndex] = true;

        SingletonMono<SaveSystem>.Instance.Save();

        this.HasNew = false;

        this.newNotification.SetActive(this.HasNew);

        // The viewer receives the sender text after placeholder substitution as its title.
        this.letterUI.Open(this.nameText.text, this.myIndex);
    }
}
