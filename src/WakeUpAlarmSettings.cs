/*
 * Edits the wake-up alarm settings. Awake copies the saved sound id and volume and sizes the
 * weekday cache. Start loads every saved value into the scroll wheels and toggles. OnSave writes
 * the controls back, builds the weekday bit mask, resets the scene's alarm and shows a dialog, and
 * IsSave compares the same values to find unsaved changes. The day toggles depend on the
 * alarmTotal switch: turning it off stores the day choices in cacheWeek and clears them, and
 * turning it on restores them.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class WakeUpAlarmSettings : Page
{
    [SerializeField]
    private AlarmSettingsScene scene;

    /// <summary>
    /// 予約時刻
    /// </summary>
    [SerializeField]
    VerticalScroll scheduleHourScroll, scheduleMinuteScroll;

    /// <summary>
    /// 就寝中BGM
    /// </summary>
    [SerializeField]
    Toggle sleepBGM;
    [SerializeField]
    VerticalScroll sleepBGMTimeScroll;

    /// <summary>
    /// 時間編集
    /// </summary>
    [SerializeField]
    VerticalScroll hourScroll, minuteScroll;

    /// <summary>
    /// アラーム曜日
    /// </summary>
    [SerializeField]
    Toggle alarmTotal, alarmTotalOff;
    [SerializeField]
    Toggle[] week;

    /// <summary>
    /// 二度寝
    /// </summary>
    [SerializeField]
    Toggle snooze;

    /// <summary>
    /// ダイアログのテキスト
    /// </summary>
    private const string SaveText = "設定を保存しました";
    private const string YesText = "OK";

    [SerializeField]
    private TextMeshProUGUI soundText;
    [SerializeField]
    private AlarmSoundPage soundSheet;
    [SerializeField]
    private AlarmPageController controller;

    /// <summary>
    /// soundId and volume hold the sound page's choice until OnSave writes it. Both start from the
    /// saved values in Init.
    /// </summary>
    private int soundId;

    private float volume;
    [SerializeField]
    private AlarmTabController tabController;
    [SerializeField]
    private RectTransform tabTarget;

    [SerializeField]
    private SoundSe[] soundSe;

    /// <summary>
    /// cacheWeek has one entry per day toggle, in the same order. While alarmTotal is off, IsSave
    /// and OnSave read the days from here instead of the cleared toggles.
    /// </summary>
    private bool[] cacheWeek;
    /// <summary>
    /// isEscapeWeek is true when cacheWeek holds stored days, either from EscapeWeek or from
    /// startup with alarmTotal saved off. RestoreWeek uses it to choose between the cache and the
    /// save data.
    /// </summary>
    private bool isEscapeWeek = false;
    /// <summary>
    /// lastOffToggle is set on every day change, not just when a day is turned off.
    /// </summary>
    private Toggle lastOffToggle;
    /// <summary>
    /// While disableSE is true, CallWeekSe stays silent, so days set by code make no click sound.
    /// </summary>
    private bool disableSE;

    private void Awake()
    {
        Init();
    }

    private void Start()
    {
        // InitDisplay runs in Start, after Awake's Init has created cacheWeek, which
        // InitWeekDisplay fills.
        InitDisplay();
    }

    private void Init()
    {
        var setting = SingletonMono<SaveSystem>.Instance.SaveData.AlarmSettings;
        soundId = setting.SoundId;
        volume = setting.Volume;

        cacheWeek = new bool[week.Length];
        enableTotalAlarmChange = true;
    }

    public override Animator Enable(PageAnimator.FadeType type)
    {
        tabController.SetTarget(tabTarget);

        //ボタンのトグルイベントにSEを追加
        snooze.onValueChanged.AddListener(CallSe);
        sleepBGM.onValueChanged.AddListener(CallSe);
        alarmTotal.onValueChanged.AddListener(CallSe);
        foreach (var toggle in week)
        {
            // Day toggles use CallWeekSe, which disableSE can mute, while the other toggles always
            // sound.
            toggle.onValueChanged.AddListener(CallWeekSe);
        }

        var helpTab = GetComponentsInChildren<HelpTab>(true);
        foreach (var tab in helpTab)
        {
            tab.SetToggle(false);
        }
        return base.Enable(type);
    }

    public override Animator Disable(PageAnimator.FadeType type)
    {
        //ボタンのトグルイベント削除
        snooze.onValueChanged.RemoveListener(CallSe);
        sleepBGM.onValueChanged.RemoveListener(CallSe);
        alarmTotal.onValueChanged.RemoveListener(CallSe);
        foreach (var toggle in week)
        {
            toggle.onValueChanged.RemoveListener(CallWeekSe);
        }
        return base.Disable(type);
    }

    private void InitDisplay()
    {
        var setting = SingletonMono<SaveSystem>.Instance.SaveData.AlarmSettings;

        // 設定
        sleepBGM.isOn = setting.SleepBGM;
        sleepBGMTimeScroll.CenterContent = setting.SleepBGMTime;
        scheduleHourScroll.CenterContent = setting.ScheduleHour;
        scheduleMinuteScroll.CenterContent = setting.ScheduleMinute;
        hourScroll.CenterContent = setting.AlarmHour;
        minuteScroll.CenterContent = setting.AlarmMinute;
        snooze.isOn = setting.Snooze;

        // The label shows the name of the sound for soundId, which at this point is the saved
        // sound id.
        soundText.text = soundSheet.GetSoundInfo(soundId).name;

        // 日付
        {
            InitWeekDisplay();
        }
        alarmTotal.isOn = setting.AlarmTotal;
        // With alarmTotal saved off, a later RestoreWeek takes the days from the cache that
        // InitWeekDisplay filled.
        isEscapeWeek = !setting.AlarmTotal;
    }

    private void InitWeekDisplay()
    {
        // Muting OnAlarmDayChanged here stops it from switching alarmTotalOff on while days load
        // as all off.
        enableTotalAlarmChange = false;

        // 日付
        int cur = 0;
        // DayOfWeek values run Sunday to Saturday, so week[0] is Sunday and week needs at least
        // seven toggles.
        foreach (DayOfWeek dayOfWeek in System.Enum.GetValues(typeof(DayOfWeek)))
        {
            var setting = SingletonMono<SaveSystem>.Instance.SaveData.AlarmSettings;
            // The cache stores IsAlarmOnDay, while the toggle shows IsAlarmOn.
            cacheWeek[cur] = setting.IsAlarmOnDay(dayOfWeek);
            week[cur++].isOn = setting.IsAlarmOn(dayOfWeek);
        }
        enableTotalAlarmChange = true;
        EnableWeakToggle(true);

        if (!alarmTotal.isOn)
        {
            EnableWeakToggle(false);
        }
    }

    private void EscapeWeek()
    {
        // If the user emptied the days by turning off the last one, that toggle is stored as on.
        // Restoring then brings back at least that day instead of none.
        bool isLastToggleSave = false;

        // 最後にOffにしたトグルほか、Onのが存在するかチェック
        if (!alarmTotal.isOn)
        {
            var onNum = 0;
            foreach (var toggle in week)
            {
                if (toggle.isOn)
                    onNum++;
            }

            if (onNum == 0)
                isLastToggleSave = true;
        }

        // 最後にOffにしたトグルみ保存
        int cur = 0;
        {
            foreach (var toggle in week)
            {
                if (isLastToggleSave && toggle == lastOffToggle)
                {
                    Debug.Log("最後のOffトグルを退避:" + cur);
                    cacheWeek[cur++] = true;
                }
                else
                {
                    cacheWeek[cur++] = toggle.isOn;
                }
            }
        }
        isEscapeWeek = true;
    }

    private void RestoreWeek()
    {
        // RestoreWeek sets the toggles with click sounds and OnAlarmDayChanged both muted.
        disableSE = true;

        if (isEscapeWeek)
        {
            enableTotalAlarmChange = false;

            var cur = 0;
            foreach (var toggle in week)
            {
                if (!toggle)
                    continue;

                toggle.isOn = cacheWeek[cur++];
            }
            enableTotalAlarmChange = true;

            EnableWeakToggle(true);
        }
        else
        {
            // With nothing stored, the days are reloaded from the saved settings instead.
            enableTotalAlarmChange = false;

            // 保存された情報を再表示
            int cur = 0;
            foreach (DayOfWeek dayOfWeek in System.Enum.GetValues(typeof(DayOfWeek)))
            {
                var setting = SingletonMono<SaveSystem>.Instance.SaveData.AlarmSettings;
                week[cur++].isOn = setting.IsAlarmOnDay(dayOfWeek);
            }
            enableTotalAlarmChange = true;

            EnableWeakToggle(true);
        }

        // The stored days are used up here, so the next restore reads the save data unless
        // EscapeWeek runs again.
        isEscapeWeek = false;

        disableSE = false;
    }

    private void ClearWeek()
    {
        disableSE = true;
        foreach (var toggle in week)
        {
            toggle.isOn = false;
        }
        disableSE = false;
    }

    private void CallSe(bool v)
    {
        // Index 0 plays for on and index 1 for off, so soundSe needs two entries.
        soundSe[v ? 0 : 1].Play();
    }

    /// <summary>
    /// トグルボタンのイベント用SE設定
    /// </summary>
    /// <param name="v"></param>
    private void CallWeekSe(bool v)
    {
        if (!disableSE)
        {
            soundSe[v ? 0 : 1].Play();
        }
    }


    #region 押されてダイアログ出ない

    public override bool IsSave()
    {
        var setting = SingletonMono<SaveSystem>.Instance.SaveData.AlarmSettings;

        // The i-th Week value is paired with week[i], or with cacheWeek[i] while alarmTotal is
        // off. Each selected day ORs its flag into the mask. cur++ sits in both branches, so it
        // moves once per day.
        var tmpWeek = 0;
        int cur = 0;
        foreach (AlarmSettings.Week dayOfWeek in System.Enum.GetValues(typeof(AlarmSettings.Week)))
        {
            var isOn = alarmTotal.isOn ? week[cur++].isOn : cacheWeek[cur++];
            if (isOn)
            {
                tmpWeek |= (int) dayOfWeek;
            }
        }

        //同じかどうか
        return (
            setting.ScheduleHour != scheduleHourScroll.CurrectContentNo
            || setting.ScheduleMinute != scheduleMinuteScroll.CurrectContentNo
            || setting.SleepBGM != sleepBGM.isOn
            || setting.SleepBGMTime != sleepBGMTimeScroll.CurrectContentNo
            || setting.AlarmTotal != alarmTotal.isOn
            || setting.AlarmHour != hourScroll.CurrectContentNo
            || setting.AlarmMinute != minuteScroll.CurrectContentNo
            || setting.Snooze != snooze.isOn
            || tmpWeek != setting.AlarmWeek
            || setting.SoundId != soundId
            || setting.Volume != volume
        );
    }

    #endregion


    public override void OnSave()
    {
        var setting = SingletonMono<SaveSystem>.Instance.SaveData.AlarmSettings;

        // 時刻設定
        setting.ScheduleHour = scheduleHourScroll.CurrectContentNo;
        setting.ScheduleMinute = scheduleMinuteScroll.CurrectContentNo;
        setting.SleepBGM = sleepBGM.isOn;
        setting.SleepBGMTime = sleepBGMTimeScroll.CurrectContentNo;
        setting.AlarmTotal = alarmTotal.isOn;
        setting.AlarmHour = hourScroll.CurrectContentNo;
        setting.AlarmMinute = minuteScroll.CurrectContentNo;
        setting.Snooze = snooze.isOn;
        setting.SoundId = soundId;
        setting.Volume = volume;

        // 日付
        var tmpWeek = 0;
        int cur = 0;
        foreach (AlarmSettings.Week dayOfWeek in System.Enum.GetValues(typeof(AlarmSettings.Week)))
        {
            var isOn = alarmTotal.isOn ? week[cur++].isOn : cacheWeek[cur++];
            if (isOn)
            {
                tmpWeek |= (int) dayOfWeek;
            }
        }
        setting.AlarmWeek = tmpWeek;

        // 設定を反映.
        scene.ResetAlarm();

        // 設定を保存しましたダイアログ
        SingletonMono<DialogSystem>.Instance.Show(SaveText, YesText);
    }

    public void OnSoundEdit()
    {
        // The sound page starts from the current id and volume, and its choice comes back through
        // SoundCallBack.
        soundSheet.Reset(SoundCallBack, soundId, volume);
        controller.AddPage((int)AlarmPageController.PageType.Sound, PageAnimator.FadeType.SlideUp);
    }

    public void SoundCallBack(SoundInfo.Alarm.AlarmParam select, float volume)
    {
        // The choice only changes local state until OnSave stores it.
        soundId = select.id;
        this.volume = volume;
        soundText.text = select.name;
    }

    public void OnAlarmTotalChanged()
    {
        if (alarmTotal.isOn == true)
        {
            // Days are restored only when the day toggles were disabled, so a repeated on event
            // does not overwrite the user's day edits.
            if (IsEnableWeakToggle() == false)
            {
                RestoreWeek();
                EnableWeakToggle(true);
            }
        }
        else
        {
            // EscapeWeek must run before ClearWeek, or the cache would only capture days that are
            // all off.
            EscapeWeek();
            ClearWeek();
            EnableWeakToggle(false);
        }
    }

    bool enableTotalAlarmChange;

    public void OnAlarmDayChanged(ToggleObject toggleObj)
    {
        SetAlarmDayText(toggleObj);

        // This is recorded before the guard, so changes made by code also update lastOffToggle.
        lastOffToggle = toggleObj.GetComponent<Toggle>();

        if (enableTotalAlarmChange == false)
            return;

        {
            // onが0だった場合、alarmTotalOffをOnにしてOff状態でWeak設定を有効

            var onNum = 0;
            foreach (var toggle in week)
            {
                if (toggle.isOn)
                    onNum++;
            }

            // Turning off the last selected day switches alarmTotalOff on.
            if (onNum == 0)
                alarmTotalOff.isOn = true;
        }
    }

    void EnableWeakToggle(bool flg)
    {
        foreach (var toggle in week)
        {
            // Disabling the Toggle component makes the day ignore clicks, and the label color is
            // refreshed for the current alarmTotal state.
            toggle.enabled = flg;
            SetAlarmDayText(toggle.GetComponent<ToggleObject>());
        }
    }

    /// <summary>
    /// This returns true only if every day toggle is enabled, and also returns true when week is
    /// empty.
    /// </summary>
    bool IsEnableWeakToggle()
    {
        foreach (var toggle in week)
        {
            if (toggle.enabled == false)
                return false;
        }
        return true;
    }

    void SetAlarmDayText(ToggleObject toggleObj)
    {
        if (!toggleObj)
            return;

        var offTxt = toggleObj.OffObject.GetComponentInChildren<TextMeshProUGUI>(true).GetComponent<SkinColor>();
        if (!offTxt)
            return;

        // A day's off-state label uses Main while alarmTotal is on and GrayChar while it is off.
        // The value is read at call time, so this must run after alarmTotal changes.
        offTxt.Change(alarmTotal.isOn ? SkinInfo.Types.Color.Main : SkinInfo.Types.Color.GrayChar);
    }

    public void OnSleepBgmChange()
    {
        // The sleep BGM time wheel accepts input only while sleep BGM is on.
        sleepBGMTimeScroll.EnableInput(sleepBGM.isOn);
    }
}
