/*
 * Root of the home scene. It records whether this is the first home visit since launch and passes
 * each state change to the character, alarm and situation notification. The static isFirstLoad
 * outlives scene reloads, so only the first Awake sees IsLunch as true. When loading ends, it
 * notifies the background and gives the notification the current state.
 */
using UnityEngine;

/// <summary>
/// ホームシーン.
/// キャラクター、アラーム、通知に状態の変化を伝えます
/// </summary>
[RequireComponent(typeof(GyroManager))]
public class GameScene : SceneBase
{
	/// <summary>
	/// ホームの状態
	/// </summary>
	public enum State
	{
		Normal = 0,
		/// <summary>
		/// Wait shares the value 0 with Normal, so the two compare equal, and the values continue
		/// WaitAlarm 1, Alarm 2, WakeUp 3.
		/// </summary>
		Wait = 0,
		WaitAlarm,
		Alarm,
		WakeUp,
	}

	// 起動してまだホームに来ていないか
	private static bool isFirstLoad = true;

	[SerializeField]
	private Alarm alarm;
	[SerializeField]
	private SituationNotification situationNotification;
	[SerializeField]
	private HomeUI homeUI;
	[SerializeField]
	private BG bg;
	[SerializeField]
	private ConciergeManager conciergeManager;
	[SerializeField]
	private AlarmNotification alarmNotification;
	[SerializeField]
	private AlarmBar alarmBar;
	[SerializeField]
	private StudyBar studyBar;
	[SerializeField]
	private MicrophoneManager microphoneManager;
	// 他のものの後に作られるように最後
	[SerializeField]
	private Character character;

	private State state = State.Normal;

	public State GetState { get { return state; } }
	public HomeUI HomeUI { get { return homeUI; } }

	/// <summary>
	/// 起動して最初のホームか
	/// </summary>
	public bool IsLunch { get; private set; }

	protected override void Awake()
	{
		base.Awake();
		IsLunch = isFirstLoad;
		isFirstLoad = false;
		// Alarm flags on the Android activity are cleared each time the home scene wakes.
		Singleton<AndroidSystem>.Instance.ActivityAdapter.ClearAlarmFlags();
	}

	public override void OnLoadEnd()
	{
		base.OnLoadEnd();
		bg.LoadEnd();
		situationNotification.ChangeState(state);
	}

	/// <summary>
	/// 状態を変えてキャラクター、アラーム、通知に伝える
	/// </summary>
	public void ChangeState(State state)
	{
		this.state = state;
		character.OnChangeState(state);
		alarm.OnChangeState(state);
		situationNotification.ChangeState(state);
	}
}
