/*
 * Shows the stamp lists in two modes. In edit mode, a tapped stamp becomes the icon chosen in the
 * event settings UI. Otherwise a stamp is dragged as a floating icon and dropped on the calendar
 * drop area, which is enabled only during the drag. Opening, closing and paging are animated by
 * the tween manager, and Close ignores calls made for the other mode or during a drag.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// スタンプの一覧（カレンダーに貼る用と、予定のアイコンを選ぶ編集用）
/// </summary>
public class StampViewer : MonoBehaviour
{
	// 1リストあたりのスタンプ数
	public const int StampCountPerList = 24;

	// UIのtween管理
	public CalendarUITweenManager UITweenManager;

	// スタンプ情報
	public StampInfo stampInfo;

	// スタンプのプレハブ
	public GameObject stampItemPrefab;

	// スタンプリストのページ（リスト番号順）
	public RectTransform[] stampLists;

	// アイコンを選ぶ予定設定UI（編集用）
	public CalendarEventSettingUI eventSettingUI;

	// スタンプを落とすカレンダー（貼る用）
	public CalendarDropArea dropArea;

	// ドラッグ中のスタンプ画像
	public RawImage dragIcon;

	// 開く時の効果音
	public SoundSe openSE;

	// 閉じる時の効果音
	public SoundSe closeSE;

	// リストを切り替える時の効果音
	public SoundSe changeListSE;


	// スタンプ（リスト番号, リスト内の番号）
	private List<StampListItem[]> stampItems = new List<StampListItem[]>();

	// 編集用として開いているか
	private bool isEditMode;

	// スタンプをドラッグ中か
	private bool isDragging;

	// リストを切り替え中か
	private bool isChangingList;

	// 開いているか
	public bool IsOpen { get; private set; }


	/// <summary>
	/// スタンプを並べる
	/// </summary>
	public void Init()
	{
		// Stamp views are built only on the first call; later calls just reapply textures and skin
		// colors.
		if (stampItems.Count == 0)
		{
			// The number of lists is the smaller of the page count and the list-info count.
			for (int i = 0; i < stampLists.Length && i < stampInfo.StampListInfo.Length; i++)
			{
				StampListItem[] items = new StampListItem[StampCountPerList];
				for (int j = 0; j < StampCountPerList; j++)
				{
					GameObject obj = Instantiate(stampItemPrefab, stampLists[i]);
					items[j] = obj.GetComponent<StampListItem>();
				}
				stampItems.Add(items);
			}
		}

		// 色とテクスチャを反映する
		for (int i = 0; i < stampItems.Count; i++)
		{
			StampInfo.ListInfo listInfo = stampInfo.StampListInfo[i];
			Color color = Singleton<SkinSystem>.Instance.GetColor(listInfo.ColorTag);
			for (int j = 0; j < StampCountPerList; j++)
			{
				// Each list info needs at least StampCountPerList stamp entries.
				stampItems[i][j].Init(this, i, j, listInfo.StampItemInfo[j].texture, color);
			}
		}

		// ドロップ先はドラッグ中だけ有効にする
		dropArea.enabled = false;
		dragIcon.gameObject.SetActive(false);
	}

	/// <summary>
	/// アイコンIDのスタンプを返す（無ければnull）
	/// </summary>
	public StampListItem GetStamp(int iconID)
	{
		if (iconID < 0 || iconID / StampCountPerList >= stampItems.Count)
		{
			return null;
		}
		// An icon ID is list * 24 + position. For example, 50 gives list 2, position 2, and an ID
		// past the last list returns null.
		return stampItems[iconID / StampCountPerList][iconID % StampCountPerList];
	}

	/// <summary>
	/// 開く
	/// </summary>
	public void Open(bool isEditMode, bool playSE)
	{
		this.isEditMode = isEditMode;
		IsOpen = true;
		UITweenManager.OpenStampView();
		if (playSE)
		{
			openSE.Play();
		}
	}

	/// <summary>
	/// 開いていたら閉じる（ドラッグ中と、別の用途で開いている時は無視する）
	/// </summary>
	public void Close(bool isEditMode, bool playSE, Action onClosed = null, float duration = CalendarUITweenManager.OpenCloseStampViewDurationSec)
	{
		if (!IsOpen || isDragging || this.isEditMode != isEditMode)
		{
			return;
		}
		IsOpen = false;
		UITweenManager.CloseStampView(duration);
		if (playSE)
		{
			closeSE.Play();
		}
		if (onClosed != null)
		{
			// onClosed runs after duration seconds, the same time that is passed to the close
			// tween.
			StartCoroutine(WaitClosed(onClosed, duration));
		}
	}

	private IEnumerator WaitClosed(Action onClosed, float duration)
	{
		yield return new WaitForSeconds(duration);
		onClosed();
	}

	/// <summary>
	/// スタンプリストを切り替える（左右ボタン）
	/// </summary>
	public void ChangeList(bool isRight)
	{
		if (isChangingList)
		{
			return;
		}
		// Further presses are ignored until the tween's completion callback clears the flag.
		isChangingList = true;
		changeListSE.Play();
		// 貼る用と編集用の2つから呼ばれる
		UITweenManager.ChangeStampList(isRight, () => isChangingList = false);
	}

	/// <summary>
	/// スタンプがタップされた（編集用ならアイコンに決める）
	/// </summary>
	public void OnClickStamp(StampListItem stampItem)
	{
		// Taps in paste mode do nothing.
		if (IsOpen && isEditMode)
		{
			eventSettingUI.SelectStamp(stampItem);
		}
	}

	/// <summary>
	/// スタンプのドラッグ開始（貼る用のみ）
	/// </summary>
	public void OnDragStartStamp(StampListItem stampItem, Vector2 position)
	{
		if (!IsOpen || isEditMode)
		{
			return;
		}
		isDragging = true;
		dropArea.enabled = true;
		dragIcon.texture = stampItem.iconImage.texture;
		dragIcon.color = stampItem.iconImage.color;
		dragIcon.gameObject.SetActive(true);
		// Moves the icon to the pointer at once instead of waiting for the first drag event.
		OnDragStamp(position);
	}

	/// <summary>
	/// スタンプのドラッグ中
	/// </summary>
	public void OnDragStamp(Vector2 position)
	{
		if (isDragging)
		{
			dragIcon.transform.position = position;
		}
	}

	/// <summary>
	/// スタンプを離したらカレンダーに落とす
	/// </summary>
	public void OnDragEndStamp(StampListItem stampItem)
	{
		if (!isDragging)
		{
			return;
		}
		isDragging = false;
		dragIcon.gameObject.SetActive(false);
		// Drop runs while the area is still enabled, and the area is disabled afterwards.
		dropArea.Drop(stampItem);
		dropArea.enabled = false;
	}
}
