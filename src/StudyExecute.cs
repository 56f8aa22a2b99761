/*
 * Runs one study session page and turns its random outcome into saved rewards. After loading ends,
 * LoadEnd registers the phase handlers and fills soundList from talk assets. Enable then restarts
 * the Fade, Voice, Studying and Result sequence, which Update steps every frame; EndStudying moves
 * Studying to Result. EnterResult rolls the outcome and builds an ItemResult whose base values
 * keep the rolled amounts and whose last values hold what will be granted. OnEndStudy grants those
 * last values, while OnAds shows an ad first and EndAds rewrites the last values before the same
 * grant.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps a reward in two layers: base fields hold the rolled amounts, and last fields hold the
/// amounts GetExecute grants, which can be zeroed, restored or scaled before that.
/// </summary>
public class ItemResult
{
    private string text;
    private int coin;
    private int exp;
    private int ticket;
    private int sync;

    private int lastCoin;
    private int lastExp;
    private int lastTicket;
    private int lastSync;
    /// <summary>
    /// Product of every AllPlusMultiple argument; it starts at 1, so one call with 200 leaves it at
    /// 200, not 2.
    /// </summary>
    private int mul = 1;
    /// <summary>
    /// In StudyExecute each entry is one used item set to -1. AllPlusMultiple only scales positive
    /// values, so those entries stay -1 and GetExecute adds -1 of each.
    /// </summary>
    private Dictionary<ItemInfo.Item.ID, ResultValue> items;

    /// <summary>
    /// Per-item pair that mirrors the outer base/last split; both values start equal.
    /// </summary>
    public class ResultValue
    {
        private int value;
        private int lastValue;

        public ResultValue(int val)
        {
            value = val;
            lastValue = val;
        }

        public int Value { get { return value; } set { this.value = value; } }
        public int LastValue { get { return lastValue; } set { lastValue = value; } }
    }

    /// <summary>
    /// Base and last values start equal, so without later changes GetExecute grants exactly the
    /// rolled amounts.
    /// </summary>
    public ItemResult(string text, int coin, int exp, int ticket, int sync, Dictionary<ItemInfo.Item.ID, ResultValue> items)
    {
        this.text = text;
        this.coin = coin; this.lastCoin = coin;
        this.exp = exp; this.lastExp = exp;
        this.ticket = ticket; this.lastTicket = ticket;
        this.sync = sync; this.lastSync = sync;
        this.items = items;
    }

    public string Text { get { return text; } set { text = value; } }
    public int Coint { get { return coin; } }
    public int Exp { get { return exp; } }
    public int Ticket { get { return ticket; } }
    public int Sync { get { return sync; } }

    public int LastCoin { get { return lastCoin; } set { lastCoin = value; } }
    public int LastExp { get { return lastExp; } set { lastExp = value; } }
    public int LastTicket { get { return lastTicket; } set { lastTicket = value; } }
    public int LastSync { get { return lastSync; } set { lastSync = value; } }
    public int Mul { get { return mul; } }

    public Dictionary<ItemInfo.Item.ID, ResultValue> Items { get { return items; } }

    /// <summary>
    /// Copies the last values over the base values, replacing the rolled amounts; item entries are
    /// not touched.
    /// </summary>
    public void SyncLastValues()
    {
        coin = lastCoin;
        exp = lastExp;
        ticket = LastTicket;
        sync = LastSync;
    }

    /// <summary>
    /// mul is a percentage applied with integer division: 7 with 200 gives 14, and 5 with 150 gives
    /// 7. Item entries at zero or below are skipped.
    /// </summary>
    public void AllPlusMultiple(int mul)
    {
        this.mul *= mul;
        lastCoin = lastCoin * mul / 100;
        lastExp = lastExp * mul / 100;
        lastTicket = lastTicket * mul / 100;
        lastSync = lastSync * mul / 100;
        foreach (var item in items)
        {
            if (item.Value.LastValue > 0)
            {
                item.Value.LastValue = (item.Value.LastValue * mul / 100);
            }
        }
    }

    /// <summary>
    /// Applies every last value to the save data: coin and ticket go to item data, exp to the
    /// character's Relation, sync to user Sync, and each item entry with its LastValue. The data is
    /// saved before any direction is queued.
    /// </summary>
    public void GetExecute()
    {
        var itemData = SaveSystem.Instance.SaveData.ItemData;
        var charaData = SaveSystem.Instance.SaveData.CharacterData;
        var userData = SaveSystem.Instance.SaveData.UserData;

        itemData.AddItem(ItemInfo.Item.ID.Coin, lastCoin);
        itemData.AddItem(ItemInfo.Item.ID.Ticket, lastTicket);

        var addExp = lastExp;
        // Relation before the gain, passed to ExpDirection together with the gain.
        var befRelation = charaData.Relation;
        charaData.Relation += addExp;

        userData.Sync += lastSync;

        foreach (var item in items)
        {
            itemData.AddItem(item.Key, item.Value.LastValue);
        }

        SaveSystem.Instance.Save();

        RegistEffect();

        if (addExp > 0)
        {
            HomeDirector.Add(new ExpDirection(addExp, 0, befRelation));
        }
    }

    /// <summary>
    /// Queues an ItemDirection for coin and ticket only when the granted amount is above zero; exp
    /// gets its direction in GetExecute, and sync and items get none.
    /// </summary>
    public void RegistEffect()
    {
        if (lastCoin > 0)
        {
            HomeDirector.Add(new ItemDirection(GetItemEffectManager.Icon.Coin, lastCoin.ToString()));
        }
        if (lastTicket > 0)
        {
            HomeDirector.Add(new ItemDirection(GetItemEffectManager.Icon.Ticket, lastTicket.ToString()));
        }
    }
}

public class StudyExecute : Page
{
    /// <summary>
    /// Each move to the next phase is requested by setting fsm.NextState.
    /// </summary>
    private enum Phase
    {
        None,
        Fade,
        Voice,
        Studying,
        Result,
    }

    /// <summary>
    /// Values are also indexes into effects and dialogs, so both arrays need entries in this order.
    /// </summary>
    public enum Result
    {
        Fail, Normal, Great
    }

    public const string AdsMulText = "動画視聴を行なったため\n倍の報酬を獲得しました。";
    public const string AdsGetText = "動画視聴を行なったため\n報酬を獲得しました。";
    [SerializeField]
    private CharacterLoader loader = null;
    [SerializeField]
    private AudioSource voiceAudio = null;
    [SerializeField]
    private CanvasGroup fadeAnimator = null;
    [SerializeField]
    private StudyEffectChecker[] effects = null;
    [SerializeField]
    private StudyResultDialog[] dialogs = null;
    [SerializeField]
    private GetItemResult resultDialog = null;
    [SerializeField]
    private Animator studyingAnim = null;
    [SerializeField]
    private SoundBgm soundBgm = null;

    /// <summary>
    /// Frame countdown for the fade: Enable sets it to 2, and the fade-out starts on the second
    /// UpdateFade call.
    /// </summary>
    private int nextInit = 0;
    private Result result;
    /// <summary>
    /// Built in EnterResult, rewritten by EndAds and granted by OnEndStudy, so OnEndStudy and OnAds
    /// expect it to be set.
    /// </summary>
    private ItemResult lotteryResult;
    private StudyInfo.Study.StudyParam param;
    /// <summary>
    /// EnterResult divides it by 100, so 7500 becomes 75.0.
    /// </summary>
    private int nowSync;
    private HashSet<ItemInfo.Item.ID> useItems;
    private Fsm<Phase> fsm = new Fsm<Phase>();

    /// <summary>
    /// Maps a voice row's position in a talk sheet to its file name.
    /// </summary>
    private Dictionary<int, string> soundList = new Dictionary<int, string>();

    /// <summary>
    /// LoadEnd runs only after loading ends, so fsm has no states until then.
    /// </summary>
    private void Awake()
    {
        // ロード完了時の処理登録
        SingletonMono<LoadSystem>.Instance.AddLoadEndCallBack(LoadEnd);
    }

    /// <summary>
    /// ロード完了時の処理
    /// </summary>
    private void LoadEnd()
    {
        // ステート追加
        fsm.Add(Phase.Fade, new FsmFuncData(EnterFade, UpdateFade, null));
        fsm.Add(Phase.Voice, new FsmFuncData(EnterVoice, UpdateVoice, null));
        fsm.Add(Phase.Studying, new FsmFuncData(EnterStudying, null, null));
        fsm.Add(Phase.Result, new FsmFuncData(EnterResult, null, null));

        var charaData = SaveSystem.Instance.SaveData.CharacterData;

        // ボイス情報取得
        var talkNo = loader.CharaInfo.talk[charaData.NowRelationLevel];
        // The entry for the current relation level can list several talk IDs separated by commas.
        string[] talkNos = talkNo.Split(',');
        foreach (var talk in talkNos)
        {
            // A personality-specific asset is tried first: talk 3 with personality 2 loads
            // TalkInfo(3-2), then falls back to TalkInfo(3).
            var talkInfo = Resources.Load<TalkInfo>("Assets/TalkInfo(" + talk + "-" + charaData.Personality + ")");
            // 性格ごとのデータがなければ取得
            if (talkInfo == null)
            {
                talkInfo = Resources.Load<TalkInfo>("Assets/TalkInfo(" + talk + ")");
            }
            // If neither asset exists, that talk ID adds nothing.
            if (talkInfo)
            {
                // The index restarts at 0 for each sheet, so a later sheet overwrites earlier file
                // names at the same positions instead of appending.
                int i = 0;
                foreach (var v in talkInfo.VoiceSheet.Param)
                {
                    if (soundList.ContainsKey(i))
                    {
                        soundList[i] = v.fileName;
                    }
                    else
                    {
                        soundList.Add(i, v.fileName);
                    }
                    ++i;
                }
            }
        }
    }

    /// <summary>
    /// Must run before Result is entered, because EnterResult and the lottery methods read param,
    /// nowSync and useItems.
    /// </summary>
    public void Initialize(StudyInfo.Study.StudyParam param, int nowSync, HashSet<ItemInfo.Item.ID> useItems)
    {
        this.param = param;
        this.nowSync = nowSync;
        this.useItems = useItems;
    }

    /// <summary>
    /// Each enable resets the fade countdown and restarts the sequence at Fade.
    /// </summary>
    public override Animator Enable(PageAnimator.FadeType type)
    {
        nextInit = 2;
        fsm.NextState = Phase.Fade;
        return base.Enable(type);
    }

    private void Update()
    {
        fsm.Update();
    }

    private void EnterFade()
    {
        soundBgm.Stop();
    }

    private void UpdateFade()
    {
        if (nextInit > 0)
        {
            --nextInit;
            if (nextInit <= 0)
            {
                // The cover is hidden and Voice requested only after the 0.2-second fade
                // completes, so Voice never starts mid-fade.
                fadeAnimator.DOFade(0, 0.2f).OnComplete(() =>
                {
                    fadeAnimator.gameObject.SetActive(false);
                    fsm.NextState = Phase.Voice;
                });
            }
        }
    }

    private void EnterVoice()
    {
        // Index into soundList; if no loaded sheet reached this position, the dictionary lookup
        // throws.
        int no = 78;
        // ボイス再生
        TalkManager.PlayVoice(voiceAudio, "Sound\\Voice\\" + soundList[no]);
    }

    private void UpdateVoice()
    {
        // Polled every frame; Studying is requested on the first frame the clip is not playing.
        if (!voiceAudio.isPlaying)
        {
            fsm.NextState = Phase.Studying;
        }
    }

    private void EnterStudying()
    {
        // Studying has no update handler, so it lasts until EndStudying is called.
        studyingAnim.gameObject.HxSetActive(true);
    }

    public void EndStudying()
    {
        fsm.NextState = Phase.Result;
    }

    private void EnterResult()
    {
        loader.Linker.Animator.SetTrigger("Talk");
        var sync = nowSync / 100.0f;
        var successRate = StudyScene.CalculateSuccess(sync, param.difficulty, param.level);
        // One roll from 0 to 100 decides both tiers. With successRate 60, a roll of 5 is Great
        // (limit 6), 30 is Normal and 70 is Fail; a rate of 0 or below always fails.
        var random = Random.Range(0.0f, 100.0f);

        result = Result.Fail;
        if (successRate > 0.0f)
        {
            if (random <= successRate)
            {
                result = Result.Normal;
            }
        }

        if (result == Result.Normal)
        {
            var great = successRate * 0.1f;
            if (random <= great)
            {
                result = Result.Great;
            }
        }

        var charaNo = 0;
        int vo = 80;
        switch (result)
        {
            case Result.Fail:
                charaNo = 43;
                vo = 81;
                lotteryResult = OnFail();
                break;
            case Result.Normal:
                charaNo = 44;
                vo = 80;
                lotteryResult = OnNormal();
                break;
            case Result.Great:
                charaNo = 45;
                vo = 79;
                lotteryResult = OnGreat();
                break;
        }

        loader.Linker.Animator.SetInteger("SelectNo", charaNo);

        // The outcome dialog is filled and shown only when its effect finishes.
        effects[(int)result].Begin(() =>
        {
            StudyResultDialog dialog = dialogs[(int)result];
            dialog.Initialize(lotteryResult);
            dialog.Show();
        });

        // The study time is stamped and saved as soon as the outcome is known, before any reward
        // is granted.
        var userData = SaveSystem.Instance.SaveData.UserData;
        userData.StudyChangeTime = DateTimeEx.Now;
        SaveSystem.Instance.Save();

        // ボイス再生
        TalkManager.PlayVoice(voiceAudio, "Sound\\Voice\\" + soundList[vo]);
    }

    /// <summary>
    /// Rolls like Normal but sets the granted coin, exp and ticket to 0 while the base values keep
    /// the rolls, which lets EndAds restore them. Every outcome passes 0 sync.
    /// </summary>
    private ItemResult OnFail()
    {
        var coin = LotteryItem(param.coinRate, param.coinMin, param.coinMax, 0);
        var exp = LotteryItem(param.expRate, param.expMin, param.expMax, 0);
        var ticket = LotteryItem(param.ticketRate, param.ticketMin, param.ticketMax, 0);

        string text = string.Empty;
        Dictionary<ItemInfo.Item.ID, ItemResult.ResultValue> inc = new Dictionary<ItemInfo.Item.ID, ItemResult.ResultValue>();
        foreach (var v in useItems)
        {
            inc.Add(v, new ItemResult.ResultValue(-1));
        }

        return new ItemResult(text, coin, exp, ticket, 0, inc)
        {
            LastCoin = 0,
            LastExp = 0,
            LastTicket = 0,
        };
    }

    private ItemResult OnNormal()
    {
        var coin = LotteryItem(param.coinRate, param.coinMin, param.coinMax, 0);
        var exp = LotteryItem(param.expRate, param.expMin, param.expMax, 0);
        var ticket = LotteryItem(param.ticketRate, param.ticketMin, param.ticketMax, 0);

        string text = string.Empty;
        Dictionary<ItemInfo.Item.ID, ItemResult.ResultValue> inc = new Dictionary<ItemInfo.Item.ID, ItemResult.ResultValue>();
        foreach (var v in useItems)
        {
            inc.Add(v, new ItemResult.ResultValue(-1));
        }

        return new ItemResult(text, coin, exp, ticket, 0, inc);
    }

    /// <summary>
    /// Rolls from column 1 of each parameter array and doubles the granted amounts: a coin roll of
    /// 15 grants 30 while Coint stays 15.
    /// </summary>
    private ItemResult OnGreat()
    {
        var coin = LotteryItem(param.coinRate, param.coinMin, param.coinMax, 1);
        var exp = LotteryItem(param.expRate, param.expMin, param.expMax, 1);
        var ticket = LotteryItem(param.ticketRate, param.ticketMin, param.ticketMax, 1);

        string text = string.Empty;
        Dictionary<ItemInfo.Item.ID, ItemResult.ResultValue> inc = new Dictionary<ItemInfo.Item.ID, ItemResult.ResultValue>();
        foreach (var v in useItems)
        {
            inc.Add(v, new ItemResult.ResultValue(-1));
        }

        var result = new ItemResult(text, coin, exp, ticket, 0, inc);

        result.LastCoin = result.LastCoin * 200 / 100;
        result.LastExp = result.LastExp * 200 / 100;
        result.LastTicket = result.LastTicket * 200 / 100;

        return result;
    }

    /// <summary>
    /// rate is a percent chance: a roll from 1 to 100 above it returns 0, so rate 30 pays on rolls
    /// 1–30, and at 100 or more no roll is made. The amount is uniform over min to max inclusive,
    /// because the int Range excludes its upper bound. no picks the column, falling back to column
    /// 0 for shorter arrays.
    /// </summary>
    private int LotteryItem(int[] rates, int[] mins, int[] maxs, int no)
    {
        int rate = no < rates.Length ? rates[no] : rates[0];
        int min = no < mins.Length ? mins[no] : mins[0];
        int max = no < maxs.Length ? maxs[no] : maxs[0];

        if (rate < 100)
        {
            var random = UnityEngine.Random.Range(1, 101);
            if (random > rate)
            {
                return 0;
            }
        }
        return UnityEngine.Random.Range(min, max + 1);
    }

    /// <summary>
    /// Claims the reward without an ad. The resultDialog check also stops a second call from
    /// granting again while the reward dialog is open.
    /// </summary>
    public void OnEndStudy()
    {
        if (SingletonMono<AdsSystem>.Instance.IsShowing)
        {
            Debug.Log("広告視聴中");
            return;
        }

        if (SingletonMono<AdsSystem>.Instance.IsShowing
            || SingletonMono<DialogSystem>.Instance.IsShowing
            || resultDialog.IsShow)
        {
            return;
        }

        foreach (var dialog in dialogs)
        {
            dialog.Disable();
        }

        var userData = SaveSystem.Instance.SaveData.UserData;
        // Not saved here; the save inside GetExecute writes it.
        userData.StudyChangeTime = DateTimeEx.Now;

        lotteryResult.GetExecute();

        // The first button loads Shop and the second returns to Game through OnEnd.
        resultDialog.Show(lotteryResult, "報酬獲得", new string[] { "ショップへ", "OK" }, (int v) =>
        {
            // ショップ
            if (v == 0)
            {
                SingletonMono<SceneSystem>.Instance.Load(SceneSystem.Type.SCENE, "Shop");
            }
            else
            {
                OnEnd();
            }
        });
    }

    /// <summary>
    /// An open reward dialog means OnEndStudy has already granted the reward, so no ad is offered.
    /// </summary>
    public void OnAds()
    {
        if (resultDialog.IsShow)
        {
            Debug.Log("そのまま獲得済み");
            return;
        }

        if (SingletonMono<AdsSystem>.Instance.IsShowing
            || SingletonMono<DialogSystem>.Instance.IsShowing
            || resultDialog.IsShow)
        {
            return;
        }

        foreach (var dialog in dialogs)
        {
            dialog.InputDisable();
        }

        SingletonMono<AdsSystem>.Instance.AddEndCallback(EndAds);
        SingletonMono<AdsSystem>.Instance.Show();
    }

    /// <summary>
    /// After a finished ad, a failed study gets its rolled amounts back, while Normal and Great
    /// make the granted values the base and double them. Normal coin 10 grants 20, and Great rolled
    /// 10 (granted 20) grants 40. An unfinished ad restores input and shows a notice, leaving the
    /// reward unclaimed.
    /// </summary>
    private void EndAds(bool isDone)
    {
        if (isDone)
        {
            if (result == Result.Fail)
            {
                lotteryResult.Text = AdsGetText;
                lotteryResult.LastCoin = lotteryResult.Coint;
                lotteryResult.LastExp = lotteryResult.Exp;
                lotteryResult.LastTicket = lotteryResult.Ticket;
            }
            else
            {
                lotteryResult.Text = AdsMulText;
                lotteryResult.SyncLastValues();
                lotteryResult.AllPlusMultiple(200);
            }
            OnEndStudy();
        }
        else
        {
            foreach (var dialog in dialogs)
            {
                dialog.InputEnable();
            }

            SingletonMono<DialogSystem>.Instance.Show(AdsSystem.DialogNoAds, AdsSystem.DialogNoAdsButton, null, DialogSystem.Layout.TitleContent, 0);
        }
    }

    /// <summary>
    /// Reached from the reward dialog's second button.
    /// </summary>
    public void OnEnd()
    {
        SingletonMono<SceneSystem>.Instance.Load(SceneSystem.Type.SCENE, "Game");
    }
}
