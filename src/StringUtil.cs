/// <summary>
/// 文字列の便利関数
/// </summary>
public static class StringUtil
{
	/// <summary>
	/// 数字を全角にする
	/// </summary>
	public static string ZenkakuFromInt(int value)
	{
		var chars = value.ToString().ToCharArray();
		for (int i = 0; i < chars.Length; i++)
		{
			if (char.IsDigit(chars[i]))
			{
				// Each digit is offset from the full-width zero. For example, -12 becomes "-１２",
				// with the minus sign left as it is.
				chars[i] = (char)('０' + (chars[i] - '0'));
			}
		}
		return new string(chars);
	}
}
