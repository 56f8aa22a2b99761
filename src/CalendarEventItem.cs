/*
 * Shows one calendar event row and lets the user toggle whether it appears on the calendar. Init
 * stores the parent references and the event data, then fills in the stamp icon, the time texts
 * and the name. ChangeVisibleOnCalendar flips the stored flag, saves it through CalendarSystem,
 * redraws the icon and tells the month item. Init must run before any other method, because they
 * all read the references it stores.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// カレンダーに表示される予定・ルーチンアイテム
/// </summary>
public class CalendarEventItem : MonoBehaviour
{
	// スタンプアイコン
	public RawImage stampIconImage;

	// 開始時刻
	public TextMeshProUGUI startTimeText;

	// 終了時刻
	public TextMeshProUGUI endTimeText;

	// 時間がないとき用のテキスト
	public TextMeshProUGUI endDateText;

	// 予定の名前
	public TextMeshProUGUI eventNameText;

	// 非表示状態のアイコンカラー
	public SkinInfo.Types.Color deactiveIconColor;

	// 予定表示を有効化するときの効果音
	public SoundSe iconOnSE;

	// 予定表示を無効化するときの効果音
	public SoundSe iconOffSE;


	// 親子関係にあるスタンプビュー
	private StampViewer stampViewer;

	// 親子関係にあるマンスアイテム
	private CalendarMonthItem monthItem;

	// イベント情報設定UI
	private CalendarEventSettingUI eventSettingUI;

	// 予定情報
	private CalendarEventStoreData.EventData eventData;

	/// <summary>
	/// 初期化処理
	/// </summary>
	public void Init(CalendarEventSettingUI eventSettingUI, CalendarMonthItem monthItem, StampViewer stampViewer, CalendarEventStoreData.EventData eventData)
	{
		this.stampViewer = stampViewer;
		this.monthItem = monthItem;
		this.eventData = eventData;
		this.eventSettingUI = eventSettingUI;

		// スタンプアイコンを元に更新する
		SetStampIcon();

		// 時刻テキストを元に更新する
		SetTimeText();

		// イベント名を設定する
		SetEventName();
	}

	/// <summary>
	/// スタンプアイコンをセットする
	/// </summary>
	public void SetStampIcon()
	{
		// If the stamp lookup returns null, the icon stays in place but is made fully transparent
		// (alpha 0) with no texture.
		StampListItem stamp = stampViewer.GetStamp(eventData.iconID);
		if (stamp == null)
		{
			stampIconImage.texture = null;
			stampIconImage.color = new Color(0, 0, 0, 0);
		}
		else
		{
			stampIconImage.texture = stamp.iconImage.texture;
			// テクスチャの色を反映
			stampIconImage.color = stamp.iconImage.color;

			// 非表示の時は色を鈍くする
			if (!eventData.isVisibleOnCalendar)
			{
				// This replaces the stamp's own color set just above, so a hidden event keeps its
				// texture but shows the deactive skin color.
				stampIconImage.color = Singleton<SkinSystem>.Instance.GetColor(deactiveIconColor);
			}
		}
	}

	/// <summary>
	/// 時刻テキストをセットする
	/// </summary>
	public void SetTimeText()
	{
		// 時刻なしなら終了時刻のテキストのみ表示する
		endDateText.gameObject.SetActive(eventData.isEndDate);
		// When isEndDate is true, only the end-date text is shown. Both time texts are still
		// written below while hidden.
		startTimeText.gameObject.SetActive(!eventData.isEndDate);
		endTimeText.gameObject.SetActive(!eventData.isEndDate);

		// 時刻を表示する
		startTimeText.text = eventData.startDateTimeHour + ":" + eventData.startDateTimeMinute.ToString("00");
		// The hour is not padded but the minute is always two digits, so hour 9 and minute 5 give
		// "9:05".
		endTimeText.text = eventData.endDateTimeHour + ":" + eventData.endDateTimeMinute.ToString("00");
	}

	/// <summary>
	/// 予定名をセットする
	/// </summary>
	public void SetEventName()
	{
		eventNameText.text = eventData.name;
	}

	/// <summary>
	/// 情報を元にアイコンを表示する
	/// </summary>
	public void ChangeVisibleOnCalendar()
	{
		// 表示判定変更
		eventData.isVisibleOnCalendar = !eventData.isVisibleOnCalendar;

		// スタンプの効果音
		if (eventData.isVisibleOnCalendar)
		{
			// The flag is flipped before the sound is chosen, so the on sound plays when the event
			// becomes visible. The data is then saved, the icon is redrawn from the new flag, and
			// the month item is told last.
			iconOnSE.Play ();
		}
		else
		{
			iconOffSE.Play ();
		}


		// 変更した情報をデータベースに反映させる
		Singleton<CalendarSystem>.Instance.AddEvent(eventData);

		// 見た目を更新する
		SetStampIcon();


		// で、親子関係を辿ってMonthItemの情報を更新する
		monthItem.UpdatedEvent();
	}

	/// <summary>
	/// 予定情報を設定するUIを開く
	/// </summary>
	public void OpenEventSettingUI()
	{
		// The setting UI opens on the event's own year, month and day, with the same event object.
		eventSettingUI.Open(eventData.year, eventData.month, eventData.day, eventData);
	}
}
