using UnityEngine;

/// <summary>
/// シンク演出
/// </summary>
public class SyncDirection : HomeDirectionBase
{
    //シンクが減っていく時間
    const float Duration    = 0.2f;
    //シンクが減り終わって、HomeData.AddStartSyncして減らす前の待つ時間
    const float WaitTime    = 0.3f;

    int addSync;
    int startSync;
    float elapsedTime;

    Fsm<State> fsm = new Fsm<State>();

    public SyncDirection(int addSync, int startSync) : base()
    {
        this.addSync    = addSync;
        this.startSync  = startSync;

        fsm.Add(State.CountDown, new FsmFuncData(InitCountDown, UpdateCountDown));
    }

    public override void Begin()
    {
        fsm.NextState = State.CountDown;
    }

    public override bool Update()
    {
        fsm.Update();

        // Returns false once the machine reaches End, which signals the caller that this direction
        // is finished.
        return fsm.State != State.End;
    }

    void InitCountDown()
    {
        elapsedTime = 0f;

        // OnDirection(false) is deferred to the last direction's callback rather than called when
        // this count-down ends.
        Data.HomeDirector.AddCallbackToLastDirection(() =>
        {
            Data.HomeSync.OnDirection(false);
        });

        Data.HomeSync.OnDirection(true);
    }

    void UpdateCountDown()
    {
        elapsedTime += Time.deltaTime;

        float progress  = Mathf.Clamp01(elapsedTime / Duration);

        // Progress clamps at 1, so the shown value stops at startSync + addSync; e.g. addSync 10
        // at 0.1 s shows startSync + 5, and the int cast truncates.
        Data.HomeSync.SetShowSync(startSync + (int)(addSync * progress));

        // Ends after Duration + WaitTime (0.5 s), so the final value stays shown for WaitTime.
        if (elapsedTime / (Duration + WaitTime) >= 1f)
        {
            fsm.NextState = State.End;
        }
    }

    enum State
    {
        None = 0,
        CountDown,
        End,
    }

}
