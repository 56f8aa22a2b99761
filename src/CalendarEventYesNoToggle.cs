/*
 * A Yes/No toggle that recolors its two buttons by swapping skin color tags and, when time scrolls
 * are assigned, turns time input on or off. Init, OnClickYES and OnClickNO each set IsYes and then
 * call ChangeColor, which applies both the colors and the input state.
 */
using UnityEngine;

/// <summary>
/// カレンダーのイベントをYesNoで切り替えるトグル
/// </summary>
public class CalendarEventYesNoToggle : MonoBehaviour
{
	// YESの色クラス
	public SkinColor yesSkinColor;

	// NOの色クラス
	public SkinColor noSkinColor;

	// YESテキストの色クラス
	public SkinColor yesTextSkinColor;

	// NOテキストの色クラス
	public SkinColor noTextSkinColor;


	// 開始時間のセパレータ
	public SkinColor startSplit;

	// 終了時間のセパレータ
	public SkinColor endSplit;


	/// <summary>
	/// These are optional as a group. Only startHour is checked for null, and when it is set, the
	/// other three scrolls and both separators are used too.
	/// </summary>
	public VerticalScroll startHour;	// 開始時間（時）
	public VerticalScroll startMinute;	// 開始時間（分）
	public VerticalScroll endHour;		// 終了時間（時）
	public VerticalScroll endMinute;	// 終了時間（分）


	// Yesの色タグ
	public SkinInfo.Types.Color yesColorTag;

	// Noの色タグ
	public SkinInfo.Types.Color noColorTag;

	// Yesのテキスト色タグ
	public SkinInfo.Types.Color yesTextColorTag;

	// Noのテキスト色タグ
	public SkinInfo.Types.Color noTextColorTag;



	/// <summary>
	/// Setting this directly does not recolor anything. Only Init and the click handlers call
	/// ChangeColor.
	/// </summary>
	public bool IsYes {get;set;}	// YESか否か

	/// <summary>
	/// Init the specified isYes.
	/// </summary>
	/// <param name="isYes">If set to <c>true</c> is yes.</param>
	public void Init(bool isYes)
	{
		this.IsYes = isYes;
		ChangeColor();
	}

	/// <summary>
	/// 色を変更する
	/// </summary>
	private void ChangeColor()
	{
		// 色の設定
		if (this.IsYes)
		{
			yesSkinColor.Change(yesColorTag);
			noSkinColor.Change(noColorTag);
			yesTextSkinColor.Change(yesTextColorTag);
			noTextSkinColor.Change(noTextColorTag);
		}
		else
		{
			// In the No state, the tags are swapped, so the Yes button takes the No colors and the
			// No button takes the Yes colors.
			yesSkinColor.Change(noColorTag);
			noSkinColor.Change(yesColorTag);
			yesTextSkinColor.Change(noTextColorTag);
			noTextSkinColor.Change(yesTextColorTag);
		}

		// 開始時間を選択しない状態の場合はセレクターを切り替える
		if (startHour != null)
		{
			// Yes means "no time", so the separators get noTextColorTag. Otherwise they get
			// yesColorTag.
			startSplit.Change(IsYes ? noTextColorTag : yesColorTag);
			endSplit.Change(IsYes ? noTextColorTag : yesColorTag);
			startHour.IsInput = !IsYes;
			startMinute.IsInput = !IsYes;
			endHour.IsInput = !IsYes;
			endMinute.IsInput = !IsYes;

			// Each scroll's current item must carry a StartEndTimeScrollItem. Its IsEnable follows
			// the same rule as IsInput.
			startHour.CurrentItem.GetComponent<StartEndTimeScrollItem>().IsEnable	= !IsYes;
			startMinute.CurrentItem.GetComponent<StartEndTimeScrollItem>().IsEnable = !IsYes;
			endHour.CurrentItem.GetComponent<StartEndTimeScrollItem>().IsEnable		= !IsYes;
			endMinute.CurrentItem.GetComponent<StartEndTimeScrollItem>().IsEnable	= !IsYes;
		}
	}

	/// <summary>
	/// Yesの方をクリックすると呼ばれる
	/// </summary>
	public void OnClickYES()
	{
		IsYes = true;
		ChangeColor();
	}

	/// <summary>
	/// Noの方をクリックすると呼ばれる
	/// </summary>
	public void OnClickNO()
	{
		IsYes = false;
		ChangeColor();
	}
}
