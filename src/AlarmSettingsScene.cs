/*
 * Alarm settings scene that, once loaded, runs any action stored under "SetAlarmByConcierge" and
 * then the alarm tutorial. Saving after a situation-alarm reset is deferred: ResetSituationAlarm
 * only sets a flag, and the save runs when the object is destroyed or the app pauses. ResetAlarm
 * saves at once and clears the flag.
 */
using static AlarmSettings;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;


/// <summary>
/// アラーム画面
/// </summary>
public class AlarmSettingsScene : SceneBase
{
    // 状況アラームを変更したかどうか。
    private bool isSituationAlarmChange = false;

    public override void OnLoadEnd() {
        base.OnLoadEnd();

        // 執事から呼ばれていたら執事に戻る
        Action action = ActionStoreSystem.Instance.PopAction("SetAlarmByConcierge");
        // A null action means nothing was stored under that key, so this step is skipped.
        if (action != null) action.Invoke();

        SingletonMono<TutorialSystem>.Instance.PlayTutorialEx(TutorialInfo.Ex.TutoEx.Alarm);
    }

    private void OnDestroy() {
        if (isSituationAlarmChange) {
            SingletonMono<SaveSystem>.Instance.Save();
            isSituationAlarmChange = false;
        }
    }

    void OnApplicationPause(bool pause) {
        // The pause argument is not checked, so a resume call (pause false) also saves while the
        // flag is set.
        if (isSituationAlarmChange) {
            SingletonMono<SaveSystem>.Instance.Save();
            isSituationAlarmChange = false;
        }
    }

    /// <summary>
    /// アラームリセット
    /// アラームを復活させる
    /// </summary>
    public void ResetAlarm() {
        SingletonMono<SaveSystem>.Instance.Save();
        SingletonMono<SoundSystem>.Instance.ResetAlarm();
        SingletonMono<AlarmSystem>.Instance.Reset(false);
        // The flag is cleared because the save at the start of this method has already run.
        isSituationAlarmChange = false;
    }

    /// <summary>
    /// 状況アラームリセット
    /// (状況アラームだけを更新)
    /// </summary>
    public void ResetSituationAlarm() {
        SingletonMono<SoundSystem>.Instance.ResetAlarm();
        SingletonMono<AlarmSystem>.Instance.ResetOnlySituaton();
        isSituationAlarmChange = true;
    }
}
