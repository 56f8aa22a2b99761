/*
 * Drives the main calendar view through its CalendarMonthItem. Init shows the current month, jumps
 * to today, and on wider screens resets the scale and widens the center bar and weekday cells.
 * OnPushToday and SetDay move the month item to a date and then select that day.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using TMPro;

/// <summary>
/// カレンダー本体のクラス
/// </summary>
public class CalendarViewer : MonoBehaviour
{

	// アスペクトから画面スケールを調整する時の基準アスペクト
	private const float Aspect_16_9 = 9.0f / 16.0f;

	// アスペクトから画面スケールを調整する時の基準アスペクト
	private const float Aspect_iPhone6 = 0.5622189f;

	// アスペクトから画面スケールを調整する時の基準アスペクト
	private const float TargetAspect = Aspect_iPhone6;

	// 拡大後のカレンダー縦幅
	private const float OriginalScaleY = 40f;

	// 拡大後の上部バーの位置
	private const float OriginalPosY = -635f;

	// 拡大後のカレンダーの曜日部分横幅
	private const float OriginalScaleX = 104f;



	// カレンダーの曜日一覧や日付一覧を表示する時に使う矩形領域
	public RectTransform rectTransform;

	// カレンダー本体
	public GameObject rootObject;

	// カレンダーの日付情報
	public CalendarMonthItem monthItem;

	// U字フレームの中央バー
	public RectTransform centerBar;

	// 日付部分
	public RectTransform[] dayOfWeeks;


	/// <summary>
	/// 起動時の初期化
	/// </summary>
	public void Init()
	{
		// 初期表示日を当日にする
		DateTime today = DateTimeEx.Today;
		ShowCalendar(today.Year, today.Month);
		monthItem.JumpMonthDay(today);

		// 端末が横長だったら表示を拡大する
		if (Camera.main.aspect >= 0.5522189f)
		{
			// When the camera aspect (width / height) reaches the threshold, the scale is reset to
			// 1 and fixed sizes are applied. Below it, the scene's own layout is left as is.
			transform.localScale = new Vector3(1, 1, 1);
			centerBar.sizeDelta = new Vector2(centerBar.sizeDelta.x, OriginalScaleY);
			centerBar.anchoredPosition = new Vector2(centerBar.anchoredPosition.x, OriginalPosY);
			for (int i = 0; i < dayOfWeeks.Length; i++)
			{
				dayOfWeeks[i].sizeDelta = new Vector2(OriginalScaleX, dayOfWeeks[i].sizeDelta.y);
			}
		}
	}


	/// <summary>
	/// カレンダーを表示する
	/// </summary>
	public void ShowCalendar(int year, int month)
	{
		// Only initializes the month item for the given year and month. It does not jump or select
		// a day.
		monthItem.Init (year, month);
	}

	/// <summary>
	/// 「今」のボタンを押した時の挙動
	/// </summary>
	public void OnPushToday()
	{
		DateTime today = DateTimeEx.Today;
		// The slide sound is muted for this jump. The callback unmutes it once the jump finishes.
		monthItem.SuppressSlideSE = true;

		// 横方向スクロールでも日付を更新する
		monthItem.JumpMonthDay (today, ()=> {
			monthItem.SuppressSlideSE = false;
		});

		// 日付を選択状態にする
		monthItem.SelectDayItem(today.Year, today.Month, today.Day, true);
	}


	/// <summary>
	/// 指定した日付を表示し、日付を選択する
	/// </summary>
	public void SetDay(DateTime targetDay, bool immediate = false)
	{
		// immediate is passed to Jump unchanged. The day is then selected in the target month.
		monthItem.Jump (targetDay, immediate);
		monthItem.SelectDayItem (targetDay.Year, targetDay.Month, targetDay.Day, true);
	}
}
