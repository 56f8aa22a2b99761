/*
 * Drives a talk box that reveals one line of text through an Escapement component, moves a
 * character's mouth and decides when the line ends. Show or ShowAutoEnd stores the line, fires the
 * Open animator trigger and sets the text. Each frame, Update waits for the animator to reach a
 * state tagged "On", starts the reveal, and then feeds newly revealed characters to CharaLip or
 * enables VoiceLipSync while a voice clip is set. For auto-end lines, once the text is fully
 * shown, at least WaitTime has passed and the voice (if awaited) has stopped, the NextChecker
 * given to Init may supply a following line; otherwise the box closes, after a touch when manual
 * text advance is on. OnSkip advances a touch state that the waits read, and Close stops any
 * pending wait, fires the end callbacks and restores BGM volume.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

// トーク制御用
public class TalkController : MonoBehaviour {
    /// <summary>
    /// Minimum seconds a fully shown auto-end line stays up; waitTime counts up to it and is
    /// clamped there.
    /// </summary>
    private const float WaitTime = 1.0f;

    /// <summary>
    /// Punctuation that never opens the mouth when it is the newest revealed character during text
    /// lip sync.
    /// </summary>
    private readonly HashSet<char> IgnoreChar = new HashSet<char>() { '、', '。', '？', '！', '・', '…' };

    /// <summary>
    /// Characters to reveal between mouth movements; with 3, a line of nine plain characters gives
    /// about three Talk calls.
    /// </summary>
    private const int TalkWait = 3;

    // タッチを出来る状態かをを制御
    public enum WaitTouchStateEnum {
        /// <summary>
        /// Text is still revealing; a touch skips to the full text.
        /// </summary>
        SkipCharacter,
        /// <summary>
        /// The reveal was skipped; the next touch ends the message.
        /// </summary>
        SkipMessage,
        /// <summary>
        /// The message is marked finished; touch waits complete, and auto-end stops waiting for the
        /// voice.
        /// </summary>
        SkipMessageEnd,
    }

    public delegate void EndCallBack();
    public delegate void TextEndCallBack();
    public delegate void NextCallback(TalkInfo.Serif.SerifParam next);
    /// <summary>
    /// A true result means the checker takes over the next line through the given callback (null
    /// there closes the box); false makes Update close or wait for a touch.
    /// </summary>
    public delegate bool NextChecker(TalkInfo.Serif.SerifParam now, NextCallback nextCB);

    [SerializeField]
    private TextMeshProUGUI text;

    [SerializeField]
    private Escapement escapement;

    [SerializeField]
    private Animator animator;

    [SerializeField]
    private Image inputOverlayImage;

    [SerializeField]
    private Image speakerIcon;

    [SerializeField]
    private CharaLip charaLip;

    /// <summary>
    /// The current line; non-null is what IsTalk reports, and Close sets it back to null.
    /// </summary>
    private TalkInfo.Serif.SerifParam letters = null;

    private float waitTime;
    private bool isAutoEnd;
    private AudioSource voice = null;
    private bool isOpen;
    private Coroutine nxCoroutine;
    /// <summary>
    /// Ceiling of the revealed character count at the previous frame, so Update can tell how many
    /// characters appeared since.
    /// </summary>
    private int lastCharCount;
    private NextChecker nextCallBack;
    /// <summary>
    /// Set once the next-line check has run for the current line, so nextCallBack is called only
    /// once per line.
    /// </summary>
    private bool lastFullShow;

    private event TextEndCallBack textEndCallBack;
    private event EndCallBack endCallBack;

    [SerializeField]
    private WaitTouchStateEnum waitTouchState = WaitTouchStateEnum.SkipCharacter;

    [SerializeField]
    private CharaInfo.Talk.Identifier currentCharaIdent = CharaInfo.Talk.Identifier.Invalid;
    /// <summary>
    /// Countdown of revealed characters until the mouth may move again.
    /// </summary>
    private int talkWait = 0;

    public bool IsTalk {
        get { return letters != null; }
    }

    public bool LastFullShow {
        get { return escapement.IsFullShow; }
    }

    public WaitTouchStateEnum WaitTouchState {
        get { return waitTouchState; }
        set { waitTouchState = value; }
    }

    public Image InputOverlayImage {
        get { return inputOverlayImage; }
    }

    public CharaInfo.Talk.Identifier CurrentCharaIdent {
        get { return currentCharaIdent; }
        set { currentCharaIdent = value; }
    }

    /// <summary>
    /// The mouth follows the text when there is no voice source or clip, or when text lip sync is
    /// forced.
    /// </summary>
    private bool IsTextLipSync {
        get { return voice == null || voice.clip == null || lipSyncMode == Mode.ForceText; }
    }

    public void Init(NextChecker nextCB) {
        nextCallBack = nextCB;
        SetSpeakerIcon(false);

        // LipSyncにCharaLipを設定
        voiceLipSync.CharaLip = charaLip;
    }

    void Update() {
        bool voiceLipSyncEnable = false;
        if (letters != null) {
            if (lipSyncMode != Mode.No) {
                if (IsTextLipSync) {

                    // 文字カウントをCharLipにTalk
                    int charCount = Mathf.CeilToInt(escapement.NowCharCount);
                    int diffCount = charCount - lastCharCount;
                    // charCount - 1 is the index of the newest character and must lie inside
                    // letters.text before it is read below.
                    if ((diffCount > 0) && ((charCount - 1) < letters.text.Length)) {
                        talkWait -= diffCount;
                        talkWait = Mathf.Max(talkWait, 0);

                        if (talkWait <= 0 && !IgnoreChar.Contains(letters.text[charCount - 1])) {
                            // A random opening between 0.5 and 1.0 keeps the mouth from moving
                            // identically on each character.
                            charaLip.Talk(CharaLip.OpenType.Text, UnityEngine.Random.Range(0.5f, 1.0f));
                            talkWait = TalkWait;
                        }
                    }
                } else {
                    // Voice lip sync runs only while this branch is reached; the check at the end
                    // of Update turns it off otherwise.
                    if (!voiceLipSync.enabled) {
                        voiceLipSync.enabled = true;
                    }

                    voiceLipSyncEnable = true;
                }
            }

            if (!isOpen) {   // 表示中でないときは表示中になるまで待つ
                AnimatorStateInfo info = animator.GetCurrentAnimatorStateInfo(0);
                // The reveal starts only once the Open transition has finished, so no text is
                // revealed while the box is still opening; per-line state is reset here.
                if (!animator.IsInTransition(0) && info.IsTag("On")) {
                    isOpen = true;
                    lastFullShow = false;
                    escapement.Begin();
                    WaitTouchState = WaitTouchStateEnum.SkipCharacter;
                    lastCharCount = 0;
                }
            } else if(escapement.IsFullShow) {
                if (isAutoEnd) {
                    waitTime = Mathf.Min(waitTime + Time.deltaTime, WaitTime);

                    // Stays true in manual text mode, so the voice is not awaited there.
                    bool endVoide = true;

                    if (!IsTextManual()) {
                        if (WaitTouchState == WaitTouchStateEnum.SkipMessageEnd) {
                            // スキップしていたら強制的に終わらす
                            endVoide = true;
                        } else {
                            // Unity's object bool makes a missing or destroyed AudioSource count
                            // as finished.
                            endVoide = !voice || !voice.isPlaying;
                        }
                    }

                    // Example: after 1.0 s with the voice stopped and no check yet, the checker is
                    // called once; lastFullShow then blocks repeats until OnNext or a new open
                    // resets it.
                    if (waitTime >= WaitTime && endVoide && !lastFullShow) {
                        lastFullShow = escapement.IsFullShow;
                        if (!nextCallBack(letters, OnNext)) {
                            if (!IsTextManual()) {
                                Close();
                            } else {
                                // The overlay is forced on to catch the touch, and its earlier
                                // state is put back once the touch arrives.
                                bool prevInputEnabled = InputOverlayImage.enabled;
                                InputOverlayImage.enabled = true;

                                Debug.Log("タッチまち開始2:" + WaitTouchState + " " + prevInputEnabled);
                                // Polls every frame until OnSkip has moved the state to
                                // SkipMessageEnd, then closes.
                                nxCoroutine = StartCoroutine(
                                                  WaitCondition(
                                                      IsTouchScreenForNextMessage2,
                                                      () => {
                                    Debug.Log( "タッチまち終了2:" + prevInputEnabled);
                                    InputOverlayImage.enabled = prevInputEnabled;
                                    Close();
                                })
                                              );
                            }
                        }
                    }
                } else {
                   // Lines shown without auto-end never close here; their text-end callbacks fire
                   // once, because CallTextEndCB empties the event before invoking it.
                   CallTextEndCB();
                }
            } else {
                // While revealing, this keeps lastCharCount one frame behind for the difference
                // computed above.
                int charCount = Mathf.CeilToInt(escapement.NowCharCount);
                lastCharCount = charCount;
                lastFullShow = escapement.IsFullShow;
            }
        }

        // Covers every frame with no line, no lip sync mode or text lip sync, including after
        // Close.
        if (!voiceLipSyncEnable && voiceLipSync.enabled) {
            voiceLipSync.enabled = false;
        }
    }

    /// <summary>
    /// Callback handed to the NextChecker: a new line restarts the reveal without replaying the
    /// Open animation; null closes the box.
    /// </summary>
    private void OnNext(TalkInfo.Serif.SerifParam selif) {
        letters = selif;
        if (letters != null) {
            ShowLetter();
            escapement.Begin();
            WaitTouchState = WaitTouchStateEnum.SkipCharacter;
            lastCharCount = 0;
            lastFullShow = false;
        } else {
            Close();
        }
    }

    public void Show(TalkInfo.Serif.SerifParam text, EndCallBack cb, AudioSource voice = null) {
        // Any callbacks still pending from the previous line fire first, so cb is the only one
        // left for this line.
        CallEndCB();
        endCallBack += cb;

        letters = text;
        isAutoEnd = false;
        this.voice = voice;
        Begin();
    }

    public void ShowAutoEnd(TalkInfo.Serif.SerifParam text, EndCallBack cb, AudioSource voice = null) {
        // A null line is ignored outright, keeping the current line and its callbacks.
        if (text == null) {
            return;
        }

        CallEndCB();
        endCallBack += cb;

        letters = text;
        isAutoEnd = true;
        this.voice = voice;
        Begin();
    }

    public void AddTextEndCallback(TalkController.TextEndCallBack cb) {
        textEndCallBack += cb;
    }

    public void AddEndCallback(TalkController.EndCallBack cb) {
        endCallBack += cb;
    }

    void Begin() {
        // text有効時のみそのままスタート
        if (text != null) {
            escapement.Clear();

            isOpen = false;
            animator.SetTrigger("Open");
            animator.Update(0);  // trigger発動後1frame遅延させたくないので強制的に反映させる
            ShowLetter();
        }
    }

    /// <summary>
    /// isReset true skips restoring the BGM volume from the saved options.
    /// </summary>
    public void Close(bool isReset = false) {

        if (IsTextLipSync) {
            // 口停止
            charaLip.Talk(CharaLip.OpenType.Text, 0.0f);
        }

        // Stops a pending touch wait so its action cannot close the box a second time.
        if (nxCoroutine != null) {
            StopCoroutine(nxCoroutine);
            nxCoroutine = null;
        }

        letters = null;

        animator.SetTrigger("Close");
        animator.Update(0);  // trigger発動後1frame遅延させたくないので強制的に反映させる

        // Runs after letters is cleared, so IsTalk is already false inside the end callbacks.
        CallEndCB();

        WaitTouchState = WaitTouchStateEnum.SkipCharacter;

        if (!isReset) {
            // オプションのボリュームに戻す
            var optionData = SingletonMono<SaveSystem>.Instance.SaveData.OptionData;
            SingletonMono<SoundSystem>.Instance.SetVolume(SoundSystem.Division.BGM, optionData.BGMVolume);
        }
    }

    private void CallTextEndCB() {
        if (textEndCallBack != null) {
            // The event is emptied before invoking, so each subscription fires at most once and a
            // callback may subscribe again.
            TalkController.TextEndCallBack cb = textEndCallBack;
            textEndCallBack = null;
            cb();
        }
    }

    private void CallEndCB() {
        if(endCallBack != null) {
            TalkController.EndCallBack cb = endCallBack;
            endCallBack = null;
            cb();
        }
    }

    private void ShowLetter() {
        waitTime = 0;

        // The two reminder identifiers use the tag pass that excludes text between brackets; every
        // other speaker gets the full tag pass.
        if (currentCharaIdent == CharaInfo.Talk.Identifier.MemoRemind 
            || currentCharaIdent == CharaInfo.Talk.Identifier.CalendarRemind) {
            this.text.text = SingletonMono<LocalizeSystem>.Instance.ApplyTagExcludeBetweenBrackets(letters.text);
        } else {
            this.text.text = SingletonMono<LocalizeSystem>.Instance.ApplyTag(letters.text);
        }
    }

    // 文字送りのスキップ
    public void OnSkip() {
        // First touch while revealing skips to full text (if Skip succeeds); a touch on full text,
        // or a second touch after a skip, ends the message. Touches in SkipMessageEnd change
        // nothing.
        if (WaitTouchState == WaitTouchStateEnum.SkipCharacter) {
            if (escapement.IsFullShow) {
                WaitTouchState = WaitTouchStateEnum.SkipMessageEnd;
            } else if (escapement.Skip()) {
                WaitTouchState = WaitTouchStateEnum.SkipMessage;
            }
        } else if (WaitTouchState == WaitTouchStateEnum.SkipMessage) {
            WaitTouchState = WaitTouchStateEnum.SkipMessageEnd;
        }
    }

    /// <summary>
    /// True once the state has moved past prevState; e.g. prevState SkipCharacter with current
    /// SkipMessage returns true. isWaitTouch records the result for DisableInputEnumerator.
    /// </summary>
    public bool IsTouchScreenForMessageNext(WaitTouchStateEnum prevState) {
        if (prevState == WaitTouchStateEnum.SkipMessageEnd) {
            Debug.Log("既にSkipMessageEnd");
            isWaitTouch = false;
            return true;
        } else if (prevState == WaitTouchStateEnum.SkipCharacter) {
            if (WaitTouchState == WaitTouchStateEnum.SkipMessage
                    || WaitTouchState == WaitTouchStateEnum.SkipMessageEnd) {
                isWaitTouch = false;
                return true;
            }
        } else if (prevState == WaitTouchStateEnum.SkipMessage) {
            if (WaitTouchState == WaitTouchStateEnum.SkipMessageEnd) {
                isWaitTouch = false;
                return true;
            }
        }

        isWaitTouch = true;
        return false;
    }

    public bool IsTouchScreenForNextMessage2() {
        if (WaitTouchState == WaitTouchStateEnum.SkipMessageEnd) {
            isWaitTouch = false;
            return true;
        }
        isWaitTouch = true;
        return false;
    }

    public void SetSpeakerIcon(bool enable) {
        speakerIcon.gameObject.SetActive(enable);
    }

    /// <summary>
    /// Manual advance applies only when the option is on and the character is not in a gyro state;
    /// a missing CharacterStateData counts as no gyro.
    /// </summary>
    public bool IsTextManual() {
        CharacterStateData data = charaLip.GetComponentInParent<CharacterStateData>();
        bool isGyro = (data && (data.GyroState != CharacterStateData.GyroStateEnum.None));
        if (isGyro) {
            Debug.Log("ジャイロ中" + data.GyroState);
        }

        var optionData = SingletonMono<SaveSystem>.Instance.SaveData.OptionData;
        return (optionData.TextManual && !isGyro);
    }

    bool isWaitTouch = false;
    /// <summary>
    /// Waits while the animator plays a state named "Close", for about two seconds at most, then
    /// hides the input overlay unless a touch wait or a line is active.
    /// </summary>
    public IEnumerator DisableInputEnumerator() {
        var startTime = Time.time;
        while(true) {
            if(Time.time - startTime > 2) {
                break;
            }

            AnimatorStateInfo info = animator.GetCurrentAnimatorStateInfo(0);
            if (!info.IsName("Close")) {
                break;
            } else {
                yield return null;
            }
        }

        if (!isWaitTouch && !IsTalk) {
            inputOverlayImage.enabled = false;
        } else {
            if(isWaitTouch) {
                Debug.Log("!!! タッチ待ち中です");
            }

            if(IsTalk) {
                Debug.Log("!!! 表示中です");
            }
        }

        if(Time.time - startTime > 0) {
            Debug.Log("TalkEnd:" + (Time.time - startTime) + "s待ち");
        }
    }

    public enum Mode
    {
        Normal,     // テキスト、ボイスの状態をみて決定
        ForceText,  // テキスト強制
        No,         // 何もしない
    }

    // リップシンク用のフラッグ
    [SerializeField]
    private VoiceLipSync voiceLipSync;
    /// <summary>
    /// No skips all lip sync, and Update then keeps VoiceLipSync disabled.
    /// </summary>
    private Mode lipSyncMode = Mode.Normal;

    public void SetLipSyncMode(Mode mode) {
        lipSyncMode = mode;
    }

    /// <summary>
    /// Checks the condition once per frame and runs the action on the first frame it holds.
    /// </summary>
    public IEnumerator WaitCondition(System.Func<bool> conditon, System.Action action) {
        while (!conditon()) {
            yield return null;
        }

        action();

        nxCoroutine = null;        
    }
}
