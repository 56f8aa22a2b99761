/*
 * Fills one row of the closet level list: the level label, the required item count and the reward
 * that level grants, styled against the player's current closet level. Init sorts the row into
 * reached, next or locked and toggles the matching enabled or disabled objects and text color.
 * SetItem then finds the reward by comparing this level's bonuses with the previous level's. The
 * max-level reward text is masked until the player is close to it.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// クロゼットレベルアイテム
/// </summary>
public class ClosetLevelItem : MonoBehaviour
{
    private const string LevelFormat = "Lv.{0}";
    private const string BonusFormat = "+{0}%";

    private ClosetLevelInfo.Table.TableParam param;

    [SerializeField, Rename("選出中アイコン")]
    private GameObject selectedIcon;

    [SerializeField, Rename("レベルテキスト")]
    private TextMeshProUGUI levelText;

    [SerializeField, Rename("数アクティブ")]
    private GameObject countEnable;

    [SerializeField, Rename("数ノンアクティブ")]
    private GameObject countDisable;

    [SerializeField, Rename("数テキスト")]
    private TextMeshProUGUI countText;

    [SerializeField, Rename("アイテムアクティブ")]
    private GameObject itemEnable;

    [SerializeField, Rename("アイテムノンアクティブ")]
    private GameObject itemDisable;

    [SerializeField, Rename("アイコン画像")]
    private Image itemIcon;

    [SerializeField, Rename("アイテムテキスト")]
    private TextMeshProUGUI itemText;

    [SerializeField, Rename("色配列")]
    private SkinColor textColors;


    public void Init(
        ClosetLevelInfo.Table.TableParam param,
        ClosetLevelInfo.Table.TableParam beforeParam,
        ClosetLevelInfo.Table.TableParam nextParam,
        int maxLevel,
        Sprite[] icons)
    {
        var nowLevel = SingletonMono<SaveSystem>.Instance.SaveData.UserData.ClosetLevel;

        // Example with current level 3: rows 1 to 3 take the main text color, row 4 stays enabled
        // but uses the deactive color, and rows 5 and up are disabled.
        if (param.level <= nowLevel)
        {
            // isMax keeps the max-level row's reward visible even when it is locked.
            ChangeEnableUI(true, param.level == maxLevel);
            textColors.Change(SkinInfo.Types.Color.Text_main); // 有効
        }
        else if (param.level - 1 == nowLevel)
        {
            ChangeEnableUI(true, param.level == maxLevel);
            textColors.Change(SkinInfo.Types.Color.Deactive_main); // 有効+1
        }
        else
        {
            ChangeEnableUI(false, param.level == maxLevel);
            textColors.Change(SkinInfo.Types.Color.Deactive_main);
        }

        levelText.text = string.Format(LevelFormat, param.level);
        countText.text = param.count.ToString();
        // Only the row equal to the current level shows the selected marker.
        selectedIcon.SetActive(param.level == nowLevel);

        SetItem(param, beforeParam, icons);

        // With a max of 10, players at level 8 or below see "???" on the level 10 row, while
        // levels 9 and 10 see the real reward. An empty reward text stays empty.
        if (param.level == maxLevel && nowLevel < maxLevel - 1)
        {
            if (!string.IsNullOrEmpty(itemText.text))
            {
                itemText.text = "???";
            }
        }
    }

    private void ChangeEnableUI(bool enable, bool isMax)
    {
        countEnable.HxSetActive(enable);
        countDisable.HxSetActive(!enable);
        // The reward part is shown when the row is enabled or is the max level.
        var isItemEnable = enable || isMax;
        itemEnable.HxSetActive(isItemEnable);
        itemDisable.HxSetActive(!isItemEnable);
    }

    private void SetItem(ClosetLevelInfo.Table.TableParam param, ClosetLevelInfo.Table.TableParam beforeParam, Sprite[] icons)
    {
        var beforeCoin = 0;
        var beforeSync = 0;
        var beforeExp = 0;

        // For the first level there is no previous row, so its bonuses are compared against zero
        // and any nonzero bonus counts as new.
        if (beforeParam != null)
        {
            beforeCoin = beforeParam.coinBonus;
            beforeSync = beforeParam.syncBonus;
            beforeExp = beforeParam.expBonus;
        }


        // Only the first changed bonus is shown, checked in the order coin, sync, exp, then
        // getType. For example, coin going from 5 to 8 shows "+3%" with the coin icon, even if
        // other bonuses also changed.
        if (param.coinBonus != beforeCoin)
        {
            // コインボーナス更新
            itemText.text = string.Format(BonusFormat, param.coinBonus - beforeCoin);
            itemIcon.enabled = true;
            // Indexes by ClosetLevelDetail.Icon, so the icons array needs at least 5 sprites to
            // reach Other at index 4.
            itemIcon.sprite = icons[(int) ClosetLevelDetail.Icon.Coin];
        }
        else if (param.syncBonus != beforeSync)
        {
            // シンクボーナス更新
            itemText.text = string.Format(BonusFormat, param.syncBonus - beforeSync);
            itemIcon.enabled = true;
            itemIcon.sprite = icons[(int) ClosetLevelDetail.Icon.Sync];
        }
        else if (param.expBonus != beforeExp)
        {
            // 経験値ボーナス更新
            itemText.text = string.Format(BonusFormat, param.expBonus - beforeExp);
            itemIcon.enabled = true;
            itemIcon.sprite = icons[(int) ClosetLevelDetail.Icon.Exp];
        }
        else if (param.getType.Length > 0)
        {
            // 新しく開放するもの
            itemText.text = param.getType.Length.ToString();
            itemIcon.enabled = true;
            itemIcon.sprite = icons[(int) ClosetLevelDetail.Icon.Other];
        }
        else
        {
            // No reward: the text is blank and the icon is hidden.
            itemText.text = string.Empty;
            itemIcon.enabled = false;
        }
    }
}
