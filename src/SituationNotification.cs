/*
 * Shows the category and remaining minutes of the upcoming situation that AlarmSystem reports, and
 * can also announce it through TalkManager. RemindCallback is registered after loading ends, or
 * when the tutorial ends, and is removed on destroy. When a new situation or remaining span
 * arrives, the talk plays at once. If a conversation is already running, the talk is stored in
 * lateRemind, and Update plays it once that conversation finishes. ChangeState turns spoken
 * reminders on only in the waiting state.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using CharaInfo;
using System;

/// <summary>
/// 状況通知を行う
/// </summary>
public class SituationNotification : MonoBehaviour
{
    // UI
    [SerializeField]
    TextMeshProUGUI categoryText;
    [SerializeField]
    TextMeshProUGUI minuteText;
    
    [SerializeField]
    TalkManager talkManager;
    [SerializeField]
    TimeInfo timeInfo;

    /// <summary>
    /// These fields are static, so every instance shares the last announced situation and span, and
    /// the same reminder is not spoken twice.
    /// </summary>
    private static AlarmSettings.SituationAlarm beforeRemind;
    private static TimeSpan beforeTimeSpan;
    private bool isSituationRemind;
    private Action lateRemind;

    // 会話で知らせる残り分数
    int[] RemindMinutes = new int[] { 60, 30, 10, 5 };

    /// <summary>
    /// 初期化
    /// </summary>
    void Awake()
    {
        gameObject.SetActive(false);

        // 通知リマインドを追加
        if (!SingletonMono<TutorialSystem>.Instance.IsTutorial)
        {
            SingletonMono<LoadSystem>.Instance.AddLoadEndCallBack(()=> 
            {
                SingletonMono<AlarmSystem>.Instance.AddRemindCB(RemindCallback);
            },0);
        }
    }

    private void OnDestroy()
    {
        if(SingletonMono<AlarmSystem>.Instance)
        {
            SingletonMono<AlarmSystem>.Instance.RemoveRemindCB(RemindCallback);
        }
    }

    private void Update()
    {
        if(null != lateRemind && !talkManager.IsTalk)
        {
            lateRemind();
            lateRemind = null;
        }
    }

    /// <summary>
    /// 次回予定の伝達を受ける
    /// </summary>
    private void RemindCallback(AlarmSettings.SituationAlarm situation, TimeSpan last, bool multiple)
    {
        // Any delayed talk still waiting is dropped, so only the newest reminder can be spoken.
        lateRemind = null;
        bool previous = gameObject.activeSelf;
        // 状況が無いなら通知オフ
        if (situation == null)
        {
            if (gameObject.activeSelf)
            {
                gameObject.SetActive(false);
                timeInfo.RefreshNotification();
            }
            beforeRemind = null;
        }
        else
        {
            if (!gameObject.activeSelf)
            {
                gameObject.SetActive(true);
                timeInfo.RefreshNotification();
            }
            // When several situations overlap, they are shown and spoken as the Free category.
            var category = multiple ? AlarmSettings.SituCategory.Free : situation.Category;
            categoryText.text = AlarmSystem.GetSituationRemind(category);
            // The value is rounded up so a partial minute still counts. For example, 4 min 10 s
            // becomes 5, which matches the 5-minute entry.
            int lastMinute = Mathf.CeilToInt((float)last.TotalMinutes);
            minuteText.text = lastMinute.ToString();

            // A talk is triggered only when the situation or the remaining time changed. Repeated
            // calls with the same values update the text without speaking.
            if (beforeRemind != situation || beforeTimeSpan != last)
            {
                if (!talkManager.IsTalk)
                    PlayTalk(category, lastMinute);
                else
                {
                    // 会話が終わってから再生
                    lateRemind = () => 
                    {
                        PlayTalk(category, lastMinute);
                    };
                }
                beforeRemind = situation;
                beforeTimeSpan = last;
            }
        }
        if(previous != gameObject.activeSelf)
        {
            LayoutRebuilder.ForceRebuildLayoutImmediate(transform.parent as RectTransform);
        }
    }

    private void PlayTalk(AlarmSettings.SituCategory category, int lastMinute)
    {
        // 待機中なら残り時間に応じて会話で知らせる
        if (isSituationRemind && category != AlarmSettings.SituCategory.Nap)
        {
            int index = Array.FindIndex(RemindMinutes, v => v == lastMinute);
            if (index >= 0)
            {
                // Num serves as the no-talk marker. Categories without a case below keep it and
                // are skipped.
                Talk.Identifier ident = Talk.Identifier.Num;
                switch (category)
                {
                    case AlarmSettings.SituCategory.Free:
                        ident = Talk.Identifier.FreeRemind;
                        break;
                    case AlarmSettings.SituCategory.LastTrain:
                        ident = Talk.Identifier.TrainRemind;
                        break;
                    case AlarmSettings.SituCategory.Outing:
                        ident = Talk.Identifier.OutRemind;
                        break;
                    case AlarmSettings.SituCategory.Study:
                        ident = Talk.Identifier.StudyRemind;
                        break;
                    case AlarmSettings.SituCategory.Task:
                        ident = Talk.Identifier.TaskRemind;
                        break;
                }
                if(Talk.Identifier.Num != ident)
                    talkManager.Play(ident, index, false);
            }
        }
    }

    public void OnEndTutorial()
    {
        SingletonMono<AlarmSystem>.Instance.AddRemindCB(RemindCallback);
    }

    public void ChangeState(GameScene.State state)
    {
        isSituationRemind = (state == GameScene.State.Wait);
    }

}
