/*
 * Loads a character's conversation data and plays lines with text, voice, animation and optional
 * inline statements. Init merges the TalkInfo sheets for a relationship level into three stores:
 * talkData indexed by Identifier, a flat serif list textData, and a voice list soundList. It also
 * builds a queue of remaining variant numbers for each non-random key. Play either resolves an
 * identifier to a serif key through Execute or takes a serif or raw text, ExecuteSerif prepares
 * voice, motion and start statements, and TalkController shows the line. End statements can chain
 * lines, offer choices or redirect later keys, and finishing a talk runs the stored callback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using static TalkInfo.Serif;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;
using CharaInfo;
using static CharaInfo.Talk;

/// <summary>
/// 会話管理
/// 会話情報読み込みや会話再生などの管理を行う
/// </summary>
public class TalkManager : MonoBehaviour
{
    // ボイスリソースディレクトリ
    public const string VoiceResourceFolder = "Sound\\Voice\\";

    // UI
    [SerializeField]
    TalkController talkController;
    [SerializeField]
    TalkChoice talkChoices;           // 選択肢UI
    [SerializeField]
    CharacterLoader character;        // キャラクター管理
    [SerializeField]
    AudioSource audioSource;
    [SerializeField]
    Image inputDisableImage;          // 入力無効用の画像

    // 会話リアクションの配列
    TalkInfo.Talk.TalkParam[] talkData;
    // セリフ情報
    List<SerifParam> textData = new List<SerifParam>();
    // 会話管理
    Dictionary<string, Queue<int>> talkControl = new Dictionary<string, Queue<int>>();
    // 会話抑制のフラグ
    bool suppressTalk = false;
    // メインストーリーの次会話
    private int nextPlayMain = 0;
    /// <summary>
    /// nextPlayMain holds the next main story index, loaded from save data. nowMainStoryCnt holds
    /// the number of main story entries, and IsPlayMainStoryNow compares the two.
    /// </summary>
    private int nowMainStoryCnt = 0;

    // ボイス情報
    private List<string> soundList = new List<string>();
    [SerializeField]
    private SoundBgm soundBgm;

    // 共通コールバック
    TalkController.NextCallback nextCallback;
    /// <summary>
    /// The wait coroutine from PlayConditionCoroutine is kept here so Stop can cancel it before its
    /// chained line runs.
    /// </summary>
    private Coroutine nxCoroutine;
    /// <summary>
    /// This is the callback passed to Play. ExecuteEndCallback clears it before invoking it, so it
    /// runs at most once.
    /// </summary>
    private Action endCallback;

    // 拡張パーサー
    private Dictionary<string, ParseStatement> startParser;
    private Dictionary<string, ParseStatement> endParser;
    /// <summary>
    /// nx and if return true because they hand the continuation to nextCB or the choice UI. bgm, ls
    /// and ov return false.
    /// </summary>
    delegate bool ParseStatement(string text, TalkController.NextCallback nextCB);

    // Argument
    object[] args;

    // 最後に実行したキー
    private string lastExeKey = null;

    // Override
    Dictionary<string, SelfOverrideInfo> overrideInfo = new Dictionary<string, SelfOverrideInfo>();
    /// <summary>
    /// Redirects one serif key to another for a limited number of plays. Execute decrements the
    /// count on each hit and removes the entry when it runs out.
    /// </summary>
    class SelfOverrideInfo
    {
        // コンストラクタ
        public SelfOverrideInfo(string overrideKey, int count)
        {
            Init(overrideKey, count);
        }

        // 上書きキー
        public string OverrideKey
        { get { return overrideKey; }}

        // 初期化
        public void Init(string overrideKey, int count)
        {
            this.overrideKey = overrideKey;
            this.count = count;
        }

        // カウントを減らし0なら終了を返す
        public bool DelCount()
        {
            // Uses pre-decrement. A count of 2 redirects twice, returning false and then true,
            // while a count of 0 or less still redirects once before it is removed.
            return --count <= 0;
        }

        
        // condition
        string overrideKey;
        int count;
    }

    /// <summary>
    /// メインストーリー再生を待機中か
    /// </summary>
    public bool IsPlayMainStoryNow
    {
        // True while saved progress has not reached the main story count; with 3 of 5 entries
        // played it is true.
        get { return nextPlayMain < nowMainStoryCnt; }
    }

    // 再生中
    public bool IsTalk
    {
        get { return talkController.IsTalk; }
    }

    // 最後までセリフ表示中
    public bool LastFullShow
    {
        get { return talkController.LastFullShow; }
    }

    public TalkChoice TalkChoices
    {
        get { return talkChoices; }
    }

    public TalkController TalkController
    {
        get { return talkController; }
    }

    /// <summary>
    /// Hands the end-statement parser to TalkController and builds the two statement tables, keyed
    /// by the text before the colon. Start parsers run while a line is prepared; end parsers run
    /// through the callback given to TalkController.
    /// </summary>
    private void Awake()
    {
        talkController.Init(ParseStatementOnEndTalk);
        inputDisableImage.enabled = false;
        startParser = new Dictionary<string, ParseStatement>
        {
            { "bgm", ParseBgm },
            { "ls", ParceNoLipSync },
        };
        endParser = new Dictionary<string, ParseStatement>
        {
            { "nx", ParseNx },
            { "if", ParseIf },
            { "ov", ParseOv }
        };
    }

    /// <summary>
    /// 初期化
    /// </summary>
    /// <param name="personality">キャラクターの性格情報を使用するか</param>
    public void Init(int level = -1, bool personality = true)
    {
        CharacterData data = SingletonMono<SaveSystem>.Instance.SaveData.CharacterData;
        // The talk entry for each relationship level is a comma-separated list of sheet names. A
        // non-negative level argument overrides the saved level.
        string talkStr = character.CharaInfo.talk[(level >= 0) ? level : data.NowRelationLevel];

        // Every queue is rebuilt below, so variant order restarts and main story progress is
        // reread from save data.
        talkControl.Clear();

        nowMainStoryCnt = 0;
        nextPlayMain = 0;

        // 会話リアクションの配列を作成
        talkData = new TalkInfo.Talk.TalkParam[48];

        // セリフ情報をクリア
        textData.Clear();

        // 登録済みサウンドリストをクリア
        soundList.Clear();
        // Each sheet is looked up first with the personality suffix and then without it. Passing
        // personality as false uses suffix 0.
        string[] talk = talkStr.Split(',');
        for (int i = 0, n = talk.Length; i < n; ++i)
        {
            int personalityNum = (personality) ? data.Personality : 0;
            TalkInfo talkSheet = Resources.Load<TalkInfo>("Assets/TalkInfo(" + talk[i] + "-" + personalityNum + ")");   // 指定性格の会話データを取得
            if (talkSheet == null)      // 指定性格の会話データが無いならば性格指定無しのデータを取得
                talkSheet = Resources.Load<TalkInfo>("Assets/TalkInfo(" + talk[i] + ")");
            if (talkSheet)
                talkSheet = Instantiate(talkSheet);

            if (talkSheet)
            {
                foreach (var param in talkSheet.TalkSheet.Param)
                {
                    // A later sheet overwrites an earlier sheet's entry for the same identifier.
                    talkData[(int)param.identifier] = param;
                }

                // 登録前のボイス数を一時保存
                var beforeListCnt = soundList.Count;

                // サウンドリストにコピー
                foreach (var param in talkSheet.VoiceSheet.Param)
                {
                    // Voices are appended so the serif loop below can shift each sheet-local
                    // voiceId by the earlier count. For example, with 12 voices already loaded, a
                    // sheet's voice 3 becomes index 15.
                    soundList.Add(param.fileName);
                }

                // セリフ情報を登録
                foreach (SerifParam param in talkSheet.SerifSheet.Param)
                {
                    // ボイス無しはそのまま
                    if (param.voiceId >= 0)
                        param.voiceId += beforeListCnt;
                    textData.Add(param);
                }
            }
        }

        // 次のメインストーリー再生情報をセーブデータから取得
        nextPlayMain = SingletonMono<SaveSystem>.Instance.SaveData.UserData.MainStory;

        // 会話管理情報作成
        foreach (var reaction in talkData)
        {
            // A null slot is an identifier that no loaded sheet defined.
            if (reaction == null)
                continue;

            // Random keys need no queue, because Execute appends a random variant number directly.
            if (reaction.type == CharaInfo.Talk.Type.Random)        // ランダムならスルー
                continue;

            var answer = new List<int>();
            for (int i = 0; i < reaction.keyCount.Length; i++)
            {
                string talkKey = reaction.keyFront[i];
                // A key prefix shared by several reactions gets only one queue, created by the
                // first reaction.
                if (talkControl.ContainsKey(talkKey))
                    continue;

                // keyCount is the number of variants under this prefix, numbered from 0.
                int playRange = reaction.keyCount[i];       // 一つ以上は再生可能
                int lastPlayNumber = 0;                           // 次の再生番号
                // Main story queues start at the saved position so played entries are skipped. For
                // example, saved 2 with 5 entries queues 2, 3 and 4. nowMainStoryCnt takes the
                // count of the last main key.
                if (reaction.type == CharaInfo.Talk.Type.Main)
                {
                    lastPlayNumber = nextPlayMain;
                    nowMainStoryCnt = playRange;
                }

                Queue<int> container = null;
                // For RandomQue, the remaining numbers are collected, passed through HxShuffle and
                // queued, and the shared list is cleared for the next key.
                if (reaction.type == CharaInfo.Talk.Type.RandomQue)
                {
                    for (int k = lastPlayNumber; k < playRange; ++k)
                    {
                        answer.Add(k);
                    }
                    answer.HxShuffle();
                    container = new Queue<int>(answer);
                    answer.Clear();
                }
                else
                {
                    // Every other type queues its numbers in ascending order.
                    container = new Queue<int>();
                    for (int k = lastPlayNumber; k < playRange; ++k)
                    {
                        container.Enqueue(k);
                    }
                }
                talkControl.Add(talkKey, container);
            }
        }
    }

    /// <summary>
    /// 会話抑制のフラグをセットする
    /// </summary>
    /// <param name="suppressTalk">会話を抑制するならtrue</param>
    public void SetSuppressTalkFlag(bool suppressTalk)
    {
        // While talk is suppressed, the input-blocking image is shown and each Play overload skips
        // playback but still runs its callback.
        inputDisableImage.enabled = suppressTalk;
        this.suppressTalk = suppressTalk;
    }

    /// <summary>
    /// Stops any current talk first, which also fires the previous end callback. Returns true when
    /// a line was shown. When talk is suppressed, the identifier is unknown or the lookup fails,
    /// the callback runs at once and false is returned. Passing uiInput as false shows the blocking
    /// image.
    /// </summary>
    public bool Play(Identifier identifier, int id, bool uiInput = false, Action callBack = null, 
        bool autoEnd = true, params object[] args)
    {
        Stop();

        // ExecuteSerif uses these as string.Format arguments. They stay set for lines chained by
        // nx until the next Play.
        this.args = args;
        
        if (!suppressTalk)
        {
            talkController.CurrentCharaIdent = identifier;
            var talk = GetReaction(identifier);
            if (talk != null && Execute(talk, id, autoEnd))
            {
                inputDisableImage.enabled = !uiInput;
                endCallback = callBack;
                return true;
            }
        }
        callBack?.Invoke();
        
        return false;
    }

    /// <summary>
    /// Copies motion, voice, statement and text into the loaded serif with the same key, so later
    /// plays of that key use the new content. Unknown keys are ignored.
    /// </summary>
    public void OverwriteSerifParam(SerifParam serif)
    {
        var data = GetSerif(serif.key);
        if(data != null)
        {
            data.motionNo = serif.motionNo;
            data.voiceId = serif.voiceId;
            data.statement = serif.statement;
            data.text = serif.text;
        }
    }

    /// <summary>
    /// Plays by key only, taking the content from the loaded data. This path bypasses the queues,
    /// overrides and main story tracking.
    /// </summary>
    public bool Play(SerifParam serif, bool uiInput = false, Action callBack = null, 
        bool autoEnd = true, params object[] args)
    {
        Stop();

        this.args = args;

        if (!suppressTalk)
        {
            var exeResult = ExecuteSerif(serif.key);
            if (exeResult != null && ShowSelf(exeResult, autoEnd, false))
            {
                inputDisableImage.enabled = !uiInput;
                endCallback = callBack;
                return true;
            }
        }

        callBack?.Invoke();
        return false;
    }

    /// <summary>
    /// 個別の会話再生
    /// </summary>
    /// <param name="talkText">会話文</param>
    /// <param name="uiInput">UI操作の有無</param>
    /// <param name="callBack">終了後のコールバック</param>
    /// <returns>会話再生の実行の成否 （無効なIDや会話抑制中だとfalse）</returns>
    public bool Play(string talkText, bool uiInput = false, Action callBack = null,
        bool autoEnd = true, int voiceNum = -1, int motionNum = -1)
    {
        // Raw text skips the serif lookup and start statements. voiceNum indexes soundList
        // directly, and -1 leaves out voice or motion.
        Stop();
        args = null;

        if (suppressTalk == false && talkText!=null)
        {
            character.Linker.Animator.SetBool("IsTalk", true);

            if (motionNum != -1)
            {
                character.Linker.Animator.SetInteger("SelectNo", motionNum);
                character.Linker.Animator.SetTrigger("Talk");
            }

            talkController.SetSpeakerIcon(false);

            if (voiceNum != -1)
                PlayTalkVoice(audioSource, VoiceResourceFolder + soundList[voiceNum]);
            else
                audioSource.clip = null;

            if (autoEnd)
                talkController.ShowAutoEnd(new SerifParam() { text = talkText }, OnEnd,audioSource);
            else
                talkController.Show(new SerifParam() { text = talkText }, OnEnd, audioSource);

            inputDisableImage.enabled = !uiInput;
            endCallback = callBack;
            return true;
        }
        else
        {
            if (callBack != null)
                callBack();
        }

        return false;
    }

    /// <summary>
    /// 会話再生を終了する
    /// </summary>
    public void Stop()
    {
        // The wait coroutine is cancelled first so a pending nx line cannot start after the close.
        // The end callback then runs, releasing callers that wait on the previous talk.
        if(nxCoroutine != null)
        {
            StopCoroutine(nxCoroutine);
            nxCoroutine = null;
        }

        talkController.Close(false);
        ExecuteEndCallback();
    }

    /// <summary>
    /// 指定した会話リアクションを取得する
    /// </summary>
    /// <param name="key">指定会話</param>
    /// <returns>会話リアクション</returns>
    private TalkInfo.Talk.TalkParam GetReaction(Identifier identifier)
    {
        // Returns null before Init has run or when the identifier lies beyond the array.
        return (talkData != null && (int)identifier < talkData.Length) ? talkData[(int)identifier] : null;
    }

    /// <summary>
    /// 会話データの中から指定したセリフの情報を取得する
    /// </summary>
    /// <param name="key">セリフのキーワード</param>
    /// <returns>指定したセリフの情報を返す（見つからない場合はnull）</returns>
    SerifParam GetSerif(string key)
    {
        // Linear search that returns the first serif with the key, or null if none matches.
        return textData.Find(v=>v.key == key);
    }

    /// <summary>
    /// Builds a serif key by appending a number to keyFront[no]: a random number for Random,
    /// otherwise the next queued number. It then applies any override and shows the line. Returns
    /// false for an empty reaction, a finished main story or a missing serif.
    /// </summary>
    private bool Execute(TalkInfo.Talk.TalkParam talk, int no, bool autoEnd)
    {
        if (0 >= talk.keyCount.Length)
            return false;

        // 制約のキー番号の範囲外指定にも対応
        no = Mathf.Min(talk.keyCount.Length - 1, no);

        // 指定の会話データから指定会話リアクションキーの再生可能か判定を行う
        string serifKey = talk.keyFront[no];
        // Random.Range excludes its upper bound, so a prefix with keyCount 4 gets a suffix from 0
        // to 3.
        if (talk.type == CharaInfo.Talk.Type.Random)   // ランダム指定
        {
            serifKey += Random.Range(0, talk.keyCount[no]);
        }
        else
        {
            var talkInfo = talkControl[serifKey];
            // An empty queue is refilled starting from 0, except for Main, which returns false so
            // the story does not repeat.
            if (talkInfo.Count == 0)
            {
                if (CharaInfo.Talk.Type.Main == talk.type)
                    return false;

                int keyCount = 0;
                // Walks back from slot no to the nearest slot with a positive count. With counts
                // {3,0} and no 1, the queue refills with 0 to 2 under keyFront[1].
                for (int i = no; i >= 0; --i)
                {
                    keyCount = talk.keyCount[i];
                    if (0 < keyCount)
                        break;
                }

                var index = new int[keyCount];
                for (int i = 0; i < keyCount; ++i)
                {
                    index[i] = i;
                }
                if (talk.type == CharaInfo.Talk.Type.RandomQue)
                {
                    index.HxShuffle();
                }

                for (int i = 0; i < keyCount; ++i)
                {
                    talkInfo.Enqueue(index[i]);
                }
            }

            // The queue is still empty only when every count up to no is 0, and the key then stays
            // the bare prefix.
            if (0 < talkInfo.Count)
            {
                var answer = talkInfo.Dequeue();
                // For Main, nextPlayMain takes the dequeued number and ShowSelf then increments
                // it, so saved progress points past the line just played.
                if (CharaInfo.Talk.Type.Main == talk.type)
                    nextPlayMain = answer;

                serifKey += answer;
            }
        } 

        SelfOverrideInfo overrideParam = null;
        // An override registered by an ov statement replaces the computed key.
        if (overrideInfo.TryGetValue(serifKey, out overrideParam))
        {
            // カウント終了したらマップから削除
            if (overrideParam.DelCount())
                overrideInfo.Remove(serifKey);
            serifKey = overrideParam.OverrideKey;
        }

        // 選択肢と会話
        if (talkChoices.IsOn)
        {
            // Any open choice list is closed before the new line starts.
            talkChoices.Off();
        }

        var exeResult = ExecuteSerif(serifKey);
        if (exeResult != null)
        {
            return ShowSelf(exeResult, autoEnd, talk.type == CharaInfo.Talk.Type.Main);
        }

        return false;
    }

    /// <summary>
    /// Main lines end through OnMainEnd, so progress is saved only after the line finishes. autoEnd
    /// chooses ShowAutoEnd over Show. The method returns true unconditionally.
    /// </summary>
    private bool ShowSelf(SerifParam talkInfo, bool autoEnd, bool isMain)
    {
        // 会話スタート
        if (autoEnd)
            talkController.ShowAutoEnd(talkInfo, isMain ? (TalkController.EndCallBack)OnMainEnd : OnEnd, audioSource);
        else
            talkController.Show(talkInfo, isMain ? (TalkController.EndCallBack)OnMainEnd : OnEnd, audioSource);

        // メインストーリー再生管理情報を更新
        if (isMain)
            nextPlayMain++;

        return true;
    }

    /// <summary>
    /// Records the key for ExecuteEndCallback, resets lip sync, runs start statements, and starts
    /// the motion and voice. Returns null for an unknown key, after clearing the clip.
    /// </summary>
    private SerifParam ExecuteSerif(string key)
    {
        lastExeKey = key;
        var talkInfo = GetSerif(key);
        if (talkInfo != null)
        {
            TalkController.SetLipSyncMode(global::TalkController.Mode.Normal);
            ParseStatementOnStartTalk(talkInfo);
            character.Linker.Animator.SetBool("IsTalk", true);
            if (talkInfo.motionNo >= 0)
            {
                character.Linker.Animator.SetInteger("SelectNo", talkInfo.motionNo);
                character.Linker.Animator.SetTrigger("Talk");
            }

            talkController.SetSpeakerIcon(false);
            if (talkInfo.voiceId >= 0)
                PlayTalkVoice(audioSource, VoiceResourceFolder +soundList[talkInfo.voiceId]);
            else
                audioSource.clip = null;

            if(args != null && args.Length > 0)
            {
                try
                {
                    // Formatting builds a new SerifParam, so the stored text keeps its
                    // placeholders. If a FormatException is thrown, the unformatted line is used.
                    talkInfo = new SerifParam() { key = talkInfo.key, text = string.Format(talkInfo.text, args), statement = talkInfo.statement, motionNo = talkInfo.motionNo, voiceId = talkInfo.voiceId };
                }
                catch (System.FormatException)
                {

                }
            }
        }
        else
        {
            audioSource.clip = null;
        }

        return talkInfo;
    }

    public void PlayConditionCoroutine(Func<bool> conditon, Action action)
    {
        // The handle is stored so Stop can cancel the wait before its action runs.
        nxCoroutine = StartCoroutine(WaitCondition(conditon, action));
    }

    /// <summary>
    /// Checks the condition once per frame, runs the action on the first frame it is true, then
    /// clears the handle.
    /// </summary>
    public IEnumerator WaitCondition(Func<bool> conditon, Action action)
    {
        while (!conditon.Invoke())
        {
            yield return null;
        }

        // 実行
        action();

        nxCoroutine = null;
    }

    private void OnMainEnd()
    {
        // メインストーリーの進行状況を保存
        UserData userData = SingletonMono<SaveSystem>.Instance.SaveData.UserData;
        // nextPlayMain was already advanced by ShowSelf, so the saved value points to the next
        // entry to play.
        userData.MainStory = nextPlayMain;
        SingletonMono<SaveSystem>.Instance.Save();
        OnEnd();
    }

    private void OnEnd()
    {
        // Starts TalkController's input-disable routine, then runs the shared end handling.
        StartCoroutine(talkController.DisableInputEnumerator());
        ExecuteEndCallback();
    }

    private void ExecuteEndCallback()
    {
        Debug.Log("ExecuteEndCallback:" + lastExeKey);
        // For every key except this literal one, the BGM chosen in the options is restored when
        // the current tag differs from it.
        if(lastExeKey != "EVOLUTIONn_0_27")
        {
            //エンドロール再生前に特別処理
            if(soundBgm)
            {

                OptionData option = SingletonMono<SaveSystem>.Instance.SaveData.OptionData;
                var bgmTag = (SoundInfo.BgmTag.Tag)option.BGMId;
                if (bgmTag != soundBgm.Tag)
                {
                    soundBgm.SetTag(bgmTag);
                    soundBgm.Play();
                }

            }
        }
        character.Linker.Animator.SetBool("IsTalk", false);

        // 必要に応じてコールバックへ
        if (endCallback != null)
        {
            // The field is cleared before the call, so a callback that starts a new Play keeps its
            // own callback and is not rerun.
            var cb = endCallback;
            endCallback = null;
            cb();
        }
    }

    /// <summary>
    /// Receives a serif key from the choice UI and passes the prepared line to the stored
    /// continuation. A value starting with an underscore stops the talk instead. The continuation
    /// is cleared first, so a second choice is ignored.
    /// </summary>
    private void OnChoice(string value)
    {
        if (nextCallback != null)
        {
            var callback = nextCallback;
            nextCallback = null;

            if (value.IndexOf('_') != 0)
            {
                callback(ExecuteSerif(value));
            }
            else
            {
                Stop();
            }
        }
    }

    public int GetTalkCount(Identifier talk, int no)
    {
        // Reads the variant count of slot no for a reaction loaded by Init.
        return talkData[(int)talk].keyCount[no];
    }

    //------------------------------------------------
    // ボイス再生
    //------------------------------------------------
    public void PlayTalkVoice(AudioSource source, string voiceFileName)
    {
        // Voice plays only when it is enabled in the options, and BGM is then halved; a BGM volume
        // of 0.8 becomes 0.4.
        OptionData option = SingletonMono<SaveSystem>.Instance.SaveData.OptionData;

        // 音声ありの場合はBGMボリュームを下げる
        if (option.VoiceCheck)
        {
            // キャラクターの場合はアイコンを切り替え
            if(IsVoiceIconVoice(voiceFileName))
                talkController.SetSpeakerIcon(true);

            PlayVoice(source, voiceFileName);
            SingletonMono<SoundSystem>.Instance.SetVolume(SoundSystem.Division.BGM, option.BGMVolume * 0.5f);
        }
    }
    /// <summary>
    /// Converts the linear voice volume to decibels for the mixer's VoiceVolume parameter. A volume
    /// of 1 gives 0 dB, 0.5 about -6 dB, and 0 or voice off gives -80 dB. The clip still plays in
    /// that last case but is muted by the mixer.
    /// </summary>
    public static void PlayVoice(AudioSource source, string voiceFileName)
    {
        OptionData option = SingletonMono<SaveSystem>.Instance.SaveData.OptionData;

        source.clip = Resources.Load(voiceFileName) as AudioClip;
        source.Play();

        var volume = (option.VoiceCheck == false) ? 0f : option.VoiceVolume;
        var result = (volume <= 0f) ? -80f : Mathf.Log10(volume) * 20f;
        source.outputAudioMixerGroup.audioMixer.SetFloat("VoiceVolume", result);
    }

    public void PlayVoice(int voiceId)
    {
        PlayVoice(audioSource, VoiceResourceFolder + soundList[voiceId]);
    }

    /// <summary>
    /// Applies the same volume mapping as the path overload, for a clip that is already loaded.
    /// </summary>
    public static void PlayVoice(AudioSource source, AudioClip audioClip)
    {
        OptionData option = SingletonMono<SaveSystem>.Instance.SaveData.OptionData;

        source.clip = audioClip;
        source.Play();

        var volume = (option.VoiceCheck == false) ? 0f : option.VoiceVolume;
        var result = (volume <= 0f) ? -80f : Mathf.Log10(volume) * 20f;
        source.outputAudioMixerGroup.audioMixer.SetFloat("VoiceVolume", result);
    }

    // ボイス終了
    public static void StopVoice(AudioSource source)
    {
        if (source)
        {
            source.Stop();
        }
    }

    private bool IsVoiceIconVoice(string voiceFileName)
    {
        var key = talkController.CurrentCharaIdent;
        // Only tutorial and evolution identifiers can show the speaker icon. Whether they do
        // depends on the file name prefix once the folder is removed.
        if (key == Identifier.Tutorial ||
            key == Identifier.TutorialAf ||
            key == Identifier.TutorialEx ||
            key == Identifier.Evolution)
        {
            string voiceFile = voiceFileName.Replace(VoiceResourceFolder, string.Empty);
            // アイコンないボイスも存在するので、制限する
            bool isIconVoice = voiceFile.StartsWith("ev") || voiceFile.StartsWith("t");
            isIconVoice |= voiceFile.StartsWith("s_0_133");
            if (isIconVoice)
            {
                if (voiceFile.StartsWith("t022") || voiceFile.StartsWith("t029"))
                {
                    isIconVoice = false;
                }
            }
            return isIconVoice;
        }
        return false;
    }

    #region 拡張パーサー
    /// <summary>
    /// A statement is a list of entries separated by '/', each written as name or name:argument.
    /// Only names found in startParser run here, and they get an empty argument when there is no
    /// colon.
    /// </summary>
    private void ParseStatementOnStartTalk(SerifParam now)
    {
        nextCallback = null;
        if (!string.IsNullOrEmpty(now.statement))
        {
            // パーサー開始
            var statements = now.statement.Split('/');
            foreach (var statement in statements)
            {
                // パース
                if (!string.IsNullOrEmpty(statement))
                {
                    var param = statement.Split(':');
                    if (startParser.ContainsKey(param[0]))
                        startParser[param[0]](param.Length > 1 ? param[1] : string.Empty, null);
                }
            }
        }
    }

    /// <summary>
    /// Uses the same format as start statements but runs endParser entries with the continuation.
    /// Returns true if any of them took over what happens next.
    /// </summary>
    private bool ParseStatementOnEndTalk(SerifParam now, TalkController.NextCallback nextCB)
    {
        nextCallback = null;
        bool isParsed = false;
        // パース
        if (!string.IsNullOrEmpty(now.statement))
        {
            // パーサー開始
            var statements = now.statement.Split('/');
            foreach (var statement in statements)
            {
                // パース
                if (!string.IsNullOrEmpty(statement))
                {
                    var param = statement.Split(':');
                    if (endParser.ContainsKey(param[0]))
                        isParsed |= endParser[param[0]](param[1], nextCB);
                }
            }
        }
        return isParsed;
    }

    /// <summary>
    /// Chains to the serif named by the argument. In auto mode it runs immediately; in manual mode
    /// it waits for a tap, with the overlay shown during the wait and its previous state restored
    /// afterwards.
    /// </summary>
    private bool ParseNx(string text, TalkController.NextCallback nextCB)
    {
        if (!talkController.IsTextManual())
            nextCB(ExecuteSerif(text));
        else
        {
            //手動送りでは、タップを待つ
            bool prevInputEnabled = talkController.InputOverlayImage.enabled;
            talkController.InputOverlayImage.enabled = true;
            Debug.Log("タッチまち開始1:" + talkController.WaitTouchState+" "+prevInputEnabled);
            PlayConditionCoroutine(
                () => { return talkController.IsTouchScreenForMessageNext(talkController.WaitTouchState); },
                () => {
                    Debug.Log("タッチまち終了1:"+prevInputEnabled);
                    talkController.InputOverlayImage.enabled = prevInputEnabled;
                    nextCB(ExecuteSerif(text));
                });
        }
        return true;
    }

    private bool ParseIf(string text, TalkController.NextCallback nextCB)
    {
        // コールバックの格納
        nextCallback = nextCB;

        // 選択肢の生成
        var keyValue = text.Split(',');
        // The argument alternates labels and serif keys, so Yes,k1,No,k2 gives two choices. The
        // integer division drops an unpaired trailing item.
        var valueNum = keyValue.Length / 2;
        string[] contentStr = new string[valueNum];
        string[] serifKey = new string[valueNum];
        for (int i = 0; i < valueNum; ++i)
        {
            contentStr[i] = keyValue[i * 2];
            serifKey[i] = keyValue[i * 2 + 1];
        }
        talkChoices.Play(contentStr, serifKey, OnChoice, false, false);
        return true;
    }

    private bool ParseOv(string text, TalkController.NextCallback nextCB)
    {
        // データを登録
        var param = text.Split(',');
        SelfOverrideInfo info = null;
        // The argument is key,newKey,count. Registering an existing key again resets its target
        // and count. Returning false lets the line end normally.
        if (overrideInfo.TryGetValue(param[0], out info))
        {
            info.Init(param[1], int.Parse(param[2]));
        }
        else
        {
            // 生成はキー単位
            overrideInfo.Add(param[0], new SelfOverrideInfo(param[1], int.Parse(param[2])));
        }
        return false;
    }

    private bool ParseBgm(string text, TalkController.NextCallback nextCB)
    {
        // パース
        if (soundBgm != null)
        {
            int tag = int.Parse(text);
            // A value of -2 or lower switches back to the BGM saved in the options. Any other
            // number is cast to a tag and played.
            if (tag <= -2)
            {
                OptionData option = SingletonMono<SaveSystem>.Instance.SaveData.OptionData;
                soundBgm.SetTag((SoundInfo.BgmTag.Tag)option.BGMId);
            }
            else
            {
                soundBgm.SetTag((SoundInfo.BgmTag.Tag)tag);
            }
            soundBgm.Play();
        }

        return false;
    }


    private bool ParceNoLipSync(string text, TalkController.NextCallback nextCB)
    {
        // text and no select the other two lip-sync modes. Any other argument keeps the Normal
        // mode that ExecuteSerif set first.
        if(text == "text")
        {
            talkController.SetLipSyncMode(global::TalkController.Mode.ForceText);
        }
        else if(text == "no")
        {
            talkController.SetLipSyncMode(global::TalkController.Mode.No);
        }

        return false;
    }
    #endregion
}
