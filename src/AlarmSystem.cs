/*
 * Schedules and reacts to two kinds of alarm: a weekday wake-up alarm whose ids are day-of-week
 * numbers, and situation alarms whose ids are AlarmSettings.StartSituationId plus their list
 * index. Update watches the clock and, once per minute change, runs CheckAlarm, CheckSchedule and
 * CheckRemind against the previous time; ForceCheck runs the same three immediately. Due alarms go
 * to OnAlarm, which defers itself through end callbacks while ads, purchases or loading are busy,
 * then calls the registered handler or shows the alarm dialog, whose OK lands in OnSelect.
 * ResetPlatformAlarm re-registers every enabled alarm with the platform object so they can fire
 * while the app is closed.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections.Generic;

//=============================================================================
/**
*	起床システム
*
*	アプリ内でアラートをするわけではない。
*	アプリが起動している状態で時間があったらイベントをコールバックして、Dialog表示も仕込んでるが、
*	ゲーム起動時に設定オブジェクトを走らせるメソッドなので、内部でアプリ終了時も考慮してタイマーを起動している
*/
public class AlarmSystem : SingletonMono<AlarmSystem>
{
	#region Constants

	private const int HourCoef = 100;
	private const int HourOfDay = 24;
	/// <summary>
	/// Lead time in minutes: CheckRemind reports a situation alarm only when its next occurrence is
	/// less than this far away.
	/// </summary>
	private const int RemindMinutes = 60;
	/// <summary>
	/// Days in a week; weekday alarm ids run 0 to 6, and weekday alarm times step forward by this
	/// many days.
	/// </summary>
	public const int DayOfWeekCount = 7;
	public const int NoSleepBeforMinute = 0;

	public const string AlarmNotifTitle = "目覚ましアラーム";
	public const string AlarmNotifText = "起床時間です。\nセイが呼んでいます。";
	public const string SituAlarmNotifTitle = "アラーム";

	/// <summary>
	/// Added to the saved HighTouchBonus by each OnAlarm call that gets past the deferral checks,
	/// whether or not a dialog appears.
	/// </summary>
	const int AddHighTouchBonus = 5;

	#endregion

	#region Private members

	// 設定データ
	private AlarmSettings settings = null;

	// 一定時間間隔で動作している
	private DateTime lastTime;

	// プラットフォーム依存のオブジェクト
	private IAlarm alarm = null;

	// アラーム処理
	private AlarmCallback alarmCB = null;

	// スケジュールOn/Off
	private bool isSchedule = false;
	/// <summary>
	/// Fired only when CheckSchedule sees isSchedule change; AddScheduleCB also calls each new
	/// subscriber once with the current value.
	/// </summary>
	private event ScheduleCallback scheduleCB = null;


	// 起きてないと
	private AlarmSettings.SituationAlarm remindSituation = null;
	/// <summary>
	/// remindSituation, remindMultiple and remindLastTime hold what was last sent to remindCB, so
	/// CheckRemind notifies only on change; before the first check they are null, false and a zero
	/// span.
	/// </summary>
	private bool remindMultiple = false;
	private System.TimeSpan remindLastTime = new System.TimeSpan(0L);
	private event RemindCallback remindCB = null;

	// 起床済みの情報
	private int calledAlarmId = -1;
	/// <summary>
	/// The called fields record the alarm whose dialog was last confirmed in OnSelect, with -1 and
	/// DateTime.MinValue meaning none; the Normal pair is set only for weekday alarms.
	/// </summary>
	private bool calledAlarmMultiple = false;
	private DateTime calledAlarmTime = DateTime.MinValue;
	private int calledNormalAlarmId = -1;
	private DateTime calledNormalAlarmTime = DateTime.MinValue;

	// 起床中の情報
	private int callAlarmId = -1;
	/// <summary>
	/// callAlarmId and callAlarmMultiple describe the alarm whose dialog is open now; -1 means no
	/// dialog, which IsCalling and OnAlarm rely on.
	/// </summary>
	private bool callAlarmMultiple = false;

	// 復帰時の2重処理防止フラグ
	private bool isResumeCallAlarm = false;

	#endregion

	#region Private serialized members
	/// <summary>
	/// Awake wires this dialog's selection to OnSelect, so it has to be assigned in the inspector
	/// before Awake runs.
	/// </summary>
	[SerializeField]
	private DialogUI dialog;

	#endregion

	#region Properties

	public int CalledAlarmId {
		get { return calledAlarmId; }
	}
	public bool CalledAlarmMultiple {
		get { return calledAlarmMultiple; }
	}
	public DateTime CalledAlarmTime {
		get { return calledAlarmTime; }
	}
	public DateTime CalledNormalAlarmTime {
		get { return calledNormalAlarmTime; }
	}
	public int CalledNormalAlarmId {
		get { return calledNormalAlarmId; }
	}
	public bool IsShowing {
		get { return false; }
	}

	public bool IsCalling {
		get { return callAlarmId >= 0; }
	}

	#endregion

	#region MonoBehaviour methods

