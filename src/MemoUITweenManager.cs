/*
 * Slides memo panels sideways by tweening their anchors: an x anchor range of n to n+1 places a
 * panel n canvas widths to the right of the visible area. Init snaps every panel to its starting
 * layout with zero-length tweens. SelectTab shifts the three memo lists so the chosen one fills
 * the view. The Open and Close methods swap DefaultUI with SettingUI or EditUI.
 */
using UnityEngine;
using DG.Tweening;

public class MemoUITweenManager : MonoBehaviour
{

	private const float ChangeTagDurationSec = 0.00f;
	private const float ChangeMemoListDurationSec = 0.25f;
	private const float OpenOtherUIDurationSec = 0.25f;

	public RectTransform MemoList1;
	public RectTransform MemoList2;
	public RectTransform MemoList3;
	public RectTransform DefaultUI;
	public RectTransform SettingUI;
	public RectTransform EditUI;
	/// <summary>
	/// Canvas width in canvas units is the pixel width divided by scaleFactor, so 1920 px at scale
	/// 2 gives 960.
	/// </summary>
	private float UIPageOffsetX
	{
		get
		{
			return canvas.pixelRect.width * (1.0f / canvas.scaleFactor);
		}
	}
	/// <summary>
	/// One third of the page width, so 960 becomes 320.
	/// </summary>
	private float UITabOffsetX
	{
		get
		{
			return canvas.pixelRect.width * (1.0f / canvas.scaleFactor)/3;
		}
	}


	public Canvas canvas;

	public void Init()
	{
		DefaultUI.DOAnchorPosX(0.0f, 0.0f);

		// SettingUI and EditUI are made active here and stay active; only the anchors set below
		// keep them out of view, one width to the right.
		SettingUI.gameObject.SetActive(true);
		EditUI.gameObject.SetActive(true);


		DefaultUI.DOAnchorMin(new Vector2(0, 0), 0.00f);
		DefaultUI.DOAnchorMax(new Vector2(1, 1), 0.00f);
		SettingUI.DOAnchorMin(new Vector2(1, 0), 0.00f);
		SettingUI.DOAnchorMax(new Vector2(2, 1), 0.00f);
		EditUI.DOAnchorMin(new Vector2(1, 0), 0.00f);
		EditUI.DOAnchorMax(new Vector2(2, 1), 0.00f);


		// Zero-duration tweens set the starting layout: list 1 on screen, lists 2 and 3 one and
		// two widths to the right.
		MemoList1.DOAnchorMin(new Vector2(0, 0), 0.00f); ;
		MemoList1.DOAnchorMax(new Vector2(1, 1), 0.00f); ;
		MemoList2.DOAnchorMin(new Vector2(1, 0), 0.00f); ;
		MemoList2.DOAnchorMax(new Vector2(2, 1), 0.00f); ;
		MemoList3.DOAnchorMin(new Vector2(2, 0), 0.00f); ;
		MemoList3.DOAnchorMax(new Vector2(3, 1), 0.00f); ;


	}

	
	
