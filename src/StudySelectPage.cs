/*
 * Builds the study choice list from the save data and the study sheet. It shows stored sync and,
 * separately, the bonus from the toggled consume items. The chosen study goes to both the check
 * page and the execute page, together with the boosted sync and the set of toggled items. Awake
 * creates the buttons and wires each consume toggle to UpdateSync, which refreshes every button's
 * enabled state and success figure. Sync values are integers in hundredths, shown as a whole part
 * and a two-digit fraction.
 */
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;

// 研究_勉強を選択するページ
public class StudySelectPage : Page
{
	[SerializeField]
	StudyPageController controller;	// ページコントローラー

	[SerializeField]
	private StudyCheckPage checkPage;	// 次のページ
	[SerializeField]
	private StudyExecute executePage;

	[SerializeField]
	private Transform studyTypeParent;	// 研究選択肢の親
	[SerializeField]
	private GameObject studyTypePrefab;	// 研究選択ボタンのプレハブ
	private StudyTypeItem[] studyTypeItems;	// 研究選択アイテム群

	[SerializeField]
	private StudyConsumeItem[] consumeItems;	// 消費アイテム
	[SerializeField]
	private TextMeshProUGUI syncUpperText;	// 同調新整数
	[SerializeField]
	private TextMeshProUGUI syncLowerText;	// 同調小数

	[SerializeField]
	private TextMeshProUGUI addSyncUpperText;	// 同調新整数
	[SerializeField]
	private TextMeshProUGUI addSyncLowerText;	// 同調小数

	/// <summary>
	/// Stored sync in hundredths, read only in Awake; item bonuses are added to local copies and
	/// never written back here.
	/// </summary>
	int sync = 0;

	[SerializeField]
	private GameObject backObject;	// 戻るボタンでタッチするオブジェクト

	private void Awake()
	{
		var userData = SingletonMono<SaveSystem>.Instance.SaveData.UserData;
		var charaData = SingletonMono<SaveSystem>.Instance.SaveData.CharacterData;

		sync = userData.Sync;

		var info = Resources.Load<StudyInfo>( "Assets/StudyInfo" );

		List<StudyTypeItem> itemList = new List<StudyTypeItem>();
		// Reversed, so the sheet's last rows get buttons first; only studies whose level is within
		// the relation level are listed.
		var reverseParam = info.StudySheet.Param.Reverse<StudyInfo.Study.StudyParam>();
		foreach( var param in reverseParam )
		{
			if( param.level <= charaData.RelationLevel )
			{
				var item = Instantiate( studyTypePrefab, studyTypeParent, false ).GetComponent<StudyTypeItem>();
				item.Initialize( param, sync, OnSelect );
				itemList.Add( item );
			}
		}

		studyTypeItems = itemList.ToArray();

		// Slots 0 to 2 must exist in the inspector array; each toggle recalculates sync.
		consumeItems[0].Initialize( ItemInfo.Item.ID.Study1, UpdateSync );
		consumeItems[1].Initialize( ItemInfo.Item.ID.Study2, UpdateSync );
		consumeItems[2].Initialize( ItemInfo.Item.ID.Study3, UpdateSync );
		// First pass, so the texts and buttons match before any toggle changes.
		UpdateSync();
	}

	void Update()
	{
		// Escape only goes back when the raycast check also accepts the back object.
		if( InputSystem.GetEscapeDown() &&
			InputSystem.RaycastTarget( backObject ) )
		{
			OnBack();
		}
	}

	public void UpdateSync()
	{
		var saveData = SingletonMono<SaveSystem>.Instance.SaveData;

		int nowSync = sync;

		int addSync = 0;
		foreach( var item in consumeItems )
		{
			if( item.IsOn )
			{
				addSync += saveData.ItemData.GetItemValue( item.ConsumeItem );
			}
		}

		nowSync += addSync;

		// For example, 1234 shows as "12" and ".34", and 5 shows as "0" and ".05".
		addSyncUpperText.text = ( addSync / 100 ).ToString();
		addSyncLowerText.text = "." + ( addSync % 100 ).ToString( "D2" );

		// The base line shows only stored sync, while the buttons below get stored sync plus the
		// bonus.
		syncUpperText.text = ( sync / 100 ).ToString();
		syncLowerText.text = "." + ( sync % 100 ).ToString( "D2" );

		foreach( var item in studyTypeItems )
		{
			item.UpdateInfo( nowSync );
		}
	}

	public void OnSelect( StudyInfo.Study.StudyParam param )
	{
		var saveData = SingletonMono<SaveSystem>.Instance.SaveData;

		int nowSync = sync;

		// A set, so two slots with the same item ID are listed once, although each slot still adds
		// its value to the sync.
		HashSet<ItemInfo.Item.ID> consumeSet = new HashSet<ItemInfo.Item.ID>();
		foreach( var item in consumeItems )
		{
			if( item.IsOn )
			{
				consumeSet.Add( item.ConsumeItem );
				nowSync += saveData.ItemData.GetItemValue( item.ConsumeItem );
			}
		}

		checkPage.Initialize( param, nowSync, consumeSet );
		executePage.Initialize( param, nowSync, consumeSet );
		controller.SetPage( (int)StudyPageController.PageType.Check, PageAnimator.FadeType.SlideLeft );
	}

	public void OnBack()
	{
		controller.OnBack();
	}
}