	protected override void Awake()
	{
		base.Awake();

		// Only the instance that became the singleton sets up; a duplicate skips everything below.
		if(SingletonMono<AlarmSystem>.Instance == this)
		{
			// 内部オブジェクトを初期化
			alarm = new AndroidAlarm();

			// 起床管理時間
			lastTime = DateTimeEx.Now;
			// Settings are read before ResetPlatformAlarm and ForceCheck, which use them through
			// CheckSchedule and CheckRemind.
			settings = SingletonMono<SaveSystem> .Instance.SaveData.AlarmSettings;

			// ダイアログを設定
			dialog.Initialize(OnSelect, OnDisable);

			// プラットフォームアラームを設定
			ResetPlatformAlarm();

			// 起床チェック
			ForceCheck();


			// 起動時にアラームで来てたら時間起床
			if(null != alarm )
			{
				// A non-negative id means the app was opened by that alarm; it goes to OnAlarm
				// with call and external both set.
				int alarmId = alarm.GetAppStartAlarmId();
				if(alarmId >= 0)
				{
					Debug.Log("Alarm:call alarm launchid(" + alarmId + ") in Awake");
					OnAlarm(  alarmId
							, true
							, true
							, false
							);
				}
			}
		}
	}

	private void OnApplicationPause(bool pause)
	{
		if ( ! pause )
		{
			// Cleared before Update so it reflects only alarms handled during this resume; OnAlarm
			// sets it after re-arming the platform alarms.
			isResumeCallAlarm = false;
			// 起床管理タイマー(起動中が対象)
			Update();

			// 起動時に泣いてる起床チェック
			if(null != alarm )
			{
				int alarmId = alarm.GetAppStartAlarmId();
				// If Update already handled an alarm on this resume, the launch id is skipped so
				// the same alarm is not processed twice.
				if(!isResumeCallAlarm && alarmId >= 0)
				{
					Debug.Log("Alarm:call alarm launchid(" + alarmId + ") in OnApplicationPause");
					OnAlarm(  alarmId
							, true
							, true
							, false
							);
				}
			}

			// もし、起床処理が呼ばれていなければ、プラットフォームは再監視しておく
			if(!isResumeCallAlarm)
			{
				// OnAlarm already re-arms the platform alarms, so this runs only when no alarm was
				// handled on this resume.
				ResetPlatformAlarm();
			}
		}
	}
	#endregion

	#region Public methods

	// スケジュール/シチュエーションコールバックを追加(追加と同時にコールバックを呼び出す)
	public void AddScheduleCB(ScheduleCallback callback)
	{
		scheduleCB += callback;
		callback( isSchedule );
	}

	// スケジュール/シチュエーションコールバックを削除
	public void RemoveScheduleCB (ScheduleCallback callback)
	{
		scheduleCB -= callback;
	}

	// 起床コールバックを設定
	public void SetAlarmCB(AlarmCallback callback)
	{
		// Only one handler is kept; a later call replaces the earlier one, and null disables it.
		alarmCB = callback;
	}

	// 起床処理をオフセットする
	public void ResetCalledAlarm()
	{
		// Clears the confirmed-alarm record; when it was the same alarm and time as the weekday
		// record, that record is cleared as well.
		var alarmId = calledAlarmId;
		var alarmTime = calledAlarmTime;

		calledAlarmId = -1;
		calledAlarmMultiple = false;
		calledAlarmTime = DateTime.MinValue;

		//通常アラーム+シチュエーションアラームが同時になった場合、急なアラームundefineと思われるため、通常アラームのみオフセットさせる
		if (calledNormalAlarmId >= 0 && alarmId == calledNormalAlarmId && alarmTime == calledNormalAlarmTime)
		{
			ResetCalledNormalAlarm();
		}
	}

	public void ResetCalledNormalAlarm()
	{
		var alarmId = calledNormalAlarmId;
		var alarmTime = calledNormalAlarmTime;

		calledNormalAlarmId = -1;
		calledNormalAlarmTime = DateTime.MinValue;

		//シチュエーションアラーム+通常アラームの同時になった場合undefineと思われるため、通常アラームのみオフセットではなく、起床オフセット
		if (calledAlarmId >= 0 && alarmId == calledAlarmId && alarmTime == calledAlarmTime)
		{
			// Each of the two reset methods clears its own id before calling the other, so the
			// other's check fails and the mutual calls stop after one step.
			ResetCalledAlarm();
		}
	}

	#endregion

	#region System callback methods

