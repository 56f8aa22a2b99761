/*
 * Edits one situation alarm. When the page is enabled, it fills the situation toggles, the hour
 * and minute scrollers and the sound fields, using defaults or the alarm held in
 * EditSituationAlarm. On decide it writes those choices into the save data's situation list; on
 * delete it removes the alarm from that list. Both paths call scene.ResetAlarm and return to the
 * situation list page once a dialog is dismissed. Sound choice goes through a separate sound page,
 * which reports back through SoundCallBack into the shared soundId and volume fields.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class SituationAlarmSettingsPage : Page
{
    [SerializeField]
    private AlarmSettingsScene scene;

    /// <summary>
    /// お出かけ編集を受け取る
    /// </summary>
    private AlarmSettings.SituationAlarm editSituationAlarm;
    /// <summary>
    /// Must be set before Enable, because Init reads it. Null means a new alarm; otherwise OnDecide
    /// writes into this same instance and OnDelete removes this reference from the list.
    /// </summary>
    public AlarmSettings.SituationAlarm EditSituationAlarm { get { return editSituationAlarm; } set { editSituationAlarm = value; } }

    /// <summary>
    /// ダイアログのテキスト
    /// </summary>
    private readonly string[] YesNoTexts = { "はい", "いいえ" };
    private const string SaveText = "設定を保存しました";
    private const string RemoveConfirmText = "このアラームを削除します\n" + "本当によろしいですか？";
    private const string RemoveText = "アラームを削除しました";
    private const string YesText = "OK";

    /// <summary>
    /// シチュエーショントグル
    /// </summary>
    [SerializeField]
    Toggle[] situation;

    /// <summary>
    /// 時間編集
    /// </summary>
    [SerializeField]
    VerticalScroll hour, minute;

    /// <summary>
    /// 削除ボタン
    /// </summary>
    [SerializeField]
    GameObject deleteButon;

    [SerializeField]
    private AlarmPageController controller;

    [SerializeField]
    private SoundSe toggleSe;

    [SerializeField]
    private GameObject tab;

    [SerializeField]
    private TextMeshProUGUI informationText;

    /// <summary>
    /// Indexed in parallel with situation, so it needs at least as many entries as there are
    /// toggles.
    /// </summary>
    [SerializeField, Tooltip("シチュエーション毎の説明テキスト")]
    private string[] timeSettingText;

    private void Awake()
    {
        // Every toggle shares one handler, which rescans all toggles rather than using the one
        // that changed.
        foreach (var toggle in situation)
        {
            toggle.onValueChanged.AddListener(SituationToggleChanged);
        }
    }

    private void Start()
    {
        tab.SetActive(true);
    }
    




    public override Animator Enable(PageAnimator.FadeType type)
    {
        // Init runs while processing is still false after a Disable, so the toggle changes it
        // makes play no sound.
        Init();

        processing = true;

        // Passing true also collects help tabs on inactive children, so each of them is reset.
        var helpTab = GetComponentsInChildren<HelpTab>(true);
        foreach (var tab in helpTab)
        {
            tab.SetToggle(false);
        }

        return base.Enable(type);
    }

    public override Animator Disable(PageAnimator.FadeType type)
    {
        processing = false;
        return base.Disable(type);
    }




    /// <summary>
    /// 初期設定
    /// </summary>
    private void Init()
    {
        // Everything is cleared first so that exactly one toggle ends up on. Each change fires
        // SituationToggleChanged, which refreshes informationText.
        foreach (var toggle in situation)
        {
            toggle.isOn = false;
        }

        if (editSituationAlarm == null)
        {
            // Defaults for a new alarm are the first situation, 00:00, sound 0 and volume 0.5.
            situation[0].isOn = true;
            hour.CenterContent = 0;
            minute.CenterContent = 0;

            soundId = 0;
            volume = 0.5f;

            if (deleteButon.activeSelf)
            {
                deleteButon.SetActive(false);
            }
        }
        else
        {
            // The category value is used as the toggle index, so Category 2 turns on situation[2].
            situation[(int) editSituationAlarm.Category].isOn = true;
            hour.CenterContent = editSituationAlarm.Hour;
            minute.CenterContent = editSituationAlarm.Minute;

            soundId = editSituationAlarm.SoundId;
            volume = editSituationAlarm.Volume;

            if (!deleteButon.activeSelf)
            {
                deleteButon.SetActive(true);
            }
        }
        // Shows the current sound name and gives the sound sheet the current values together with
        // the callback.
        soundText.text = soundSheet.GetSoundInfo(soundId).name;
        soundSheet.Reset(SoundCallBack, soundId, volume);
    }

    /// <summary>
    /// シチュエーショントグルが切り替わった時
    /// </summary>
    /// <param name="v"></param>
    private void SituationToggleChanged(bool v)
    {
        // Sound plays only for the turning-on half of a switch and only while the page is
        // processing.
        if (v && processing)
        {
            toggleSe.Play();
        }

        var i = 0;
        // The last toggle that is on sets the text; if none is on, the text is left unchanged.
        foreach (var toggle in situation)
        {
            if (toggle.isOn)
            {
                informationText.text = timeSettingText[i];
            }

            i++;
        }
    }




    /// <summary>
    /// 削除ボタンを押した時
    /// </summary>
    public void OnDelete()
    {
        if (editSituationAlarm != null)
        {
            // 削除確認ダイアログ
            SingletonMono<DialogSystem>.Instance.Show(RemoveConfirmText, YesNoTexts, (v) =>
            {
                if (v == (int)DialogSystem.YesNoSelect.YES)
                {
                    // Removes the alarm by reference, the same instance Init loaded from.
                    SingletonMono<SaveSystem>.Instance.SaveData.AlarmSettings.Situation.Remove(editSituationAlarm);
                    scene.ResetAlarm();

                    //削除完了ダイアログ
                    SingletonMono<DialogSystem>.Instance.Show(RemoveText, YesText, (vv) =>
                    {
                        controller.SetPage((int)AlarmPageController.PageType.SituList, PageAnimator.FadeType.SlideRight);
                    });
                }
            });
        }
    }

    /// <summary>
    /// 決定ボタンを押した時
    /// </summary>
    public void OnDecide()
    {
        if (editSituationAlarm == null)
        {
            //新規作成
            var situationAlarm = new AlarmSettings.SituationAlarm(AlarmSettings.SituCategory.Outing);

            // The first toggle that is on sets the category. If none is on, the Outing value from
            // the constructor stays.
            for (var i = 0; i < situation.Length; i++)
            {
                if (situation[i].isOn)
                {
                    situationAlarm.Category = (AlarmSettings.SituCategory) i;
                    break;
                }
            }
            situationAlarm.Enable = true;
            // Reads CurrectContentNo, the selected entry, whereas Init set CenterContent.
            situationAlarm.Hour = hour.CurrectContentNo;
            situationAlarm.Minute = minute.CurrectContentNo;
            situationAlarm.SoundId = soundId;
            situationAlarm.Volume = volume;

            SingletonMono<SaveSystem>.Instance.SaveData.AlarmSettings.Situation.Add(situationAlarm);
        }
        else
        {
            //編集
            for (var i = 0; i < situation.Length; i++)
            {
                if (situation[i].isOn)
                {
                    editSituationAlarm.Category = (AlarmSettings.SituCategory) i;
                    break;
                }
            }
            editSituationAlarm.Enable = true;
            editSituationAlarm.Hour = hour.CurrectContentNo;
            editSituationAlarm.Minute = minute.CurrectContentNo;
            editSituationAlarm.SoundId = soundId;
            editSituationAlarm.Volume = volume;
        }
        // Called for both new and edited alarms, before the dialog opens.
        scene.ResetAlarm();

        // 保存ダイアログ
        SingletonMono<DialogSystem>.Instance.Show(SaveText, YesText, (v) => {
            controller.SetPage((int)AlarmPageController.PageType.SituList, PageAnimator.FadeType.SlideRight);
        });
    }

    #region 押されてダイアログ出ない

    /// <summary>
    /// Returns true only when an edited alarm differs from the shown values, for example when hour
    /// 7 is changed to 8. For a new alarm it always returns false.
    /// </summary>
    public override bool IsSave()
    {
        if (editSituationAlarm == null)
        {
            //新規作成
            return false;
        }
        else
        {
            //編集
            var selectedCategory = 0;
            for (int i = 0; i < situation.Length; i++)
            {
                if (situation[i].isOn)
                {
                    // If no toggle is on, the comparison uses category 0.
                    selectedCategory = i;
                    break;
                }
            }

            //同じかどうか
            return (
                ((int)(editSituationAlarm.Category) != selectedCategory)
                || (editSituationAlarm.Hour != hour.CurrectContentNo)
                || (editSituationAlarm.Minute != minute.CurrectContentNo)
                || (editSituationAlarm.SoundId != soundId)
                || (editSituationAlarm.Volume != volume)
            );
        }
    }

    #endregion

    public override bool CheckEnd()
    {
        // Always navigates back to the list and returns false.
        controller.SetPage((int)AlarmPageController.PageType.SituList, PageAnimator.FadeType.SlideRight);
        return false;
    }

    #region どれにするかの一覧ページを挟む場合

    [SerializeField]
    private TextMeshProUGUI soundText;
    [SerializeField]
    private AlarmSoundPage soundSheet;

    private int soundId;

    private float volume;

    private bool processing;

    public void OnSoundEdit()
    {
        // The sheet is reset with the current values before it opens, so it starts from the
        // present selection.
        soundSheet.Reset(SoundCallBack, soundId, volume);
        controller.AddPage((int)AlarmPageController.PageType.Sound, PageAnimator.FadeType.SlideUp);
    }

    public void SoundCallBack(SoundInfo.Alarm.AlarmParam select, float volume)
    {
        // Overwrites the shared fields that OnDecide and IsSave read.
        soundId = select.id;
        this.volume = volume;
        soundText.text = select.name;
    }
    #endregion
}
