/// <summary>
/// チュートリアル関連の定数
/// </summary>
public static class Tutorial
{
	/// <summary>
	/// 着せ替え後の会話（UserData.IsChangeClothes）
	/// </summary>
	public static class ChangeClothes
	{
		public const int None = 0;
		public const int ClothesChange = 1;
		public const int SkinChange = 2;
	}
}