	// 定期処理
	private void Update()
	{
		var nowTime = DateTimeEx.Now;

		// チュートリアル中はチェックしない
		if ( SingletonMono<TutorialSystem>.Instance == null || ! SingletonMono<TutorialSystem>.Instance.IsTutorial )
		{
			// Checks run once per change of minute; for example lastTime 7:29:59 and now 7:30:00
			// differ in minute, so an alarm at 7:30 is checked in that frame.
			if(nowTime.Date != lastTime.Date || nowTime.Hour != lastTime.Hour || nowTime.Minute != lastTime.Minute)
			{
				// 起床/シチュ起床のチェックを行う
				CheckAlarm(nowTime, lastTime);

				// スケジュールのチェックを行う
				CheckSchedule(nowTime);

				// 起きて〜のダイアログ<->起床シチュエーションのチェックを行う
				CheckRemind(nowTime);

			}
		}

		// lastTime advances every frame, tutorial or not, so CheckAlarm looks only at the span
		// since the previous frame and times passed during the tutorial are not checked later.
		lastTime = nowTime;
	}
	public void Reset( bool isEarlyAlarm = false )
	{
		// チュートリアル中は起こさない！
		if ( SingletonMono<TutorialSystem>.Instance.IsTutorial )
		{
			return;
		}
		// A normal reset forgets the last fired alarm time, so the next alarm is no longer skipped
		// as already handled; an early alarm keeps it.
		if( ! isEarlyAlarm )
		{
			// 最終起床時間は最小値で上書く
			SetLastAlarm(DateTime.MinValue);
		}

		// プラットフォームアラームを設定
		ResetPlatformAlarm();
		
		// 強制あさチェック（プラットフォーム依存で過去に起床したタイミングであったら起床する）
		ForceCheck();
	}

	/// <summary>
	/// Same as Reset with isEarlyAlarm set: re-arms and rechecks without touching the saved last
	/// alarm time.
	/// </summary>
	public void ResetOnlySituaton()
	{
		// チュートリアル中は起こさない！
		if ( SingletonMono<TutorialSystem>.Instance.IsTutorial )
		{
			return;
		}

		// プラットフォームアラームを設定
		ResetPlatformAlarm();
		
		// 強制あさチェック（プラットフォーム依存で過去に起床したタイミングであったら起床する）
		ForceCheck();
	}

	public void SetLastAlarm(DateTime time)
	{
		var save = SingletonMono<SaveSystem>.Instance;
		save.SaveData.UserData.LastAlarmTime = time;
		save.Save();
	}

	// 強制起床チェック
	private void ForceCheck()
	{
		// Unlike Update, runs regardless of the tutorial and of whether the minute changed.
		var nowTime = DateTimeEx.Now;

		CheckAlarm(nowTime, lastTime);
		CheckSchedule(nowTime);
		CheckRemind(nowTime);

		lastTime = nowTime;
	}

	// スケジュールチェック
	private void CheckSchedule(DateTime nowTime)
	{
		// isSchedule becomes true from the schedule time before the next wake time up to that wake
		// time, unless that wake time is already saved as the last alarm.
		bool newSchedule = false;

		// 起きる時間を取得
		DateTime wakeTime = GetNextAlarmTimeExe(DateTimeEx.Now);

		// スケジュール開始時刻
		var scheduleStartTime = new DateTime(wakeTime.Year, wakeTime.Month, wakeTime.Day
			, settings.ScheduleHour, settings.ScheduleMinute, 0);

		// 次の起床時間が早かったら、remindは前日になる
		DateTime scheduleEndTime = wakeTime;
		// The window start is built on the wake date and moves back a day if it is not before the
		// wake time. Example: schedule 23:00 and wake 07:00 on the 10th give 23:00 on the 9th to
		// 07:00 on the 10th; schedule 05:00 gives 05:00 to 07:00 on the 10th.
		if ( wakeTime <= scheduleStartTime)
		{
			scheduleStartTime = scheduleStartTime.AddDays(-1);
		}
		
		// 時間内か(起床準備時間内か)
		if ( (scheduleStartTime <= nowTime) && (nowTime < scheduleEndTime) )
		{
			// 時刻内で現在の起床時間で、まだ起床していなければ表示
			newSchedule = SingletonMono<SaveSystem> .Instance.SaveData.UserData.LastAlarmTime != wakeTime;
		}

		// スケジュールの変化があったら通知する。
		if(isSchedule != newSchedule)
		{
			if(scheduleCB != null)
			{
				scheduleCB(newSchedule);
			}
			isSchedule = newSchedule;
		}
	}

