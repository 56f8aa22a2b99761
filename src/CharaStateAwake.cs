/*
 * Character state for waking up, run as a small machine of phases. Talk plays a morning greeting
 * chosen by hour and by how late the user is. HighTouch turns on both hand hit areas and waits
 * until both are held at once. Bonus rolls and shows a reward if the high touch is still eligible,
 * ScheduleTalk reports today's calendar events, and End switches the scene to Wait. Each phase
 * moves on by setting fsm.NextState from a talk, effect or dialog callback, while Update only
 * drives the machine.
 */
using Live2D.Cubism.Core;
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 起床の状態
/// </summary>
public class CharaStateAwake : CharaStateBase
{
    #region 定数
    /// <summary>
    /// 時間帯の区切り
    /// </summary>
    private readonly int[] TimeTable = { 4, 11, 17, 23 };
    /// <summary>
    /// 聞き流す
    /// </summary>
    private readonly string[] SituationSelect = { "いってきます" };
    private readonly string[] SituationSelectValue = { "0" };
    /// <summary>
    /// スケジュール確認
    /// </summary>
    private readonly string[] ScheduleSelect = { "確認する", "あとで" };
    /// <summary>
    /// Values returned by TalkChoice for ScheduleSelect, matched by position; "0" means confirm.
    /// </summary>
    private readonly string[] ScheduleSelectValue = { "0", "1" };
    /// <summary>
    /// 報酬受取
    /// </summary>
    private readonly string[] HTBonusButtons = { "そのまま獲得", "動画視聴して倍にする" };
    /// <summary>
    /// Percentage roll range for coin and sync in BonusInit, so each reward spans 95% to 125% of
    /// its base before its own factor.
    /// </summary>
    private const int BonusRandMin = 95;
    private const int BonusRandMax = 125;     // 上限は含まれないので使用時に+1

    public const string AdsMulText = "動画視聴を行なったため\n倍の報酬を獲得しました。";
    private const string HTBonusTitle = "ハイタッチボーナス";
    private const string HTBonusSubTitle = "動画を視聴することで\n倍の報酬を獲得できます。";
    private const string HTBonusNoAds = "報酬を獲得しました。";
    private const string HTBonusAds = AdsMulText;
    private const string HTBonusButton = "OK";

    /// <summary>
    /// エフェクトが出るまでの時間
    /// </summary>
    private const float HTDelayTime = 1.0f;

    #endregion

    /// <summary>
    /// Current press state of each hand hit area; a release sets it back to false, so both must be
    /// held at the same moment.
    /// </summary>
    private bool isHandL;
    private bool isHandR;
    private Fsm<Fase> fsm;
    private ItemResult bonusResult;
    /// <summary>
    /// Alarm time tied to this wake: checked by Alarm.CanHighTouch and saved as HighTouchBonusTime
    /// once the bonus is collected.
    /// </summary>
    private DateTime highTouchTime;
    private bool isInnerTime;
    /// <summary>
    /// Number of today's events found in ScheduleTalkInit; decides whether the extra-events talk
    /// and choice appear.
    /// </summary>
    private int lastScheduleTalkCount;
    private enum Fase
    {
        Talk,
        HighTouch,
        Bonus,
        ScheduleTalk,
        End,
    }

    #region ステート実装
    /// <summary>
    /// 起床の状態
    /// </summary>
    /// <param name="state">ステート</param>
    /// <param name="stateData">ステートデータ</param>
    public CharaStateAwake(Character.State state, CharacterStateData stateData) : base(state, stateData)
    {
    }
    /// <summary>
    /// プレイヤを見る
    /// </summary>
    public override bool IsLookAt
    {
        get { return false; }
    }

