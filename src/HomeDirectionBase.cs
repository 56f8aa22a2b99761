/// <summary>
/// ホームの演出の基底
/// </summary>
public abstract class HomeDirectionBase
{
	/// <summary>
	/// 演出に使うホームのデータ
	/// </summary>
	public HomeData Data { get; set; }

	public abstract void Begin();

	/// <summary>
	/// 更新.演出中ならtrue
	/// </summary>
	public abstract bool Update();

	public virtual void End()
	{
	}
}
