/// <summary>
/// ステートマシンの状態ごとの処理
/// </summary>
public interface IFsmData
{
	/// <summary>
	/// Fsm skips any of these actions that are null.
	/// </summary>
	System.Action FsmEnter { get; }
	System.Action FsmUpdate { get; }
	System.Action FsmExit { get; }
}
