/// <summary>
/// 端末のカメラビュー
/// </summary>
public interface ICameraViewer
{
	void Show();
	void Hide();
}