	/// <summary>
	/// Each tab shifts all three lists by whole widths; for tabID 1, list 1 goes to -1..0, list 2
	/// to 0..1 and list 3 to 1..2. IDs other than 0, 1 and 2 move nothing.
	/// </summary>
	public void SelectTab(int tabID)
	{
		if(tabID == 0)
		{
			MemoList1.DOAnchorMin(new Vector2(0, 0), ChangeMemoListDurationSec); ;
			MemoList1.DOAnchorMax(new Vector2(1, 1), ChangeMemoListDurationSec); ;
			MemoList2.DOAnchorMin(new Vector2(1, 0), ChangeMemoListDurationSec); ;
			MemoList2.DOAnchorMax(new Vector2(2, 1), ChangeMemoListDurationSec); ;
			MemoList3.DOAnchorMin(new Vector2(2, 0), ChangeMemoListDurationSec); ;
			MemoList3.DOAnchorMax(new Vector2(3, 1), ChangeMemoListDurationSec); ;
		}
		if(tabID == 1)
		{
			MemoList1.DOAnchorMin(new Vector2(-1, 0), ChangeMemoListDurationSec); ;
			MemoList1.DOAnchorMax(new Vector2(0, 1), ChangeMemoListDurationSec); ;
			MemoList2.DOAnchorMin(new Vector2(0, 0), ChangeMemoListDurationSec); ;
			MemoList2.DOAnchorMax(new Vector2(1, 1), ChangeMemoListDurationSec); ;
			MemoList3.DOAnchorMin(new Vector2(1, 0), ChangeMemoListDurationSec); ;
			MemoList3.DOAnchorMax(new Vector2(2, 1), ChangeMemoListDurationSec); ;
		}
		if (tabID == 2)
		{
			MemoList1.DOAnchorMin(new Vector2(-2, 0), ChangeMemoListDurationSec); ;
			MemoList1.DOAnchorMax(new Vector2(-1, 1), ChangeMemoListDurationSec); ;
			MemoList2.DOAnchorMin(new Vector2(-1, 0), ChangeMemoListDurationSec); ;
			MemoList2.DOAnchorMax(new Vector2(0, 1), ChangeMemoListDurationSec); ;
			MemoList3.DOAnchorMin(new Vector2(0, 0), ChangeMemoListDurationSec); ;
			MemoList3.DOAnchorMax(new Vector2(1, 1), ChangeMemoListDurationSec); ;
		}

	}
	public void OpenSetting()
	{
		// DefaultUI slides one width left while SettingUI comes in from the right; EditUI is set
		// back to the right, so an open EditUI is pushed out.
		DefaultUI.DOAnchorMin(new Vector2(-1, 0), OpenOtherUIDurationSec);
		DefaultUI.DOAnchorMax(new Vector2(0, 1), OpenOtherUIDurationSec);
		SettingUI.DOAnchorMin(new Vector2(0, 0), OpenOtherUIDurationSec);
		SettingUI.DOAnchorMax(new Vector2(1, 1), OpenOtherUIDurationSec);
		EditUI.DOAnchorMin(new Vector2(1, 0), OpenOtherUIDurationSec);
		EditUI.DOAnchorMax(new Vector2(2, 1), OpenOtherUIDurationSec);
	}
	/// <summary>
	/// CloseSetting and CloseEdit produce the same layout as Init, so either one returns from
	/// whichever panel is open.
	/// </summary>
	public void CloseSetting()
	{
		DefaultUI.DOAnchorMin(new Vector2(0, 0), OpenOtherUIDurationSec);
		DefaultUI.DOAnchorMax(new Vector2(1, 1), OpenOtherUIDurationSec);
		SettingUI.DOAnchorMin(new Vector2(1, 0), OpenOtherUIDurationSec);
		SettingUI.DOAnchorMax(new Vector2(2, 1), OpenOtherUIDurationSec);
		EditUI.DOAnchorMin(new Vector2(1, 0), OpenOtherUIDurationSec);
		EditUI.DOAnchorMax(new Vector2(2, 1), OpenOtherUIDurationSec);
	}

	public void OpenEdit()
	{
		DefaultUI.DOAnchorMin(new Vector2(-1, 0), OpenOtherUIDurationSec);
		DefaultUI.DOAnchorMax(new Vector2(0, 1), OpenOtherUIDurationSec);
		SettingUI.DOAnchorMin(new Vector2(1, 0), OpenOtherUIDurationSec);
		SettingUI.DOAnchorMax(new Vector2(2, 1), OpenOtherUIDurationSec);
		EditUI.DOAnchorMin(new Vector2(0, 0), OpenOtherUIDurationSec);
		EditUI.DOAnchorMax(new Vector2(1, 1), OpenOtherUIDurationSec);
	}
	public void CloseEdit()
	{
		DefaultUI.DOAnchorMin(new Vector2(0, 0), OpenOtherUIDurationSec);
		DefaultUI.DOAnchorMax(new Vector2(1, 1), OpenOtherUIDurationSec);
		SettingUI.DOAnchorMin(new Vector2(1, 0), OpenOtherUIDurationSec);
		SettingUI.DOAnchorMax(new Vector2(2, 1), OpenOtherUIDurationSec);
		EditUI.DOAnchorMin(new Vector2(1, 0), OpenOtherUIDurationSec);
		EditUI.DOAnchorMax(new Vector2(2, 1), OpenOtherUIDurationSec);
	}
}
