/*
 * Serialized concierge text: string arrays of choice labels for each selection step, and TextInfo
 * blocks. Each block is a list of lines, and each line carries optional voice and motion numbers,
 * a relation level and a personality filter.
 */
using System;
using UnityEngine;

/// <summary>
/// コンシェルジュ（執事）の会話と選択肢
/// </summary>
public class ConciergeTextInfo : ScriptableObject
{
	// 選択肢
	public string[] initialSelections;
	public string[] selectionASelections;
	public string[] selectionBSelections;
	public string[] selectionB_BSelections;
	public string[] selectionCSelections;
	public string[] selectionC_BSelections;
	public string[] selectionDSelections;

	// 会話
	public TextInfo startupTextInfo;
	public TextInfo shutdownTextInfo;
	public TextInfo alarmTextInfo;
	public TextInfo calendarTextInfo;
	public TextInfo memoTextInfo;
	public TextInfo photoTextInfo;
	public TextInfo alarmSelect1TextInfo;
	public TextInfo alarmSelect2TextInfo;
	public TextInfo alarmSelect3TextInfo;
	public TextInfo alarmSelect4TextInfo;
	public TextInfo calendarSelect2_2TextInfo;
	public TextInfo calendarSelect2_3TextInfo;
	public TextInfo calendarSelect3TextInfo;
	public TextInfo calendarSelect4TextInfo;
	public TextInfo todayEventTextInfo;
	public TextInfo afterTodayEventTextInfo;
	/// <summary>
	/// These four fields lack the Info suffix but use the same TextInfo type as the rest.
	/// </summary>
	public TextInfo todayNoEventText;
	public TextInfo todayAllEventText;
	public TextInfo noEventText;
	public TextInfo allEventText;
	public TextInfo memoSelect1TextInfo;
	public TextInfo memoSelect2TextInfo;
	public TextInfo memoSelect2_1TextInfo;
	public TextInfo memoSelect2_2TextInfo;
	public TextInfo memoSelect2_3TextInfo;
	public TextInfo memoSelect2_4TextInfo;
	public TextInfo memoSelect3TextInfo;
	public TextInfo photoSelect1TextInfo;
	public TextInfo photoSelect2TextInfo;
	public TextInfo photoSelect3TextInfo;
	public TextInfo photoSelect4TextInfo;
	public TextInfo photoSelect5TextInfo;

	[Serializable]
	public class TextInfo
	{
		/// <summary>
		/// The candidate lines of one block.
		/// </summary>
		public ItemInfo[] itemInfo;

		[Serializable]
		public class ItemInfo
		{
			/// <summary>
			/// The line's displayed text.
			/// </summary>
			public string text;
			// ボイスとモーションの番号（-1はなし）
			public int voiceNum = -1;
			public int motionNum = -1;
			// 使える恋愛度レベル
			public int relationLevel;
			// 性格（-1はどれでも）
			public int personality = -1;
		}
	}
}
