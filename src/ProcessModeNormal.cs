/*
 * A process-mode state that sets the target frame rate to 60 when entered, with no exit or update
 * action.
 */
using UnityEngine;

/// <summary>
/// プロセスモードの通常モード
/// </summary>
public class ProcessModeNormal : IFsmData
{
    // ターゲットフレームレート
    private const int TargetFrameRate = 60;

    // Enterのアクション
    public System.Action FsmEnter { get { return OnEnter; } }
    // Exitのアクション
    public System.Action FsmExit { get { return null; } }
    // Updateのアクション
    public System.Action FsmUpdate { get { return null; } }

    /// <summary>
    /// 状態に入ったときに呼ぶメソッド
    /// </summary>
    private void OnEnter()
    {
        // Also restores the rate after NoDisplay has lowered it to 1.
        Application.targetFrameRate = TargetFrameRate;
    }
}
