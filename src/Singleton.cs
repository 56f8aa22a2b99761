/// <summary>
/// シングルトン.
/// 初めて使われた時に生成します.
/// </summary>
public class Singleton<T> where T : class, new()
{
	private static T instance;

	/// <summary>
	/// インスタンス
	/// </summary>
	public static T Instance
	{
		get
		{
			if (instance == null)
			{
				CreateInstance();
			}
			return instance;
		}
	}

	/// <summary>
	/// インスタンス生成
	/// </summary>
	public static void CreateInstance()
	{
		instance = new T();
	}
}
