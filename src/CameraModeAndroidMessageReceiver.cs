/*
 * Component with one public CameraModeBG field and no behavior of its own.
 */
using UnityEngine;

public class CameraModeAndroidMessageReceiver : MonoBehaviour
{
    #region 変数

    public CameraModeBG cameraModeBG;

    #endregion
}
