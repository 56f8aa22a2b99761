/*
 * Serializable root of everything saved. Each section and list starts initialized, so a new
 * SaveData has no null members, and JsonUtility writes it as one object.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// セーブデータ.
/// ユーザーのデータを全てまとめて保存します
/// </summary>
[Serializable]
public class SaveData
{
	public UserData UserData = new UserData();
	public CharacterData CharacterData = new CharacterData();
	public OptionData OptionData = new OptionData();
	public AlarmSettings AlarmSettings = new AlarmSettings();
	public ItemData ItemData = new ItemData();
	public ProductData ProductData = new ProductData();
	public AdsSettings AdsSettings = new AdsSettings();

	// チュートリアルの進行度
	public TutorialSystem.TutoState TutorialState = TutorialSystem.TutoState.Begin;
	// 再生済みの追加チュートリアル
	public List<int> PlayedTutorialExList = new List<int>();

	// メモのタブ
	public string Tab1Name = MemoSettings.tab1NameInitialValue;
	public string Tab2Name = MemoSettings.tab2NameInitialValue;
	public string Tab3Name = MemoSettings.tab3NameInitialValue;
	public int TabOrder;

	// カレンダーのスタンプ名
	public bool IsInitialziedInfoForStampList;
	/// <summary>
	/// Stamp lists 0 to 3 read their names from StampList1Names to StampList4Names by stamp index,
	/// so each list needs an entry for every stamp before it is used.
	/// </summary>
	public List<string> StampList1Names = new List<string>();
	public List<string> StampList2Names = new List<string>();
	public List<string> StampList3Names = new List<string>();
	public List<string> StampList4Names = new List<string>();

	// 手紙の開封状況
	public List<bool> LetterOpenedFlagList = new List<bool>();

	// 撮影した写真
	public List<string> SavedImageFilePathList = new List<string>();
	public List<int> AlreadySelectedPoseItemIndexList = new List<int>();
	public int LastSelectedPoseIndex;
}
