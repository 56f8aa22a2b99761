/// <summary>
/// ロード処理のデータ
/// </summary>
public interface ILoadData
{
	System.Action LoadStart { get; }
	LoadSystem.LoadJob Load { get; }
}