    /// <summary>
    /// 開始
    /// </summary>
    public override void Start()
    {
        base.Start();
        // 判定リセット
        lastScheduleTalkCount = 0;
        // True only when a sleep time is recorded and fewer than two hours have passed since it;
        // MinValue means none recorded and counts as false.
        isInnerTime = StateData.SleepTime == DateTime.MinValue ? false : (DateTimeEx.Now - StateData.SleepTime).TotalHours < 2.0;
        isHandL = false;
        isHandR = false;
        // レイキャストオフ
        StateData.HandLRaycaster.raycastTarget = false;
        StateData.HandRRaycaster.raycastTarget = false;
        StateData.ForeRaycaster.raycastTarget = false;

        // FSMセットアップ
        fsm = new Fsm<Fase>();
        fsm.Add(Fase.Talk, new FsmFuncData(TalkInit, null, TalkEnd));
        fsm.Add(Fase.HighTouch, new FsmFuncData(HightTouchInit, HightTouchUpdate, HightTouchEnd));
        fsm.Add(Fase.Bonus, new FsmFuncData(BonusInit, null, BonusEnd));
        fsm.Add(Fase.ScheduleTalk, new FsmFuncData(ScheduleTalkInit, null, null));
        fsm.Add(Fase.End, new FsmFuncData(EndInit, null, null));

        // Ids in the ordinary alarm range use that alarm's time; negative or situation ids fall to
        // the next alarm after now.
        if (0 <= StateData.Alarm.LastAlarmId && StateData.Alarm.LastAlarmId < AlarmSettings.StartSituationId)
        {
            highTouchTime = AlarmSystem.GetBeforeAlarmTime(StateData.Alarm.LastAlarmId);
        }
        else
        {
            //プレイヤが起床した場合
            highTouchTime = AlarmSystem.GetNextAlarmTime(DateTimeEx.Now, false);
        }

        fsm.NextState = Fase.Talk;
    }

    

    /// <summary>
    /// 更新
    /// </summary>
    public override void Update()
    {
        base.Update();
        fsm.Update();
    }
    
    /// <summary>
    /// 終了
    /// </summary>
    public override void End()
    {
        base.End();
        fsm.Fin();
        // Cleared on every exit, so the high-touch-only greeting applies to a single run.
        StateData.Alarm.IsOnlyHT = false;
        TalkManager mgr = StateData.TalkManager;
        if (mgr.IsTalk)
        {
            mgr.Stop();
        }
    }


    #region 起床タイプ分け
    /// <summary>
    /// 起き
    /// </summary>
    private void TalkInit()
    {
        SetAnimatorState(Character.State.Normal);
        DateTime beforeAlarmTime = AlarmSystem.GetBeforeAlarmTime(StateData.Alarm.LastAlarmId);
        CharaInfo.Talk.Identifier identifier = CharaInfo.Talk.Identifier.Morning;
        int identification = 0;
        DateTime now = DateTimeEx.Now;
        int index = 0;
        for (int i = 0, max = TimeTable.Length; i < max; i++)
        {
            if (now.Hour <= TimeTable[i])
            {
                index = i;
                break;
            }
        }
        // Priority order: IsOnlyHT gives Morning by hour, then sleeping under two hours gives
        // Morning variant 4, then waking within 15 minutes of the alarm gives Morning by hour,
        // else MorningLate by hour. At 10:20 with a 10:00 alarm and no flags, index is 1 and 20
        // minutes have passed, so MorningLate 1 plays.
        if (StateData.Alarm.IsOnlyHT)
        {
            //HTが残っている場合
            identifier = CharaInfo.Talk.Identifier.Morning;
            identification = index;
        }
        else if (isInnerTime)
        {
            identifier = CharaInfo.Talk.Identifier.Morning;
            identification = 4;
        }
        else if ((DateTimeEx.Now - beforeAlarmTime).TotalMinutes < 15)
        {
            identifier = CharaInfo.Talk.Identifier.Morning;
            identification = index;
        }
        else
        {
            identifier = CharaInfo.Talk.Identifier.MorningLate;
            identification = index;
        }

        //状態
        StateData.TalkManager.Play(
            identifier,
            identification,
            true,
            TalkEnd, true
        );
    }
    private void TalkEnd()
    {
        SetAnimatorState(Character.State.Awake);
        fsm.NextState = Fase.HighTouch;
    }
    #endregion

    #region ハイタッチ
    /// <summary>
    /// ハイタッチ
    /// </summary>
    private void HightTouchInit()
    {
        StateData.HandLRaycaster.raycastTarget = true;
        StateData.HandRRaycaster.raycastTarget = true;
        StateData.TouchEmphasis.gameObject.SetActive(true);
        foreach (var tap in StateData.TapRemindEffect)
        {
            tap.gameObject.SetActive(true);
        }
        // Places the reminder effects on the hands at once; HightTouchUpdate repeats this on each
        // update as the hands move.
        UpdateTapRemindPosition();
    }
    private void HightTouchUpdate()
    {
        UpdateTapRemindPosition();
    }
    private void HightTouchEnd()
    {
        StateData.HandLRaycaster.raycastTarget = false;
        StateData.HandRRaycaster.raycastTarget = false;
        StateData.TouchEmphasis.gameObject.SetActive(false);
        foreach (var tap in StateData.TapRemindEffect)
        {
            tap.Stop();
            tap.Clear();
            tap.gameObject.SetActive(false);
        }
    }
    #endregion

