/*
 * Shows the weekday, date, hour and minute of the next alarm, and hides itself when no alarm is
 * pending. Start hides the object, registers UpdateAlarm with TimeInfo so it reruns on time
 * updates, and calls it at once unless the tutorial is active. OnAlarm and OnEndTutorial rerun the
 * same update. Each change in visibility makes TimeInfo refresh and rebuilds the parent layout.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 次回のアラーム時刻を表示する
/// </summary>
public class AlarmNotification : MonoBehaviour
{
    private const int DayOfWeekCount = 7;

    // UI
    [SerializeField]
    TextMeshProUGUI dayOfWeekText;
    [SerializeField]
    TextMeshProUGUI dayText;
    [SerializeField]
    TextMeshProUGUI hourText;
    [SerializeField]
    TextMeshProUGUI minuteText;
    [SerializeField]
    TimeInfo timeInfo;

    /// <summary>
    /// Indexed by (int)DayOfWeek, so Sunday (0) maps to the first entry and Saturday (6) to the
    /// last.
    /// </summary>
    readonly string[] WeekTag = new string[] { "Sun.", "Mon.", "Tue.", "Wed.", "Thu.", "Fri.", "Sat.", };

    /// <summary>
    /// 初期化
    /// </summary>
    void Start()
    {
        gameObject.SetActive(false);
        timeInfo.AddUpdateCallback(UpdateAlarm);
        if (!SingletonMono<TutorialSystem>.Instance.IsTutorial)
        {
            UpdateAlarm();
        }
    }

    /// <summary>
    /// アラームの更新
    /// </summary>
    void UpdateAlarm()
    {
        bool previous = gameObject.activeSelf;
        var result = AlarmSystem.GetNextAlarmTimeExe(DateTimeEx.Now, true);

        // A result of DateTime.MinValue means no alarm is pending, so the panel is hidden instead.
        if (result != System.DateTime.MinValue)
        {
            var time = result;
            dayOfWeekText.text = WeekTag[(int)time.DayOfWeek];
            dayText.text = time.Month.ToString() + "/" + time.Day.ToString();
            hourText.text = time.ToString("HH");
            minuteText.text = time.ToString("mm");
            if (!gameObject.activeSelf)
            {
                gameObject.SetActive(true);
                timeInfo.RefreshNotification();
            }
        }
        else
        {
            if (gameObject.activeSelf)
            {
                gameObject.SetActive(false);
                timeInfo.RefreshNotification();
            }
        }
        // The layout is rebuilt only when visibility actually flipped; a visible panel whose time
        // merely changed keeps its layout.
        if (previous != gameObject.activeSelf)
        {
            LayoutRebuilder.ForceRebuildLayoutImmediate(transform.parent as RectTransform);
        }
    }

    /// <summary>
    /// アラーム通知
    /// </summary>
    public void OnAlarm(int alarmId)
    {
        UpdateAlarm();
    }

    public void OnEndTutorial()
    {
        UpdateAlarm();
    }
}
