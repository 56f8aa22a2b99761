/*
 * Runs the alarm side of the home scene: it mirrors the scene's state into its own State, offers
 * wake or snooze choices through talkChoice, and reacts to alarms raised by AlarmSystem. OnLoadEnd
 * registers OnAlarm with AlarmSystem and enables the component, so Update can poll the snooze
 * deadline and any pending called alarm. Ids below AlarmSettings.StartSituationId are plain
 * alarms. Higher ids are situation alarms, offset into the saved Situation list and played as
 * talks. The high-touch path checks whether today's bonus is still due and, if so, jumps the scene
 * to WakeUp.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

// アラームコントローラー
public class Alarm : MonoBehaviour
{
	/// <summary>
	/// UnityEvent carrying the alarm id, marked Serializable so onAlarm can be wired in the
	/// Inspector.
	/// </summary>
	[Serializable]
	public class AlarmEvent : UnityEvent<int> { }

	public enum State
	{
		Normal,
		WaitAlarm,
		Alarm,
		Disable,
	}

	/// <summary>
	/// Snooze length in minutes, and also how long a pending called alarm stays eligible in
	/// CheckCalledAlarm.
	/// </summary>
	private const int SnoozeMinute = 5;
	[SerializeField] private GameScene scene;
	/// <summary>
	/// Set only in OnChangeState through SceneStateToState; CheckHighTouch, CheckSnooz,
	/// CheckCalledAlarm, OnAlarm and OnPress all branch on it.
	/// </summary>
	private State state;
	[SerializeField] private TalkChoice talkChoice;
	[SerializeField] private TalkManager talkManager;
	
	private bool isSleep;	// スリープ中か
	private bool isSnooz;		// スヌーズ中か
	private bool isSnoozSetting;	// スヌーズ設定中か
	private bool isSound;	// 音を鳴らすか
	private bool isLateAlarmFromTalk;	// 会話でかけるフラグ
	private bool isOnlyHT;		// ハトタイだけのフラグ

	[SerializeField] private HomeDirector director;

	[SerializeField] private AlarmEvent onAlarm;

	/// <summary>
	/// -1 means no alarm in progress; StopAlarm resets it to this.
	/// </summary>
	private int lastAlarmId = -1;
	public bool IsSnooz { get { return isSnooz; } }
	public bool IsSleep { get { return isSleep; } }
	public bool IsSound { get { return isSound; } }
	public int LastAlarmId { get { return lastAlarmId; } }
	private string lastSituationSelectValue = String.Empty;
	public string LastSelectValue { get { return lastSituationSelectValue; } }
	/// <summary>
	/// Moment the snooze fires again, set to now plus SnoozeMinute when the snooze choice is taken.
	/// </summary>
	private DateTime snoozeTime = DateTime.MinValue;		// スヌーズ開始の基準

	public bool IsOnlyHT { get { return isOnlyHT; } set { isOnlyHT = value; } }

	/// <summary>
	/// Indexed by the integer value of GameScene.State, so its order must match that enum's first
	/// four members; a value of 4 or more throws IndexOutOfRangeException.
	/// </summary>
	private readonly State[] SceneStateToState = new State[]
	{
		State.Normal,		// Normal
		State.WaitAlarm,	// WaitAlarm
		State.Alarm,	// WakeUp
		State.Disable,		// Disable
	};
	/// <summary>
	/// Labels paired by index with the values the talkChoice callback receives: "0" wakes and "1"
	/// starts the snooze in CallAlarm.
	/// </summary>
	private readonly string[] AlarmSelect = new string[]
	{
		"起きる",
		"もう少し",
	};
	private readonly string[] AlarmSelectValue = new string[]
	{
		"0",
		"1",
	};
	/// <summary>
	/// Single wake choice, used while snoozing or when snooze is off.
	/// </summary>
	private readonly string[] AlarmSnoozeSelect = new string[]
	{
		"起きる",
	};
	private readonly string[] AlarmSnoozeSelectValue = new string[]
	{
		"0",
	};
	private readonly string[] AlarmSituationSelect = new string[]
	{
		"アラームを停止する",
		"まだ",
	};
	private readonly string[] AlarmSituationSelectValue = new string[]
	{
		"0",
		"1",
	};

	private void Awake()
	{
		// Kept disabled so Update does not poll before loading ends; OnLoadEnd turns it back on.
		enabled = false;
		SingletonMono<LoadSystem>.Instance.AddLoadEndCallBack(OnLoadEnd, 5);
	}

	private void OnLoadEnd()
	{
		AlarmSystem alarmsys = SingletonMono<AlarmSystem>.Instance;
		alarmsys.SetAlarmCB(OnAlarm);

		enabled = true;

		// Picks up an alarm that AlarmSystem called while loading, before any high-touch check.
		CheckCalledAlarm();

		// Home、または営み状態でアラーム（ハトタイ）を鳴らす
		if (CheckHighTouch())
		{
			GoHighTouch();
		}
	}

	public bool CheckHighTouch()
	{
		// True only when today's high touch is still due and no alarm is in progress.
		return CheckHighTouchDay(DateTimeEx.Now) && state == State.Normal;
	}

	// チェックハトタイ
	private static bool CheckHighTouchDay(DateTime date)
	{
		// Walks back a day while now is before that day's alarm time, then compares that day with
		// the last bonus date. Example: alarm 7:00, now 6:30 on the 10th, so it recurses with the
		// 9th; 7:00 on the 9th has passed, and with the bonus last taken on the 8th it returns
		// true.
		if (SingletonMono<TutorialSystem>.Instance.IsTutorial)
		{
			return false;
		}

		DateTime begindate = date;
		DateTime now = DateTimeEx.Now;
		SaveData saveData = SingletonMono<SaveSystem>.Instance.SaveData;
		AlarmSettings alarmSettings = saveData.AlarmSettings;
		DateTime alarmDate = alarmSettings.IsAlarmOn(begindate.DayOfWeek) ? new DateTime(begindate.Year, begindate.Month, begindate.Day, alarmSettings.AlarmHour, alarmSettings.AlarmMinute, 0) : new DateTime(begindate.Year, begindate.Month, begindate.Day, alarmSettings.AlarmHour, alarmSettings.AlarmMinute, 0);
		// まだ、今日のアラーム時間前
		if(now < alarmDate)
		{
			// Before today's alarm time, the previous day still counts as the current day.
			return CheckHighTouchDay(begindate.AddDays(-1));
		}

		// まだハト者いただていなければ、アラーム（ハトタイ）を鳴らす
		if (begindate.Date > saveData.UserData.HighTouchBonusTime.Date) // 比較しやすいように時分秒をカット
		{
			return true;
		}

		return false;
	}
	public static bool CanHighTouch(DateTime date)
	{
		// Unlike CheckHighTouchDay, this ignores the tutorial and the current time: it returns
		// true whenever date's calendar day is later than the last bonus day.
		DateTime begindate = date;
		SaveData saveData = SingletonMono<SaveSystem>.Instance.SaveData;
		AlarmSettings alarmSettings = saveData.AlarmSettings;
		DateTime alarmDate = alarmSettings.IsAlarmOn(begindate.DayOfWeek) ? new DateTime(begindate.Year, begindate.Month, begindate.Day, alarmSettings.AlarmHour, alarmSettings.AlarmMinute, 0) : new DateTime(begindate.Year, begindate.Month, begindate.Day, alarmSettings.AlarmHour, alarmSettings.AlarmMinute, 0);
		if (begindate.Date > saveData.UserData.HighTouchBonusTime.Date) // 比較しやすいように時分秒をカット
		{
			return true;
		}

		return false;
	}

	private void OnDestroy()
	{
		AlarmSystem alarmsys = SingletonMono<AlarmSystem>.Instance;
		// Unity's object test is false for a missing or destroyed singleton, so teardown does not
		// touch a dead AlarmSystem.
		if (alarmsys) {
			alarmsys.SetAlarmCB(null);
		}
	}

	// ゲーム状態移動
	public void OnChangeState(GameScene.State state)
	{
		this.state = SceneStateToState[(int)state];

		switch (this.state)
		{
		case State.Normal:		// ゲーム状態
			StopAlarm();
			break;
		case State.WaitAlarm:	// 待機状態
			SetAlarm();
			break;
		case State.Alarm:	// アラーム状態
			CallAlarm();
			break;
		case State.Disable:		// 停止状態
			SetDisable();
			break;
		}
	}

	// アラーム解除
	private void StopAlarm()
	{
		isSleep = false;
		isSnooz = false;
		lastAlarmId = -1;
	}

	// アラーム設定
	private void SetAlarm()
	{
		// Starting to wait marks sleep; while snoozing, it shows the wake choice instead so the
		// user can end the snooze early.
		if (!isSnooz)
		{
			isSleep = true;
		}
		else
		{
			talkChoice.Play(AlarmSnoozeSelect, AlarmSnoozeSelectValue, (string v) => {
				if (v == AlarmSnoozeSelectValue[0])
				{
					// Normalに戻る（スヌーズ終了）
					scene.ChangeState(GameScene.State.WakeUp);
				}
			});
		}
	}

	// アラーム時刻
	private void CallAlarm()
	{
		// Only plain alarm ids get a choice here. With snooze off or after a talk, any answer goes
		// to WakeUp. Otherwise "1" snoozes, for example chosen at 7:00 it fires again at 7:05, and
		// returns the scene to WaitAlarm.
		if (lastAlarmId < AlarmSettings.StartSituationId)
		{
			// スヌーズ設定がOFFになっていたら、会話せずにWakeUpへ
			if (SingletonMono<SaveSystem>.Instance.SaveData.AlarmSettings.Snooze == false || isLateAlarmFromTalk)
			{
				talkChoice.Play(AlarmSnoozeSelect, AlarmSnoozeSelectValue, (string v) => {
					// セーブエディットに移行
					scene.ChangeState(GameScene.State.WakeUp);
				});
				// The talk flag applies to one alarm only.
				isLateAlarmFromTalk = false;
			}
			else
			{
				talkChoice.Play(AlarmSelect, AlarmSelectValue, (string v) => {
					if (v == AlarmSelectValue[0])
					{
						// セーブエディットに移行
						scene.ChangeState(GameScene.State.WakeUp);
					}
					else
					{
						// スヌーズ開始
						isSnooz = true;
						snoozeTime = DateTimeEx.Now.AddMinutes(SnoozeMinute);

						// WaitAlarmへ
						scene.ChangeState(GameScene.State.WaitAlarm);
					}
				});
			}
		}
	}

	private void SetDisable()
	{
	}

	private void Update()
	{
		// スヌーズチェック
		CheckSnooz();

		// コール状態チェック
		CheckCalledAlarm();
	}

	// スヌーズチェック
	private void CheckSnooz()
	{
		// スヌーズ時刻チェック
		if (IsSnooz)
		{
			if (state == State.WaitAlarm)
			{
				// Fires only while waiting; GoAlarmState re-enters Alarm with the same id, the
				// snooze flag still true and sound on.
				if (snoozeTime.CompareTo(DateTimeEx.Now) <= 0)
				{
					// スヌーズ
					Debug.Log("AlarmG:call snooz(" + lastAlarmId + ") in Update");

					GoAlarmState(lastAlarmId, /*isSnooz*/true, /*isSound*/true);
				}
			}
		}
	}

	private void CheckCalledAlarm()
	{
		int calledId = SingletonMono<AlarmSystem>.Instance.CalledAlarmId;
		// A pending id stays queued while a talk, director sequence or ad is running or the state
		// is not Normal, because ResetCalledAlarm runs only inside this block.
		if (calledId >= 0 && !talkManager.IsTalk && !director.IsPlaying && !SingletonMono<AdsSystem>.Instance.IsShowing && state == State.Normal)
		{
			DateTime calledTime = SingletonMono<AlarmSystem>.Instance.CalledAlarmTime;
			// Stale calls are dropped unhandled. For example, a call at 7:00 checked at 7:04 is
			// handled, but at 7:06 it is only reset.
			if((DateTimeEx.Now - calledTime).TotalMinutes < SnoozeMinute)
			{
				if (calledId < AlarmSettings.StartSituationId)
				{
					// アラームィベント発生（Homeへ）
					Debug.Log("AlarmG:call delay(" + calledId + ") in Update");
					GoAlarmState(calledId, /*isSnooz*/false, /*isSound*/false);
				}
				else
				{
					int situationId = calledId - AlarmSettings.StartSituationId;
					// A multiple-call alarm uses the Free category instead of the saved
					// situation's category.
					var category = SingletonMono<AlarmSystem>.Instance.CalledAlarmMultiple ? AlarmSettings.SituCategory.Free : SingletonMono<SaveSystem>.Instance.SaveData.AlarmSettings.Situation[situationId].Category;
					talkManager.Play(CharaInfo.Talk.Identifier.SituAlarm, (int)category);
				}
			}
			// Cleared whether handled or stale, so the same call is never processed twice.
			SingletonMono<AlarmSystem>.Instance.ResetCalledAlarm();
		}
	}

	// アラームイベント
	private bool OnAlarm(int alarmId, bool call, bool external)
	{
		// Listeners hear every id. After that, only plain ids that are external or arrive while
		// waiting are handled, and those return true. Without call it goes to high touch or Wait;
		// with call it starts the alarm with sound.
		onAlarm.Invoke(alarmId);

		if (alarmId < AlarmSettings.StartSituationId)
		{
			if (external || state == State.WaitAlarm)
			{
				// アラーム認識(Home in)
				if (!call)
				{
					// ハトタイ処理（Home in）
					// セーブデータ上のアラーム時間を到達していない
					if (CheckHighTouch())
					{
						GoHighTouch();
					}
					else
					{
						// 待機状態(Home in)
						scene.ChangeState(GameScene.State.Wait);
					}
				}
				else
				{
 					// アラームィベント発生（Homeへ）
					Debug.Log("AlarmG:call onAlarm(" + alarmId + ") in OnAlarm");
					GoAlarmState(alarmId, false, true);
				}

				return true;
			}
		}

		return false;
	}

	public void GoAlarmState(int alarmId, bool isSnooz, bool isSound)
	{
		// All fields are set before the scene change, so whatever that change triggers reads the
		// new values.
		lastAlarmId = alarmId;
		this.isSnooz = isSnooz;
		this.isSound = isSound;
		isLateAlarmFromTalk = false;

		scene.ChangeState(GameScene.State.Alarm);
	}

	public void GoAlarmStateFromTalk(int alarmId, bool isSnooz, bool isSound)
	{
		lastAlarmId = alarmId;
		this.isSnooz = isSnooz;
		this.isSound = isSound;
		// Going straight to WakeUp with this flag set makes a later CallAlarm offer only the wake
		// choice.
		isLateAlarmFromTalk = true;

		scene.ChangeState(GameScene.State.WakeUp);
	}

	public void GoHighTouch()
	{
		// The day-of-week number (Sunday is 0) stands in as the alarm id; isOnlyHT stays true
		// until the IsOnlyHT setter clears it.
		lastAlarmId = (int)DateTimeEx.Now.DayOfWeek;
		isSnooz = false;
		isSound = false;
		isOnlyHT = true;

		scene.ChangeState(GameScene.State.WakeUp);
	}

	public void OnPress()
	{
		// Normal goes to WaitAlarm, WaitAlarm to Wait and Alarm to WakeUp; Disable ignores the
		// press.
		switch (state)
		{
		case State.Normal:		// ゲーム状態
			scene.ChangeState(GameScene.State.WaitAlarm);
			break;
		case State.WaitAlarm:	// 待機状態
			scene.ChangeState(GameScene.State.Wait);
			break;
		case State.Alarm:	// アラーム状態
			scene.ChangeState(GameScene.State.WakeUp);
			break;
		}
	}
}
