/*
 * A singleton that holds the app's process mode in a state machine keyed by Mode and advances it
 * in Update. Callers ask for a mode by name, or by the energy-saving option in the save data, and
 * the state object for that mode changes the frame rate and display when it is entered or left.
 */
using UnityEngine.UI;
using UnityEngine;

/// <summary>
/// プロセスモードを管理するシステム
/// </summary>
public class ProcessModeSystem : SingletonMono<ProcessModeSystem>
{
    // モード
    public enum Mode
    {
        Normal,
        NoDisplay,
        Low,
    }

    // システムカメラ
    [SerializeField]
    private Camera systemCamera;
    // 背景用カメラ
    [SerializeField]
    private Camera bgCamera;
    // 画面を黒くする用の画像
    [SerializeField]
    private Image overlay;
    // ディスプレイがオフの状態か
    private bool displayOff = false;

    // 現在のモード
    public Mode NowMode { get { return fsm.State; } }
    // ステートマシン
    private Fsm<Mode> fsm = new Fsm<Mode>();

    protected override void Awake()
    {
        base.Awake();

        if (this == SingletonMono<ProcessModeSystem>.Instance)
        {
            // Starts in Normal, so its frame rate is applied as soon as Update first runs.
            fsm.NextState = Mode.Normal;
            fsm.Add(Mode.Normal, new ProcessModeNormal());
            fsm.Add(Mode.NoDisplay, new ProcessModeNoDisplay(systemCamera, overlay, bgCamera));
            fsm.Add(Mode.Low, new ProcessModeLow());
        }
    }

    private void Update()
    {
        fsm.Update();
    }

    /// <summary>
    /// モードを変更する。
    /// </summary>
    /// <param name="mode">変更するモード。</param>
    public void ChangeMode(Mode mode)
    {
        // Asking for the current mode does nothing, so its enter action does not run again.
        if (fsm.State != mode)
        {
            fsm.NextState = mode;
        }
    }

    /// <summary>
    /// オプションからモードを変更する。
    /// </summary>
    public void ChangeModeFromOption()
    {
        var option = SingletonMono<SaveSystem>.Instance.SaveData.OptionData;
        // Energy saving on gives Low, and off gives Normal.
        Mode mode = option.EnergySaving ? Mode.Low : Mode.Normal;

        SingletonMono<ProcessModeSystem>.Instance.ChangeMode(mode);
    }
}
