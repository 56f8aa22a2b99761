using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// アラーム：ヘッダー
/// </summary>
public class AlarmHeader : MonoBehaviour
{
    [SerializeField]
    GameObject         backObject;      // 戻る

    [SerializeField]
    UnityEvent         onBack;

    /// <summary>
    /// 更新
    /// </summary>
    void Update()
    {                                   // ｷｬﾝｾﾙ or 戻るｷｰ
        if (InputSystem.GetEscapeDown() && InputSystem.RaycastTarget(backObject))
        {                               // ［戻る］
            OnBack();
        }
    }

    /// <summary>
    /// 戻るボタンを押した時
    /// </summary>
    public void OnBack()
    {
        onBack.Invoke();
    }

    /// <summary>
    /// ヘルプボタンを押した時
    /// </summary>
    public void OnHelp()
    {
        
    }
}
