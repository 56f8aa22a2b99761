/*
 * Asset of study subjects: each row gives a name, display level, difficulty and required sync
 * rate, and for each result the ranges and rates for coin, experience and ticket rewards.
 */
using System;
using UnityEngine;

/// <summary>
/// 勉強の教科の情報
/// </summary>
public class StudyInfo : ScriptableObject
{
	public Study StudySheet;

	[Serializable]
	public class Study
	{
		public StudyParam[] Param;

		[Serializable]
		public class StudyParam
		{
			public string name;
			// 表示順のレベル
			public int level;
			// 難しさ
			public int difficulty;
			// 必要なシンクロ率
			public int mustSync;
			// 報酬の範囲と確率（結果ごと）
			public int[] coinMin;
			public int[] coinMax;
			public int[] coinRate;
			public int[] expMin;
			public int[] expMax;
			public int[] expRate;
			public int[] ticketMin;
			public int[] ticketMax;
			public int[] ticketRate;
		}
	}
}
