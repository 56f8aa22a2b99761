/*
 * Shows one row of a situation-alarm list, with the title, the zero-padded time and the enabled
 * toggle of a SituationAlarm. It reports taps, toggle changes and check-box clicks through
 * callbacks stored by Init. Init must therefore run before any input. A toggle change writes
 * Enable on the alarm, asks the scene to reset situation alarms and signals changeCallback(true).
 * Update then counts down NoInputDelay frames before signalling false. The check-box state is the
 * active flag of a child object named "Image".
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using static AlarmSettings;

/// <summary>
/// 状況アラーム：アイテム
/// </summary>
public class SituationAlarmItem : MonoBehaviour
{
    /// <summary>
    /// Number of Update frames after a toggle change before changeCallback(false) fires.
    /// </summary>
    public const int NoInputDelay = 2;

    /// <summary>
    /// メンバ
    /// </summary>
    [SerializeField]
    private TextMeshProUGUI title;
    [SerializeField]
    private TextMeshProUGUI hour;
    [SerializeField]
    private TextMeshProUGUI minute;
    [SerializeField]
    private Toggle enable;
    [SerializeField]
    private SoundSe toggleSe;
    [SerializeField]
    private SoundSe cancelSe;
    [SerializeField]
    private Button checkBox; // チェックボックス
    private SituationAlarmPage.ChangeCallback changeCallback;

    private TapCallBack callback;
    private AlarmSettingsScene scene;
    private SituationAlarm alarmInfo;
    /// <summary>
    /// コールバックチェックボタン
    /// </summary>
    private CheckBoxCallBack checkBoxCallback;

    /// <summary>
    /// Frames left in the countdown, where 0 means idle; a second toggle within the window restarts
    /// it at NoInputDelay.
    /// </summary>
    private int noInputDelay = 0;

    /// <summary>
    /// 表示中の情報を取得する
    /// </summary>
    public SituationAlarm AlarmInfo { get { return alarmInfo; } }

    public delegate void TapCallBack(SituationAlarm settings);
    public delegate void CheckBoxCallBack(bool enable);

    /// <summary>
    /// アイテムを初期化する処理
    /// </summary>
    public void Init(TapCallBack callback, CheckBoxCallBack checkBoxCallback, AlarmSettingsScene scene, SituationAlarmPage.ChangeCallback changeCallback)
    {
        this.callback = callback;
        this.checkBoxCallback = checkBoxCallback;
        this.scene = scene;
        this.changeCallback = changeCallback;
    }

    /// <summary>
    /// リストアイテムを表示する
    /// </summary>
    public void Enable(string title, SituationAlarm alarm)
    {
        alarmInfo = alarm;

        this.title.text = title;
        // "D2" pads to two digits, e.g. 7 becomes "07".
        this.hour.text = alarm.Hour.ToString("D2");
        this.minute.text = alarm.Minute.ToString("D2");
        // Setting isOn can raise the Toggle's change event; OnToggle ignores it because the value
        // already matches alarmInfo.Enable.
        this.enable.isOn = alarmInfo.Enable;

        if (!gameObject.activeSelf) gameObject.SetActive(true);
    }

    /// <summary>
    /// リストアイテムを非表示にする
    /// </summary>
    public void Disable()
    {
        if (gameObject.activeSelf) gameObject.SetActive(false);
    }

    private void Update()
    {
        // 入力がなくなるまでのディレイ処理。
        if (noInputDelay > 0) {
            // With NoInputDelay 2, the first frame lowers it to 1 and the next to 0, which fires
            // changeCallback(false).
            --noInputDelay;
            if (noInputDelay <= 0) {
                changeCallback(false);
            }
        }
    }

    /// <summary>
    /// クリックした時の処理
    /// </summary>
    public void OnClick()
    {
        callback(alarmInfo);
    }

    /// <summary>
    /// トグルが変更された時
    /// </summary>
    public void OnToggle(bool value)
    {
        // Only a real change acts, so refreshing the row through Enable plays no sound and
        // triggers no scene reset.
        if (alarmInfo.Enable != value) {
            changeCallback(true);
            noInputDelay = NoInputDelay;

            alarmInfo.Enable = value;
            scene.ResetSituationAlarm();
            toggleSe.Play();
        }
    }

    /// <summary>
    /// チェックボックス(追加簡易版から削除ボタン)を表示する
    /// </summary>
    public void ShowCheckBox(bool flg) {
        checkBox.gameObject.SetActive(flg);
    }

    /// <summary>
    /// チェックボックス(追加簡易版から削除ボタン)を表示しているか
    /// </summary>
    public bool IsShowCheckBox() {
        return checkBox.gameObject.activeSelf;
    }

    /// <summary>
    /// [デリート]ボタンをクリックした時のコールバック
    /// </summary>
    public void OnClickCheckBox() {
        // The check mark is the child named "Image", and its active flag is the checked state.
        Transform check = checkBox.transform.Find("Image");
        var image = check.GetComponent<Image>();
        if (image) {
            image.gameObject.SetActive(!image.gameObject.activeSelf);
            // The callback receives the inverse of the new mark state: checking passes false,
            // unchecking passes true.
            checkBoxCallback(!image.gameObject.activeSelf);
        }
    }

    /// <summary>
    /// チェックボックスが付いているか
    /// </summary>
    public bool IsCheckBoxOn() {
        Transform check = checkBox.transform.Find("Image");
        var image = check.GetComponent<Image>();
        return image.gameObject.activeSelf;
    }

    /// <summary>
    /// チェックボックスの状態に応じたSEを鳴らす
    /// </summary>
    public void PlayCheckBoxSe()
    {
        // Plays toggleSe when the mark is shown and cancelSe when it is hidden.
        if (IsCheckBoxOn()) {
            toggleSe.Play();
        }
        else {
            cancelSe.Play();
        }
    }
}
