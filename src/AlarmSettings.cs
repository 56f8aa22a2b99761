/*
 * Stores the alarm and sleep settings with their defaults: a bedtime scene hour, sleep BGM, a main
 * alarm with its time, sound and volume, and a weekday bit mask gated by a master switch. It also
 * keeps a list of per-situation alarms. The constructor fills in weekday-morning defaults and two
 * disabled situation alarms. The day checks work by shifting 1 by a DayOfWeek number and testing
 * that bit against the mask.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

// 目覚まし設定データクラス
[Serializable]
public class AlarmSettings
{
	/// <summary>
	/// Each value is a single bit, so several days combine into one int with bitwise OR. Bit n
	/// matches DayOfWeek value n: Sunday is 0, so it is 1 &lt;&lt; 0 = 1.
	/// </summary>
	public enum Week
	{
		Sunday = 1,
		Monday = 2,
		Tuesday = 4,
		Wednesday = 8,
		Thursday = 16,
		Friday = 32,
		Saturday = 64,
	}

	public enum SituCategory
	{
		Outing,
		LastTrain,
		Task,
		Nap,
		Study,
		Free,
	}

	[Serializable]
	public class SituationAlarm
	{
		[SerializeField]
		private SituCategory category;  		// カテゴリーID
		[SerializeField]
		private int hour;						// 時間
		[SerializeField]
		private int minute;						// 分
		[SerializeField]
		private int soundId;					// 音声ID
		[SerializeField]
		private float volume = 0.5f;			// 音量
		[SerializeField]
		private bool enable;					// アラームのオンオフ

		public SituationAlarm( SituCategory category ) {
			this.category = category;
		}
		public SituCategory Category {
			get { return this.category; }
			set { this.category = value; }
		}

		public int Hour {
			get { return this.hour; }
			set { this.hour = value; }
		}

		public int Minute {
			get { return this.minute; }
			set { this.minute = value; }
		}

		public int SoundId {
			get { return this.soundId; }
			set { this.soundId = value; }
		}

		public float Volume {
			get { return this.volume; }
			set { this.volume = value; }
		}

		public bool Enable {
			get { return this.enable; }
			set { this.enable = value; }
		}
    }

    public const int StartSituationId = 10;
    public const int SituationMaxCount = 12;

	// クラス変数宣言
	[SerializeField]
	private int scheduleHour;					// 回想シーンを流す時刻の「時」
	[SerializeField]
	private int scheduleMinute;					// 回想シーンを流す時刻の「分」
	[SerializeField]
	private bool sleepBGM;						// BGMオンオフ
	[SerializeField]
	private int sleepBGMTime;					// BGM再生時間の設定
	[SerializeField]
	private int alarmHour;						// アラームをならす時刻の「時」
	[SerializeField]
	private int alarmMinute;					// アラームをならす時刻の「分」
	[SerializeField]
	private bool alarmTotal;					// アラームの有効無効
	[SerializeField]
	private int alarmWeek;						// 曜日
	[SerializeField]
	private bool snooze;						// スヌーズ
	[SerializeField]
	private int soundId;						// アラーム音
	[SerializeField]
	private float volume;						// アラーム音量
	[SerializeField]
	private List<SituationAlarm> situation;						// アラーム

	// コンストラクタ
	public AlarmSettings()
	{
		scheduleHour = 23;			// 23時
		sleepBGM = true;
		sleepBGMTime = 1;
		alarmHour = 7;              // 朝７時
		alarmTotal = true;
		// 2+4+8+16+32 = 62 selects Monday through Friday, so Sunday (1) and Saturday (64) start
		// off.
		alarmWeek = 0x2 | 0x4 | 0x8 | 0x10 | 0x20;		// 1:日曜 2:月曜 4:火曜 8:水曜 16:木曜 32:金曜 64:土曜
		volume = 0.5f;
		// Both default situation alarms start disabled at 0:00 with volume 0.5, because those are
		// the SituationAlarm field defaults.
		var situation = new List<SituationAlarm>();
        situation.Add(new SituationAlarm(SituCategory.Outing));
        situation.Add(new SituationAlarm(SituCategory.Study));
		this.situation = situation;
	}

	//----------------------------
	// プロパティ
	public int ScheduleHour {
		get { return scheduleHour; }
		set { scheduleHour = value; }
	}

	public int ScheduleMinute {
		get { return scheduleMinute; }
		set { scheduleMinute = value; }
	}

	// BGM発生設定
	public bool SleepBGM {
		get { return sleepBGM; }
		set { sleepBGM = value; }
	}

	public int SleepBGMTime {
		get { return sleepBGMTime; }
		set { sleepBGMTime = value; }
	}

	public int AlarmHour {
		get { return alarmHour; }
		set { alarmHour = value; }
	}

	public int AlarmMinute {
		get { return alarmMinute; }
		set { alarmMinute = value; }
	}
	// アラーム有効設定
	public bool AlarmTotal {
		get { return alarmTotal; }
		set { alarmTotal = value; }
	}

	public int AlarmWeek {
		get { return alarmWeek; }
		set { alarmWeek = value; }
	}

	public bool Snooze {
		get { return snooze; }
		set { snooze = value; }
	}

	public int SoundId {
		get { return soundId; }
		set { soundId = value; }
	}

	public float Volume {
		get { return volume; }
		set { volume = value; }
	}

	/// <summary>
	/// There is no setter, but the returned list is the live instance, so callers can add, remove
	/// or edit entries in place.
	/// </summary>
	public List<SituationAlarm> Situation {
		get { return situation; }
	}

	/// <summary>
	/// Yields 0 whenever alarmTotal is off, so the master switch hides every selected day without
	/// changing alarmWeek.
	/// </summary>
	public int SettingAlarmWeek {
		get {
			return (alarmTotal) ? alarmWeek : 0;
		}
	}

	//== Public Methods ============================================================

	/// <summary>
	/// 指定曜日でアラームが有効かを取得する
	/// </summary>
	public bool IsAlarmOn(DayOfWeek nowWeek) {
		// Wednesday is DayOfWeek 3, so 1 << 3 = 8, which matches Week.Wednesday. With the default
		// mask 62, 62 & 8 = 8 > 0, so the result is true.
		return ((alarmTotal == true) &&
		        (alarmWeek & (1 << (int)nowWeek)) > 0);
	}

	/// <summary>
	/// /指定曜日がONかどうかを取得する(見た目の判定用)
	/// </summary>
	public bool IsAlarmOnDay(DayOfWeek nowWeek) {
		// Uses the same bit test as IsAlarmOn but ignores alarmTotal, so a day still reads as
		// selected while alarms are switched off.
		return ((alarmWeek & (1 << (int)nowWeek)) > 0);
	}


    //----------------------------
}