    #region 画面へのタップ操作
    public void OnHandLTap(bool isTapDown)
    {
        isHandL = isTapDown;
        CheckHighTouch();
    }

    public void OnHandRTap(bool isTapDown)
    {
        isHandR = isTapDown;
        CheckHighTouch();
    }

    /// <summary>
    /// Runs on every press and release of either hand; only the moment both flags are true triggers
    /// the high touch.
    /// </summary>
    private void CheckHighTouch()
    {
        if (isHandL && isHandR)
        {
            OnHighTouch();
            // Moves the burst effects, just activated in OnHighTouch, to the current hand
            // positions.
            UpdateTapPosition();
        }
    }
    /// <summary>
    /// ハイタッチボーナスか判定
    /// </summary>
    private void OnHighTouch()
    {
        foreach (var tap in StateData.TapEffect)
        {
            tap.gameObject.SetActive(true);
        }
        // Called directly so the hit areas and reminders close as soon as the high touch lands.
        HightTouchEnd();
        StateData.HighTouchSe.Play();


        SetAnimatorState(Character.State.Normal);
        // ハイタッチボーナスを受け取れるか判定
        if (Alarm.CanHighTouch(highTouchTime))
        {
            fsm.NextState = Fase.Bonus;
            // 一日の評価リセット
            Debug.Log(HTBonusTitle);
            Debug.Log("一日評価初期化");
            UserData userData = SaveSystem.Instance.SaveData.UserData;
            userData.SleepBonusTime = default(DateTime);
        }
        else
        {
            fsm.NextState = Fase.ScheduleTalk;
            Debug.Log("ハイタッチボーナス済み");
        }
    }
    #endregion

    /// <summary>
    /// 報酬獲得する
    /// </summary>
    private void BonusInit()
    {
        if (StateData.Result.IsShow)
        {
            return;     // 表示中は表示しない
        }
        // The chosen row is the last HtBonus entry whose point threshold the user's HighTouchBonus
        // reaches; the loop stops at the first higher threshold, so rows must ascend by point.
        int point = SaveSystem.Instance.SaveData.UserData.HighTouchBonus;
        List<HTBonusInfo.Bonus.BonusParam> beasParams = StateData.Parser.HtBonus;
        HTBonusInfo.Bonus.BonusParam param = null;
        foreach (var beasParam in beasParams)
        {
            if (point >= beasParam.point)
            {
                param = beasParam;
            }
            else
            {
                break;
            }
        }
        // Base is the user's points with a floor of 10, times a 95 to 125 roll, then 33% for coin
        // or 16% for sync with integer division. With 200 points and a roll of 100, coin is
        // 200*100*33/100 = 6600 and sync is 200*100*16/100 = 3200.
        int getCoin = param.coin ? Mathf.Max(10, point) * UnityEngine.Random.Range(BonusRandMin, BonusRandMax + 1) * 33 / 100 : 0;
        int getSync = param.sync ? Mathf.Max(10, point) * UnityEngine.Random.Range(BonusRandMin, BonusRandMax + 1) * 16 / 100 : 0;
        int getTicket = param.ticket;
        // 報酬を獲得させる
        Dictionary<ItemInfo.Item.ID, ItemResult.ResultValue> dic = new Dictionary<ItemInfo.Item.ID, ItemResult.ResultValue>();
        // Each lottery draw and each fixed item adds one to that item's count in dic, keeping
        // LastValue equal to Value.
        for (int i = 0; i < param.lottery; i++)
        {
            var id = LotteryItem();
            if (!dic.ContainsKey(id))
            {
                dic.Add(id, new ItemResult.ResultValue(0));
            }
            var rValue = dic[id];
            rValue.Value++;
            rValue.LastValue = rValue.Value;
        }
        for (int i = 0, max = param.item.Length; i < max; i++)
        {
            var id = param.item[i];
            if (!dic.ContainsKey(id))
            {
                dic.Add(id, new ItemResult.ResultValue(0));
            }
            var rValue = dic[id];
            rValue.Value++;
            rValue.LastValue = rValue.Value;
        }

        // エフェクトが出るまでの時間を待つ
        ObjectUtil.CallMethodDelay(StateData, HTDelayTime,
            () =>
            {
                bonusResult = new ItemResult(HTBonusSubTitle, getCoin, 0, getTicket, getSync, dic);
                StateData.Result.Show(bonusResult, HTBonusTitle, HTBonusButtons, OnBonusSelect);
            }
        );
    }
    /// <summary>
    /// 報酬獲得終了
    /// </summary>
    private void BonusEnd()
    {
        StateData.Result.Disable();
    }
    /// <summary>
    /// 報酬獲得するアイテムを抽選して返す
    /// </summary>
    /// <returns></returns>
    private ItemInfo.Item.ID LotteryItem()
    {
        var lotteryParams = StateData.Parser.HtLottery;
        // パーセントの最大値
        int percentMax = 0;
        foreach (var param in lotteryParams)
        {
            percentMax += param.percent;
        }
        // Weighted draw: rand runs from 1 to the percent total, and the first item whose running
        // sum reaches it wins. With percents 50, 30 and 20, rand 60 passes 50 and reaches 80,
        // giving the second item.
        int rand = UnityEngine.Random.Range(1, percentMax + 1);     // 上限を含むので+1
        int per = 0;
        foreach (var param in lotteryParams)
        {
            per += param.percent;
            if (rand <= per)
            {
                return param.item;
            }
        }
        return ItemInfo.Item.ID.Study1;     // 万が一ここに来たときのデフォルト値
    }

