/*
 * One stamp in the stamp list. It records which list it belongs to and its position in that list,
 * and passes taps and drag start, movement and end to its StampViewer, with the pointer position
 * where one is needed.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

/// <summary>
/// スタンプ一覧のスタンプ1つ
/// </summary>
public class StampListItem : MonoBehaviour
{
	// スタンプのアイコン
	public RawImage iconImage;

	// 親のスタンプビュー
	private StampViewer stampViewer;

	// スタンプリストの番号
	public int StampListIndex { get; private set; }

	// リスト内の番号
	public int MyIndex { get; private set; }

	/// <summary>
	/// 初期化
	/// </summary>
	public void Init(StampViewer stampViewer, int stampListIndex, int myIndex, Texture texture, Color color)
	{
		this.stampViewer = stampViewer;
		StampListIndex = stampListIndex;
		MyIndex = myIndex;
		iconImage.texture = texture;
		iconImage.color = color;
	}

	/// <summary>
	/// 予定の名前（ユーザーが付けたスタンプの名前）
	/// </summary>
	public string GetEventName()
	{
		SaveData saveData = SingletonMono<SaveSystem>.Instance.SaveData;
		// Indexes 0 to 2 pick the first three name lists and any other value uses the fourth;
		// MyIndex must be within the chosen list.
		switch (StampListIndex)
		{
			case 0:
				return saveData.StampList1Names[MyIndex];
			case 1:
				return saveData.StampList2Names[MyIndex];
			case 2:
				return saveData.StampList3Names[MyIndex];
			default:
				return saveData.StampList4Names[MyIndex];
		}
	}

	/// <summary>
	/// タップ時
	/// </summary>
	public void OnClick()
	{
		stampViewer.OnClickStamp(this);
	}

	/// <summary>
	/// ドラッグ開始時
	/// </summary>
	public void OnDragStart(BaseEventData data)
	{
		// The event data must be PointerEventData, or the cast throws.
		stampViewer.OnDragStartStamp(this, ((PointerEventData)data).position);
	}

	/// <summary>
	/// ドラッグ中
	/// </summary>
	public void OnDrag(BaseEventData data)
	{
		stampViewer.OnDragStamp(((PointerEventData)data).position);
	}

	/// <summary>
	/// ドラッグ終了時
	/// </summary>
	public void OnDragEnd(BaseEventData data)
	{
		// Only this stamp is passed; the end position is not used.
		stampViewer.OnDragEndStamp(this);
	}
}
