/// <summary>
/// 広告の表示終了
/// </summary>
/// <param name="success">最後まで見たか</param>
public delegate void AdsShowEndCallback(bool success);

/// <summary>
/// 広告サービス
/// </summary>
public interface IAdsService
{
	void Initialize();
	bool Show(AdsShowEndCallback endCallback);
}
