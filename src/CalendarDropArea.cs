/*
 * Maps the mouse pointer onto a 5-week by 7-day grid over the calendar viewer each frame and, when
 * a stamp is dropped, adds it as an event on the day under the pointer. Update and Drop both call
 * UpdateDropTarget, which sets weekIndex, dayIndex and isInner, and Drop reads those fields right
 * after refreshing them. A drop onto a day that already has 10 or more events shows a dialog
 * instead, but the drop sound still plays.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CalendarDropArea : MonoBehaviour
{
	//NOTE:見る範囲を固定にする
	//NOTE:ビューア自体が子供なのでこれを縦横スケールしても見る範囲は同じ
	private const int VisibleWeekCount = 5;
	private const int VisibleDayCount = 7;

	//NOTE:スクリーンの参照値
	private const int referenceScreenX = 720;

	public Canvas canvas;
	public RectTransform viewerRect;
	public CalendarMonthItem monthItem;

	public SoundSe dropSE;
	public SoundSe dropCancelSE;
	
	private bool isInner;
	private int weekIndex = -1;
	private int dayIndex = -1;

	public void Update()
	{
		UpdateDropTarget();
	}

	private void UpdateDropTarget()
	{
		//NOTE:補正
		//NOTE:WS座標を使って、Viewer座標系から見たときのポインタ座標を引く座標に変換する
		//NOTE:補正値を下から分かる左下を(0,0)とするスクリーン座標系の座標(引く値)に変換する
		Vector3 pointerAdjust = Input.mousePosition 
			+ Camera.main.WorldToScreenPoint(new Vector3(0, 0.15f, 0))
			+ new Vector3(-Screen.width*0.5f,0);

		//NOTE:ビューア領域サイズの計算
		//NOTE:全ビューア高さの中で数分の1を切り取り、コンテンツのグリッド数で等分にする
		//NOTE:幅は常に一定なので左右座標は参照画面基準で固定
		Vector3 leftBottomScreen = Camera.main.WorldToScreenPoint(viewerRect.position) + new Vector3(0,Screen.height)*0.5f;
		float topWSpos = leftBottomScreen.y;
		//NOTE:ビューアの高さは中央基準なので、スクリーンの左下(0,0)とするスクリーン座標系に変換する
		float bottomWSpos = topWSpos - viewerRect.rect.size.y*canvas.scaleFactor;
		// The horizontal span is the 720 reference width scaled by the canvas and centred on the
		// screen; for example, a scale factor of 1.5 on a 1080-wide screen gives 0 to 1080.
		float leftWSpos = Screen.width*0.5f - referenceScreenX*canvas.scaleFactor*0.5f;
		float rightWSpos = Screen.width*0.5f + referenceScreenX*canvas.scaleFactor*0.5f;
		float width_V = rightWSpos - leftWSpos;
		float height_V = topWSpos - bottomWSpos;

		//NOTE:結果の代入のため仮の変数に保持
		//NOTE:原点をビューア左下とし、w,h予定領域のポインタ座標(入力座標)を算出
		float pointer_H = pointerAdjust.x - leftWSpos;
		// The vertical pointer offset is measured downward from the viewer top, so week 0 is the
		// top row.
		float pointer_W_V = topWSpos - pointerAdjust.y;
		//NOTE:入力座標は表示コンテンツ座標で見ないといけないので、仮想スケール演算の位置補正(canvas.scaleFactat)は考慮しない
		//NOTE:しかし入力座標の縦位置計算には比率縮小がされたビューア領域でスケールしているコンテンツの影響が出るため、比率演算値だけ補正
		//NOTE:領域演算後に補正をかけない理由は、精度が落ちるため(入力座標のアバウトさが増加する)
		pointer_W_V /= viewerRect.transform.localScale.y;

		//NOTE:入力領域確定
		if(0 < pointer_H && pointer_H < width_V
				&& 0 < pointer_W_V && pointer_W_V < height_V)
		{
			//NOTE:1グリッドのサイズ
			float grid_H = height_V/VisibleWeekCount;
			float grid_W = width_V/VisibleDayCount;
			//NOTE:入力インデックス相当
			weekIndex = (int)(pointer_W_V/grid_H);
			dayIndex = (int)(pointer_H/grid_W);
			isInner = true;

			//NOTE:選択フレーム更新
			var day = monthItem.GetDayItem(weekIndex+1,dayIndex);
			if(day!=null)
			{
				day.Select(false);
			}
		}
		else
		{
			// Drop checks isInner before it uses these -1 values.
			weekIndex = -1;
			dayIndex = -1;
			isInner = false;
		}
	}

	public void Drop(StampListItem stampItem)
	{
		// Refreshing here makes the drop use the pointer position at the moment of the drop rather
		// than the previous frame's result.
		UpdateDropTarget();

		if(isInner)
		{
			var day = monthItem.GetDayItem(weekIndex+1,dayIndex);
			if(day!=null)
			{
				DateTime date = new DateTime(day.Year,day.Month,day.Day);

				//イベントが1日の上限を超えないかの判定
				List<CalendarEventStoreData.EventData> events = CalendarSystem.Instance.GetNormalEvent(date);
				events.AddRange(CalendarSystem.Instance.GetRepeatEvent(date.DayOfWeek));
				// Dated events and events repeating on that weekday count together: with 9 the
				// stamp is added, and at 10 the dialog is shown.
				if(events.Count >= 10)	
				{
					DialogSystem.Instance.Show("１日の登録上限を超えています\nこれ以上は登録できません", "OK", null, DialogSystem.Layout.Title, 0);
				}
				else
				{
					//NOTE:新規のイベント追加
					day.AddEvent(stampItem);
				}
				//NOTE:選択フレーム更新
				day.Select(true);

				//NOTE:登録できなくても成功SEで釣っちゃおうという思想(ゲーム的感じがして良い)
				dropSE.Play();
			}
		}
		else
		{
			// A drop outside the grid adds nothing.
			dropCancelSE.Play();
		}
	}


}
