/*
 * Runs the character's sleep state: Start either asks the once-a-day rating question and shows a
 * pre-sleep tip before sleeping, or, when the alarm is snoozing, goes to sleep at once. While
 * asleep, Update compares the gravity vector with the screen axis to darken or restore the
 * display, and switches the animator between the sleep pose and Normal depending on whether the
 * next alarm time has passed. Taps and flicks open wake-up choices; isDialog pauses those
 * per-frame updates until a choice resolves, and each choice either resumes sleep or moves the
 * scene to Wait or WakeUp. Optional sleep BGM is stopped by a polling coroutine after its
 * configured hours, on resume once its end time has passed, or forcibly in End. End clears
 * isExecute and isPlaying so that talk and tip callbacks arriving after the state has exited do
 * nothing.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 睡眠状態
/// </summary>
public class CharaStateSleep : CharaStateBase
{
    /// <summary>
    /// 画面オフになる角度
    /// </summary>
    private const float DisplayOffDegree = 50f;

    /// <summary>
    /// 1日評価したときのボーナス値
    /// </summary>
    private const int AddBonusGood = 20;
    
    /// <summary>
    /// 1日評価しなかったときのボーナス値
    /// </summary>
    private const int AddBonusBad = 10;

    /// <summary>
    /// 表示領域外になるベクトルの値
    /// </summary>
    private float displayOffDot = Mathf.Cos(Mathf.Deg2Rad * DisplayOffDegree);

    /// <summary>
    /// 据え置きチェック表示までに起きているといけない時間
    /// </summary>
    private const int BeforeHour = 2;

    /// <summary>
    /// 起きる選択肢
    /// </summary>
    private readonly string[] SituationSelect = { "お話したい", "やっぱり寝る", "起床する" };
    /// <summary>
    /// The values returned by the choice UI for the three options above; PlayAwakeChoice compares
    /// the returned string against these by index.
    /// </summary>
    private readonly string[] SituationSelectValue = { "0", "1", "2" };

    // アラーム有りの場合の起きる選択肢
    private readonly string[] SituationSelectAwake = { "もう起きる", "設定時間まで寝る" };
    /// <summary>
    /// Values for the two wake-window options; the callback in PlayAwakeChoice compares against
    /// SituationSelectValue entries, which hold the same first two strings.
    /// </summary>
    private readonly string[] SituationSelectAwakeValue = { "0", "1" };

    /// <summary>
    /// 寝始めた時刻
    /// </summary>
    private System.DateTime startTime = System.DateTime.MinValue;

    /// <summary>
    /// 寝てるかどうか
    /// </summary>
    private bool isSleep;

    /// <summary>
    /// ダイアログが表示されているかどうか
    /// </summary>
    private bool isDialog;

    /// <summary>
    /// 状態を実行中かどうか
    /// </summary>
    private bool isExecute;

    /// <summary>
    /// 睡眠BGM再生中かどうか
    /// </summary>
    private bool isSleepBgm;

    /// <summary>
    /// 睡眠BGM終了時刻
    /// </summary>
    private System.DateTime sleepBgmEndTime;

    /// <summary>
    /// 再生中かどうか
    /// </summary>
    private bool isPlaying;
    
    /// <summary>
    /// ジャイロマネージャー
    /// </summary>
    private GyroManager gyroManager;

    /// <summary>
    /// 視線を向けるかどうか
    /// </summary>
    public override bool IsLookAt { get { return false; } }
    
    /// <summary>
    /// コンストラクタ
    /// </summary>
    /// <param name="state"></param>
    /// <param name="stateData"></param>
    public CharaStateSleep(Character.State state,CharacterStateData stateData) : base(state, stateData)
    {
        // Fetched once here; Update dereferences it every frame while asleep, so the scene object
        // must carry a GyroManager.
        this.gyroManager = StateData.Scene.GetComponent<GyroManager>();
    }

    /// <summary>
    /// スタート
    /// </summary>
    public override void Start()
    {
        // 一応スリープさせてないようにしておく
        DeviceSystem.SetSleep(false);

        // Cleared in End; OntapToAwakeExecute checks it so a tip closed after exit plays no talk.
        isPlaying = true;

        // ダイアログを表示していない状態
        isDialog = false;

        // 最初は実行中に
        isExecute = true;

        // まだ寝ていない状態にしておく
        isSleep = false;

        // アラームによるスヌーズ状態ではない場合
        if (StateData.Alarm.IsSnooz == false)
        {
            // はじめに一日評価の確認

            // ユーザーデータ
            UserData userData = SingletonMono<SaveSystem>.Instance.SaveData.UserData;

            // 24時間未経過かどうか
            bool check = DateTimeEx.Now - userData.SleepBonusTime < System.TimeSpan.FromDays(1.0d);

            // 未確認の場合だけ選択肢を出す
            if (check == false)
            {
                // ShowTips is passed as the talk's callback, so the pre-sleep tip follows the
                // rating prompt.
                StateData.TalkManager.Play(
                    CharaInfo.Talk.Identifier.SetAlarm, 0,
                    true, ShowTips, true); 
                
                // 選択肢
                StateData.TalkChoice.AddCallback((int v) =>
                {
                    // 0なら報酬付与
                    if (v == 0 || v == 1)
                    {
                        Debug.Log("一日評価設定");
                        // Choice 0 adds 20 and choice 1 adds 10; any other value changes nothing
                        // and leaves SleepBonusTime untouched, so the question is asked again next
                        // time.
                        userData.HighTouchBonus += (v == 0 ? AddBonusGood : AddBonusBad);

                        // 時刻更新
                        userData.SleepBonusTime = DateTimeEx.Now;
                        // Saved immediately so the 24-hour check survives an app restart.
                        SingletonMono<SaveSystem>.Instance.Save();
                    }
                });
            }
            // すでに選択肢押されている場合は即時Tips表示
            else
            {
                Debug.Log("既に一日評価済み" + userData.SleepBonusTime);
                // When the rating was already given within the last day, the tip is shown directly
                // with no prompt.
                ShowTips();
            }

            // タップを受け取れるように
            StateData.SleepToAwakeRaycaster.raycastTarget = true;

            // 寝始めた時刻を保持
            this.startTime = DateTimeEx.Now;
        }
        else
        {
            // すぐに寝始める
            StartSleep();
            // StartSleep has already set the pose through UpdateChara; this forces Normal, so a
            // snoozing character starts out awake without the night background or BGM.
            SetAnimatorState(Character.State.Normal);
            StateData.TalkManager.Play(CharaInfo.Talk.Identifier.SetAlarm, 2, true, null, false);
        }
        // Enabled on both paths because Update reads gravity as soon as isSleep is set.
        Input.gyro.enabled = true;
    }

    // 寝る前のヒント表示
    private void ShowTips()
    {
        // End clears isExecute, so a talk callback that fires after the state exits does not open
        // the tip.
        if (isExecute)
        {
            StateData.Tips.Initialize(OnTipsClose, null);
            StateData.Tips.Show(HomeTips.Tag.BeforeSleep);
        }
    }

    /// <summary>
    /// ヒントが閉じられた
    /// </summary>
    /// <param name="no"></param>
    private void OnTipsClose(int no)
    {
        // Same exit guard as ShowTips; without it the sleep talk and StartSleep could run after
        // End.
        if (isExecute)
        {
            StateData.TalkManager.Play(CharaInfo.Talk.Identifier.SetAlarm, 1, true, () => 
            {
                StartSleep();
            }, true);
        }
    }

    /// <summary>
    /// 毎フレーム呼ばれる
    /// </summary>
    public override void Update()
    {
        // Nothing is done until StartSleep sets isSleep, that is, until the tip and talk have
        // finished.
        base.Update();

        // 寝ている
        if (isSleep)
        {
            // 重力ベクトルと画面法線の内積
            float dot = Vector3.Dot(gyroManager.GetGravity(), new Vector3(0f, 0f, 1f));

            // 一定角度以内なら画面オフ
            if (dot >= displayOffDot && !isDialog)
            {
                // 暗転処理
                if (SingletonMono<ProcessModeSystem>.Instance.NowMode != ProcessModeSystem.Mode.NoDisplay)
                {
                    // Input is disabled only on entering NoDisplay; the mode check keeps this from
                    // repeating every frame. With DisplayOffDegree 50, displayOffDot is cos 50° ≈
                    // 0.643, so a dot of 0.7 darkens the screen while 0.5 restores it.
                    InputSystem.SetEnable(false);
                    SingletonMono<ProcessModeSystem>.Instance.ChangeMode(ProcessModeSystem.Mode.NoDisplay);
                }
            }
            else
            {
                // ほかのモードなら解除
                if (SingletonMono<ProcessModeSystem>.Instance.NowMode == ProcessModeSystem.Mode.NoDisplay)
                {
                    // Restores input before returning to the mode chosen in options.
                    InputSystem.SetEnable(true);

                    // 暗転前のモードに戻す
                    SingletonMono<ProcessModeSystem>.Instance.ChangeModeFromOption();
                }
            }

            // While a wake-up dialog is open the pose is not recomputed, so the Normal pose set by
            // PlayAwakeChoice stays.
            if (!isDialog)
            {
                UpdateChara();
            }
        }
    }

    /// <summary>
    /// キャラ更新
    /// </summary>
    private void UpdateChara()
    {
        // アラーム設定取得
        AlarmSettings settings = SingletonMono<SaveSystem>.Instance.SaveData.AlarmSettings;

        // 現在時刻と次のアラーム時刻
        System.DateTime nowTime = DateTimeEx.Now;
        // A negative minute difference means the alarm time is already past; the Normal pose is
        // used only if the alarm is also on for that weekday.
        System.DateTime alarmTime = AlarmSystem.GetNextAlarmTimeExe(DateTimeEx.Now, false);

        // 今の時間がアラーム設定時刻を過ぎていたら
        if ((alarmTime - nowTime).TotalMinutes < 0 && settings.IsAlarmOn(alarmTime.DayOfWeek))
        {
            // アラーム時刻になったのでキャラを起こす
            SetAnimatorState(Character.State.Normal);
        }
        else
        {
            // Otherwise the state's own animator value is restored, which also undoes a Normal
            // pose left by a dialog.
            SetAnimatorState(this.State);
        }
    }

    /// <summary>
    /// 終わり
    /// </summary>
    public override void End()
    {
        // Teardown order: input, device sleep, the stored sleep start time, tap target, display
        // mode and background are restored before talk and BGM are stopped.
        isPlaying = false;
        base.End();

        // 入力を有効に
        InputSystem.SetEnable(true);

        // スリープ解除
        DeviceSystem.SetSleep(true);

        // 寝始めた時刻を保存しておく
        StateData.SleepTime = this.startTime;

        // タッチを受け付けないように
        StateData.SleepToAwakeRaycaster.raycastTarget = false;

        // バックライト戻す
        SingletonMono<ProcessModeSystem>.Instance.ChangeModeFromOption();

        // バックグラウンド変更
        StateData.Bg.ChangeNight(false);

        // フラグ
        isExecute = false;

        // 会話と選択肢を止める
        TalkManager talkManager = StateData.TalkManager;
        if (talkManager.IsTalk)
        {
            talkManager.Stop();
        }
        if (StateData.TalkChoice.IsOn)
        {
            StateData.TalkChoice.Off();
        }
        // force stops the BGM even before its end time and clears isSleepBgm, which makes the
        // coroutine break at its next check.
        StopSleepBgm(true);
    }

    /// <summary>
    /// 寝始める
    /// </summary>
    private void StartSleep()
    {
        // Guards against StartSleep being reached through a talk callback after End.
        if (isExecute)
        {
            // 寝始める
            this.isSleep = true;
            // Sets the pose right away instead of waiting for the next Update frame.
            UpdateChara();

            // 夜モードに
            if (StateData.Alarm.IsSnooz == false)
            {
                StateData.Bg.ChangeNight(true);

                AlarmSettings settings = SingletonMono<SaveSystem>.Instance.SaveData.AlarmSettings;
                // A BGM time of zero or less disables the sleep BGM even when the flag is on.
                if (settings.SleepBGM && settings.SleepBGMTime > 0)
                {
                    // BGM設定を再生
                    OptionData option = SingletonMono<SaveSystem>.Instance.SaveData.OptionData;
                    SingletonMono<SoundSystem>.Instance.PlayBgm(SoundInfo.BgmTag.Tag.Good_night_see_you_tomorrow, option.BGMVolume);

                    // Stored so StopSleepBgm can tell on resume whether the playing time has run
                    // out.
                    this.sleepBgmEndTime = DateTimeEx.Now.AddHours(settings.SleepBGMTime);
                    
                    // 停止までの秒数
                    float calTime = settings.SleepBGMTime * 60 * 60;
                    // Example: SleepBGMTime 2 gives calTime 7200 seconds; with a 60-second fade
                    // the coroutine waits until about 7140 seconds have passed, then fades out.
                    float calFadeTime = 60f;
                    Debug.Log(settings.SleepBGMTime + "時間後に停止" + sleepBgmEndTime + " " + calTime + "秒後");
                    StateData.StartCoroutine(StopSleepBgmEnumerator(calTime, calFadeTime));
                }
            }
        }
    }

    /// <summary>
    /// 睡眠BGM停止コルーチン
    /// </summary>
    private System.Collections.IEnumerator StopSleepBgmEnumerator(float offTime, float offFadeTime)
    {
        // Set here and cleared by either stop path, so only one of them issues StopBgm.
        isSleepBgm = true;
        System.DateTime startTime = DateTimeEx.Now;

        double elapsed = 0;
        // elapsed is measured before each 10-second wait, so the fade can start somewhat after
        // offTime minus offFadeTime.
        while (elapsed < offTime - offFadeTime)
        {
            // Wall-clock time is used, so time spent with the app paused still counts.
            elapsed = (DateTimeEx.Now - startTime).TotalSeconds;

            if (!isSleepBgm)
            {
                break;
            }

            yield return new WaitForSeconds(10f);   // 10秒おきに確認
        }

        // フェードアウト開始
        if (isSleepBgm)
        {
            Debug.Log("睡眠BGM停止: " + elapsed + "秒");
            // The fade length equals offFadeTime, which places the end of the fade near offTime.
            SingletonMono<SoundSystem>.Instance.StopBgm(SoundInfo.BgmTag.Tag.Good_night_see_you_tomorrow, offFadeTime);
            isSleepBgm = false;
        }
    }

    /// <summary>
    /// 起きるステートへタップで遷移させる
    /// </summary>
    public void OntapToAwake()
    {
        if (isSleep)
        {
            // Reads the animator's current value, which UpdateChara may have set to Normal or to
            // the sleep state.
            int state = StateData.Animator.GetInteger("State");

            if (state == (int)Character.State.Sei)
            {
                // In the Sei pose a tip is shown first; closing it plays an awake line that clears
                // isDialog.
                isDialog = true;
                StateData.Tips.Initialize(OntapToAwakeExecute, null);
                StateData.Tips.Show(HomeTips.Tag.SeiAwake);
            }
            else
            {
                // Taps outside the Sei pose always use the wake-window choices, whatever the time.
                PlayAwakeChoice(true);
            }
        }
    }

    /// <summary>
    /// 起きるステートへタップで遷移させる
    /// </summary>
    /// <param name="no">選択された番号</param>
    private void OntapToAwakeExecute(int no)
    {
        if (isPlaying)
        {
            // The line plays only while the state is active; its callback reopens per-frame
            // updates.
            StateData.TalkManager.Play(
                CharaInfo.Talk.Identifier.Awake, 0,
                false, () =>
                {
                    isDialog = false;
                }, true); 
        }
    }

    /// <summary>
    /// 起きるステートへフリックで遷移させる
    /// </summary>
    public void OnFlickToAwake()
    {
        // Flicks are ignored while snoozing or before sleep has begun.
        if (isSleep && StateData.Alarm.IsSnooz == false)   // アラーム中は何もしない
        {
            System.DateTime nowTime = DateTimeEx.Now;
            System.DateTime alarmTime = AlarmSystem.GetNextAlarmTimeExe(nowTime, false);

            // アラーム時刻の指定時間前
            System.DateTime sameDayAlarmTime = alarmTime.AddHours(-BeforeHour);

            // 起床時間帯かどうか
            bool isAwake = (nowTime >= sameDayAlarmTime);

            // Example with BeforeHour 2 and an alarm at 7:00: at 5:30 the window (from 5:00) is
            // open and the wake-window choices appear; at 4:00 the talk-or-sleep choices appear.
            PlayAwakeChoice(isAwake);
        }
    }

    /// <summary>
    /// Opens a choice dialog; isDialog stays true until a branch clears it, which keeps UpdateChara
    /// from overriding the Normal pose.
    /// </summary>
    private void PlayAwakeChoice(bool isAwake)
    {
        // ダイアログ表示中に
        this.isDialog = true;

        // ステート変更
        SetAnimatorState(Character.State.Normal);

        // 起床時間帯より前
        if (isAwake == false)
        {
            StateData.TalkManager.Play(CharaInfo.Talk.Identifier.Awake, 1, false, null, false);

            // 選択肢
            StateData.TalkChoice.Play(SituationSelect, SituationSelectValue,
            (string v) =>
            {
                // おはなし
                if (v == SituationSelectValue[0])
                {
                    isDialog = false;
                    StateData.TalkManager.Stop();
                    // Talking leaves the sleep state, so End runs and restores input, display and
                    // background.
                    StateData.Scene.ChangeState(GameScene.State.Wait);
                }
                // 寝直す
                else if (v == SituationSelectValue[1])
                {
                    StateData.TalkManager.Play(
                        CharaInfo.Talk.Identifier.Awake, 3, false, () =>
                        {
                            // ダイアログを閉じた
                            isDialog = false;
                            // After the back-to-sleep line closes, the pose is recomputed from the
                            // alarm time.
                            UpdateChara();
                        }, true); 
                }
                // 起床
                else if (v == SituationSelectValue[2])
                {
                    // Waking records the next alarm as the last one and resets the alarm system
                    // before moving to WakeUp.
                    isDialog = false;
                    StateData.TalkManager.Stop();

                    // 次のアラームを明日の朝に設定して
                    SingletonMono<AlarmSystem>.Instance.SetLastAlarm(AlarmSystem.GetNextAlarmTimeExe(DateTimeEx.Now, false));

                    // AlarmSystemを終了させる
                    SingletonMono<AlarmSystem>.Instance.Reset(true);

                    // 起床ステートへ
                    StateData.Scene.ChangeState(GameScene.State.WakeUp);
                }
            }, true, false);
        }
        // 起床時間帯
        else
        {
            StateData.TalkManager.Play(CharaInfo.Talk.Identifier.Awake, 2, false, null, false);

            // 選択肢
            StateData.TalkChoice.Play(SituationSelectAwake, SituationSelectAwakeValue,
            (string v) =>
            {
                StateData.TalkManager.Stop();

                // もう起きる
                if (v == SituationSelectValue[0])
                {
                    // The choice "0" means wake now and follows the same alarm reset and WakeUp
                    // path as the wake choice above.
                    isDialog = false;
                    StateData.TalkManager.Stop();

                    // 次のアラームを明日の朝に設定して
                    SingletonMono<AlarmSystem>.Instance.SetLastAlarm(AlarmSystem.GetNextAlarmTimeExe(DateTimeEx.Now, false));

                    // AlarmSystemを終了させる
                    SingletonMono<AlarmSystem>.Instance.Reset(true);

                    StateData.Scene.ChangeState(GameScene.State.WakeUp);

                }
                // 設定時間まで寝る
                else if (v == SituationSelectValue[1])
                {
                    // Sleeping until the set time plays a line, then restores updates and the pose
                    // as in the back-to-sleep branch.
                    StateData.TalkManager.Play(CharaInfo.Talk.Identifier.Awake, 4, false, () =>
                    {
                        // ダイアログを閉じた
                        isDialog = false;
                        UpdateChara();
                    }, true);
                }
            }, true, false);
        }
    }

    /// <summary>
    /// アプリケーションが中断したときに呼び出されます。
    /// </summary>
    /// <param name="pause"></param>
    public void OnApplicationPause(bool pause)
    {
        // Only on resume: the BGM is stopped if its end time passed while the coroutine was still
        // waiting.
        if (pause == false)
        {
            // BGM停止
            StopSleepBgm(false);
        }
    }

    /// <summary>
    /// 睡眠BGMを止める
    /// </summary>
    private void StopSleepBgm(bool force)
    {
        if (this.isSleepBgm)
        {
            // Example: with an end time of 3:00, a resume at 3:05 stops the BGM and a resume at
            // 2:50 leaves it playing.
            if(force || DateTimeEx.Now > this.sleepBgmEndTime)
            {
                if (force == false)
                {
                    Debug.Log("何故か鳴っている睡眠BGM停止:" + sleepBgmEndTime);
                }
                
                // Uses a 1-second fade, short compared with the coroutine's 60 seconds.
                SingletonMono<SoundSystem>.Instance.StopBgm(SoundInfo.BgmTag.Tag.Good_night_see_you_tomorrow, 1f);
                isSleepBgm = false;
            }
        }
    }

}