	// 起床チェック
	private void CheckAlarm(DateTime nowTime, DateTime oldTime)
	{
		// アラーム処理設定
		var calledList = new List<int>();
		var callList = new List<bool>();	// callのリスト(OK押した時の処理内容)

		// 起床時間に到達したものがあるか
		DateTime wakeTime = GetNextAlarmTimeExe(oldTime, true);
		// A weekday alarm is due when the next enabled alarm after oldTime is no later than
		// nowTime, so it fell inside the last interval; MinValue means no weekday is enabled.
		if(wakeTime <= nowTime && wakeTime != DateTime.MinValue)
		{
			// すでに言ったかどうか
			if(SingletonMono<SaveSystem>.Instance.SaveData.UserData.LastAlarmTime != wakeTime)
			{
				// 時刻に起床
				// 起床表示するか
				if(settings.IsAlarmOn (wakeTime.DayOfWeek))
				{
					callList.Add(true);
				}
				else
				{
					callList.Add(false);
				}

				// The weekday alarm id is its DayOfWeek number, for example Monday is 1.
				calledList.Add((int)wakeTime.DayOfWeek);
			}
		}
		else
		{
			// シチュエーション起床の判定
			var situList = SingletonMono<SaveSystem>.Instance.SaveData.AlarmSettings.Situation;
			// Situation alarms are checked only when no weekday alarm is due in this interval.
			for(int i=0, iEnd =  situList.Count; i<iEnd; i++)
			{
				if(!situList[i].Enable)
				{
					continue;
				}

				// Next occurrence after oldTime; for example oldTime 12:29:50, nowTime 12:30:00
				// and a 12:30 situation give 12:30, which is due.
				var situTime = GetNextSituAlarmTimeExe(i, oldTime, oldTime);
				if(situTime <= nowTime)
				{
					callList.Add(true);
					
					// シチュエーションアラームはidをそのまま返すと重複起床処理に入るので、起床アラームのID区間とその他切る
					calledList.Add(i + AlarmSettings.StartSituationId);
				}
			}
		}

		// 起床処理
		if(calledList.Count > 0)
		{
			// Only the first due alarm is raised; more than one due situation sets the multiple
			// flag, which changes the dialog text.
			Debug.Log("Alarm:call alarm in CheckAlarm");
			// どれか起床してたら、起床する（最初のものを使う）
			OnAlarm(  calledList[0]
					, callList[0]
					, false
					, (calledList.Count > 1)
					);
		}
	}

	// プラットフォーム依存に設定する
	private void ResetPlatformAlarm()
	{
		Debug.Log("Alarm:ResetPlatformAlarm");
		// Everything is cleared first, so disabled alarms stay off once the loops below register
		// the rest.
		ClearAlarm();
		
		// プラットフォーム依存か
		if(null == alarm)
		{
			return;
		}

		// 設定ファイル
		SaveData save = SingletonMono<SaveSystem>.Instance.SaveData;
		AlarmSettings setting = save.AlarmSettings;

		// 今からのアラーム起床を検索する
		DateTime now = DateTimeEx.Now;
		// Starting from the saved last alarm time when it is later keeps an alarm already handled
		// from being registered again.
		if(save.UserData.LastAlarmTime >= now)
		{
			now = save.UserData.LastAlarmTime;
		}
		int idx = 0;
		// SettingAlarmWeek is a bit mask of Week values; idx is each value's position and serves
		// both as the weekday to aim at and as the alarm id.
		foreach (int wd in Enum.GetValues(typeof(AlarmSettings.Week)))
		{
			// 起床曜日が含まれるか
			if(0 < (setting.SettingAlarmWeek & wd))
			{
				// 起床時間を設定
				int weekIdx = idx;
				DateTime wakeTime = new DateTime(now.Year, now.Month, now.Day
												, setting.AlarmHour, setting.AlarmMinute, 0);
				// Move to weekday idx of the current week, then step whole weeks until it is after
				// now. Example: now Wednesday 10:00, idx 1 and alarm 07:00 give Monday 07:00 of
				// this week, which is past, so next Monday 07:00.
				wakeTime = wakeTime.AddDays(weekIdx - (int)now.DayOfWeek);
				for(; wakeTime <= now; wakeTime = wakeTime.AddDays(DayOfWeekCount))
				{
				}

				// アラーム設定
				alarm.SetAlarm(idx, wakeTime, setting);
			}
			++idx;
		}

		// シチュエーションアラーム設定
		DateTime situTime = DateTimeEx.Now;
		// Ids advance for disabled entries too, so each id stays StartSituationId plus the list
		// index that OnSelect and GetSoundId decode.
		int situIdx = AlarmSettings.StartSituationId;	// 起床のIDの先頭10個空けてる
		foreach (AlarmSettings.SituationAlarm situation in setting.Situation)
		{
			if(situation.Enable)
			{
				DateTime time = new DateTime(situTime.Year, situTime.Month, situTime.Day
											, situation.Hour, situation.Minute, 0);

				// Situation alarms are daily: the first occurrence strictly after the current
				// time, ignoring the saved last alarm time.
				for(; time <= situTime; time = time.AddDays (1))
				{
				}
				
				// アラーム設定
				alarm.SetSituationAlarm(situIdx, time, situation);
			}
			++situIdx;
		}
	}

	// アラームをクリア
	public void ClearAlarm()
	{
		// プラットフォーム依存か
		if(null == alarm)
		{
			return;
		}

		alarm.Clear();
	}
	#endregion

	#region Remind callback methods

	public delegate void RemindCallback(AlarmSettings.SituationAlarm situation, System.TimeSpan last, bool multiple);

	// 起床コールバックを設定
	public void AddRemindCB(RemindCallback callback)
	{
		remindCB += callback;
		callback(remindSituation, remindLastTime, remindMultiple);
	}

	public void RemoveRemindCB(RemindCallback callback)
	{
		remindCB -= callback;
	}

