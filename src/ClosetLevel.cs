/*
 * Shows the closet level, how many items are still needed for the next level, and the coin, sync
 * and exp bonus percentages. The bonuses are the current level's table values plus the bonuses of
 * every cloth model the character is wearing. Init must run first, because UpdateUI reads the
 * parser it stores.
 */
using UnityEngine;
using TMPro;

//! アバターのレベル表示
public class ClosetLevel : ClosetLevelBase
{
    private const string LevelTextFormat = "Lv.{0}";
    private const string BonusTextFormat = "+{0}%";

    /// <summary>
    /// Set only by Init; UpdateUI reads it.
    /// </summary>
    private ClosetParser parser = null;
    [SerializeField]
    private ClosetCharacter character = null;

    [SerializeField]
    private TextMeshProUGUI levelText = null;
    [SerializeField]
    private TextMeshProUGUI levelLastCountText = null;

    [SerializeField]
    private TextMeshProUGUI coinBonusText = null;
    [SerializeField]
    private TextMeshProUGUI syncBonusText = null;
    [SerializeField]
    private TextMeshProUGUI expBonusText = null;

    public void Init(ClosetParser parser)
    {
        this.parser = parser;
        UpdateUI();
    }

    // アイテム取得時にUIを更新する
    public void UpdateUI()
    {
        SaveData saveData = SingletonMono<SaveSystem>.Instance.SaveData;
        int userDataLevel = SingletonMono<SaveSystem>.Instance.SaveData.UserData.ClosetLevel;
        levelText.text = string.Format(LevelTextFormat, saveData.UserData.ClosetLevel);

        int restItemCount = 0;
        int rewardItemsCount = parser.GetItemsCount();
        // The row for the next level gives the item count that level needs. If there is no row, as
        // at the top level, the remaining count stays 0.
        ClosetLevelInfo.Table.TableParam next = parser.GetClosetLevelInfo(userDataLevel + 1);
        if (next != null)
        {
            // Example: the next level needs 20 items and 14 are held, so 6 remain. Holding more
            // than needed shows 0, not a negative number.
            restItemCount = Mathf.Max(0, next.count - rewardItemsCount);
        }
        // あまり数
        levelLastCountText.text = restItemCount.ToString();

        // ボーナスの数値
        if (parser != null)
        {
            int coinBonus = 0;
            int syncBonus = 0;
            int expBonus = 0;

            // Base bonuses come from the current level's row, and stay at zero if the row is
            // missing.
            ClosetLevelInfo.Table.TableParam param = parser.GetClosetLevelInfo(userDataLevel);
            if (param != null)
            {
                coinBonus = param.coinBonus;
                syncBonus = param.syncBonus;
                expBonus = param.expBonus;
            }

            // アイテムボーナスの取得
            foreach( var model in character.ModelDic.Values )
            {
                ClothesInfo.Table.TableParam clothTable = parser.GetCloth(model.Id);
                coinBonus += clothTable.coinBonus;
                syncBonus += clothTable.syncBonus;
                expBonus += clothTable.expBonus;
            }

            coinBonusText.text = string.Format(BonusTextFormat, coinBonus);
            syncBonusText.text = string.Format(BonusTextFormat, syncBonus);
            expBonusText.text = string.Format(BonusTextFormat, expBonus);
        }
    }
}
