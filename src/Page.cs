/// <summary>
/// ページリフレクション
/// </summary>
public class Page : PageAnimator
{
    /// <summary>
    /// セーブを実行するかどうか
    /// </summary>
    public virtual bool IsSave()
    {
        return false;
    }

    /// <summary>
    /// セーブを実行する
    /// </summary>
    public virtual void OnSave()
    {
    }

    /// <summary>
    /// 終了できるかどうか
    /// </summary>
    public virtual bool CheckEnd()
    {
        return true;
    }
}
