/*
 * Drives the calendar screen's slide animations with DOTween. The main, stamp-settings and
 * event-settings pages sit one canvas width apart and move horizontally. Opening a page activates
 * it before it slides in, and the page leaving is deactivated only once its tween completes. Stamp
 * views open and close by tweening pivot Y between 0 and 1. Stamp lists rotate through a ring by
 * index, and nowStampListIndex tracks which list is in view.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using DG.Tweening;


/// <summary>
/// カレンダーをはじめとしたダイアログに関するUIのtween管理
/// </summary>
public class CalendarUITweenManager : MonoBehaviour
{

	// ページ切り替え時の再生時間
	public const float ChangeUIPageDurationSec = 0.25f;

	// スタンプビューを開閉するときの再生時間
	public const float OpenCloseStampViewDurationSec = 0.5f;

	// スタンプリストを切り替える際の再生時間（参照用）
	public const float ChangeStampListDurationSec = 0.125f;

	// スタンプエディットリストを切り替える際の再生時間（参照用）
	public const float ChangeStampEditListeDurationSec = ChangeStampListDurationSec * 2f;


	// 本体
	public Canvas canvas;

	// 本体（基点中心）
	public RectTransform mainUI;

	// スタンプ設定
	public RectTransform stampSettingUI;

	// 予定設定
	public RectTransform eventSettingUI;

	// スタンプビュー
	public RectTransform stampView;

	// 編集用スタンプビュー
	public RectTransform stampViewForEdit;

	// スタンプリスト
	public RectTransform[] stampList;

	// 編集用スタンプリスト
	public RectTransform[] stampListForEdit;

	// 編集対象になるスタンプの情報欄
	public RectTransform[] stampEditList;


	// 今表示してるスタンプリストのインデックス
	private int nowStampListIndex;


	/// <summary>
	/// ページのオフセット位置
	/// </summary>
	private float UIPageOffsetX
	{
		get
		{
			// Converts the canvas pixel width into canvas units so an offset equals one screen
			// width: 1080 px at scale factor 2 gives 540.
			return canvas.pixelRect.width * (1f / canvas.scaleFactor);
		}
	}

	/// <summary>
	/// スタンプリストのオフセット位置
	/// </summary>
	private float StampListOffsetX
	{
		get
		{
			// Stamp lists slide by a full screen width, the same distance as pages.
			return UIPageOffsetX;
		}
	}

	/// <summary>
	/// スタンプエディットリストのオフセット位置
	/// </summary>
	private float StampEditListOffsetX
	{
		get
		{
			// A third of the screen width in canvas units: 1080 px at scale factor 2 gives 180.
			return canvas.pixelRect.width * (1f / canvas.scaleFactor) / 3f;
		}
	}


	/// <summary>
	/// 起動時の初期化
	/// </summary>
	public void Start ()
	{
		// Zero-duration tweens place the pages at once: main at 0, and both settings pages one
		// page width to its right.
		mainUI.DOAnchorPosX (0f, 0f);
		stampSettingUI.DOAnchorPosX (UIPageOffsetX, 0f);
		eventSettingUI.DOAnchorPosX (UIPageOffsetX, 0f);

		stampSettingUI.gameObject.SetActive (false);
		eventSettingUI.gameObject.SetActive (false);

		// Lays out the edit panels with panel 0 in view.
		ChangeStampEditList (0);
	}

	/// <summary>
	/// スタンプビューを開く
	/// </summary>
	public void OpenStampView ()
	{
		// Both stamp views always move together, so the normal and edit views stay in step.
		stampView.DOPivotY (0f, OpenCloseStampViewDurationSec);
		stampViewForEdit.DOPivotY (0f, OpenCloseStampViewDurationSec);
	}

	/// <summary>
	/// スタンプビューを閉じる
	/// </summary>
	public void CloseStampView (float overrideCloseDurationTime = OpenCloseStampViewDurationSec)
	{
		// Callers can pass a shorter duration, for example 0 to snap shut.
		stampView.DOPivotY (1f, overrideCloseDurationTime);
		stampViewForEdit.DOPivotY (1f, overrideCloseDurationTime);
	}

	/// <summary>
	/// スタンプ設定UIを開く
	/// </summary>
	public void OpenStampSettingUI ()
	{
		stampSettingUI.gameObject.SetActive (true);
		// The main UI is deactivated only in OnComplete, so it stays visible while sliding out.
		// The incoming page was activated before its tween for the same reason.
		mainUI.DOAnchorPosX (-UIPageOffsetX, ChangeUIPageDurationSec).OnComplete (() =>
		{
			mainUI.gameObject.SetActive (false);
		});
		stampSettingUI.DOAnchorPosX (0f, ChangeUIPageDurationSec);
	}

	/// <summary>
	/// スタンプ設定UIを閉じる
	/// </summary>
	public void CloseStampSettingUI ()
	{
		// Closing reverses the order: main is reactivated before it slides back, and the settings
		// page is deactivated only after it has slid away.
		mainUI.gameObject.SetActive (true);
		mainUI.DOAnchorPosX (0f, ChangeUIPageDurationSec);
		stampSettingUI.DOAnchorPosX (UIPageOffsetX, ChangeUIPageDurationSec).OnComplete (() =>
		{
			stampSettingUI.gameObject.SetActive (false);
		});
	}

	/// <summary>
	/// 予定設定UIを開く
	/// </summary>
	public void OpenEventSettingUI ()
	{
		// スタンプビューを不可視状態に切り替えする
		stampView.DOPivotY (1f, 0f);
		stampViewForEdit.DOPivotY (1f, 0f);

		eventSettingUI.gameObject.SetActive (true);
		mainUI.DOAnchorPosX (-UIPageOffsetX, ChangeUIPageDurationSec).OnComplete (() =>
		{
			mainUI.gameObject.SetActive (false);
		});
		eventSettingUI.DOAnchorPosX (0f, ChangeUIPageDurationSec);
	}

	/// <summary>
	/// 予定設定UIを閉じる
	/// </summary>
	public void CloseEventSettingUI ()
	{
		// スタンプビューを不可視状態に切り替えする
		stampView.DOPivotY (1f, 0f);
		stampViewForEdit.DOPivotY (1f, 0f);

		mainUI.gameObject.SetActive (true);
		mainUI.DOAnchorPosX (0f, ChangeUIPageDurationSec);
		eventSettingUI.DOAnchorPosX (UIPageOffsetX, ChangeUIPageDurationSec).OnComplete (() =>
		{
			eventSettingUI.gameObject.SetActive (false);
		});
	}

	/// <summary>
	/// スタンプ一覧を切り替える
	/// </summary>
	public void ChangeStampList (int index, bool isRight, TweenCallback completedAction)
	{
		// An index past the end wraps around: with 3 lists, 4 becomes 1.
		if (stampList.Length <= index)
		{
			index = index % stampList.Length;
		}

		if (completedAction == null)
		{
			// Without a callback, nothing moves and nowStampListIndex is left unchanged.
			return;
		}

		// 切り替える必要がないならコールバックだけ呼ぶ
		if (nowStampListIndex == index)
		{
			// For the same list the callback still runs, so a caller that passes one always gets
			// it called.
			completedAction ();
			return;
		}

		// アニメーション処理
		if (isRight)
		{
			// Moving right, the current list slides out to the left, while the new one is snapped
			// to the right and slides to 0; the left branch mirrors this. Only the normal list's
			// tween carries the callback, and the edit copy runs alongside with the same duration.
			stampList [nowStampListIndex].DOAnchorPosX (-StampListOffsetX, ChangeStampListDurationSec);
			stampListForEdit [nowStampListIndex].DOAnchorPosX (-StampListOffsetX, ChangeStampListDurationSec);

			stampList [index].anchoredPosition = new Vector2 (StampListOffsetX, 0);
			stampListForEdit [index].anchoredPosition = new Vector2 (StampListOffsetX, 0);

			stampList [index].DOAnchorPosX (0, ChangeStampListDurationSec).OnComplete (completedAction);
			stampListForEdit [index].DOAnchorPosX (0, ChangeStampListDurationSec);
		}
		else
		{
			stampList [nowStampListIndex].DOAnchorPosX (StampListOffsetX, ChangeStampListDurationSec);
			stampListForEdit [nowStampListIndex].DOAnchorPosX (StampListOffsetX, ChangeStampListDurationSec);

			stampList [index].anchoredPosition = new Vector2 (-StampListOffsetX, 0);
			stampListForEdit [index].anchoredPosition = new Vector2 (-StampListOffsetX, 0);

			stampList [index].DOAnchorPosX (0, ChangeStampListDurationSec).OnComplete (completedAction);
			stampListForEdit [index].DOAnchorPosX (0, ChangeStampListDurationSec);
		}

		// Updated right away rather than when the tweens finish, so a call made during the
		// animation starts from the new list.
		nowStampListIndex = index;
	}

	/// <summary>
	/// スタンプ一覧を切り替える
	/// </summary>
	public void ChangeStampList (bool isRight, TweenCallback completedAction)
	{
		int changeIndex = nowStampListIndex;

		if (isRight)
		{
			changeIndex += 1;
			// Neighbour in a ring: with 3 lists, going right from 2 gives 0, and going left from 0
			// gives 2.
			changeIndex = changeIndex % stampList.Length;
		}
		else
		{			
			changeIndex -= 1;
			if (changeIndex < 0)
			{
				changeIndex = stampList.Length - 1;
			}
		}

		ChangeStampList (changeIndex, isRight, completedAction);
	}

	/// <summary>
	/// スタンプ編集ビューを切り替え
	/// </summary>
	public void ChangeStampEditList (int index)
	{
		for (int i = 0; i < stampEditList.Length; i++)
		{
			// Panel i moves to (i - index) page widths. With index 1 and a width of 540, panels 0,
			// 1 and 2 land at -540, 0 and 540.
			stampEditList[i].DOAnchorPosX(-UIPageOffsetX *index +UIPageOffsetX *i, ChangeUIPageDurationSec);
		}
	}


}