	// 起きてないと
	private void CheckRemind(DateTime nowTime)
	{
		AlarmSettings.SituationAlarm nowSituation = null;
		// This local hides the lastTime field; it holds the shortest wait found so far and stays
		// at TimeSpan.MaxValue when no situation is within reach.
		var lastTime = new TimeSpan(TimeSpan.MaxValue.Ticks);
		int multiple = 0;
		foreach(var situ in settings.Situation)
		{
			if(!situ.Enable)
			{
				continue;
			}

			var next = new DateTime(nowTime.Year, nowTime.Month, nowTime.Day, situ.Hour, situ.Minute, 0);
			// An occurrence at or before now moves to tomorrow, so the wait is always positive.
			if(next.CompareTo(nowTime) <= 0)
			{
				next = next.AddDays(1);
			}
			
			var time = next - nowTime;
			var min = (int)time.TotalMinutes;
			// Example: now 11:15:20 and a 12:00 situation give a wait of 44:40, which counts as 44
			// minutes and is inside the 60-minute window.
			if(min < RemindMinutes)
			{
				// Equal waits count as simultaneous alarms; a shorter wait takes over and restarts
				// the count at one.
				int comp = TimeSpan.Compare(time, lastTime);
				// 最小値の差分が0(同時起床)だった場合、マルチフラグをON。
				if(0 == comp)
				{
					++multiple;
				}
				else if(comp < 0)
				{
					nowSituation = situ;
					lastTime = time;
					multiple = 1;
				}
			}
		}

		// 起きてないと表示の情報に変更があったら処理する
		if(nowSituation != remindSituation || lastTime != remindLastTime)
		{

			// The wait shrinks each time this runs while a reminder is pending, so subscribers are
			// refreshed about once a minute.
			remindSituation = nowSituation;
			remindMultiple = multiple > 1;
			remindLastTime = lastTime;

			if(remindCB != null)
			{
				remindCB(remindSituation, remindLastTime, remindMultiple);
			}
		}
	}
#endregion

#region Alarm method

/// <summary>
/// Returns true when the handler dealt with the alarm itself, which suppresses the dialog; external
/// is true for alarms the app was launched or resumed by.
/// </summary>
public delegate bool AlarmCallback(int alarmId, bool call, bool external);
public delegate void AlarmDialogCallback(int alarmId);

// 起床時間処理
private void OnAlarm(int alarmId, bool call, bool external, bool multiple)
{
	//-----------------------
	// BugDeny: 以下、誤って起床するのを防ぐ
		if (SingletonMono<AdsSystem>.Instance.IsShowing)
		{
			// While an ad, a purchase or loading is in progress, or no main scene beyond Launch is
			// up, the alarm is deferred by re-calling OnAlarm with the same arguments from that
			// system's end callback.
			Debug.Log("Alarm:IsADSOnce");
			SingletonMono<AdsSystem>.Instance.AddEndCallback
			(	(bool v) =>
				{
					OnAlarm(  alarmId
							, call
							, external
							, multiple
							);
				}
			);
		}
		else if (SingletonMono<IAPSystem>.Instance.IsPurchasing)
		{
			Debug.Log("Alarm:IsIAPOnce");
			SingletonMono<IAPSystem>.Instance.AddBuyEndCallback
			( 	(bool v) =>
				{
					OnAlarm(  alarmId
							, call
							, external
							, multiple
							);
				}
			);
		}
		else if(SingletonMono<LoadSystem>.Instance.IsLoading)
		{
			Debug.Log("Alarm:IsLoadingOnce1");
			SingletonMono<LoadSystem>.Instance.AddLoadEndCallBack
			( 	() =>
				{
					OnAlarm(  alarmId
							, call
							, external
							, multiple
							);
				}
				, 10        // 優先度10 追加読み込みローディングより後で表示するにしておく
			);
		}
		else if(string.IsNullOrEmpty(SingletonMono<SceneSystem>.Instance.mainName) || SingletonMono<SceneSystem>.Instance.mainName == "Launch")
		{
			Debug.Log("Alarm:IsLoadingOnce2:" + SingletonMono<SceneSystem>.Instance.mainName);
			SingletonMono<LoadSystem>.Instance.AddLoadEndCallBack
			( 	() =>
				{
					OnAlarm(  alarmId
							, call
							, external
							, multiple
							);
				}
				, 10        // 優先度10 追加読み込みローディングより後で表示するにしておく
			);		
		}
		else
		{
			//-----------------------

			// プラットフォーム起床をリセット(鳴っている時はもう鳴らない)
			ResetPlatformAlarm();

			// ただし、フラグバックに来てるので、2重処理防止フラグを立てておく
			isResumeCallAlarm = true;


			// 起床処理をコール
			if( (callAlarmId < 0) || (callAlarmId >= AlarmSettings.StartSituationId))	// すでに起床してたら2度チャレンジないのでOK
			{
				// Reached when no alarm dialog is open or the open one is a situation alarm; an
				// open weekday dialog blocks any new call.
				bool execFlg = false;
				if( alarmCB != null )
				{

					// 起床処理
					execFlg = alarmCB(alarmId, call, external);
				}

				// onAlarm 内で起床していない場合のみ、起床ダイアログを表示する
				if (!execFlg && call)
				{
					// The dialog appears only when the handler did not take the alarm and call
					// asks for it.
					ShowAlarmDialog (alarmId, multiple);
				}
			}

			// 起きていてもハイタッチをする
			SingletonMono<SaveSystem> .Instance.SaveData.UserData.HighTouchBonus 
				+= AddHighTouchBonus;
			// The bonus is saved even when an open weekday dialog blocked this alarm.
			SingletonMono<SaveSystem> .Instance.Save();
		}
	}

