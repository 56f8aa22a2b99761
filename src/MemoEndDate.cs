/*
 * Toggles whether a memo has a due date. Switch keeps the on/off visuals and the input of the
 * year, month and day scrolls in step with IsEnableEndDate.
 */
using UnityEngine;

/// <summary>
/// メモの予定日のオンオフ
/// </summary>
public class MemoEndDate : MonoBehaviour
{
	public VerticalScroll yearScroll; // 予定日年のスクロールビュー
	public VerticalScroll monthScroll; // 予定日月のスクロールビュー
	public VerticalScroll dayScroll; // 予定日日のスクロールビュー

	public GameObject onObject; // オンの表示
	public GameObject offObject; // オフの表示

	public SoundSe switchSE; // 切り替え時の音

	// 予定日を設定するか
	public bool IsEnableEndDate { get; private set; }

	public void SwitchOn() {
		Switch(true);
	}

	public void SwitchOff() {
		Switch(false);
	}

	// オンオフボタンを押した時
	public void OnClick() {
		// Only a button press plays the switch sound; SwitchOn and SwitchOff change the state
		// silently.
		Switch(!IsEnableEndDate);
		switchSE.Play();
	}

	private void Switch(bool isEnable) {
		IsEnableEndDate = isEnable;
		onObject.SetActive(isEnable);
		offObject.SetActive(!isEnable);
		yearScroll.EnableInput(isEnable);
		monthScroll.EnableInput(isEnable);
		dayScroll.EnableInput(isEnable);
	}
}
