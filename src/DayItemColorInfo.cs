/*
 * Colours one calendar day cell from its CalendarDayItem. Refresh picks the odd- or even-month tag
 * set. It then sets the date text and backgrounds either from fixed per-weekday colours or from
 * skin colour tags resolved by SkinSystem, applying the alpha overrides. It runs on Awake, on each
 * Inspector change and from CalendarDayItem.UpdatedEvent, in edit mode as well, so previews update
 * while editing.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// CalendarのDayItemの色情報管理
/// </summary>
/// プレハブにつけて情報を取ることに使う
/// 開発時の検証用に編集中もプレビューが見れる
[ExecuteInEditMode, DisallowMultipleComponent]
public class DayItemColorInfo : SkinComponent
{
	/// <summary>
	/// One set per month parity, editable in the Inspector. The six weekday colours apply only when
	/// both text and dateBackgroundImage are set; the tag fields are resolved through SkinSystem.
	/// </summary>
	[System.Serializable]
	public class ColorTagSet
	{
		// フォントカラーのタグ
		public SkinInfo.Types.Color fontColorTag;

		// 背景の色タグ
		public SkinInfo.Types.Color backgroundColorTag;

		// 日付背景色のタグ
		public SkinInfo.Types.Color borderColorTag;


		// 日付の色（平日）
		public Color weekdayColor;

		// 日付の色（日曜日・祝日）
		public Color sundayColor;

		// 日付の色（土曜日）
		public Color saturdayColor;

		// 日付の色（平日）
		public Color weekdayTextColor;

		// 日付の色（日曜日・祝日）
		public Color sundayTextColor;

		// 日付の色（土曜日）
		public Color saturdayTextColor;


		// 今日の色タグ
		public SkinInfo.Types.Color todayColorTag;

		// 現在選択中ボーダーの色タグ
		public SkinInfo.Types.Color selectedBorderColorTag;
	}

	// DayItemへの参照
	public CalendarDayItem dayItem;

	[Header("奇数月のColorTag")]
	// 月の色情報
	public ColorTagSet oddColorTagSet;

	[Header("偶数月のColorTag")]
	public ColorTagSet evenColorTagSet;

	// 適用対象のテキスト
	public TextMeshProUGUI text;

	// 適用対象の背景画像
	public Image backgroundImage;

	// 日付の背景色
	public Image dateBackgroundImage;

	// 境界画像
	public Image borderImage;

	// 「今日」の色
	public Image todayRectImage;

	// 選択中の枠線の色
	public Image selectedBorderImage;


	// 背景色のアルファ
	public float backgroundAlpha = 1.0f;

	// 「今日」の色のアルファ
	public float todayRectColorAlpha = 1.0f;

	// 選択中の枠線の色のアルファ
	public float selectedBorderColorAlpha = 1.0f;


	/// <summary>
	/// 起動時に初期化する
	/// </summary>
	void Awake()
	{
		// 色情報の更新
		Refresh();
	}

	/// <summary>
	/// Inspectorで検証できるようにする
	/// </summary>
	void OnValidate()
	{
		// 色情報の更新
		Refresh();
	}

	/// <summary>
	/// 情報を再適用する
	/// </summary>
	public override void Refresh()
	{
		if (dayItem == null)
		{
			// Without a linked day item there is no date to colour by, so nothing changes.
			return;
		}

		// 奇数月かどうかの判定
		var dateTime = new System.DateTime(dayItem.Year, dayItem.Month, dayItem.Day);
		// Odd months use oddColorTagSet: July (7) is odd and August (8) is even, so neighbouring
		// months alternate.
		bool isOddMonth = (0 != dateTime.Month % 2);
		ColorTagSet colorTagSet = isOddMonth ? oddColorTagSet : evenColorTagSet;

		// カレンダーの日付部分の色を更新する
		if (text != null && dateBackgroundImage != null)
		{
			// Sunday and holidays are tested first, so a holiday falling on a Saturday gets the
			// Sunday/holiday colours.
			if (dateTime.DayOfWeek == System.DayOfWeek.Sunday || dayItem.IsHoliday)
			{
				// 日曜日か祝日
				dateBackgroundImage.color = colorTagSet.sundayColor;
				text.color = colorTagSet.sundayTextColor;
			}
			else if (dateTime.DayOfWeek == System.DayOfWeek.Saturday)
			{
				// 土曜日
				dateBackgroundImage.color = colorTagSet.saturdayColor;
				text.color = colorTagSet.saturdayTextColor;
			}
			else
			{
				// 平日
				dateBackgroundImage.color = colorTagSet.weekdayColor;
				text.color = colorTagSet.weekdayTextColor;
			}
		}

		// テキスト自体の色を更新する
		if (text != null && dateBackgroundImage == null)
		{
			// The skin font colour is used only when no date background is assigned.
			text.color = Singleton<SkinSystem>.Instance.GetColor(colorTagSet.fontColorTag);
		}

		// 背景色を更新する
		if (backgroundImage != null)
		{
			backgroundImage.color = Singleton<SkinSystem>.Instance.GetColor(colorTagSet.backgroundColorTag);

			// アルファ設定
			Color backgroundColor = backgroundImage.color;
			// The skin colour's own alpha is replaced by backgroundAlpha; the today and
			// selected-border images below follow the same pattern.
			backgroundColor.a = backgroundAlpha;
			backgroundImage.color = backgroundColor;
		}

		// 境界画像の色を更新する
		if (borderImage != null)
		{
			borderImage.color = Singleton<SkinSystem>.Instance.GetColor(colorTagSet.borderColorTag);
		}

		// 「今日」の色を更新する
		if (todayRectImage != null)
		{
			todayRectImage.color = Singleton<SkinSystem>.Instance.GetColor(colorTagSet.todayColorTag);

			// アルファ設定
			Color todayRectColor = todayRectImage.color;
			todayRectColor.a = todayRectColorAlpha;
			todayRectImage.color = todayRectColor;
		}

		// 選択枠の色を更新する
		if (selectedBorderImage != null)
		{
			selectedBorderImage.color = Singleton<SkinSystem>.Instance.GetColor(colorTagSet.selectedBorderColorTag);

			// アルファ設定
			Color selectedBorderColor = selectedBorderImage.color;
			selectedBorderColor.a = selectedBorderColorAlpha;
			selectedBorderImage.color = selectedBorderColor;
		}
	}
}
