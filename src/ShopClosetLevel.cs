/*
 * Shows the closet level and how many more items reach the next level, and raises the level once
 * the ShopParser's item count meets the next level's required count. Init stores the parser and
 * runs CheckUpdate. CheckUpdate checks for a level-up before refreshing the text, so the label
 * shows the raised level. A level-up writes the new level and its unlock keys to save data, saves,
 * then hands CheckUpdate to the level-up dialog.
 */
using UnityEngine;
using TMPro;

public class ShopClosetLevel : ClosetLevelBase
{
    private const string LevelTextFormat = "Lv.{0}";

    [SerializeField] TextMeshProUGUI levelText;
    [SerializeField] TextMeshProUGUI levelLastCountText;
    [SerializeField] ClosetLevelDetail levelDetail;
    [SerializeField] ShopLevelUpDialog levelUpDialog;

    private ShopParser parser;


    public void Init(ShopParser parser)
    {
        this.parser = parser;
        CheckUpdate();
    }

    public void CheckUpdate()
    {
        CheckLevelUp();
        UpdateUI();
    }

    private void UpdateUI()
    {
        SaveData saveData = SaveSystem.Instance.SaveData;
        int closetLevel = SaveSystem.Instance.SaveData.UserData.ClosetLevel;

        levelText.text = string.Format(LevelTextFormat, saveData.UserData.ClosetLevel);

        int lastCount = 0;
        int count = parser.GetItemsCount();

        // With no table row for the next level, the remaining count stays 0. For example, if the
        // next level needs 20 and 14 items are owned, 6 remain; with 25 owned, 0 remain.
        ClosetLevelInfo.Table.TableParam info = parser.GetClosetLevelInfo(closetLevel + 1);
        if(info != null)
        {
            lastCount = Mathf.Max(0, info.count - count);
        }
        levelLastCountText.text = lastCount.ToString();
    }

    private void CheckLevelUp()
    {
        int closetLevel = SaveSystem.Instance.SaveData.UserData.ClosetLevel;

        int lastCount = 0;
        int count = parser.GetItemsCount();

        ClosetLevelInfo.Table.TableParam info = parser.GetClosetLevelInfo(closetLevel + 1);
        if (info != null)
        {
            lastCount = Mathf.Max(0, info.count - count);
            if(lastCount <= 0)
            {
                LevelUp();
            }
        }
    }

    private void LevelUp()
    {

        SaveData saveData = SaveSystem.Instance.SaveData;
        ++saveData.UserData.ClosetLevel;

        int newLevel = saveData.UserData.ClosetLevel;
        // A row exists here because CheckLevelUp only calls LevelUp after finding a row for this
        // same level. getType and getId are read as parallel arrays.
        ClosetLevelInfo.Table.TableParam info = parser.GetClosetLevelInfo(newLevel);
        for (int i = 0, iMax = info.getType.Length; i < iMax; ++i)
        {
            saveData.ProductData.AddItemUnlockKey(info.getType[i], info.getId[i]);
        }
        SaveSystem.Instance.Save();

        levelUpDialog.Show(CheckUpdate);
        levelDetail.UpdateUI();
        parser.Reset();
    }
}