	private void ShowAlarmDialog (int alarmId, bool multiple)
	{
		string dialogText = string.Empty;
		// Weekday ids get the wake-up text, shortened in the Game scene; situation ids get the
		// text for their category, and an id past the list leaves the text empty.
		if (alarmId < AlarmSettings.StartSituationId)
		{
			dialogText = "起床";
			dialogText += SingletonMono<SceneSystem> .Instance.mainName == "Game" ?
				"の時間になりました" : "の時間になりました\n\nセイが呼んでいます。";
			Debug.Log ("CallAlarm:" + settings.AlarmHour + ":" + settings.AlarmMinute);
		}
		else
		{
			int situId = alarmId - AlarmSettings.StartSituationId;
			if(situId >= 0 && situId < settings.Situation.Count)
			{
				AlarmSettings.SituationAlarm situ = settings.Situation[situId];
				// Several simultaneous situations use the Free category text instead of one
				// alarm's category.
				dialogText = GetSituationDialog(multiple ? AlarmSettings.SituCategory.Free : situ.Category);
				Debug.Log ("CallSituAlarm:" + situ.Hour + ":" + situ.Minute);
			}
		}

		// Recorded before showing so OnAlarm and IsCalling treat the dialog as open until OnSelect
		// clears it.
		callAlarmId = alarmId;
		callAlarmMultiple = multiple;
		
		// サウンドを鳴らしダイアログ表示
		SingletonMono<SoundSystem>.Instance.PauseBgm ();
		// Sound id and volume come from the alarm's own settings; BGM stays paused until OnSelect.
		SingletonMono<SoundSystem>.Instance.PlayAlarm (GetSoundId (alarmId), GetVolume (alarmId));
		dialog.Show (new string[] {dialogText}, new string[] {"OK"});
	}
		
	private void OnSelect(int selectNo)
	{
		Debug.Log("alarmId" + callAlarmId);
		int alarmId = callAlarmId;

		// ゲーム画面以外で起床アラームが鳴った場合にきちんとアラームフラグを消さないと、アプリを次回起動した際にアラームが予約されなくなるため、ここでクリア処理を呼んでおく
		// Game画面時はGameSceneのAwake()内でClearAlarmFlagsを呼ぶので、条件文で外す
		if (SingletonMono<SceneSystem>.Instance.mainName != "Game")
		{
			Singleton<AndroidSystem>.Instance.ActivityAdapter.ClearAlarmFlags ();
		}

		// フラグ郡の再設定。この関数がコールバックされたら、フラグを起床コールバック前の状態にする
		AlarmSettings setting = SingletonMono<SaveSystem>.Instance.SaveData.AlarmSettings;
		DateTime time = DateTimeEx.Now;
		if(alarmId < AlarmSettings.StartSituationId)
		{
			// 曜日アラーム
			time = new DateTime(time.Year, time.Month, time.Day
			                    , setting.AlarmHour, setting.AlarmMinute, 0);
			// dif moves back to the most recent day with weekday alarmId, today included. Example:
			// today Wednesday (3) and alarmId 5 give dif 2, minus 7 is -5, last Friday; alarmId 3
			// gives today.
			int dif = alarmId - (int)time.DayOfWeek;
			if(0 < dif)
			{
				dif -= DayOfWeekCount;
			}

			calledAlarmId = alarmId;
			calledAlarmMultiple = callAlarmMultiple;
			calledAlarmTime = time.AddDays(dif);
			calledNormalAlarmId = alarmId;
			calledNormalAlarmTime = calledAlarmTime;

		}
		else
		{
			// シチュエーションアラーム
			int situId = alarmId - AlarmSettings.StartSituationId;
			// An id past the situation list leaves the called fields unchanged.
			if(situId < setting.Situation.Count)
			{
				AlarmSettings.SituationAlarm situ = setting.Situation[situId];
				time = new DateTime(time.Year, time.Month, time.Day
				                    , situ.Hour, situ.Minute, 0);

				// 時刻が未来なら前日にする
				if(System.DateTime.Compare(time, DateTimeEx.Now) > 0)
				{
					time = time.AddDays(-1);
				}

				calledAlarmId = alarmId;
				calledAlarmMultiple = callAlarmMultiple;
				calledAlarmTime = time;
			}


		}
		
		// 音階を停止しているかの確認は、またわかんないとこでOFFにする可能性が微レ存なのでここで止める
		SingletonMono<SoundSystem>.Instance.StopAlarm ();
		SingletonMono<SoundSystem>.Instance.UnPauseBgm ();
		

		// 起床フラグを開放し、次の起床処理がコールバック可能にしておく。
		callAlarmId = -1; // すでに処理が終わっているので、インスタンス処理を外す
		callAlarmMultiple = false;
	}

