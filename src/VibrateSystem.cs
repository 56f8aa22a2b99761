/// <summary>
/// 振動システム
/// </summary>
public class VibrateSystem : Singleton<VibrateSystem>
{
}