    /// <summary>
    /// アイテム獲得の選択
    /// </summary>
    /// <param name="no"></param>
    private void OnBonusSelect(int no)
    {
        // 動画表示中は処理しない
        if (AdsSystem.Instance.IsShowing)
        {
            return;
        }
        // Button 1 is the video option: BGM pauses, OnEndAds is registered, and the reward is
        // granted only from that callback; any other button grants at once.
        if (no == 1)
        {
            AdsSystem.Instance.AddEndCallback(OnEndAds);
            SoundSystem.Instance.PauseBgm();
            AdsSystem.Instance.Show();
        }
        else
        {
            ShowResult();
        }
    }

    private void OnEndAds(bool isDone)
    {
        SoundSystem.Instance.UnPauseBgm();
        // Only a finished video scales the reward with AllPlusMultiple(200) and grants it;
        // otherwise a no-ads dialog appears and ShowResult is not called here.
        if (isDone)
        {
            bonusResult.Text = AdsMulText;
            bonusResult.AllPlusMultiple(200);
            ShowResult();
        }
        else
        {
            DialogSystem.Instance.Show(AdsSystem.DialogNoAds, HTBonusButton);
        }
    }

    private void ShowResult()
    {
        var save = SaveSystem.Instance.SaveData;
        // Sync is read before ResetOverday and GetExecute so the direction shows the change from
        // the whole grant along with the starting value.
        int prevSync = save.UserData.Sync;
        save.UserData.ResetOverday();
        save.UserData.HighTouchBonusTime = highTouchTime;
        bonusResult.GetExecute();
        HomeDirector.Add(new SyncDirection(save.UserData.Sync - prevSync, prevSync));
        // A Mul of 1 or less selects the plain text, anything higher the video text.
        if (bonusResult.Mul <= 1)
        {
            bonusResult.Text = HTBonusNoAds;
        }
        else
        {
            bonusResult.Text = HTBonusAds;
        }
        // Closing this final panel moves the machine on to ScheduleTalk.
        StateData.Result.Show(bonusResult, HTBonusTitle, new string[] { HTBonusButton }, (int v) => fsm.NextState = Fase.ScheduleTalk);
    }

