/*
 * Main calendar screen: its buttons go back to the Game scene, open the event editor on the
 * selected day, open the stamp settings, or toggle the stamp viewer.
 */
using UnityEngine;

/// <summary>
/// カレンダーのメイン画面（戻る、予定の追加、スタンプ設定）
/// </summary>
public class CalendarMainUI : MonoBehaviour
{
	// カレンダーの日付情報
	public CalendarMonthItem monthItem;

	// 貼る用のスタンプビュー
	public StampViewer stampViewer;

	// 予定設定UI
	public CalendarEventSettingUI eventSettingUI;

	// スタンプ設定UI
	public CalendarStampSettingUI stampSettingUI;

	// 戻るボタン
	public GameObject backObject;

	// メイン画面が操作できるか（他の画面を開いている間はfalse）
	public bool IsOpen { get; set; } = true;

	private void Update()
	{
		// Escape counts as back only while IsOpen is true and the raycast check hits the back
		// button, so it is ignored while another screen is open.
		if (InputSystem.GetEscapeDown() && IsOpen && InputSystem.RaycastTarget(backObject))
		{
			OnBack();
		}
	}

	/// <summary>
	/// 戻るボタン
	/// </summary>
	public void OnBack()
	{
		SingletonMono<SceneSystem>.Instance.Load(SceneSystem.Type.SCENE, "Game");
	}

	/// <summary>
	/// 予定の追加ボタン（選択中の日に追加する）
	/// </summary>
	public void OnAdd()
	{
		System.DateTime day = monthItem.SelectedDay;
		// The event editor gets the selected day as separate year, month and day values.
		eventSettingUI.Open(day.Year, day.Month, day.Day);
	}

	/// <summary>
	/// スタンプ設定ボタン
	/// </summary>
	public void OnStampSetting()
	{
		stampSettingUI.Open();
	}

	/// <summary>
	/// スタンプボタン（スタンプビューの開閉）
	/// </summary>
	public void OnStamp()
	{
		if (stampViewer.IsOpen)
		{
			stampViewer.Close(false, true);
		}
		else
		{
			stampViewer.Open(false, true);
		}
	}
}