	private void OnDisable ()
	{
	}


	// Alarm元データから設定を得る
	public int GetSoundId (int alarmId)
	{
		if (alarmId < AlarmSettings.StartSituationId)
		{
			return settings.SoundId;
		} else
		{
			int situId = alarmId - AlarmSettings.StartSituationId;
			if (situId >= 0 && situId < settings.Situation.Count)
			{
				return settings.Situation [situId].SoundId;
			}
		}
		// An id past the situation list gives -1.
		return -1;
	}
	
	// Alarm元データから設定を得る
	public float GetVolume (int alarmId)
	{
		if (alarmId < AlarmSettings.StartSituationId)
		{
			return settings.Volume;
		} else
		{
			int situId = alarmId - AlarmSettings.StartSituationId;
			if (situId >= 0 && situId < settings.Situation.Count)
			{
				return settings.Situation [situId].Volume;
			}
		}
		// An id past the situation list gives a volume of zero.
		return 0.0f;
	}
	
	// ---------------
	// スケジューリング
	// ---------------
	
	// 起床予定格納
	public static System.DateTime GetBeforeAlarmTime (int alarmId)
	{
		AlarmSettings setting = SingletonMono<SaveSystem>.Instance.SaveData.AlarmSettings;
		DateTime now    = DateTimeEx.Now;
		DateTime result;
		if (alarmId < AlarmSettings.StartSituationId)
		{
			// 曜日アラーム
			result = new DateTime (now.Year, now.Month, now.Day
			                    , setting.AlarmHour, setting.AlarmMinute, 0);
			// Most recent occurrence not after now. Example: now Wednesday 10:00 and alarm 07:00:
			// alarmId 3 gives Wednesday 07:00; alarmId 4 gives Thursday 07:00, which is in the
			// future, so the previous Thursday.
			int dif = alarmId - (int)now.DayOfWeek;
			result = result.AddDays (dif);
			if (result > now)
			{
				result = result.AddDays (-AlarmSystem.DayOfWeekCount);
			}
		} else
		{
			// シチュエーションアラーム
			int situId = alarmId - AlarmSettings.StartSituationId;
			AlarmSettings.SituationAlarm situ = setting.Situation [situId];
			result = new DateTime (now.Year, now.Month, now.Day
			                    , situ.Hour, situ.Minute, 0);
			
			// 時刻が未来なら1日減らす
			if (result > now)
			{
				result = result.AddDays (-1);
			}
		}
		return result;
	}
	
	// 設定に基づいた次回起床時間を取得する
	public static DateTime GetNextAlarmTimeExe (DateTime now, bool onlyAlarm = false)
	{
		AlarmSettings setting = SingletonMono<SaveSystem> .Instance.SaveData.AlarmSettings;
		DateTime result = DateTime.MinValue;

		// 最終起床判定時間(起床したから今起きてる場合は、起床時間が現在時間以前になる)
		if (SingletonMono<SaveSystem>.Instance.SaveData.UserData.LastAlarmTime >= now)
		{
			// When the saved last alarm time is now or later, the search starts after it, so an
			// alarm already handled is not returned again.
			now = SingletonMono<SaveSystem>.Instance.SaveData.UserData.LastAlarmTime;
		}

		// 起床を検索する
		System.DateTime dayTime = now;
		// Eight iterations reach today's weekday again a week later. Example: alarm only on Monday
		// at 07:00 and now Monday 08:00: today's 07:00 is past, so the loop finds next Monday at i
		// = 7. With onlyAlarm set and no enabled day the result stays DateTime.MinValue.
		for( int i = 0; i <= DayOfWeekCount; ++i )
		{
			// 設定起床
			if(setting.IsAlarmOn (dayTime.DayOfWeek))
			{
				// 起床時間を設定
				DateTime wakeTime = new DateTime(dayTime.Year, dayTime.Month, dayTime.Day
				                                 , setting.AlarmHour, setting.AlarmMinute, 0);

				// 起床時間が次の場合はセット
				if(wakeTime > now)
				{
					result = wakeTime;
					break;
				}
			}
			// プリズン指定(スケジュールの判定は起きてないときだけ)
			else if(!onlyAlarm)
			{
				// 起床時間を設定
				DateTime prisonTime = new DateTime(dayTime.Year, dayTime.Month, dayTime.Day
				                                   , setting.AlarmHour, setting.AlarmMinute, 0);

				// 起床時間が次の場合はセット
				if(prisonTime > now)
				{
					// With onlyAlarm false, a day without the alarm enabled yields the same alarm
					// time, so the result is the next alarm hour and minute after the start point,
					// found within two days.
					result = prisonTime;
					break;
				}
			}
			dayTime = dayTime.AddDays(1);

		}

		return result;
	}

