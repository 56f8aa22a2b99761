/*
 * Enums that classify character talk by sheet, playback mode, time of day and anniversary, plus a
 * ScriptableObject table of characters. Num equals 37, the number of identifiers listed before it,
 * and Invalid comes after it.
 */
using System;
using UnityEngine;

namespace CharaInfo
{
	/// <summary>
	/// 会話の種類
	/// </summary>
	public class Talk
	{
		/// <summary>
		/// 会話の識別子（TalkInfoの会話シートの番号）
		/// </summary>
		public enum Identifier
		{
			Main,
			Normal,
			Body,
			Head,
			Time,
			JobOffice,
			JobHouse,
			JobStudent,
			JobOther,
			EarlyMonth,
			LateMonth,
			Event,
			TapClothes,
			MemoRemind,
			CalendarRemind,
			NoReaction,
			UIEvent,
			Launch,
			Resume,
			Gyro,
			SetAlarm,
			Awake,
			Alarm,
			SituAlarm,
			Morning,
			MorningLate,
			MorningSchedule,
			Evolution,
			Tutorial,
			TutorialAf,
			TutorialEx,
			Memory,
			FreeRemind,
			TrainRemind,
			OutRemind,
			StudyRemind,
			TaskRemind,
			Num,
			Invalid,
		}

		/// <summary>
		/// 再生の仕方
		/// </summary>
		public enum Type
		{
			Order,
			Random,
			RandomQue,
			Main,
		}

		/// <summary>
		/// 時間帯
		/// </summary>
		public enum Time
		{
			Latenight,
			Daybreak,
			Morning,
			Forenoon,
			Noon,
			Afternoon,
			Evening,
			Night,
			Midnight,
		}

		/// <summary>
		/// 記念日（月日）
		/// </summary>
		public enum Event
		{
			/// <summary>
			/// Each value is month times 100 plus day: 101 is January 1 and 1031 is October 31.
			/// Birthday's 9999 matches no calendar date.
			/// </summary>
			NewYear = 101,
			Valentine = 214,
			WhiteDay = 314,
			Tanabata = 707,
			Halloween = 1031,
			ChristmasEve = 1224,
			Christmas = 1225,
			NewYearsEve = 1231,
			Birthday = 9999,
		}
	}

	/// <summary>
	/// キャラクター情報
	/// </summary>
	public class Table : ScriptableObject
	{
		/// <summary>
		/// CharacterLoader reads only row 0 of this array.
		/// </summary>
		public TableParam[] Param;

		[Serializable]
		public class TableParam
		{
			public string tag;
			public string model;
			// 恋愛度レベルごとのアニメーター
			public string[] animator;
			public string[] talk;
		}
	}
}
