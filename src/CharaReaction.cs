/*
 * Turns taps, long taps, flicks and swipes on the character into talk lines, rewards and tap
 * effects. Each gesture handler calls PlayReaction, which picks a talk: a main talk at an interval
 * set by relation level, otherwise the next entry of a shuffled queue of checker delegates
 * filtered by frequency counters. It then grants coins and sync, saves, and plays the talk in a
 * callback after the last queued home direction. Awake builds the checker table in TalkType order
 * and plays the launch greeting through OnLaunch. Pointer down and up switch the component on and
 * off, so Update moves the strap effect only while the pointer is held.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using TMPro;

public class CharaReaction : MonoBehaviour
{
	//テキストやボイスの再生管理
	[SerializeField]
	private CharacterStateData stateData = default;
	[SerializeField]
	private GameObject inputObj = default;
	[SerializeField]
	private new Canvas canvas = default;
	[SerializeField]
	private ParticleSystem[] tapEffects = default;
	[SerializeField]
	private ParticleSystem strapEffect = default;
	[SerializeField]
	private ReactionManager reactionManager = default;
	[SerializeField]
	private Alarm alarm = default;
	[SerializeField]
	private HomeDirector homeDirector = default;

	private HomeUI homeUI = default;

	/// <summary>
	/// The setter keeps inputObj's active state equal to the flag, so turning the reaction off also
	/// hides its input object.
	/// </summary>
	public bool Valid
	{
		get
		{
			return valid;
		}
		set
		{
			valid = value;
			inputObj.SetActive(valid);
		}
	}
	private bool valid = false;

	//再生する会話の管理
	[SerializeField]
	private GameScene scene = default;
	[SerializeField]
	private TalkChecker talkChecker = default;
	/// <summary>
	/// Shared by the TalkChecker methods and CheckTap; a negative no means the checker found
	/// nothing to play, which PlayReaction treats as a miss and moves on.
	/// </summary>
	private delegate void CheckTalkMethod(out CharaInfo.Talk.Identifier ident, out int no, out object[] argument);
	/// <summary>
	/// Values index checkerList, TalkCheckerFreq and talkCheckerCounter, so the delegate order in
	/// Awake must follow this order; Count sizes the counter array.
	/// </summary>
	private enum TalkType
	{
		Main = 0,
		Normal,
		Tap,
		Time,
		Mounth,
		Event,
		ChangeClothes,
		Memo,
		Calender,
		Count,
	}
	private CheckTalkMethod[] checkerList;
	private object[] talkArgument = null;
	private int mainTalkInterval = 0;
	/// <summary>
	/// A nonzero value F keeps that checker out of a queue refill until its counter plus its queue
	/// position plus one reaches F; here Memo (7) is 25 and Calender (8) is 20.
	/// </summary>
	[SerializeField]
	[Tooltip(
		"会話x回に1回程度の頻度に設定(0は無効)\n" +
		"0:Main\n" + 
		"1:Normal\n" + 
		"2:Tap\n" +
		"3:Time\n" + 
		"4:Month\n" + 
		"5: Event\n" +
		"6:ChangeClothe\n"+
		"7:Memo\n" +
		"8:Calender")]
	private int[] TalkCheckerFreq = new int[] {
		0,
		0,
		0,
		0,
		0,
		0,
		0,
		25,
		20,
		0
	};
	/// <summary>
	/// Checkers that can enter the random queue; Main is tried separately and ChangeClothes is
	/// always queued first on each refill, so neither has its counter updated.
	/// </summary>
	private readonly int[] TalkCheckerIds = {
		(int)TalkType.Normal,
		(int)TalkType.Tap,
		(int)TalkType.Time,
		(int)TalkType.Mounth,
		(int)TalkType.Event,
		(int)TalkType.Memo,
		(int)TalkType.Calender
	};
	private int[] talkCheckerCounter = default;
	private const int MainTalkInterval = 3;
	private Queue<int> checkerIdList = new Queue<int>();
	/// <summary>
	/// Maps hour 0 to 23 to a launch talk number: 0 to 5 and 17 to 23 give night, 6 to 11 morning,
	/// 12 to 16 noon.
	/// </summary>
	private readonly int[] TimeSplit =
	{
		TalkNight,
		TalkNight,
		TalkNight,
		TalkNight,
		TalkNight,
		TalkNight,
		TalkMorning,
		TalkMorning,
		TalkMorning,
		TalkMorning,
		TalkMorning,
		TalkMorning,
		TalkNoon,
		TalkNoon,
		TalkNoon,
		TalkNoon,
		TalkNoon,
		TalkNight,
		TalkNight,
		TalkNight,
		TalkNight,
		TalkNight,
		TalkNight,
		TalkNight,
	};
	private const int TalkMorning = 2;
	private const int TalkNoon = 3;
	private const int TalkNight = 4;
	/// <summary>
	/// Set by PlayReaction before talk selection, so the Tap slot (CheckTap) returns the part just
	/// touched.
	/// </summary>
	private CharaInfo.Talk.Identifier tapIdent = default;
	private int tapNo = default;

	//タッチ処理
	private enum TapType
	{
		Tap = 0,
		LongTap,
		Flick,
		Swipe,
	}
	private bool isSwipeEnd = default;

	private PointerEventData nowPointerEvent = default;

	/// <summary>
	/// Remembers the previous pause state so the resume talk plays only on a paused-to-resumed
	/// change.
	/// </summary>
	private bool lastPauseState = false;

	private void Awake()
    {
		// Pushes the serialized value through the setter so inputObj matches it at start.
		Valid = this.valid;

		// Index order must match TalkType, because queue ids and frequency entries are TalkType
		// values.
		this.checkerList = new CheckTalkMethod[]{
			talkChecker.CheckMain,
			talkChecker.CheckTapNormal,
			this.CheckTap,
			talkChecker.CheckTime,
			talkChecker.CheckMonth,
			talkChecker.CheckEvent,
			talkChecker.CheckChangeClothes,
			talkChecker.CheckMemo,
			talkChecker.CheckCalender
		};
		talkCheckerCounter = new int[(int)TalkType.Count];

		// Starts disabled; OnPointerDown enables it so Update follows the pointer only while
		// pressed.
		enabled = false;

		var gameScene = transform.root.GetComponent<GameScene>();
		if (gameScene) {
			this.homeUI = gameScene.HomeUI;
		}
		OnLaunch();
	}

	private void CheckTap(out CharaInfo.Talk.Identifier ident, out int no, out object[] argument) {argument = null;
		ident = this.tapIdent;
		no = this.tapNo;
	}


	private bool PlayReaction(PointerEventData data, int no)
	{
		try
		{
			// The hit object's name is parsed as a talk identifier; any name that fails to parse,
			// or a missing hit object, falls back to Body.
			tapIdent = (CharaInfo.Talk.Identifier)Enum.Parse(typeof(CharaInfo.Talk.Identifier), data.pointerPressRaycast.gameObject.name);
		}
		catch
		{
			tapIdent = CharaInfo.Talk.Identifier.Body;
		}
		tapNo = no;

		CharaInfo.Talk.Identifier playIdent = CharaInfo.Talk.Identifier.Main;
		int playNo = -1;

		//アラームタッチ
		if (SingletonMono<AlarmSystem>.Instance.CalledNormalAlarmId >= 0)
		{
			// A called normal alarm takes priority over every other reaction.
			return PlayHightTouch();
		}

		//反応確率判定
		if (alarm.CheckHighTouch())
		{
			alarm.GoHighTouch();
			return true;
		}

		//クールタイム
		if (!reactionManager.IsCooltime)
		{
			//メインセリフ判定
			if (tapNo == 0)
			{
				CheckTalkMethod check = null;
				// Repeats until some checker yields a talk number of zero or more, dequeuing one
				// checker per pass after the main talk check.
				while (playNo < 0)
				{
					// At relation level 5 the interval is 3, so main is tried once the counter
					// reaches 2; at level 2 or below the interval is 1 and main is tried on every
					// tap.
					if (mainTalkInterval >= GetMainTalkInterval() - 1)
					{
						check = new CheckTalkMethod(talkChecker.CheckMain);
						mainTalkInterval = 0;
						check(out playIdent, out playNo, out talkArgument);
						if (playNo >= 0)
						{
							UpdateTalkCheckerCounter((int)TalkType.Main);
						}
					}

					if (playNo < 0)
					{

						// On refill, ChangeClothes goes first, then the eligible checkers in
						// shuffled order.
						if (checkerIdList.Count <= 0)
						{
							checkerIdList.Enqueue((int)TalkType.ChangeClothes);
							var list = new List<int>();
							foreach (var i in TalkCheckerIds)
							{
								// For example, with Memo at frequency 25, counter 20 and three ids
								// already listed, 20+3+1=24 is below 25 and Memo is skipped; at
								// counter 21 it gets in.
								if (TalkCheckerFreq[i] <= 0 || talkCheckerCounter[i] + list.Count + 1 >= TalkCheckerFreq[i])
								{
									list.Add(i);
								}
								else
								{
									Debug.Log("排除:" + i);
								}
							}
							list.HxShuffle();
							foreach(var i in list)
							{
								checkerIdList.Enqueue(i);
							}
						}
						var checkerId = checkerIdList.Dequeue();
						check = checkerList[checkerId];
						check(out playIdent, out playNo, out talkArgument);
						if (playNo >= 0)
						{
							UpdateTalkCheckerCounter(checkerId);
						}
					}
				}
			}
			//反応セリフ判定
			else
			{
				// Long taps, flicks and swipes skip selection and play the touched part's reaction
				// directly.
				playIdent = this.tapIdent;
				playNo = this.tapNo;
			}
		}
		//クールタイム中
		else
		{
			// During cooltime only the no-reaction talk plays, with no rewards.
			playIdent = CharaInfo.Talk.Identifier.NoReaction;
			playNo = 0;
		}

		if (playIdent != CharaInfo.Talk.Identifier.NoReaction)
		{
			//好感度コイン報酬の付与
			var saveData = SingletonMono<SaveSystem>.Instance.SaveData;
			var talk = SingletonMono<DataCarrier>.Instance.GetNowTalk();
			if (talk != null)
			{
				int bonus = saveData.CharacterData.CoinBonus;
				int coin;
				// Range's integer max is exclusive, hence the +1; coin 10 with CoinBonus 20 gives
				// 10+2=12.
				coin = UnityEngine.Random.Range(talk.talkCoinMin, talk.talkCoinMax + 1);
				coin += (int)(coin * saveData.CharacterData.CoinBonus / 100.0f);

				int sync;
				// Six percent of the gap to the talk's threshold, at least 1; threshold 500 and
				// sync 300 give 200*6/100=12, and SyncBonus 50 makes it 18.
				sync = Mathf.Max(1, (talk.syncThreshold - saveData.UserData.Sync) * 6 / 100);
				sync += (int)(sync * saveData.CharacterData.SyncBonus / 100.0f);
				
				int beforeSync = saveData.UserData.Sync;

				saveData.ItemData.AddItem(ItemInfo.Item.ID.Coin, coin);
				saveData.UserData.Sync += sync;

				// Saves before the coin and sync directions are queued.
				SingletonMono<SaveSystem>.Instance.Save();

				Vector2 localPos;//ワールド座標　->　キャンバス座標に変換
				// Converts the tap point into the parent rect's local space, where the coin popup
				// is placed.
				RectTransformUtility.ScreenPointToLocalPointInRectangle(
					this.transform.parent as RectTransform,  
					data.position, 
					data.pressEventCamera,
					out localPos);

				HomeDirector.Add(new ItemDirection(GetItemEffectManager.Icon.Coin, coin.ToString(), localPos));
				HomeDirector.Add(new SyncDirection(saveData.UserData.Sync - beforeSync, beforeSync));
			}

			// Captured before AddReaction so the callback can detect relation crossing mustExp or
			// cooltime just starting.
			int beforeRelation = saveData.CharacterData.Relation;
			bool beforeCooltime = reactionManager.IsCooltime;
			reactionManager.AddReaction();
			// Runs after the last queued direction; it switches to UIEvent 1 when relation crosses
			// the current talk's mustExp, else to UIEvent 0 when cooltime has just begun. A null
			// current talk makes mustExp null and the first comparison false.
			homeDirector.AddCallbackToLastDirection(() => {
				var mustExp = SingletonMono<DataCarrier>.Instance.GetNowTalk()?.mustExp;
				if (saveData.CharacterData.Relation >= mustExp && beforeRelation < mustExp)
				{
					playIdent = CharaInfo.Talk.Identifier.UIEvent;
					playNo = 1;
				}
				else if (reactionManager.IsCooltime && !beforeCooltime)
				{
					playIdent = CharaInfo.Talk.Identifier.UIEvent;
					playNo = 0;
				}
				if (this.stateData.TalkManager.Play(playIdent, playNo, false, null, true, talkArgument))
				{
					if (playIdent != CharaInfo.Talk.Identifier.Main)
					{
						// Each non-main talk moves toward the next main talk, capped at interval
						// minus one so main is due on the next tap.
						mainTalkInterval = Mathf.Min(++this.mainTalkInterval, GetMainTalkInterval() - 1);
					}
				}
			});
		}
		else {
			this.stateData.TalkManager.Play(playIdent, playNo, false, null, true, talkArgument);
		}


		return true;
	}
	/// <summary>
	/// Resets the chosen checker's counter and increments every other id in TalkCheckerIds, so
	/// counters count selections since each last played.
	/// </summary>
	private void UpdateTalkCheckerCounter(int checkerId)
	{
		foreach (var i in TalkCheckerIds)
		{
			if (checkerId != i)
				talkCheckerCounter[i]++;
			else
				talkCheckerCounter[i] = 0;

		}
	}
	/// <summary>
	/// Relation level 2 or below gives 1, 3 to 4 gives 2, 5 to 10 gives 3, above 10 gives 4.
	/// </summary>
	private int GetMainTalkInterval()
	{
		var sd = SingletonMono<SaveSystem>.Instance.SaveData;
		var level = sd.CharacterData.RelationLevel;

		if (level <= 2)
		{
			return 1;
		}
		else if (level <= 4)
		{
			return 2;
		}
		else if (level <= 10)
		{
			return 3;
		}
		return 4;
	}
	private bool PlayHightTouch()
	{
		alarm.GoAlarmStateFromTalk(SingletonMono<AlarmSystem>.Instance.CalledNormalAlarmId, false, false);
		// Clearing the called alarm sends the next tap back through normal talk selection.
		SingletonMono<AlarmSystem>.Instance.ResetCalledNormalAlarm();
		return true;
	}

	/// <summary>
	/// タップエフェクト生成。
	/// </summary>
	private void PlayEffect(Vector2 screenPos, Camera cam, int no)
	{
		var canvas = this.canvas.transform as RectTransform;
		var pos = Vector3.zero;//ワールド座標　->　キャンバス座標に変換
		RectTransformUtility.ScreenPointToWorldPointInRectangle(canvas, screenPos, cam, out pos);
		// Flattened to z 0 so the effect sits on the canvas plane.
		pos.z = 0;

		var obj = this.tapEffects[no].gameObject;
		obj.transform.position = pos;

		// First use activates the effect object; later uses replay the existing system.
		if (obj.activeSelf)
		{
			this.tapEffects[no].Play();
		}
		else
		{
			obj.SetActive(true);
		}
		this.stateData.TounchSe.Play();
	}

	private void Update()
	{
		UpdateEffectPos();
	}

	private void UpdateEffectPos()
	{
		// The strap effect tracks the held pointer each frame; nothing moves without a pointer,
		// camera or effect.
		if (nowPointerEvent != null &&
			nowPointerEvent.pressEventCamera != null &&
			strapEffect != null)
		{ 
			var screenPos = nowPointerEvent.pressEventCamera.ScreenToWorldPoint(nowPointerEvent.position);
			screenPos.z = 0;
			strapEffect.transform.position = screenPos;

		}
	}

	private void OnApplicationPause(bool pauseStatus)
	{
		// Plays the resume talk only when returning from pause, while reactions are valid and no
		// high-priority action runs.
		if(lastPauseState && !pauseStatus && valid && !stateData.IsHightPriorityExecute())
		{
			stateData.TalkManager.Play(CharaInfo.Talk.Identifier.Resume, 0, false);
		}
		lastPauseState = pauseStatus;
	}

	/// <summary>
	/// 起動時のセリフ再生
	/// </summary>
	private void OnLaunch()
	{
		// Num with -1 marks "nothing chosen"; nothing plays unless the scene reports a launch.
		var ident = CharaInfo.Talk.Identifier.Num;
		int no = -1;

		var nextPlayIdent = CharaInfo.Talk.Identifier.Num;
		int nextPlayNo = -1;

		bool saveFlag = false;

		var saveData = SingletonMono<SaveSystem>.Instance.SaveData;
		if (scene.IsLunch)
		{
			var nowTime = DateTimeEx.Now;
			var todayDate = nowTime.Date;
			// First launch of a day plays Launch 0 followed by an event talk or an absence or time
			// greeting; a later launch the same day plays Launch 1.
			if (saveData.UserData.LastLoginTime.Date != todayDate)
			{
				ident = CharaInfo.Talk.Identifier.Launch;
				no = 0;

				this.talkChecker.CheckEventLaunch(out CharaInfo.Talk.Identifier eventIdent, out int eventNo, out talkArgument);
				if (eventNo >= 0)
				{
					nextPlayIdent = eventIdent;
					nextPlayNo = eventNo;
				}
				else
				{
					var lastLoginDate = saveData.UserData.LastLoginTime.Date;
					var timeSpan = todayDate - lastLoginDate;
					// Whole days since the last login date: 30 or more gives Launch 7, 7 or more
					// 6, 3 or more 5; 10 days gives 6.
					if (timeSpan.TotalDays >= 30)
					{
						nextPlayIdent = CharaInfo.Talk.Identifier.Launch;
						nextPlayNo = 7;
					}
					else if (timeSpan.TotalDays >= 7)
					{
						nextPlayIdent = CharaInfo.Talk.Identifier.Launch;
						nextPlayNo = 6;
					}
					else if (timeSpan.TotalDays >= 3)
					{
						nextPlayIdent = CharaInfo.Talk.Identifier.Launch;
						nextPlayNo = 5;
					}
					else
					{
						nextPlayIdent = CharaInfo.Talk.Identifier.Launch;
						// Under three days the greeting follows the hour; at 14:00 TimeSplit gives
						// noon (3).
						nextPlayNo = TimeSplit[Mathf.Clamp(nowTime.Hour, 0, 23)];
					}
				}
			}
			else
			{
				ident = CharaInfo.Talk.Identifier.Launch;
				no = 1;
			}
			// The login time is updated on every launch and saved at the end.
			saveData.UserData.LastLoginTime = DateTimeEx.Now;
			saveFlag = true;
		}

		if (ident != CharaInfo.Talk.Identifier.Num && no >= 0)
		{
			// The second talk is chained in the first talk's completion callback so they play in
			// order.
			stateData.TalkManager.Play(ident, no, false, () => {
				if (nextPlayNo >= 0)
				{
					stateData.TalkManager.Play(nextPlayIdent, nextPlayNo, false, null, true, talkArgument);
				}
			}, true,talkArgument);
		}

		if (saveFlag)
			SingletonMono<SaveSystem>.Instance.Save();
	}


	/// <summary>
	/// 簡易的なタッチ判定。キャラをタッチイベントが発生したら起動。
	/// </summary>
	public void OnTap(PointerEventData data)
	{
		// Number 0 sends a plain tap through talk selection; the same number picks the tap effect.
		if(PlayReaction(data, 0))
		{
			PlayEffect(data.pressPosition, data.pressEventCamera, 0);
			homeUI.OnDisplay(this, true);
		}
	}
	/// <summary>
	/// 簡易的なタッチ判定。キャラをタッチイベントが発生したら起動。
	/// </summary>
	public void OnLongTap(PointerEventData data)
	{
			if (PlayReaction(data, 1))
			{
			PlayEffect(data.pressPosition, data.pressEventCamera, 1);
			homeUI.OnDisplay(this, true);
		}
	}

	/// <summary>
	/// 簡易的なタッチ判定。キャラをタッチイベントが発生したら起動。
	/// </summary>
	public void OnFlick(PointerEventData data)
	{
		if (PlayReaction(data, 2))
		{
			PlayEffect(data.pressPosition, data.pressEventCamera, 2);
			homeUI.OnDisplay(this, true);
		}
	}

	/// <summary>
	/// 簡易的なタッチ判定。キャラをタッチイベントが発生したら起動。
	/// </summary>
	public void OnSwipe(PointerEventData data)
	{
		if (PlayReaction(data, 3))
		{
			// The swipe effect is deferred to OnSwipeEnd, which acts only if this flag was set.
			stateData.Animator.SetBool("IsSwipe", true);
			homeUI.OnDisplay(this, true);
		}
	}

	public void OnSwipeEnd(PointerEventData data)
	{
		if (stateData.Animator.GetBool("IsSwipe"))
		{
			PlayEffect(data.position, data.pressEventCamera, 3);
			stateData.Animator.SetBool("IsSwipe", false);
			homeUI.OnDisplay(this, true);
		} 
	}

	public  void OnPointerDown(PointerEventData data)
	{
		// Stored for UpdateEffectPos, which reads the live pointer position each frame.
		nowPointerEvent = data;
		if (!this.strapEffect.gameObject.activeSelf)
		{
			this.strapEffect.gameObject.SetActive(true);
		}
		else
		{
			this.strapEffect.Play();
		}
		UpdateEffectPos();
		enabled = true;
	}
	public  void OnPointerUp(PointerEventData data)
	{
		this.strapEffect.Stop();
		enabled = false;
	}
}
