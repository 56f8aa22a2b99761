/*
 * Runs the home-screen concierge conversation: it gates a startup button on the character's
 * relation level, offers spoken menus for alarms, calendar, memos and photo features, and then
 * either acts directly or saves data and loads another scene. Each choice handler plays a line
 * through TalkStart, which draws a level- and personality-matched entry from the ConciergeTextInfo
 * asset, then hands talkChoice the next menu and handler. Calendar events are read out one by one
 * from eventList, with showedEventCount, allShowedEventCount and theDay tracking progress between
 * calls. rayReciever.raycastTarget marks the concierge as active and gates talk callbacks, and
 * suppressReaction blocks taps while a scene change is pending. For scenes that must open in a
 * given state, a delegate is pushed to ActionStoreSystem under one of the public keys.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// コンシェルジュ画面のマネージャ
/// </summary>
public class ConciergeManager : MonoBehaviour {
    /// <summary>テキスト情報のパス</summary>
	public const string TextInfoPath = "Assets/ConciergeTextInfo";
    /// <summary>メモ追加イベントストア登録用キー</summary>
	public const string AddMemoKeyString = "AddMemoByConcierge";
    /// <summary>アラーム設定イベントストア登録用キー</summary>
	public const string SetAlarmKeyString = "SetAlarmByConcierge";
    /// <summary>カレンダー設定イベントストア登録用キー</summary>
	public const string EditEventKeyString = "EditEventByConcierge";

    /// <summary>ボーナス増加数</summary>
    private const int AddHighTouchBonus = 1;

    /// <summary>チャットコントローラ</summary>
	public TalkChoice talkChoice;

    /// <summary>会話マネージャ</summary>
	public TalkManager talkManager;

    /// <summary>レイキャスト</summary>
	public GraphicRayreciever rayReciever;

    /// <summary>キャラクタ</summary>
	public Character character;

    /// <summary>動画広告ダイアログ</summary>
	public DialogUIVideoAds dialogUIVideoAds;

    /// <summary>親Canvas</summary>
	public Canvas canvas;

    /// <summary>呼び出しボタン</summary>
	public GameObject startupButton;

    /// <summary>タップ抑止秒数</summary>
    private float suppressTapTimeSec;
    /// <summary>タップアクション</summary>
	private Action waitTapAction;
    /// <summary>タップ待ち</summary>
	private bool waitTap;
    /// <summary>本日のイベント表示</summary>
	private bool showTodayEvent;
    /// <summary>予定されているイベント表示</summary>
	private bool showNextEvent;
    /// <summary>→反応抑止</summary>
	private bool suppressReaction;
    /// <summary>表示数</summary>
	private int showedEventCount;
    /// <summary>表示数全体</summary>
	private int allShowedEventCount;
    /// <summary>表示日</summary>
	private DateTime theDay;

    /// <summary>テキスト情報</summary>
	private ConciergeTextInfo textInfo;

    /// <summary>ホーム画面情報</summary>
	private HomeUI homeUI;

    /// <summary>タップ時に会話を止めるかどうか</summary>
	private bool isNeedStopTalk = true;
    /// <summary>イベントリスト</summary>
	private List<CalendarEventStoreData.EventData> eventList = new List<CalendarEventStoreData.EventData>();

    /// <summary>
    /// 起動
    /// </summary>
    private void Awake()
    {
        // homeUI stays null when the root object has no GameScene, and StartupConcierge then skips
        // the display notification.
        GameScene gs = transform.root.GetComponent<GameScene>();
        if (gs)
        {
            this.homeUI = gs.HomeUI;
        }
    }

    /// <summary>
    /// 更新
    /// </summary>
    public void Update() {
        // Checked every frame, so the button shows only while the saved relation level is above 1,
        // e.g. hidden at level 1 and shown at level 2.
        startupButton.SetActive(SingletonMono<SaveSystem>.Instance.SaveData.CharacterData.NowRelationLevel > 1);

        // Counts down the tap suppression set by WaitTap; OnTap accepts a waiting tap only once
        // this reaches zero or below.
        if (suppressTapTimeSec > 0)
        {
            suppressTapTimeSec -= Time.deltaTime;
        }
	}

    /// <summary>
    /// 起動
    /// </summary>
    /// <param name="talkInitialText">ハッとしたセリフを言うかどうか</param>
    public void StartupConcierge(bool talkInitialText = false) {
		// The text asset is reloaded on every start, so textInfo is null until the first call, and
		// every other handler depends on that call having happened.
		textInfo = Resources.Load (TextInfoPath) as ConciergeTextInfo;
		if (talkInitialText) {
			talkManager.TalkController.SetLipSyncMode (TalkController.Mode.Normal);
			TalkStart (textInfo.startupTextInfo);
		}

		// Passing the same array as labels and commands means ChoicedFirstCommand receives the
		// label text itself and matches it against initialSelections by index.
		talkChoice.Play (textInfo.initialSelections, textInfo.initialSelections, ChoicedFirstCommand);
		talkChoice.AddCallback (OnConciereTalkEnd);
		// Turning the raycast target on marks the concierge as active; ShutdownConcierge,
		// OnConciereTalkEnd and TalkStart's callback gate all read this flag.
		rayReciever.raycastTarget = true;
		// Clears the tap block set by scene-bound choices, so the "think again" paths that call
		// back here accept taps again.
		suppressReaction = false;

		if (character != null) {
			character.OnStartupConcierge ();
		}

		if (homeUI) {
			homeUI.OnDisplay.Invoke (this, true);
		}
	}

    /// <summary>
    /// シャットダウン
    /// </summary>
    /// <param name="shutdownTalk">おわりのセリフを言うかどうか</param>
    public void ShutdownConcierge (bool shutdownTalk = true){
		// Clearing both flags makes the next calendar request rebuild its event list from the
		// current time instead of resuming an old walk.
		showTodayEvent = false;
		showNextEvent = false;

		// Does nothing if the concierge is already inactive. With a closing line, the raycast is
		// switched off only from the talk callback, and TalkStart runs that callback only while
		// the raycast is still on.
		if (rayReciever.raycastTarget) {
			if( shutdownTalk ){
				TalkStart (textInfo.shutdownTextInfo, true, delegate() {
					rayReciever.raycastTarget = false;
				});
			} else {
				rayReciever.raycastTarget = false;
				talkManager.Stop ();
			}
		}
	}

    /// <summary>
    /// 会話終了
    /// </summary>
    /// <param name="value">値</param>
    private void OnConciereTalkEnd(int value)
    {
        // A value of -1 from talkChoice deactivates the concierge without playing a closing line;
        // any other value is ignored.
        if (value == -1)
        {
            rayReciever.raycastTarget = false;
        }
    }

    /// <summary>
    /// ポーズ状態変更イベント
    /// </summary>
    /// <param name="pauseStatus">ポーズ状態</param>
    void OnApplicationPause(bool pauseStatus)
    {
        // Going to the background closes the concierge silently, which also stops pending
        // TalkStart callbacks, such as scene loads, from running later.
        if (pauseStatus)
        {
            ShutdownConcierge(false);
        }
    }

    /// <summary>
    /// タップ時の処理
    /// </summary>
    public void OnTap()
    {
        // Set by choices that lead to another scene or to the video dialog, so taps cannot stop
        // the departing line; it stays set until StartupConcierge clears it.
        if (suppressReaction)
        {
            return;
        }

        if (waitTap)
        {
            if (suppressTapTimeSec <= 0)
            {
                // waitTap is cleared before the action runs, so one tap consumes the wait and a
                // later tap does nothing until WaitTap is called again.
                waitTap = false;
                if (isNeedStopTalk)
                {
                    talkManager.Stop();
                }
                if (waitTapAction != null)
                {
                    waitTapAction();
                    // The field is cleared after the action returns, so an action that called
                    // WaitTap synchronously would lose its new action; ShowTodayEvent avoids this
                    // by deferring its next step through a coroutine.
                    waitTapAction = null;
                }
            }
        }

    }

    /// <summary>
    /// タップ待ち
    /// </summary>
    /// <param name="suppressTapTimeSec">抑止秒数</param>
    /// <param name="waitTapAction">タップ時のアクション</param>
    /// <param name="_isNeedStopTalk">タップ時に会話を止めるかどうか</param>
    private void WaitTap(float suppressTapTimeSec = 0f, Action waitTapAction = null, bool _isNeedStopTalk = true)
	{
		// The parameters shadow the fields, hence the explicit this. With the defaults, a tap is
		// accepted at once, only stops the talk and runs nothing else.
		this.suppressTapTimeSec = suppressTapTimeSec;
		this.waitTapAction = waitTapAction;
        isNeedStopTalk = _isNeedStopTalk;
        waitTap = true;
    }

    #region 選択肢処理

    /// <summary>
    /// 開始選択肢の処理
    /// </summary>
    /// <param name="command">コマンド</param>
	public void ChoicedFirstCommand(string command){
		// Commands are compared against the initialSelections labels by position, so indexes 0 to
		// 4 must keep the order in the inline comments; an unmatched command does nothing.
		string[] selections = textInfo.initialSelections;
		// Each branch plays the topic's opening line and then swaps in that topic's submenu with
		// the matching handler.
		if (command == selections [0]) {              //アラーム
			TalkStart(textInfo.alarmTextInfo);
			talkChoice.Play (textInfo.selectionASelections, textInfo.selectionASelections, ChoicedAlarmCommand);
		} else if (command == selections [1]) {       //カレンダー
			TalkStart (textInfo.calendarTextInfo);
			talkChoice.Play (textInfo.selectionBSelections, textInfo.selectionBSelections, ChoicedCalendarCommand);
		} else if (command == selections [2]) {       //メモ帳
			TalkStart (textInfo.memoTextInfo);
			talkChoice.Play (textInfo.selectionCSelections, textInfo.selectionCSelections, ChoicedMemoCommand);
		} else if (command == selections [3]) {       //写真で聖君
			TalkStart (textInfo.photoTextInfo);
			talkChoice.Play (textInfo.selectionDSelections, textInfo.selectionDSelections, ChoicedWithSeiCommand);
		} else if (command == selections [4]) {       //終わる
			ShutdownConcierge (true);
		}
	}

    /// <summary>
    /// アラームの選択肢の処理
    /// </summary>
    /// <param name="command">コマンド</param>
	public void ChoicedAlarmCommand(string command){
		// Both settings branches set suppressReaction and load the AlarmSettings scene only from
		// the talk callback, after the line has finished.
		string[] selections = textInfo.selectionASelections;
		if (command == selections [0]) {                     //アラームを設定する
            suppressReaction = true;

            TalkStart(textInfo.alarmSelect1TextInfo, true, 
				delegate() { 
					GoScene ("AlarmSettings");
				});
		} else if (command == selections [1]) {              //特定の状況でアラーム
            suppressReaction = true;

            TalkStart(textInfo.alarmSelect2TextInfo, true, 
				delegate(){ 
					GoScene("AlarmSettings"); 
					// The pushed delegate finds the AlarmSettings object by name and switches it
					// to tab 1, so it works only once that object exists in the loaded scene.
					Singleton<ActionStoreSystem>.Instance.PushAction(SetAlarmKeyString, delegate(){
						GameObject objectAlarmSettings = GameObject.Find ("AlarmSettings");
						AlarmPageController page = objectAlarmSettings.GetComponent<AlarmPageController> ();
						page.ForceChangeTab (1);
					});
				});
		} else if (command == selections [2]) {              //アラームをオフにする
			// 特定の状況でアラームをOFFに
			AlarmSettings alarmSettings = SingletonMono<SaveSystem>.Instance.SaveData.AlarmSettings;
			// Every situation alarm is switched off, then the data is saved before the alarm and
			// sound systems are reset.
			List<AlarmSettings.SituationAlarm> list = alarmSettings.Situation;
			foreach(var item in list){
				item.Enable = false;
			}
			SingletonMono<SaveSystem>.Instance.Save ();
			SingletonMono<AlarmSystem> .Instance.Reset (false);
			SingletonMono<SoundSystem> .Instance.ResetAlarm ();

            // autoEnd is false here, and the WaitTap() that follows lets a tap at any time stop
            // this line before its callback replays the alarm intro and alarm menu.
            TalkStart(textInfo.alarmSelect3TextInfo, false, delegate() {
                TalkStart(textInfo.alarmTextInfo);
                talkChoice.Play(textInfo.selectionASelections, textInfo.selectionASelections, ChoicedAlarmCommand);
            });
			WaitTap();
		} else if (command == selections [3]) {              //考える
			TalkStart (textInfo.alarmSelect4TextInfo);
            // StartupConcierge runs right after TalkStart, so the initial menu reappears without a
            // startup line while the alarm reply is still playing.
            StartupConcierge();
		}

	}

    /// <summary>
    /// カレンダーの選択肢の処理
    /// </summary>
    /// <param name="command">コマンド</param>
    public void ChoicedCalendarCommand(string command){
		// Indexes 0 and 1 start a spoken walk through events; index 2 loads the Calendar scene
		// after the line; index 3 goes back to the initial menu.
		string[] selections = textInfo.selectionBSelections;
		if (command == selections [0]) {         //本日の予定
			ShowTodayEvent ();
		} else if (command == selections [1]) {  //これからの予定
			ShowNextEvent ();
		} else if (command == selections [2]) {  //カレンダーを開く
            suppressReaction = true;

            TalkStart(textInfo.calendarSelect3TextInfo, true, 
				delegate() {
					GoScene ("Calendar");
				});
		} else if (command == selections [3]) {  //考える
			TalkStart (textInfo.calendarSelect4TextInfo);
            StartupConcierge();
		}

	}

    /// <summary>
    /// 次の予定の選択肢の処理
    /// </summary>
    /// <param name="command">コマンド</param>
	public void ChoicedNextEventCommand(string command){
		// This menu appears only after ShowNextEvent has read out an event, so showedEventCount is
		// at least 1 here.
		string[] selections = textInfo.selectionB_BSelections;
		if (command == selections [0]) {           //他の予定を見る
			ShowNextEvent ();
		} else if (command == selections [1]) {    //予定を編集する
            suppressReaction = true;

            TalkStart(textInfo.calendarSelect2_2TextInfo, true, 
				delegate() {
					GoScene ("Calendar");
                    // Picks the event most recently read, since ShowNextEvent post-increments
                    // showedEventCount. It is read before the push, so the delegate keeps this
                    // item even if eventList changes later.
                    CalendarEventStoreData.EventData eventItem = eventList[showedEventCount - 1];
					Singleton<ActionStoreSystem>.Instance.PushAction(EditEventKeyString, delegate(){
						GameObject objectCalendarView = GameObject.Find ("CalendarView");
						CalendarViewer calendarViewer = objectCalendarView.GetComponent<CalendarViewer> ();
                        // The pushed delegate moves the calendar to the event's date, then finds
                        // and activates the EventSettingUI object and opens it with the same
                        // event.
                        calendarViewer.SetDay(new DateTime(eventItem.year, eventItem.month, eventItem.day), true);
						GameObject objectEventSettingUI = GameObject.Find ("EventSettingUI");
						objectEventSettingUI.SetActive (true);
                        CalendarEventSettingUI calendarEventSetting = objectEventSettingUI.GetComponent<CalendarEventSettingUI> ();
                        calendarEventSetting.Open(eventItem.year, eventItem.month, eventItem.day, eventItem);
					});
				});
		} else if (command == selections [2]) {    //考える
            // Ending the walk here means a later "upcoming events" request starts again from
            // today.
            showNextEvent = false;
            TalkStart (textInfo.calendarSelect2_3TextInfo);
            talkChoice.Play(textInfo.selectionBSelections, textInfo.selectionBSelections, ChoicedCalendarCommand);
        }
	}

    #endregion

    #region アクション

    /// <summary>
    /// 本日の予定を表示
    /// </summary>
    public void ShowTodayEvent() {
		// The list is built only on the first call of a walk; later calls, made after a tap, reuse
		// it and advance showedEventCount.
		if (!showTodayEvent) {
			showTodayEvent = true;

			showedEventCount = 0;

			DateTime now = DateTimeEx.Now;
			eventList = Singleton<CalendarSystem>.Instance.GetNormalEvent (now);
			// Repeat events for today's weekday are appended unchanged, so their stored dates are
			// not read; the <EventDay> text below uses today's date instead.
			eventList.AddRange(Singleton<CalendarSystem>.Instance.GetRepeatEvent (now.DayOfWeek));
			// The loop runs over a copy because items are removed from eventList while iterating.
			List<CalendarEventStoreData.EventData> tempList = new List<CalendarEventStoreData.EventData> (eventList);
			foreach(var item in tempList){
				// All-day events are always kept. Timed events that already started are dropped:
				// at 14:30 an event at 13:59 or 14:15 is removed and one at 14:45 stays.
				if (item.isEndDate) {
					continue;
				}
				if (item.startDateTimeHour < now.Hour) {
					eventList.Remove (item);
				}
				if (item.startDateTimeHour == now.Hour && item.startDateTimeMinute < now.Minute) {
					eventList.Remove (item);
				}
			}
			CalendarSystem.SortEvent (eventList);
		}

		// Reaching the end resets the flag so the next request rebuilds. An empty list gives the
		// no-event line, otherwise the all-shown line, and after a short delay the calendar menu
		// returns.
		if (eventList.Count == showedEventCount) {
			if (eventList.Count == 0) {
				showTodayEvent = false;
				TalkStart (textInfo.todayNoEventText);
				StartCoroutine (DelayAction (2.5f, delegate() {
					talkChoice.Play(textInfo.selectionBSelections, textInfo.selectionBSelections, ChoicedCalendarCommand);
				}));
			} else {
				showTodayEvent = false;
				TalkStart (textInfo.todayAllEventText);
				StartCoroutine (DelayAction (2f, delegate() {
					talkChoice.Play(textInfo.selectionBSelections, textInfo.selectionBSelections, ChoicedCalendarCommand);
				}));
			}
		} else {
			// The post-increment makes the <EventCount> value 1-based: the first event reads as 1.
			CalendarEventStoreData.EventData eventItem = eventList[showedEventCount++];

			ConciergeTextInfo.TextInfo.ItemInfo itemInfo = SelectTalkInfo (textInfo.todayEventTextInfo);
			string talk = itemInfo.text;

			if (talk.Contains ("<EventCount>")) {
				talk = talk.Replace("<EventCount>", showedEventCount.ToString() );
			}
			if (talk.Contains ("<EventDay>")) {
				DateTime today = DateTimeEx.Today;
				talk = talk.Replace("<EventDay>", today.Year + "年" + today.Month + "月" + today.Day + "日" );
			}
			if (talk.Contains ("<EventTime>")) {
                if (eventItem.isEndDate)
                {
                    talk = talk.Replace("<EventTime>", "終日");
                }
                else
                {
                    // Minutes are padded to two digits, so 9:05 becomes 9時05分から.
                    talk = talk.Replace("<EventTime>", eventItem.startDateTimeHour + "時" + (eventItem.startDateTimeMinute).ToString("00") + "分から");
                }
            }
			if (talk.Contains ("<EventName>")) {
				talk = talk.Replace("<EventName>", eventItem.name );
			}

			// Played with autoEnd false and an empty callback; the step to the next event comes
			// from the tap wait below, not from the talk ending.
			talkManager.Play (talk, true, delegate() {
				
			}, false, itemInfo.voiceNum, itemInfo.motionNum);

			// Taps are ignored for 1.5 seconds. A later tap stops the talk and schedules the next
			// ShowTodayEvent through a zero-second coroutine, which resumes after OnTap has
			// cleared waitTapAction, so the next WaitTap call keeps its action.
			WaitTap (1.5f, delegate() {
				StartCoroutine (DelayAction (0f, delegate() {
					ShowTodayEvent ();
				}));
			}, true);
		}
	}

    /// <summary>
    /// これからの予定を表示
    /// </summary>
    public void ShowNextEvent() {
		// theDay starts at today's midnight, and allShowedEventCount is reset only here, so the
		// event number keeps rising across the later days visited in one walk.
		if (!showNextEvent) {
			showNextEvent = true;

			showedEventCount = 0;
			allShowedEventCount = 0;
			DateTime now = DateTimeEx.Now;
			theDay = new DateTime(now.Year, now.Month, now.Day) ;
			eventList = Singleton<CalendarSystem>.Instance.GetNormalEvent (theDay);
			List<CalendarEventStoreData.EventData> repeatEvents = Singleton<CalendarSystem>.Instance.GetRepeatEvent (theDay.DayOfWeek);
            foreach (var item in repeatEvents)
            {
                // The date fields are set on the result of Clone, not on the item GetRepeatEvent
                // returned, giving each repeat event the date of the day being listed.
                CalendarEventStoreData.EventData repeatEvent = item.Clone();
                repeatEvent.year = theDay.Year;
                repeatEvent.month = theDay.Month;
                repeatEvent.day = theDay.Day;
                eventList.Add(repeatEvent);
			}

			List<CalendarEventStoreData.EventData> tempList = new List<CalendarEventStoreData.EventData> (eventList);
			// The same started-event filter as ShowTodayEvent is applied, but only to today's
			// list; events on later days are never filtered by time.
			foreach(var item in tempList){
				if (item.isEndDate) {
					continue;
				}
				if (item.startDateTimeHour < now.Hour) {
					eventList.Remove (item);
				}
				if (item.startDateTimeHour == now.Hour && item.startDateTimeMinute < now.Minute) {
					eventList.Remove (item);
				}
			}
			CalendarSystem.SortEvent (eventList);
		}

		// Once the current day's list is used up, the search moves on. An empty list here can only
		// be today's filtered list, since later days are loaded only when non-empty; so
		// noEventText is used only when nothing remains today or ahead.
		if (eventList.Count == showedEventCount) {
			if (eventList.Count == 0) {
				// Tries each of the next seven days in turn. The first day with any event becomes
				// eventList, and the recursive call, with showNextEvent still true, skips the
				// rebuild and reads its event at index 0.
				for (int i = 0; i < 7; i++) {
					theDay = theDay.AddDays (1);
					eventList = Singleton<CalendarSystem>.Instance.GetNormalEvent (theDay);
					List<CalendarEventStoreData.EventData> repeatEvents = Singleton<CalendarSystem>.Instance.GetRepeatEvent (theDay.DayOfWeek);
                    foreach (var item in repeatEvents) {
                        CalendarEventStoreData.EventData repeatEvent = item.Clone();
                        repeatEvent.year = theDay.Year;
                        repeatEvent.month = theDay.Month;
                        repeatEvent.day = theDay.Day;
                        eventList.Add(repeatEvent);
                    }
					if (eventList.Count > 0) {
						CalendarSystem.SortEvent (eventList);
						showedEventCount = 0;
						ShowNextEvent ();
						return;
					}
				}
				// After seven empty days theDay is today plus seven, so the lookup starts the day
				// after that. The date of the first returned event is then used to build that
				// day's full list.
				List<CalendarEventStoreData.EventData> eventListAfter = Singleton<CalendarSystem>.Instance.GetEventAfterTheDay (theDay.AddDays (1));
				if (eventListAfter.Count > 0) {
					CalendarEventStoreData.EventData item = eventListAfter [0];
					theDay = new DateTime (item.year, item.month, item.day);
					eventList = Singleton<CalendarSystem>.Instance.GetNormalEvent (theDay);
					List<CalendarEventStoreData.EventData> repeatEvents = Singleton<CalendarSystem>.Instance.GetRepeatEvent (theDay.DayOfWeek);
                    foreach (var repeatItem in repeatEvents) {
                        CalendarEventStoreData.EventData repeatEvent = repeatItem.Clone();
                        repeatEvent.year = theDay.Year;
                        repeatEvent.month = theDay.Month;
                        repeatEvent.day = theDay.Day;
                        eventList.Add(repeatEvent);
                    }
					CalendarSystem.SortEvent (eventList);
					showedEventCount = 0;
					ShowNextEvent ();
				} else {
					showNextEvent = false;
					TalkStart (textInfo.noEventText);
					StartCoroutine (DelayAction (2.5f, delegate() {
						talkChoice.Play(textInfo.selectionBSelections, textInfo.selectionBSelections, ChoicedCalendarCommand);
					}));
				}
			} else {
				// Same forward search as the empty-today branch; only the final line
				// (allEventText) and its 1.5 second delay differ when nothing is found ahead.
				for (int i = 0; i < 7; i++) {
					theDay = theDay.AddDays (1);
					eventList = Singleton<CalendarSystem>.Instance.GetNormalEvent (theDay);
					List<CalendarEventStoreData.EventData> repeatEvents = Singleton<CalendarSystem>.Instance.GetRepeatEvent (theDay.DayOfWeek);
                    foreach (var item in repeatEvents) {
                        CalendarEventStoreData.EventData repeatEvent = item.Clone();
                        repeatEvent.year = theDay.Year;
                        repeatEvent.month = theDay.Month;
                        repeatEvent.day = theDay.Day;
                        eventList.Add(repeatEvent);
                    }
					if (eventList.Count > 0) {
						CalendarSystem.SortEvent (eventList);
						showedEventCount = 0;
						ShowNextEvent ();
						return;
					}
				}
				List<CalendarEventStoreData.EventData> eventListAfter = Singleton<CalendarSystem>.Instance.GetEventAfterTheDay (theDay.AddDays (1));
				if (eventListAfter.Count > 0) {
					CalendarEventStoreData.EventData item = eventListAfter [0];
					theDay = new DateTime (item.year, item.month, item.day);
					eventList = Singleton<CalendarSystem>.Instance.GetNormalEvent (theDay);
					List<CalendarEventStoreData.EventData> repeatEvents = Singleton<CalendarSystem>.Instance.GetRepeatEvent (theDay.DayOfWeek);
                    foreach (var repeatItem in repeatEvents) {
                        CalendarEventStoreData.EventData repeatEvent = repeatItem.Clone();
                        repeatEvent.year = theDay.Year;
                        repeatEvent.month = theDay.Month;
                        repeatEvent.day = theDay.Day;
                        eventList.Add(repeatEvent);
                    }
                    CalendarSystem.SortEvent (eventList);
					showedEventCount = 0;
					ShowNextEvent ();
				} else {
					showNextEvent = false;
					TalkStart (textInfo.allEventText);
					StartCoroutine (DelayAction (1.5f, delegate() {
						talkChoice.Play(textInfo.selectionBSelections, textInfo.selectionBSelections, ChoicedCalendarCommand);
					}));
				}
			}
		} else {
			// allShowedEventCount counts every event read in this walk, so with two events today
			// the first of tomorrow reads as 3.
			CalendarEventStoreData.EventData eventItem = eventList[showedEventCount++];
			allShowedEventCount++;

			ConciergeTextInfo.TextInfo.ItemInfo itemInfo = SelectTalkInfo (textInfo.afterTodayEventTextInfo);
			string talk = itemInfo.text;
			if (talk.Contains ("<EventCount>")) {
				talk = talk.Replace("<EventCount>", allShowedEventCount.ToString() );
			}
			if (talk.Contains ("<EventDay>")) {
				// Unlike ShowTodayEvent, the day text comes from the event's own date fields,
				// which the repeat-event clones have set to theDay.
				talk = talk.Replace("<EventDay>", eventItem.year + "年" + eventItem.month + "月" + eventItem.day + "日" );
			}
			if (talk.Contains ("<EventTime>")) {
                if (eventItem.isEndDate)
                {
                    talk = talk.Replace("<EventTime>", "終日");
                }
                else
                {
                    talk = talk.Replace("<EventTime>", eventItem.startDateTimeHour + "時" + (eventItem.startDateTimeMinute).ToString("00") + "分から");
                }
            }
			if (talk.Contains ("<EventName>")) {
				talk = talk.Replace("<EventName>", eventItem.name );
			}

			// No tap wait here: after 2.5 seconds the next-event menu is shown, and its first
			// option calls back into this method for the next event.
			talkManager.Play (talk, true, null, false, itemInfo.voiceNum, itemInfo.motionNum);
			StartCoroutine (DelayAction (2.5f, delegate() {
                talkChoice.Play(textInfo.selectionB_BSelections, textInfo.selectionB_BSelections, ChoicedNextEventCommand);
			}));
		}
	}

    /// <summary>
    /// 指定秒数待ってアクションを実行
    /// </summary>
    /// <param name="waitTime">待ち時間</param>
    /// <param name="action">アクション</param>
    private IEnumerator DelayAction(float waitTime, System.Action action) {
		// Waits even for zero seconds, so the action always runs in a later frame than the
		// StartCoroutine call; a null action just ends the coroutine.
		yield return new WaitForSeconds(waitTime);
		if (action != null) {
			action ();
		}
	}

    /// <summary>
    /// メモの選択肢の処理
    /// </summary>
    /// <param name="command">コマンド</param>
    public void ChoicedMemoCommand(string command){
		// Index 0 loads the Memo scene after the line, index 1 asks which tab to add a memo to,
		// and index 2 returns to the initial menu.
		string[] selections = textInfo.selectionCSelections;
		if (command == selections [0]) {              //メモを開く
            suppressReaction = true;

            TalkStart(textInfo.memoSelect1TextInfo, true, 
				delegate(){
					GoScene("Memo");
				});
		} else if (command == selections [1]) {       //メモを作る
			TalkStart (textInfo.memoSelect2TextInfo);
			SaveData saveDat = SingletonMono<SaveSystem>.Instance.SaveData;
			// Copies the first four submenu labels so the shared asset arrays are not changed,
			// then fills in any tab-name placeholders from save data.
			string[] replacedSelections = new string[]{ textInfo.selectionC_BSelections[0], textInfo.selectionC_BSelections[1], textInfo.selectionC_BSelections[2], textInfo.selectionC_BSelections[3] };
			for (int i = 0; i < replacedSelections.Length; i++) {
				if (replacedSelections[i].Contains ("<Tab1Name>")) {
					replacedSelections[i] = replacedSelections[i].Replace ("<Tab1Name>", saveDat.Tab1Name);
				}
				if (replacedSelections[i].Contains ("<Tab2Name>")) {
					replacedSelections[i] = replacedSelections[i].Replace ("<Tab2Name>", saveDat.Tab2Name);
				}
				if (replacedSelections[i].Contains ("<Tab3Name>")) {
					replacedSelections[i] = replacedSelections[i].Replace ("<Tab3Name>", saveDat.Tab3Name);
				}
			}
			// Fixed commands "1" to "4" are paired with the edited labels, so this handler does
			// not depend on the tab names the user chose.
			talkChoice.Play (replacedSelections, new string[]{ "1", "2", "3", "4" }, delegate(string _command) {
                // Taps are blocked first; options 1 to 3 keep the block while leaving for the Memo
                // scene and open the add-memo UI for tabs 0 to 2 through the pushed delegate.
                suppressReaction = true;

                if (_command == "1") {
					TalkStart(textInfo.memoSelect2_1TextInfo, true, delegate() {
						GoScene("Memo");
						Singleton<ActionStoreSystem>.Instance.PushAction(AddMemoKeyString, delegate(){
							GameObject objectMemo = GameObject.Find ("Memo");
							MemoScene memoScene = objectMemo.GetComponent<MemoScene> ();
							memoScene.SetAddMemoUI (0);
						});
					});
				} else  if (_command == "2") {
					TalkStart(textInfo.memoSelect2_2TextInfo, true, delegate() {
						GoScene("Memo");
						Singleton<ActionStoreSystem>.Instance.PushAction(AddMemoKeyString, delegate(){
							GameObject objectMemo = GameObject.Find ("Memo");
							MemoScene memoScene = objectMemo.GetComponent<MemoScene> ();
							memoScene.SetAddMemoUI (1);
						});
					});
				} else if (_command == "3") {
					TalkStart(textInfo.memoSelect2_3TextInfo, true, delegate() {
						GoScene("Memo");
						Singleton<ActionStoreSystem>.Instance.PushAction(AddMemoKeyString, delegate(){
							GameObject objectMemo = GameObject.Find ("Memo");
							MemoScene memoScene = objectMemo.GetComponent<MemoScene> ();
							memoScene.SetAddMemoUI (2);
						});
					});
				} else if (_command == "4") {
                    // The cancel option lifts the tap block again and returns to the memo submenu.
                    suppressReaction = false;

                    TalkStart (textInfo.memoSelect2_4TextInfo);
					talkChoice.Play (textInfo.selectionCSelections, textInfo.selectionCSelections, ChoicedMemoCommand);
				}
			});
		}
		else if (command == selections [2]) {            //考える
			TalkStart (textInfo.memoSelect3TextInfo);
            StartupConcierge();
		}

	}

    /// <summary>
    /// 写真で聖君の選択肢の処理
    /// </summary>
    /// <param name="command">コマンド</param>
    public void ChoicedWithSeiCommand(string command){
		// Indexes 0 to 2 leave for the CameraMode, Album and Closet scenes after the line; index 3
		// stays in this scene and hands control to the video ad dialog; index 4 goes back.
		string[] selections = textInfo.selectionDSelections;
		if (command == selections [0]) {              //写真を撮る
            suppressReaction = true;

            TalkStart(textInfo.photoSelect1TextInfo, true, 
				delegate(){
					GoScene("CameraMode");
				});
		} else if (command == selections [1]) {       //フォトスポットを見に行く
            suppressReaction = true;

            TalkStart(textInfo.photoSelect2TextInfo, true, 
				delegate(){
					GoScene("Album");
				});
		} else if (command == selections [2]) {       //着せ替えをしに行く
            suppressReaction = true;

            TalkStart(textInfo.photoSelect3TextInfo, true,
				delegate(){
					GoScene("Closet");
				});
		} else if (command == selections [3]) {       //動画をみて帽子を集めよう
            suppressReaction = true;

            TalkStart(textInfo.photoSelect4TextInfo, true,
				delegate(){
					// The video option closes the concierge without the normal shutdown: walks are
					// reset, the choices are hidden and the raycast is switched off before the
					// dialog opens, while suppressReaction stays set.
					showTodayEvent = false;
					showNextEvent = false;
					talkChoice.Off ();
					rayReciever.raycastTarget = false;
					dialogUIVideoAds.OnVideoDialog ();
				});
		} else if (command == selections [4]) {       //考える
			TalkStart (textInfo.photoSelect5TextInfo);
            StartupConcierge();
		}

	}

    /// <summary>
    /// シーン変更
    /// </summary>
    /// <param name="scene">シーン名</param>
    private void GoScene(string scene) {
        // Each scene change through here raises HighTouchBonus by 1 and saves before loading, so
        // the increment is stored before the scene switch.
        SingletonMono<SaveSystem>.Instance.SaveData.UserData.HighTouchBonus++;
        SingletonMono<SaveSystem>.Instance.Save();
        SingletonMono<SceneSystem>.Instance.Load(SceneSystem.Type.SCENE, scene);
	}

    /// <summary>
    /// 会話開始
    /// </summary>
    /// <param name="targetTextInfo">ターゲットテキスト情報</param>
    /// <param name="autoEnd">自動終了するかどうか</param>
    /// <param name="callback">終了時のコールバック</param>
    private void TalkStart(ConciergeTextInfo.TextInfo targetTextInfo, bool autoEnd = false, Action callback = null) {
		// When no entry fits the current relation level and personality, nothing is played and the
		// callback never runs.
		ConciergeTextInfo.TextInfo.ItemInfo itemInfo = SelectTalkInfo (targetTextInfo);
		if (itemInfo == null) {
			return;
		}
		
		talkManager.Play (itemInfo.text, true, delegate(){
			// The callback runs only while the concierge is still active, so a shutdown or pause
			// before the talk finishes drops pending actions such as scene loads.
			if ( rayReciever.raycastTarget && callback != null) {
				callback();
			}
		}, autoEnd, itemInfo.voiceNum, itemInfo.motionNum);
	}

    /// <summary>
    /// 対象となる会話情報を選ぶ
    /// </summary>
    /// <param name="targetTextInfo">ターゲットテキスト情報</param>
    /// <returns>会話情報</returns>
    private ConciergeTextInfo.TextInfo.ItemInfo SelectTalkInfo(ConciergeTextInfo.TextInfo targetTextInfo){
		// Filtering uses the saved relation level and personality; a personality of -1 on an entry
		// matches any personality.
		SaveData saveData = SingletonMono<SaveSystem>.Instance.SaveData;
		
		List<ConciergeTextInfo.TextInfo.ItemInfo> validItemInfo = new List<ConciergeTextInfo.TextInfo.ItemInfo>();
		int maxLevel = -1;
		foreach (var item in targetTextInfo.itemInfo) {
			if (saveData.CharacterData.NowRelationLevel >= item.relationLevel) {
				if (saveData.CharacterData.Personality == item.personality || item.personality == -1) {
					validItemInfo.Add (item);
					maxLevel = Math.Max (maxLevel, item.relationLevel);
				}
			}
		}

		// Only entries at the highest qualifying level are kept: at level 3 with entries at levels
		// 1, 2, 2 and 5, the two level-2 entries remain.
		List<ConciergeTextInfo.TextInfo.ItemInfo> temp = new List<ConciergeTextInfo.TextInfo.ItemInfo> (validItemInfo);
		foreach(var item in temp){
			if(item.relationLevel != maxLevel){
				validItemInfo.Remove (item);
			}
		}
        if (validItemInfo.Count == 0)
        {
            return null;
        }

		// Random.Range with int arguments excludes the upper bound, so each remaining entry has an
		// equal chance, e.g. index 0 or 1 for two entries.
		int talkNum = UnityEngine.Random.Range (0, validItemInfo.Count);

		return (validItemInfo [talkNum]);
	}

    #endregion
}
