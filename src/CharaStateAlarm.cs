/*
 * Character state for a ringing alarm. On start it wakes the device from sleep and saves the
 * stored sleep time. It plays the alarm talk for ordinary alarm ids and starts the alarm sound
 * when the alarm has sound enabled. On end it puts the device back to sleep, writes the saved
 * sleep time back, stops any talk and stops the sound. OnApplicationPause stops or restarts the
 * sound across app pauses.
 */
using System;
using Live2D.Cubism.Core;
using UnityEngine;
/// <summary>
/// アラームの状態
/// </summary>
public class CharaStateAlarm : CharaStateBase
{
    /// <summary>
    /// Set only once Start has begun the sound and cleared in End, so a pause outside this state
    /// leaves the sound alone.
    /// </summary>
    private bool playAlarmSound; // アラーム音を鳴らしているか

    private DateTime startTime;
    private const float IntervalMin = 3.0f;
    private const float IntervalMax = 5.0f;

    /// <summary>
    /// アラームの状態
    /// </summary>
    /// <param name="state">ステート</param>
    /// <param name="stateData">ステートデータ</param>
    public CharaStateAlarm(Character.State state, CharacterStateData stateData) : base(state, stateData)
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
        DeviceSystem.SetSleep(false);
        // Kept so End can write the same value back to StateData.SleepTime when the state
        // finishes.
        startTime = StateData.SleepTime;
        SetTalk();
        if(StateData.Alarm.IsSound){
            playAlarmSound = true;
            AlarmSystem alarm = AlarmSystem.Instance;
            SoundSystem.Instance.PlayAlarm(alarm.GetSoundId(StateData.Alarm.LastAlarmId), alarm.GetVolume(StateData.Alarm.LastAlarmId));
        }
    }

    /// <summary>
    /// 終了
    /// </summary>
    public override void End()
    {
        base.End();
        DeviceSystem.SetSleep(true);
        StateData.SleepTime = startTime;
        TalkManager mgr = StateData.TalkManager;
        if (mgr.IsTalk)
        {
            mgr.Stop();
        }
        playAlarmSound = false;
        SoundSystem.Instance.StopAlarm();
    }

    /// <summary>
    /// お知らせ
    /// </summary>
    private void SetTalk()
    {
        // Only alarm ids below AlarmSettings.StartSituationId get the alarm talk and hide the
        // tips; higher ids only play sound.
        if (StateData.Alarm.LastAlarmId < AlarmSettings.StartSituationId)
        {
            StateData.TalkManager.Play(CharaInfo.Talk.Identifier.Alarm, 0, true);
            StateData.Tips.Disable();
        }
    }

    public void OnApplicationPause(bool pause)
    {
        // Both checks must hold: the sound was started by this state and the alarm still has sound
        // enabled.
        if(playAlarmSound && StateData.Alarm.IsSound){
            if (pause){
                SoundSystem.Instance.StopAlarm();
            }else{
                AlarmSystem alarm = AlarmSystem.Instance;
                SoundSystem.Instance.PlayAlarm(alarm.GetSoundId(StateData.Alarm.LastAlarmId), alarm.GetVolume(StateData.Alarm.LastAlarmId));
            }
        }
    }
}
