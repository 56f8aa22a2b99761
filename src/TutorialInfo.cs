/*
 * Asset of extra tutorials, each a TutoEx type with a title and text.
 */
using System;
using UnityEngine;

/// <summary>
/// チュートリアル情報
/// </summary>
public class TutorialInfo : ScriptableObject
{
	public Ex ExSheet;

	/// <summary>
	/// 初めて画面を開いた時などの追加チュートリアル
	/// </summary>
	[Serializable]
	public class Ex
	{
		/// <summary>
		/// TutorialSystem saves these as int values in PlayedTutorialExList, so reordering or
		/// inserting members changes what old saves mean.
		/// </summary>
		public enum TutoEx
		{
			Alarm,
			Calendar,
			Camera,
			Closet,
			Concierge,
			Shop,
			Study,
			StudyBar,
			// 恋愛度レベルごとの演出（Direction + レベル）
			Direction,
		}

		public ExParam[] Param;

		[Serializable]
		public class ExParam
		{
			public TutoEx type;
			public string title;
			public string text;
		}
	}
}
