/*
 * Holds the data that every character state shares. Most of it is scene, UI, sound and effect
 * references set in the Inspector. The animator, hand drawables and linker are set at runtime by
 * Init, which Character.OnLoadEnd calls once the model has loaded. The gyro state and sleep time
 * are read-write values the states can exchange. IsHightPriorityExecute tells whether any
 * higher-priority activity is under way.
 */
using Live2D.Cubism.Core;
using Live2D.Cubism.Rendering;
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Playables;
using UnityEngine.UI;

[Serializable]
public class CharacterStateData : MonoBehaviour
{
	[SerializeField]
	private GameScene scene = default;
	public GameScene Scene { get { return scene; } }
	[SerializeField]
	private Alarm alarm = default;
	public Alarm Alarm { get { return alarm; } }
	/// <summary>
	/// Not serialized: the animator, the hand array and the linker stay null until Init runs.
	/// </summary>
	private Animator animator = default;
	public Animator Animator { get { return animator; } }
	[SerializeField]
	private CharaReaction charaReaction = default;
	public CharaReaction CharaReaction { get { return charaReaction; } }
	[SerializeField]
	private TalkManager talkManager = default;
	public TalkManager TalkManager { get { return talkManager; } }

	//タップ処理
	private CubismDrawable[] hand = default;
	[SerializeField]
	private L2DLaycaster handLRaycaster = default;
	[SerializeField]
	private L2DLaycaster handRRaycaster = default;
	public L2DLaycaster HandLRaycaster
	{
		get { return handLRaycaster; }
	}
	public L2DLaycaster HandRRaycaster
	{
		get { return handRRaycaster; }
	}

	[SerializeField]
	private ParticleSystem[] tapEffect = default;
	public ParticleSystem[] TapEffect { get { return tapEffect; } }

	[SerializeField]
	private ParticleSystem[] tapRemindEffect = default;
	public ParticleSystem[] TapRemindEffect { get { return tapRemindEffect; } }
	
	[SerializeField]
	private Image foreRaycaster = default;
	public Image ForeRaycaster { get { return foreRaycaster; } }

	[SerializeField]
	private Image sleepToAwakeRaycaster = default;
	public Image SleepToAwakeRaycaster { get { return sleepToAwakeRaycaster; } }

	public CubismDrawable[] Hand { get { return hand; } }

	private L2DLinker linker = default;
	public L2DLinker Linker { get { return linker; } }

	[SerializeField]
	private GameObject touchEmphasis = default;
	public GameObject TouchEmphasis { get { return touchEmphasis; } }

	[SerializeField]
	private TalkChoice talkChoice = default;
	public TalkChoice TalkChoice { get { return talkChoice; } }

	[SerializeField]
	private SoundSe tounchSe = default;
	public SoundSe TounchSe { get {return tounchSe; } }
	[SerializeField]
	private SoundSe highTouchSe = default;
	public SoundSe HighTouchSe { get { return highTouchSe; } }


	[SerializeField]
	private SoundBgm bgm = default;
	public SoundBgm Bgm { get { return bgm; } }

	[SerializeField]
	private HomeTips tips = default;
	public HomeTips Tips { get { return tips; } }

	[SerializeField]
	private BG bg = default;
	public BG Bg { get { return bg; } }
	[SerializeField]
	private GetItemResult result = default;
	public GetItemResult Result { get { return result; } }
	[SerializeField]
	private GameSceneParser parser = default;
	public GameSceneParser Parser { get { return parser; } }

	[SerializeField]
	private HomeDirector homeDirector = default;
	public HomeDirector HomeDirector { get { return homeDirector; } }
	[SerializeField]
	private DialogUIVideoAds lottery = default;
	public DialogUIVideoAds Lottery { get { return lottery; } }
	/// <summary>
	/// None is the default, and gyroState starts there.
	/// </summary>
	public enum GyroStateEnum
	{
		None = 0,
		Tilt_Left,
		Tilt_Right,
		Inverted,
		Shake,
	}
	private GyroStateEnum gyroState = default;
	public GyroStateEnum GyroState { get { return gyroState; } set { gyroState = value; } }

	/// <summary>
	/// Before anything is assigned, this is DateTime.MinValue.
	/// </summary>
	private DateTime sleepTime = default;
	public DateTime SleepTime{ get { return sleepTime; } set { sleepTime = value; } }

	/// <summary>
	/// Builds the hand array in a fixed order, left hand at index 0 and right hand at index 1. It
	/// also turns off raycasting on both hand raycasters, so they take no hits right after the
	/// model loads.
	/// </summary>
	public void Init(L2DLinker linker)
	{
		this.linker = linker;
		this.animator = linker.Animator;
		this.hand = new CubismDrawable[]{
			linker.HandL,
			linker.HandR
		};
		this.handLRaycaster.raycastTarget = false;
		this.handRRaycaster.raycastTarget = false;
	}

	private void Update()
	{
		SleepTime = DateTime.MinValue;
	}

	/// <summary>
	/// Returns true if any one of six things holds: the scene is not Normal, an ad is showing, an
	/// alarm is calling, a talk is running, the director is playing, or the lottery dialog is
	/// showing. It returns false only when all six are clear. The checks short-circuit in the order
	/// written.
	/// </summary>
	public bool IsHightPriorityExecute()
	{
		if (scene.GetState != GameScene.State.Normal ||
			SingletonMono<AdsSystem>.Instance.IsShowing ||
			SingletonMono<AlarmSystem>.Instance.IsCalling ||
			talkManager.IsTalk ||
			homeDirector.IsPlaying ||
			lottery.IsShowing)
		{
			return true;
		}
		return false;
	}
}
