/// <summary>
/// 縦スクロールの項目
/// </summary>
public interface IScrollItem
{
	void OnChange(int no);
	string GetContent();
	int GetContentNo(string content);
}
