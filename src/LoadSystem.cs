/*
 * Runs a loading screen as a state machine: it fades the loading UI in, works through the queued
 * load jobs a little on each Update, calls the end-of-load callbacks in priority order, then fades
 * out and goes back to idle. Callers queue work with AddLoadJob and AddLoadEndCallBack and start a
 * run with Execute; Update advances fsm every frame. The first run shows a startup UI, which is
 * replaced by the regular UI after its first fade-out. SusupendLoad and ResumeLoad hold a run in
 * the fade-in state until released.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 読み込みシーン進行システム
/// </summary>
public class LoadSystem : SingletonMono<LoadSystem>
{
    public delegate bool LoadJob();

    /// <summary>
    /// Jobs added but not yet started; LoadUpdate calls LoadStart on each one as it moves it into
    /// jobs.
    /// </summary>
    private Queue<ILoadData> preJobs = new Queue<ILoadData>();
    /// <summary>
    /// Started jobs, whose Load runs one at a time from the head.
    /// </summary>
    private Queue<ILoadData> jobs = new Queue<ILoadData>();
    /// <summary>
    /// End-of-load callbacks paired with their priority; lower keys run first.
    /// </summary>
    private List<KeyValuePair<short, System.Action>> loadEnd = new List<KeyValuePair<short, System.Action>>();
    private Fsm<State> fsm = new Fsm<State>();

    // 最初のUI名
    private const string FirstUIName = "0";
    // 表示中のローディングUI
    private LoadUI ui;
    // 実行中か？
    public bool IsExecution { get { return fsm.State == State.FADEIN || fsm.State == State.LOAD; } }
    // 読み込み中か？
    public bool IsLoading { get { return fsm.State == State.FADEIN || fsm.State == State.LOAD || (fsm.State == State.AFTERLOAD && (fsm.NextState != State.FADEOUT && fsm.NextState != State.NONE)); } }
    // ローディングUI表示中か？
    public bool IsLoadingUI { get { return fsm.State != State.NONE; } }
    // ロード完了を待つか
    public bool waitLoadStart;
    // 最初の読み込みで表示するUI
    [SerializeField]
    private GameObject firstUiPrefab;
    // 通常の読み込みで表示するUI
    [SerializeField]
    private GameObject uiPrefab;

    protected override void Awake()
    {
        base.Awake();

        // Only the surviving singleton builds the UI and the states, so a duplicate object does
        // nothing here.
        if (this == SingletonMono<LoadSystem>.Instance)
        {
            // 最初は読み込み中に表示するシーン
            ui = Instantiate(firstUiPrefab, transform, false).GetComponent<LoadUI>();
            // 最初のUIであることを示す名前
            ui.name = FirstUIName;

            fsm.Add(State.FADEIN, new FsmFuncData(
                    delegate
                    {
                        ui.FadeIn();
                    },
                    delegate
                    {
                        // Moves on only once the UI reports it is enabled and no SusupendLoad is
                        // in force, so a suspended run stays in FADEIN.
                        if (ui.IsEnableUI && !waitLoadStart)
                        {
                            fsm.NextState = State.LOAD;
                        }
                    }
                )
            );
            fsm.Add(State.FADEOUT, new FsmFuncData(
                    delegate
                    {
                        ui.FadeOut();
                    },
                    delegate
                    {
                        if (!ui.IsShowUI)
                        {
                            // The FirstUIName name marks the startup UI; giving the replacement an
                            // empty name means this swap happens only once.
                            if (ui.name == FirstUIName)
                            {
                                // 最初はload用ではないので、破棄
                                Destroy(ui.gameObject);
                                // ロード完了後に使うUI
                                ui = Instantiate(uiPrefab, transform, false).GetComponent<LoadUI>();
                                // 最初のUIではないので、名前を空にする
                                ui.name = string.Empty;
                            }
                            fsm.NextState = State.NONE;
                        }
                    }
                )
            );
            fsm.Add(State.LOAD, new FsmFuncData(
                    null,
                    LoadUpdate
                )
            );
            fsm.Add(State.AFTERLOAD, new FsmFuncData(
                    null,
                    AfterLoadUpdate
                )
            );

            // Starts idle, so Execute's check that State and NextState are both NONE can pass.
            fsm.NextState = State.NONE;
        }
    }

    private void Update()
    {
        fsm.Update();
    }

    /// <summary>
    /// 読み込み時のやることをセット
    /// </summary>
    /// <param name="loadData"></param>
    public void AddLoadJob(ILoadData loadData)
    {
        preJobs.Enqueue(loadData);
    }
    /// <summary>
    /// 読み込み完了後の処理をセット
    /// </summary>
    /// <param name="cb"></param>
    public void AddLoadEndCallBack(System.Action cb, short priority = 0)
    {
        // When callbacks are already being run, re-sorting lets a callback added from inside
        // another one take its place by priority in the same loop.
        loadEnd.Add(new KeyValuePair<short, System.Action>(priority, cb));

        if (fsm.State == State.AFTERLOAD)
        {
            // Keys are shorts widened to int, so the subtraction cannot overflow.
            loadEnd.Sort((a, b) => a.Key - b.Key);
        }
    }

    /// <summary>
    /// 読み込み開始
    /// </summary>
    public void Execute()
    {
        // Ignores calls while a run is active or a state change is pending, so calling Execute
        // twice starts only one run.
        if (fsm.State == LoadSystem.State.NONE &&
                fsm.NextState == LoadSystem.State.NONE)
        {
            fsm.NextState = LoadSystem.State.FADEIN;
            // Updates at once, not on the next frame's Update.
            fsm.Update();
        }
    }

    /// <summary>
    /// Each call moves at most one job from preJobs to jobs and calls Load on only the head job.
    /// Example: two jobs whose Load returns true at once: the first call starts and finishes A
    /// while B is still waiting, and the second call does the same for B and then switches to
    /// AFTERLOAD.
    /// </summary>
    private void LoadUpdate()
    {
        // 読み込み開始
        if (preJobs.Count > 0)
        {
            var pJob = preJobs.Peek();
            if (pJob.LoadStart != null)
            {
                pJob.LoadStart();
            }
            jobs.Enqueue(preJobs.Dequeue());
        }
        if (jobs.Count > 0)
        {
            // 処理があるならやる
            var job = jobs.Peek();
            // A job with no Load counts as done; otherwise it stays at the head until Load returns
            // true.
            if (job.Load == null || job.Load())
            {
                jobs.Dequeue();
            }
        }
        // リソース読み込みが終わったら次へ
        if (preJobs.Count <= 0 && jobs.Count <= 0)
        {
            fsm.NextState = State.AFTERLOAD;
        }
    }

    private void AfterLoadUpdate()
    {
        // 次はフェードアウト
        fsm.NextState = State.FADEOUT;

        // 読み込み完了して消える前に呼び出して欲しいメソッドを呼び出す
        loadEnd.Sort((a, b) => a.Key - b.Key);
        // Runs in ascending priority order, e.g. keys 5, -1 and 0 run as -1, 0, 5; each callback
        // is removed after it has run.
        while (loadEnd.Count > 0)
        {
            var item = loadEnd[0];
            item.Value();
            loadEnd.Remove(item);
        }

        loadEnd.Clear();
    }

    /// <summary>
    /// リセット
    /// </summary>
    public void Reset()
    {
        // Cancels the pending state change and drops all queued work and callbacks; the current UI
        // is left as it is.
        fsm.NextState = State.NONE;
        preJobs.Clear();
        jobs.Clear();
        loadEnd.Clear();
    }

    /// <summary>
    /// ロード終了まで待機する
    /// </summary>
    public void SusupendLoad()
    {
        // waitLoadStart is checked only in FADEIN, so once LOAD has begun this only freezes the UI
        // animation.
        waitLoadStart = true;
        if (ui)
            ui.GetComponentInChildren<Animator>().speed = 0;
    }
    
    /// <summary>
    /// ロードの待機を終了する
    /// </summary>
    public void ResumeLoad()
    {
        waitLoadStart = false;
        if (ui)
            ui.GetComponentInChildren<Animator>().speed = 1;
    }

    /// <summary>
    /// NONE means idle and no loading UI is shown; the other states follow in order during a run.
    /// </summary>
    private enum State : int
    {
        NONE = 0,
        FADEIN,
        LOAD,
        AFTERLOAD,
        FADEOUT,
    }
}