    /// <summary>
    /// スケジュール
    /// </summary>
    private void ScheduleTalkInit()
    {
        DateTime now = DateTimeEx.Now;
        DateTime date = now.Date;
        // Today's dated events plus this weekday's repeating events are merged and sorted; the
        // first after sorting is the one named in the talk.
        List<CalendarEventStoreData.EventData> dataList = CalendarSystem.Instance.GetNormalEvent(date);
        dataList.AddRange(CalendarSystem.Instance.GetRepeatEvent(date.DayOfWeek));
        CalendarSystem.SortEvent(dataList);
        lastScheduleTalkCount = dataList.Count;
        bool canScheduleTalk = lastScheduleTalkCount > 0;
        // Events are only mentioned from 5 to 23 o'clock; otherwise or with no events, variant 3
        // plays and leads straight to End.
        canScheduleTalk = canScheduleTalk && (now.Hour > TimeTable[0]) && !(now.Hour > TimeTable[TimeTable.Length - 1]);
        if (canScheduleTalk)
        {
            var data = dataList[0];
            DateTime startDate = new DateTime(now.Year, now.Month, now.Day, data.startDateTimeHour, data.startDateTimeMinute, 0);
            // Variant 1 if the event's start time today has passed and isEndDate is false, else
            // variant 0; OtherScheduleTalk follows either way.
            bool isStarted = now > startDate && !data.isEndDate;
            StateData.TalkManager.Play(CharaInfo.Talk.Identifier.MorningSchedule, isStarted ? 1 : 0, false,
                OtherScheduleTalk, true, data.name);
        }
        else
        {
            StateData.TalkManager.Play(CharaInfo.Talk.Identifier.MorningSchedule, 3, false,
                () => fsm.NextState = Fase.End, true);
        }
    }

    /// <summary>
    /// スケジュールが他にあることを報告
    /// </summary>
    private void OtherScheduleTalk()
    {
        // With several events, variant 2 states how many others remain and a choice opens: confirm
        // loads the Calendar scene, later goes to ScheduleTalkLast.
        if (lastScheduleTalkCount > 1)
        {
            StateData.TalkManager.Play(CharaInfo.Talk.Identifier.MorningSchedule, 2, false, null, false, lastScheduleTalkCount - 1);
            StateData.TalkChoice.Play(ScheduleSelect, ScheduleSelectValue, v =>
            {
                // 進行する
                StateData.TalkManager.Stop();
                if (v == "0")   // 確認する
                {
                    SceneSystem.Instance.Load(SceneSystem.Type.SCENE, "Calendar");
                }
                else    // あとで
                {
                    ScheduleTalkLast();
                }
            }, false, false);
        }
        else
        {
            ScheduleTalkLast();
        }
    }

    /// <summary>
    /// スケジュール話し終了直前
    /// </summary>
    private void ScheduleTalkLast()
    {
        // Variant 5 closes when several events exist, 4 for a single event.
        int talkNo = 4;
        if (lastScheduleTalkCount > 1)
        {
            talkNo = 5;
        }
        StateData.TalkManager.Play(CharaInfo.Talk.Identifier.MorningSchedule, talkNo, false, 
            ScheduleTalkEnd, true);
    }

    /// <summary>
    /// スケジュール終了
    /// </summary>
    private void ScheduleTalkEnd()
    {
        fsm.NextState = Fase.End;
    }
    private void EndInit()
    {
        // Ending the wake sequence hands control to the scene's Wait state.
        StateData.Scene.ChangeState(GameScene.State.Wait);
    }
#endregion
    private void UpdateTapRemindPosition()
    {
        // 手の位置に移動しておく
        UpdateEffectPosition(StateData.TapRemindEffect);
    }

    private void UpdateTapPosition()
    {
        UpdateEffectPosition(StateData.TapEffect);
    }
    /// <summary>
    /// Effect i goes to the mean of Hand[i]'s vertex positions plus a fixed offset, one for index 0
    /// and another for the rest, keeping its own z; objs needs at least as many entries as Hand.
    /// </summary>
    private void UpdateEffectPosition(ParticleSystem[] objs)
    {
        for (int i = 0; i < StateData.Hand.Length; i++)
        {
            CubismDrawable d = StateData.Hand[i];
            Vector3 self = objs[i].transform.position;
            // 平均値を取る
            Vector3 vertex = Vector3.zero;
            foreach (Vector3 pos in d.VertexPositions)
            {
                vertex += pos;
            }
            vertex /= d.VertexPositions.Length;
            if (i == 0)
            {
                vertex += new Vector3(0.15f, -0.08f, 0);
            }
            else
            {
                vertex += new Vector3(-0.035f, -0.08f, 0);
            }
            // Z軸の値は自身の物にする
            vertex.z = self.z;
            // エフェクトの再生位置に反映させる
            objs[i].transform.position = vertex;
        }
    }
}