	// 今から起床したい時間を取得する
	public static DateTime GetNextAlarmTime(DateTime now, bool onlyAlarm = false)
	{
		// Same search as GetNextAlarmTimeExe, but it starts from now as given and ignores the
		// saved last alarm time.
		AlarmSettings setting = SingletonMono<SaveSystem> .Instance.SaveData.AlarmSettings;
		DateTime result = DateTime.MinValue;
		
		// 起床を検索する
		System.DateTime dayTime = now;
		for( int i = 0; i <= DayOfWeekCount; ++i )
		{
			// 設定起床
			if(setting.IsAlarmOn (dayTime.DayOfWeek))
			{
				// 起床時間を設定
				DateTime wakeTime = new DateTime(dayTime.Year, dayTime.Month, dayTime.Day
				                                 , setting.AlarmHour, setting.AlarmMinute, 0);
				
				// 起床時間が次の場合はセット
				if(wakeTime > now)
				{
					result = wakeTime;
					break;
				}
			}
			// プリズン指定(スケジュールの判定は起きてないときだけ)
			else if(!onlyAlarm)
			{
				// 起床時間を設定
				DateTime prisonTime = new DateTime(dayTime.Year, dayTime.Month, dayTime.Day
				                                   , setting.AlarmHour, setting.AlarmMinute, 0);
				
				// 起床時間が次の場合はセット
				if(prisonTime > now)
				{
					result = prisonTime;
					break;
				}
			}
			dayTime = dayTime.AddDays(1);
			
		}
		
		return result;
	}
	
	// 設定に基づいた次回起床時間を取得する
	private static DateTime GetNextSituAlarmTimeExe (int situNo, DateTime now, DateTime check )
	{
		// 指定された状況の設定を得て、現在時刻を算出する
		AlarmSettings setting = SingletonMono<SaveSystem>.Instance.SaveData.AlarmSettings;
		// Returns the first occurrence strictly after now, starting on the date of check and
		// retrying with the next day when that is past. Example: now 13:00 and a 12:30 situation
		// give tomorrow 12:30.
		AlarmSettings.SituationAlarm situ = setting.Situation[situNo];
		DateTime time = new DateTime(check.Year, check.Month, check.Day
									, situ.Hour, situ.Minute, 0);

		// 現在時刻を超えているか
		if(time <= now)
		{
			// 超えてたら日付チェックにして、処理
			return GetNextSituAlarmTimeExe(situNo, now, check.AddDays(1));
		}

		// 結果を返す
		return time;
	}
	
	// スリープかな
	public static bool CheckInSleepTime ()
	{
		AlarmSettings setting = SingletonMono<SaveSystem>.Instance.SaveData.AlarmSettings;

		DateTime now = DateTimeEx.Now;
		DateTime wake = GetNextAlarmTimeExe(now);
		DateTime warn = new DateTime(wake.Year, wake.Month, wake.Day
		                             , setting.ScheduleHour, setting.ScheduleMinute, 0);

		// Same window as CheckSchedule, from the schedule time before the next wake time until
		// that wake time, but without the last-alarm check.
		if (warn >= wake)
		{
			warn = warn.AddDays (-1);
		}
		
		return warn <= now && now < wake;
	}
	
	
	// ----------------
	// シチュエーションの名前
	// ----------------
	private static readonly string[] SituCategoryName = new string[] { "お出かけ", "終電", "タスク", "お昼寝", "勉強", "フリー" };
	/// <summary>
	/// Categories index six-entry arrays by their numeric value, so a value outside 0 to 5 throws.
	/// </summary>
	public static string GetSituationName(AlarmSettings.SituCategory category)
	{
		return SituCategoryName [(int)category];
	}

	private static readonly string[] SituationTitle = new string[] { "「お出かけ」の", "「終電」に間に合うための", "「タスク」終了の", "「お昼寝」から", "「勉強」の", "「アラーム」の" };
	private static readonly string[] SituationRemind = new string[] { "まで", "まで", "終了まで", "終了まで", "終了まで", "まで" };
	private static readonly string[] SituationNotify = new string[] { "時間になりました", "出発時間になりました", "時間になりました", "起きる時間になりました", "終了時間になりました", "時間になりました" };
	public static string GetSituationRemind(AlarmSettings.SituCategory category)
	{
		return SituCategoryName [(int)category] + SituationRemind[(int)category];
	}
	/// <summary>
	/// The dialog text puts a line break between title and message; GetSituationNotify joins them
	/// without one.
	/// </summary>
	public static string GetSituationDialog(AlarmSettings.SituCategory category)
	{
		return SituationTitle[(int)category] + "\n" + SituationNotify[(int)category];
	}
	public static string GetSituationNotify(AlarmSettings.SituCategory category)
	{
		return SituationTitle[(int)category] + SituationNotify[(int)category];
	}

	/// <summary>
	/// Receives true while the current time is in the schedule window.
	/// </summary>
	public delegate void ScheduleCallback(bool isOn);
#endregion
}
