/*
 * A process-mode state that fades a black overlay in over half a second and then turns the display
 * off. It disables the main and system cameras, enables the background camera and lowers the
 * target frame rate to 1. On exit it turns the cameras back on at once and fades the overlay out.
 * The frame rate is not restored here; entering the normal mode sets it again.
 */
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine;

/// <summary>
/// プロセスモードのディスプレイをオフにするモード
/// </summary>
public class ProcessModeNoDisplay : IFsmData
{
    // ディスプレイオフにかかる時間
    private const float Duration = 0.5f;
    // ターゲットフレームレート
    private const int TargetFrameRate = 1;

    // Tweener
    private Tweener tweener;
    // メインカメラ
    private Camera mainCamera;
    // システムカメラ
    private Camera systemCamera;
    // 背景用カメラ
    private Camera bgCamera;
    // 画面を黒くする用の画像
    private Image overlay;


    public ProcessModeNoDisplay(Camera systemCamera, Image overlay, Camera bgCamera)
    {
        this.systemCamera = systemCamera;
        this.overlay = overlay;
        this.bgCamera = bgCamera;
    }

    // Enterのアクション
    public System.Action FsmEnter { get { return OnEnter; } }
    // Exitのアクション
    public System.Action FsmExit { get { return OnExit; } }
    // Updateのアクション
    public System.Action FsmUpdate { get { return null; } }

    /// <summary>
    /// 状態に入ったときに呼ぶメソッド
    /// </summary>
    private void OnEnter()
    {
        // Stops a fade still running so two tweens do not both change the overlay color.
        if (tweener != null && tweener.IsPlaying())
        {
            tweener.Kill();
        }

        // フェードアウトし、完了後にディスプレイをオフにする
        tweener = overlay.DOColor(new Color(0, 0, 0, 1), Duration).OnComplete(DisplayOff);
    }

    /// <summary>
    /// 状態から出たときに呼ぶメソッド
    /// </summary>
    private void OnExit()
    {
        if (tweener != null && tweener.IsPlaying())
        {
            tweener.Kill();
        }

        // フェードインする
        tweener = overlay.DOColor(new Color(0, 0, 0, 0), Duration);

        // 先にディスプレイをオンにする
        DisplayOn();
    }

    /// <summary>
    /// ディスプレイをオフにする
    /// </summary>
    private void DisplayOff()
    {
        // Keeps a reference to the main camera, since Camera.main returns only an enabled camera
        // and is null once it is switched off.
        mainCamera = UnityEngine.Camera.main;
        Camera.main.enabled = false;
        systemCamera.enabled = false;
        bgCamera.enabled = true;

        Application.targetFrameRate = TargetFrameRate;
    }

    
    /// <summary>
    /// ディスプレイをオンにする
    /// </summary>
    private void DisplayOn()
    {
        // If DisplayOff never ran, Camera.main is still enabled and the else branch applies, so
        // the stored mainCamera may be null.
        if (UnityEngine.Camera.main == null)
            mainCamera.enabled = true;
        else
            Camera.main.enabled = true;
        systemCamera.enabled = true;
        bgCamera.enabled = false;
    }
}
