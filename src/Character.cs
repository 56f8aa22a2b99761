/*
 * Drives an on-screen character through a finite-state machine keyed by State. Awake registers one
 * state object each for Normal, Alarm, Sleep and Awake, and subscribes their handlers to private
 * events. It then hides the object and starts loading the model; OnLoadEnd fills the shared
 * CharacterStateData and shows the object again. Outside callers use the public On... methods,
 * which raise those events, and most of the sensor and voice ones forward only while the machine
 * is in Normal. OnChangeState turns a scene state into a character state and applies it at once.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class Character : MonoBehaviour
{
	[SerializeField]
	private Transform modelParent = default;
	[SerializeField]
	private Transform rootTransform = default;
	[SerializeField]
	private CharaLookAt lookAt = default;
	[SerializeField]
	private CharacterStateData stateData = default;
	[SerializeField]
	private CharacterLoader loader = default;
	[SerializeField]
	private GyroManager gyroManager = default;
	[SerializeField]
	private GameObject inputObj = default;
	private ResourceRequest loadReq = default;
	[SerializeField]
	private CharaTouchObj[] touchObjs = default;

	public enum State
	{
		Normal = 0,
		Sleep,
		Alarm,
		Awake,
		Sei,
		Num,
	}

	/// <summary>
	/// Indexed by the integer value of a GameScene.State in OnChangeState. It has four entries, so
	/// values 0 to 3 map to Normal, Sleep, Alarm and Awake, and any other value throws
	/// IndexOutOfRangeException. Sei is never produced by this mapping.
	/// </summary>
	private readonly State[] SceneStateToState = new State[]{
		State.Normal,
		State.Sleep,
		State.Alarm,
		State.Awake,
		};
	private Fsm<State> fsm = new Fsm<State>();

	/// <summary>
	/// True only when the current state and the pending state are both Normal, so no change is
	/// queued; it decides whether look-at is enabled.
	/// </summary>
	private bool IsTap
	{
		get
		{
			return fsm.State == State.Normal && fsm.NextState == State.Normal;
		}
	}

	private void Awake()
	{
		fsm.NextState = State.Normal;

		var stateNormal = new CharaStateNormal(State.Normal, this.stateData);
		stateNormal.Initialize(rootTransform, inputObj);
		fsm.Add(State.Normal, stateNormal);
		var stateAlarm= new CharaStateAlarm(State.Alarm, this.stateData);
		fsm.Add(State.Alarm, stateAlarm);
		var stateSleep = new CharaStateSleep(State.Sleep, this.stateData);
		fsm.Add(State.Sleep, stateSleep);
		var stateAwake = new CharaStateAwake(State.Awake, this.stateData);
		fsm.Add(State.Awake, stateAwake);

		// The events are private, so the matching public On... methods are the only way to raise
		// them. Sleep gets the tap and flick wake-ups, Awake gets the hand taps, and Normal gets
		// the tilt, shake, voice, noise and greeting events.
		handLTap += stateAwake.OnHandLTap;
		handRTap += stateAwake.OnHandRTap;
		onTapToAwake += stateSleep.OntapToAwake;
		onFlickToAwake += stateSleep.OnFlickToAwake;
		applicationPause += stateAlarm.OnApplicationPause;
		applicationPause += stateSleep.OnApplicationPause;
		onUpdatedTiltRatio += stateNormal.OnUpdatedTiltRatio;
		onTiltedLeft += stateNormal.OnTiltedLeft;
		onTiltedRight += stateNormal.OnTiltedRight;
		onInverted += stateNormal.OnInverted;
		onShakeStart += stateNormal.OnShakeStart;
		onShakeEnd += stateNormal.OnShakeEnd;
		onDetectedVoice += stateNormal.OnDetectedVoice;
		onDetectedNoise += stateNormal.OnDetectedNoise;
		onStartupConcierge += stateNormal.OnStartupConcierge;

		// The object stays inactive, so Update and the machine do not run, until OnLoadEnd
		// reactivates it after loading.
		gameObject.SetActive(false);
		loader.OnLoad(CharacterLoader.Mode.GameScene);
		SingletonMono<LoadSystem>.Instance.AddLoadEndCallBack(OnLoadEnd);
	}

	private void OnDestroy()
	{
		InputSystem.SetEnable(true);
		DeviceSystem.SetSleep(true);
	}

	private void Update()
	{
		fsm.Update();
	}

	public void OnChangeState(GameScene.State state)
	{
		// For example, a scene state with value 1 becomes State.Sleep.
		var s = SceneStateToState[(int)state];

		// The shake end is raised while fsm.State is still Normal, because OnShakeEnd does nothing
		// in any other state.
		if (fsm.State == State.Normal && s != State.Normal)
		{
			this.OnShakeEnd();
		}
		fsm.NextState = s;
		// The machine is updated here instead of waiting for the next frame, so IsTap below reads
		// the state after the change.
		this.fsm.Update();
		lookAt.EnableLookAt = this.IsTap;
	}

	/// <summary>
	/// The shared data is filled from the loader's linker before the object is activated. That way
	/// the animator, hands and touch objects are set up before any state update runs.
	/// </summary>
	private void OnLoadEnd()
	{
		this.stateData.Init(loader.Linker);
		this.stateData.TalkManager.Init();
		lookAt.Init(loader.Model);
		foreach(var obj in touchObjs)
		{
			obj.Init(loader.Model);
		}
		gameObject.SetActive(true);
	}
	/// <summary>
	/// OnLoadEnd is registered again for this load, so it re-initializes the shared data and touch
	/// objects with the newly loaded model. Execute then starts the load.
	/// </summary>
	public void OnEvolution()
	{
		loader.LoadAnimation();
		SingletonMono<LoadSystem>.Instance.AddLoadEndCallBack(OnLoadEnd);
		SingletonMono<LoadSystem>.Instance.Execute();
	}

	public delegate void ApplicationPause(bool pause);
	private event ApplicationPause applicationPause;

	/// <summary>
	/// Unity calls this on pause and resume. It reaches both the Alarm and the Sleep handlers
	/// whatever the current state is.
	/// </summary>
	private void OnApplicationPause(bool pause)
	{
		applicationPause(pause);
	}

	public delegate void TapCallBack(bool on);
	private event TapCallBack handLTap;
	private event TapCallBack handRTap;

	/// <summary>
	/// The hand taps are forwarded to the Awake state's handlers without checking the current
	/// state; isTapDown separates press from release.
	/// </summary>
	public void OnHandLTap(bool isTapDown)
	{
		handLTap(isTapDown);
	}
	public void OnHandRTap(bool isTapDown)
	{
		handRTap(isTapDown);
	}


	private event Action onTapToAwake;
	public void OnTapToAwake()
	{
		this.onTapToAwake();
	}
	private event Action onFlickToAwake;
	public void OnFlickToAwake()
	{
		this.onFlickToAwake();
	}

	private event Action<float> onUpdatedTiltRatio;
	/// <summary>
	/// Like the methods after it, this drops the input unless the machine is in Normal and a
	/// subscriber exists.
	/// </summary>
	public void OnUpdatedTiltRatio(float ratio)
	{
		if (fsm.State == State.Normal && onUpdatedTiltRatio != null)
		{
			onUpdatedTiltRatio(ratio);
		}
	}
	private event Action onTiltedLeft;
	public void OnTiltedLeft()
	{
		if (fsm.State == State.Normal && onTiltedLeft != null)
		{
			onTiltedLeft();
		}
	}
	private event Action onTiltedRight;
	public void OnTiltedRight()
	{
		if (fsm.State == State.Normal && onTiltedRight != null)
		{
			onTiltedRight();
		}
	}
	private event Action onInverted;
	public void OnInverted()
	{
		if (fsm.State == State.Normal && onInverted != null)
		{
			onInverted();
		}
	}
	private event Action onShakeStart;
	public void OnShakeStart()
	{
		if (fsm.State == State.Normal && onShakeStart != null)
		{
			onShakeStart();
		}
	}
	private event Action onShakeEnd;

	public void OnShakeEnd()
	{
		if (fsm.State == State.Normal && onShakeEnd != null)
		{
			onShakeEnd();
		}
	}

	private event Action onDetectedVoice;
	public void OnDetectedVoive()
	{
		if (fsm.State == State.Normal && onDetectedVoice != null)
		{
			onDetectedVoice();
		}
	}
	private event Action onDetectedNoise;
	public void OnDetectedNoise()
	{
		if (fsm.State == State.Normal && onDetectedNoise != null)
		{
			onDetectedNoise();
		}
	}

	//お出迎え会話
	private event Action onStartupConcierge;
	public void OnStartupConcierge()
	{
		if (fsm.State == State.Normal && onStartupConcierge != null)
		{
			onStartupConcierge();
		}
	}
}
