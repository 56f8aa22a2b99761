/*
 * Lets the player view and edit option settings, and writes them back to the save data. Start
 * copies the saved OptionData into the sliders and toggles and then calls their handlers. While it
 * does this, soundDisable and isInitProcess are set, so click sounds and BGM playback are held
 * back. The change handlers push values straight to SoundSystem, SoundSe and ProcessModeSystem.
 * OnSave copies every control back into OptionData and saves, and OnDestroy calls it last. The
 * page also chooses BGM through a sheet callback, restores purchases with input blocked, resets
 * options to defaults, and runs a two-step confirmation before ResetLevel.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ConfigPage : OptionPage
{
    /// <summary>
    /// The callback in OnClickSei_Init treats a result of 0, the first label, as confirmation.
    /// </summary>
    private readonly string[] DialogButtons = { "初期化", "キャンセル" };
    private readonly string[] SecondDialogButtons = { "初期化", "キャンセル" };

    private const string SecondDialogCheckText =
        "セイの初期化を行なった場合<br>" +
        "元に戻すことは出来ません<br>" +
        "本当に初期化しますか？";

    [SerializeField]
    private OptionTabController tabController = null;

    [SerializeField]
    private RectTransform tabTarget = null;

    [SerializeField]
    private Slider bgmVolume = null;

    [SerializeField]
    private Slider seVolume = null;

    [SerializeField]
    private Slider voiceVolume = null;

    [SerializeField]
    private Toggle bgmCheck = null;

    [SerializeField]
    private Toggle seCheck = null;

    [SerializeField]
    private Toggle voiceCheck = null;

    [SerializeField]
    private GameObject bgmCover = null;

    [SerializeField]
    private GameObject seCover = null;

    [SerializeField]
    private GameObject voiceCover = null;

    [SerializeField]
    private SkinColor bgmSkinText = null;

    [SerializeField]
    private SkinColor seSkinText = null;

    [SerializeField]
    private SkinColor voiceSkinText = null;

    [SerializeField]
    private TextMeshProUGUI soundText = null;

    [SerializeField]
    private BGMPage soundSheet = null;

    /// <summary>
    /// Holds the chosen BGM id between the sheet callback and OnSave, which is the only place it is
    /// written to OptionData.BGMId.
    /// </summary>
    private int soundId;

    /// <summary>
    /// Index 0 plays on most clicks and when PlaySe gets true. Index 1 plays when PlaySe gets
    /// false, so it needs two entries once that happens.
    /// </summary>
    [SerializeField]
    private SoundSe[] soundSe = null;

    [SerializeField]
    private Toggle textManual = null;


    [SerializeField]
    private Slider textSpeed = null;

    [SerializeField]
    private Toggle energySaving = null;

    [SerializeField]
    private Toggle vibration = null;

    [SerializeField]
    private Toggle gyro = null;

    /// <summary>
    /// True only while Start loads values, so PlaySe and PlaySe2 return early for changes made by
    /// loading.
    /// </summary>
    private bool soundDisable = false;

    //イニシャライズ中にセーブデータが更新されないように
    private bool isInitProcess = false;

    [SerializeField]
    private RectTransform layoutRoot = null;

    [SerializeField]
    private GameObject[] lockObject = null;

    [SerializeField]
    private GameObject restoreButton = null;

    [SerializeField]
    private Image inputDisable = null;

    [SerializeField]
    private Animator inputAnimator = null;

    /// <summary>
    /// Recorded once in Awake. Each Enable puts the layout back to this y, so the page reopens at
    /// its starting scroll position.
    /// </summary>
    private float initialY = 0;

    private void Awake()
    {
        inputDisable.enabled = false;
        inputAnimator.SetBool("Enable", false);
        initialY = layoutRoot.anchoredPosition.y;
        // Awake runs before Start, so this first Enable runs before the controls hold saved
        // values.
        Enable(FadeType.Immidiate);
    }

    public override Animator Enable(FadeType type)
    {
        tabController.SetTarget(tabTarget);
        // Each lock object is shown only when IsMaxRelation returns true, and is hidden otherwise.
        bool enable = RelationManager.IsMaxRelation();
        for (int i = 0, count = lockObject.Length; i < count; i++)
        {
            lockObject[i].HxSetActive(enable);
        }
        restoreButton.HxSetActive(SingletonMono<IAPSystem>.Instance.CanRestore);
        // The rebuild comes first so sizes are current. Then only y is reset to initialY, and x is
        // kept.
        LayoutRebuilder.ForceRebuildLayoutImmediate(layoutRoot);
        layoutRoot.anchoredPosition = new Vector2(layoutRoot.anchoredPosition.x, initialY);
        return base.Enable(type);
    }

    public override Animator Disable(FadeType type)
    {
        return base.Disable(type);
    }

    private void Start()
    {
        soundDisable = true;
        // Both flags are set before any control changes and cleared only after the last one, so
        // every handler they guard sees the whole load.
        isInitProcess = true;
        OptionData optionData = SingletonMono<SaveSystem>.Instance.SaveData.OptionData;
        soundId = optionData.BGMId;
        soundText.text = SingletonMono<SoundSystem>.Instance.GetNameBGM(soundId);
        bgmVolume.value = optionData.BGMVolume;
        seVolume.value = optionData.SEVolume;
        voiceVolume.value = optionData.VoiceVolume;
        bgmCheck.isOn = optionData.BGMCheck;
        // The handler is called directly so the cover and skin color match the loaded value.
        // Assigning isOn does not raise a change event when the value is unchanged. Because
        // isInitProcess is true, this updates appearance but does not start or stop BGM.
        BGMOnValueChanged(optionData.BGMCheck);
        seCheck.isOn = optionData.SECheck;
        SEOnValueChanged(optionData.SECheck);
        voiceCheck.isOn = optionData.VoiceCheck;
        VoiceOnValueChanged(optionData.VoiceCheck);
        textManual.isOn = optionData.TextManual;
        textSpeed.value = optionData.TextSpeed;
        TextOnValueChanged(textSpeed.value);
        energySaving.isOn = optionData.EnergySaving;
        vibration.isOn = optionData.Vibration;
        gyro.isOn = optionData.Gyro;
        soundDisable = false;
        isInitProcess = false;
    }

    /// <summary>
    /// Copies every control's current state, with no checks, over the shared OptionData, then saves
    /// the whole save data.
    /// </summary>
    public override void OnSave()
    {
        OptionData optionData = SingletonMono<SaveSystem>.Instance.SaveData.OptionData;
        optionData.BGMId = soundId;
        optionData.BGMVolume = bgmVolume.value;
        optionData.SEVolume = seVolume.value;
        optionData.VoiceVolume = voiceVolume.value;
        optionData.BGMCheck = bgmCheck.isOn;
        optionData.SECheck = seCheck.isOn;
        optionData.VoiceCheck = voiceCheck.isOn;
        optionData.TextManual = textManual.isOn;
        optionData.TextSpeed = textSpeed.value;
        optionData.EnergySaving = energySaving.isOn;
        optionData.Vibration = vibration.isOn;
        optionData.Gyro = gyro.isOn;
        SingletonMono<SaveSystem>.Instance.Save();
    }

    public void OnDestroy()
    {
        // The global SE volume and enable state are changed before OnSave runs, so leaving the
        // page still saves the control values.
        SoundSe.SetGlovalVolume(-1);
        SoundSe.DisableGlobal();
        OnSave();
    }

    public void OnBGMEdit()
    {
        soundSe[0].Play();
        // The sheet opens on the current soundId and reports the pick through SoundCallBack.
        soundSheet.Reset(SoundCallBack, soundId);
        soundSheet.Enable(FadeType.SlideUp);
    }

    public void SoundCallBack(SoundInfo.BgmData.BgmDataParam select)
    {
        // Updates only the field and the label. Nothing is saved until OnSave.
        soundId = select.id;
        soundText.text = SingletonMono<SoundSystem>.Instance.GetNameBGM(soundId);
    }

    public void BGMOnValueChanged(float value)
    {
        bgmVolume.value = value;
        // This float overload sets the slider itself, so it works both as the slider's handler and
        // when called in code.
        SingletonMono<SoundSystem>.Instance.SetVolume(SoundSystem.Division.BGM, value);
    }

    public void SEOnValueChanged(float value)
    {
        seVolume.value = value;
        // SE volume goes both to the global SoundSe volume and to SoundSystem's SE division.
        SoundSe.SetGlovalVolume(value);
        SingletonMono<SoundSystem>.Instance.SetVolume(SoundSystem.Division.SE, value);
    }

    public void VoiceOnValueChanged(float value)
    {
        // Voice volume is only kept in the slider, and OnSave reads it from there.
        voiceVolume.value = value;
    }

    public void BGMOnValueChanged(bool enable)
    {
        SetBGMToggle(enable);

        // Appearance is always updated, but playback changes only outside Start's load.
        if (!isInitProcess)
        {
            if (enable)
            {
                OptionData optionData = SingletonMono<SaveSystem>.Instance.SaveData.OptionData;
                // Plays a fixed tag at the BGMVolume stored in OptionData rather than at the
                // current slider value.
                SingletonMono<SoundSystem>.Instance.PlayBgm(SoundInfo.BgmTag.Tag.Turing_aquarium, optionData.BGMVolume);
            }
            else
            {
                SingletonMono<SoundSystem>.Instance.StopBgm(2f);
            }
        }
    }

    /// <summary>
    /// オン/オフで見た目と音量を切り替え
    /// </summary>
    /// <param name="enable"></param>
    private void SetBGMToggle(bool enable)
    {
        bgmCover.SetActive(!enable);
        bgmSkinText.Change(enable ? SkinInfo.Types.Color.Normal : SkinInfo.Types.Color.No_main);
    }

    public void SEOnValueChanged(bool enable)
    {
        // Unlike voice, the SE toggle also turns global SoundSe playback on or off, besides
        // changing its appearance.
        SoundSe.EnableGlobal(enable);
        seCover.SetActive(!enable);
        seSkinText.Change(enable ? SkinInfo.Types.Color.Normal : SkinInfo.Types.Color.No_main);
    }

    public void VoiceOnValueChanged(bool enable)
    {
        voiceCover.SetActive(!enable);
        voiceSkinText.Change(enable ? SkinInfo.Types.Color.Normal : SkinInfo.Types.Color.No_main);
    }

    public void TextOnValueChanged(float value)
    {
        textSpeed.value = value;
    }
    
    /// <summary>
    /// Only logs. The toggle's own isOn is what OnSave stores.
    /// </summary>
    public void OnClickVibration(bool enable)
    {
        Debug.Log("Vibration:" + vibration.isOn + "<- " + enable);
    }

    public void OnClickGyro(bool enable)
    {
        Debug.Log("Gyro:" + gyro.isOn + "<- " + enable);
    }
    
    public void OnClickEnergySaving(bool enable)
    {
        Debug.Log("EnergySave:" + energySaving.isOn + "<- " + enable);

        // Switches process mode at once, while the saved flag waits for OnSave.
        if (enable)
        {
            SingletonMono<ProcessModeSystem>.Instance.ChangeMode(ProcessModeSystem.Mode.Low);
        }
        else
        {
            SingletonMono<ProcessModeSystem>.Instance.ChangeMode(ProcessModeSystem.Mode.Normal);
        }
    }

    public void OnClickConfigInfo()
    {
        soundSe[0].Play();

        // Replaces OptionData with a fresh instance, then reruns Start to load those values into
        // the controls. isInitProcess keeps the BGM as it is during this, and nothing is written
        // to disk until OnSave.
        SingletonMono<SaveSystem>.Instance.SaveData.OptionData = new OptionData();
        Start();
    }

    public void OnClickUserInfo()
    {
        soundSe[0].Play();
    }

    public void OnClickRestoraion()
    {
        // Input is blocked before the restore request. It is unblocked in the callback whatever
        // the result, and v picks the success or failure message.
        inputDisable.enabled = true;
        inputAnimator.SetBool("Enable", true);
        soundSe[0].Play();
        SingletonMono<IAPSystem>.Instance.RestorePurchases((v) => 
        {
            inputDisable.enabled = false;
            inputAnimator.SetBool("Enable", false);
            if (v)
            {
                SingletonMono<DialogSystem>.Instance.Show("購入品の復元が完了しました", "OK", null, DialogSystem.Layout.Title);
            }
            else
            {
                SingletonMono<DialogSystem>.Instance.Show("購入品の復元に失敗しました", "OK", null, DialogSystem.Layout.Title);
            };

        });
    }

    public void OnClickSei_Init()
    {
        soundSe[0].Play();

        // The three strings are passed with Layout.TitleContentTips. The first is empty, so this
        // dialog shows no title text.
        string[] changeText =
            {
            string.Empty,"<align=\"left\">             ・セイの記憶<br>" +
                         "             ・自然対話プログラム</align><br><br>の初期化を行ないます<br>" +
                         "よろしいですか？<br>",
            "※現在蓄積しているデータおよび情報量も、<br>" +
            "初期化によってリセットされます。<br>" +
            "ご注意ください。<br><br>" +
            "※初期化を行なっても<br>" +
            "以下のデータは引き継がれます。<br>" +
            "購入した着せ替えアイテム/<br>入手したメモリ/チケット/教科書/<br>カレンダー/便利メモ/思い出/各種設定"
        };

        string[] Attention2 = {
            "<color=#ea4681>【最終通告】<br></color>",
            "<color=#ea4681>初期化を行なった場合<br>" +
            "元に戻すことはできません。<br>" +
            "本当に初期化しますか？</color><br>",
            "※現在蓄積しているデータおよび情報量も、<br>" +
            "初期化によってリセットされます。<br>" +
            "ご注意ください。<br><br>" +
            "※初期化を行なっても<br>" +
            "以下のデータは引き継がれます。<br>" +
            "購入した着せ替えアイテム/<br>入手したメモリ/チケット/教科書/<br>カレンダー/便利メモ/思い出/各種設定"
        };

        // ResetLevel runs only when both nested dialogs return 0. Any other result in either
        // dialog closes it with no change.
        SingletonMono<DialogSystem>.Instance.Show(changeText, DialogButtons, (v) =>
        {
            if (v == 0)
            {
                SingletonMono<DialogSystem>.Instance.Show(Attention2, SecondDialogButtons, (w) =>
                {
                    if (w == 0)
                    {
                        SingletonMono<SaveSystem>.Instance.SaveData.CharacterData.ResetLevel();
                        // After the level reset the Game scene is loaded, leaving this page.
                        GoHome();
                    }
                }, DialogSystem.Layout.TitleContentTips);
            }
        }, DialogSystem.Layout.TitleContentTips);
    }

    private void GoHome()
    {
        SingletonMono<SceneSystem>.Instance.Load(SceneSystem.Type.SCENE, "Game");
    }

    /// <summary>
    /// 音を鳴らす
    /// </summary>
    /// <param name="v">on</param>
    public void PlaySe(bool v)
    {
        // Returns silently while Start is loading. Otherwise true plays soundSe[0] and false plays
        // soundSe[1].
        if (soundDisable)
        {
            return;
        }

        if (v)
        {
            soundSe[0].Play();
        }
        else
        {
            soundSe[1].Play();
        }
    }

    public void PlaySe2(bool v)
    {
        if (soundDisable)
        {
            return;
        }
        
        // Unlike PlaySe, this plays index 0 for both values.
        soundSe[0].Play();
    }
}
