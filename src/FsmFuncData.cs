/// <summary>
/// 関数を渡して作るステートの処理
/// </summary>
public class FsmFuncData : IFsmData
{
	public System.Action FsmEnter { get; private set; }
	public System.Action FsmUpdate { get; private set; }
	public System.Action FsmExit { get; private set; }

	/// <summary>
	/// Wraps three delegates as state actions; exit may stay null, and Fsm then skips it.
	/// </summary>
	public FsmFuncData(System.Action enter, System.Action update, System.Action exit = null)
	{
		FsmEnter = enter;
		FsmUpdate = update;
		FsmExit = exit;
	}
}
