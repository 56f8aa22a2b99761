/*
 * Shows the clothing unlocked at a closet level. targetLv defaults to the saved ClosetLevel plus
 * one. Below the level cap, old icons under itemParent are destroyed, one icon is built from the
 * template for the first id, and the name is set. At or above the cap, only the max-level parent
 * and name are shown.
 */
using static ClosetLevelInfo.Table;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;


public class LevelUpItem : MonoBehaviour
{
    [SerializeField]
    private RectTransform itemParent = null;

    [SerializeField]
    private GameObject itemSubTemplate = null;

    [SerializeField]
    private RectTransform itemParentLvMax = null;

    [SerializeField]
    private TextMeshProUGUI itemName = null;

    [SerializeField]
    private TextMeshProUGUI itemNameLvMax = null;


    /// <summary>
    /// 現在のクローゼットレベルと開放される服の情報から、表示するアイテムの画像を更新する
    /// </summary>
    /// <param name="parser">解放される服の情報を参照するパーサー</param>
    /// <param name="lv">表示したいクローゼットレベル（負の値なら現在のレベルの次）</param>
    public void UpdateItemIcon(ClosetParserBase parser, int lv = -1)
    {
        //クローゼットのレベル（進捗状況）
        int nowClosetLv = SingletonMono<SaveSystem>.Instance.SaveData.UserData.ClosetLevel;

        //表示したいクローゼットのレベル
        int targetLv = (lv < 0) ? (nowClosetLv + 1) : lv;

        //クローゼットレベルごとの開放情報
        var info = parser.GetClosetLevelInfo(targetLv);

        //クローゼットレベルの最大値
        var lvMax = parser.GetClosetLevelMax();



        //クローゼットのレベルが最大に到達してなければ

        if ((targetLv) < lvMax)
        {
            // Example: with ClosetLevel 3 and lv left at -1, targetLv is 4. If GetClosetLevelMax
            // returns 4, the max branch below runs instead.
            itemParent.gameObject.SetActive(true);
            itemName.gameObject.SetActive(true);
            itemParentLvMax.gameObject.SetActive(false);
            itemNameLvMax.transform.parent.gameObject.SetActive(false);



            //服なし対処部分
            try
            {
                // Only getId[0] is shown. An empty array logs a warning and leaves the earlier
                // icon and name in place.
                if ((info.getId.Length >= 1))
                {
                    ClosetSubSelectorItem[] itemAll = itemParent.GetComponentsInChildren<ClosetSubSelectorItem>();
                    //以前作成したオブジェクトを破棄
                    foreach (ClosetSubSelectorItem item in itemAll)
                    {
                        // Destroy takes effect at the end of the frame, so old items still exist
                        // until then.
                        Destroy(item.gameObject);
                    }

                    // GetCloth can throw KeyNotFoundException, which the catch below handles. The
                    // old icons are already gone by then, so none is shown.
                    ClothesInfo.Table.TableParam cloth = parser.GetCloth(info.getId[0]);
                    //下から出てくる演出向けに画像指定前に置いておく
                    ClosetSubSelectorItem subSelectorItem = Instantiate(itemSubTemplate, itemParent).GetComponent<ClosetSubSelectorItem>();

                    // The clone is activated explicitly because it copies the template's active
                    // state.
                    subSelectorItem.gameObject.SetActive(true);
                    subSelectorItem.Init(0, cloth.icon, null, cloth.coinBonus, cloth.syncBonus, cloth.expBonus);
                    subSelectorItem.Enable();

                    //名称を配置
                    itemName.text = cloth.name;
                }
                else
                {
                    Debug.LogWarning("取得アイテムデータは存在しません");
                }
            }
            catch (KeyNotFoundException) //除外処理
            {
                Debug.LogWarning(info.getId[0] + "は存在しません");
            }
        }
        else
        {
            itemParent.gameObject.SetActive(false);
            itemName.gameObject.SetActive(false);
            itemParentLvMax.gameObject.SetActive(true);
            itemNameLvMax.transform.parent.gameObject.SetActive(true);
        }
    }
}
