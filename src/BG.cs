/*
 * Switches the background between a static object and a live device-camera feed on a RawImage. The
 * camera flag is static, so LoadEnd on a new instance restarts the camera if it was left on.
 * StartupCameraMode checks for a device and for permission, retrying every second while permission
 * is undetermined. Update crops the picture once the first real frame arrives, and StopCameraMode
 * cancels the retry and releases the texture.
 */
using MarchingBytes;
using UnityEngine;
using UnityEngine.UI;

public class BG : MonoBehaviour
{
	private const int CameraPreviewSizeW	= 1024;
	private const int CameraPreviewSizeH	= 1024;

	/// <summary>
	/// Static, so the choice outlives this component and survives into the next scene load.
	/// </summary>
	private static bool isActiveCameraMode = false;

	public GameObject originalBG;
	public GameObject cameraBG;
	public RawImage rawImage;
	WebCamTexture webcamTexture;

	const float doubleTapTimeThreshold = 0.3f;
	float lastTappedTime;

	[SerializeField] private MenuButtonItem button;
	[SerializeField] private Animator animator;

	private bool isFitBGAspectRatio = true;

	public void LoadEnd()
	{
		if (isActiveCameraMode)
		{
			// 一度カメラオフにして、再起動
			StopCameraMode();
			StartupCameraMode();
		}
	}

	private void OnDestroy()
	{
		StopCameraMode();
	}

	void Update() {
		// 最初のフレームが届いてから(それまでは16x16の仮の大きさ)、撮影画像と画面のアスペクト比を合わせる
		if (!isFitBGAspectRatio && webcamTexture != null && webcamTexture.width > 16)
		{
			// Counters the device's reported rotation. The uvRect then shows the centred slice of
			// width height/width: for 1280x720 the ratio is 0.5625 and the x offset is 0.21875.
			cameraBG.transform.localEulerAngles = new Vector3(0, 0, -webcamTexture.videoRotationAngle);
			float fitWBGratio = (float)webcamTexture.height / (float)webcamTexture.width;
			rawImage.uvRect = new Rect((1 - fitWBGratio) * 0.5f, 0, fitWBGratio, 1);

			isFitBGAspectRatio = true;
		}
	}

	public void ForceOff()
	{
		isActiveCameraMode = false;
		StopCameraMode();
	}

	public void SwitchCameraMode()
	{
		isActiveCameraMode = !isActiveCameraMode;

		if (isActiveCameraMode)
		{
			// Cameraモードオン
			StartupCameraMode();
		}
		else
		{
			StopCameraMode();
		}
	}

	private void StartupCameraMode()
	{
		cameraBG.SetActive(true);
		originalBG.SetActive(false);

		WebCamDevice[] devices = WebCamTexture.devices;
		if (devices.Length == 0)
		{
			// Clearing the flag stops LoadEnd from retrying a camera that is not there.
			isActiveCameraMode = false;
			Singleton<PopupMessageSystem>.Instance.PopupMessage("カメラを認識できませんでした");
			StopCameraMode();
			return;
		}

		// カメラ許可をチェック
		PermissionCheckSystem.PermissionState state = Singleton<PermissionCheckSystem>.Instance.CheckPermission(PermissionCheckSystem.PermissionType.Camera);
		if(state == PermissionCheckSystem.PermissionState.Denied)
		{
			isActiveCameraMode = false;
			Singleton<PopupMessageSystem>.Instance.PopupMessage("カメラへのアクセスが\n許可されていません", "端末の設定から、「MakeS」のアプリが。\n端末のカメラへアクセスすることを\n許可してください。");
			StopCameraMode();
			return;
		}
		else if (state == PermissionCheckSystem.PermissionState.Undetermined)
		{
			// 許可ダイアログ表示待ち
			Invoke("StartupCameraMode", 1.0f);
			// The Invoke by name repeats once a second until permission is decided; StopCameraMode
			// cancels it.
			return;
		}

		// 撮影サイズを指定して写真撮影モードを開始
		webcamTexture = new WebCamTexture(devices[0].name, CameraPreviewSizeW, CameraPreviewSizeH, 15);
		webcamTexture.filterMode = FilterMode.Bilinear;

		rawImage.texture = webcamTexture;
		webcamTexture.Play();

		// 撮影画像と画面のアスペクト比を合わせるための処理(Updateで、最初のフレームが届いてから)
		isFitBGAspectRatio = false;

		button.OnChange(MenuButtonItem.Type.On);
	}

	private void StopCameraMode()
	{
		// 許可ダイアログ表示待ちの再起動を取り消す
		CancelInvoke("StartupCameraMode");

		if (cameraBG == null)
		{
			// CancelInvoke has already run, so a pending retry is cancelled even when cameraBG is
			// unassigned or destroyed.
			return;
		}

		cameraBG.transform.localEulerAngles = new Vector3(0, 0, 0);
		cameraBG.transform.localScale = new Vector3(1, 1, 1);

		if (webcamTexture != null)
		{
			webcamTexture.Stop();
			// Frees the texture at once instead of at the end of the frame.
			DestroyImmediate(webcamTexture);
			webcamTexture = null;
		}

		originalBG.SetActive(true);
		cameraBG.SetActive(false);

		button.OnChange(MenuButtonItem.Type.Off);
	}

	public void ChangeNight(bool night)
	{
		animator.SetBool("Night", night);
	}
}
