/*
 * Builds, on first run only, the saved name lists for four stamp sets from the StampInfo asset
 * loaded from Resources. Each of the four save lists is replaced with the names of the items in
 * the matching StampListInfo entry, in asset order. A flag in the save data is then set, so later
 * calls change nothing.
 */
using System.Collections.Generic;
using UnityEngine;

public class CalendarStampSetting
{
	// コンストラクタ
	public CalendarStampSetting()
	{
	}

    // public methods
	public static void Init()
	{
        // 初回起動したら初期化を行う
        // スタンプ情報SOから登録スタンプの名前リストを作成する
        StampInfo stampList = Resources.Load<StampInfo>("Assets/StampInfo");
        // The asset must hold at least four StampListInfo entries, because indexes 0 to 3 are read
        // here.
        if (SingletonMono<SaveSystem>.Instance.SaveData.IsInitialziedInfoForStampList == false) {
            SingletonMono<SaveSystem>.Instance.SaveData.StampList1Names = new List<string>();
            foreach (var stampItem in stampList.StampListInfo[0].StampItemInfo) {
                SingletonMono<SaveSystem>.Instance.SaveData.StampList1Names.Add(stampItem.name);
            }
            SingletonMono<SaveSystem>.Instance.SaveData.StampList2Names = new List<string>();
            foreach (var stampItem in stampList.StampListInfo[1].StampItemInfo) {
                SingletonMono<SaveSystem>.Instance.SaveData.StampList2Names.Add(stampItem.name);
            }
            SingletonMono<SaveSystem>.Instance.SaveData.StampList3Names = new List<string>();
            foreach (var stampItem in stampList.StampListInfo[2].StampItemInfo) {
                SingletonMono<SaveSystem>.Instance.SaveData.StampList3Names.Add(stampItem.name);
            }
            SingletonMono<SaveSystem>.Instance.SaveData.StampList4Names = new List<string>();
            foreach (var stampItem in stampList.StampListInfo[3].StampItemInfo) {
                SingletonMono<SaveSystem>.Instance.SaveData.StampList4Names.Add(stampItem.name);
            }
            // The flag is set only after all four lists are filled, so a failure part way leaves
            // it false and the lists are rebuilt on the next call.
            SingletonMono<SaveSystem>.Instance.SaveData.IsInitialziedInfoForStampList = true;
        }
	}
}
