using UnityEngine;

//============================================================================
/// <summary>
/// iOSネイティブカメラ機能を利用する場合に利用する MonoBehaviour クラスです。
///</summary>
public class CameraModeIOSMessageReceiver : MonoBehaviour
{
    #region 変数

    public CameraModeScene cameraModeScene;
    public CameraModeBG cameraModeBG;

    #endregion

    #region メソッド
    /// <summary>
    /// 画像保存完了時の処理
    /// </summary>
    /// <param name="pMessage">iOS側から返却されるメッセージ</param>
    public void CallbackCompletedSavingImage(string pMessage)
    {
        this.cameraModeScene.CompletedSavePhoto();
    }

    /// <summary>
    /// 画像保存失敗時の処理
    /// </summary>
    /// <param name="pMessage">iOS側から返却されるメッセージ</param>
    public void CallbackFailedSavingImage(string pMessage)
    {
        this.cameraModeScene.FailedOrCancelSavePhoto();
    }

    /// <summary>
    /// カメラ認証状態の受信時の処理
    /// </summary>
    /// <param name="pMessage">iOS側から返却されるメッセージ</param>
    public void CallbackCameraAuthorizationStatus(string pMessage)
    {
    }

    /// <summary>
    /// カメラロール認証状態の受信時の処理
    /// </summary>
    /// <param name="pMessage">iOS側から返却されるメッセージ</param>
    public void CallbackCameraRollAuthorizationStatus(string pMessage)
    {
    }
    #endregion
}
