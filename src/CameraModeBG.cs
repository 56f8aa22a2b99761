/*
 * Shows the device camera's live feed on a RawImage and can freeze it on a photo. Init checks for
 * a camera and for camera permission, and calls itself again every second while permission is
 * undetermined. Once permission is settled, Init creates the WebCamTexture and calls StartCamera.
 * Update crops the feed while it is the image's texture, OverrideTexture swaps in a photo,
 * StartCamera swaps the feed back, and OnDestroy releases it.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// カメラモードの背景.
/// 端末のカメラの映像を映し、撮影した写真で止めます
/// </summary>
public class CameraModeBG : MonoBehaviour
{
	private const int CameraPreviewSizeW = 1024;
	private const int CameraPreviewSizeH = 1024;

	[SerializeField]
	private RawImage rawImage;

	private WebCamTexture webcamTexture;

	/// <summary>
	/// カメラを起動
	/// </summary>
	public void Init()
	{
		WebCamDevice[] devices = WebCamTexture.devices;
		if (devices.Length == 0)
		{
			Singleton<PopupMessageSystem>.Instance.PopupMessage("カメラを認識できませんでした");
			return;
		}

		// カメラ許可をチェック
		PermissionCheckSystem.PermissionState state = Singleton<PermissionCheckSystem>.Instance.CheckPermission(PermissionCheckSystem.PermissionType.Camera);
		if (state == PermissionCheckSystem.PermissionState.Denied)
		{
			Singleton<PopupMessageSystem>.Instance.PopupMessage("カメラへのアクセスが\n許可されていません", "端末の設定から、「MakeS」のアプリが\n端末のカメラへアクセスすることを\n許可してください。");
			return;
		}
		else if (state == PermissionCheckSystem.PermissionState.Undetermined)
		{
			// 許可ダイアログ表示待ち
			Invoke("Init", 1.0f);
			return;
		}

		// The first device is used, at a requested 1024x1024 and 15 fps. The device may deliver
		// another size, which Update reads from width and height.
		webcamTexture = new WebCamTexture(devices[0].name, CameraPreviewSizeW, CameraPreviewSizeH, 15);
		webcamTexture.filterMode = FilterMode.Bilinear;
		StartCamera();
	}

	private void Update()
	{
		// 映像を映している間、最初のフレームが届いてから(それまでは16x16の仮の大きさ)撮影画像と画面のアスペクト比を合わせる
		if (webcamTexture != null && rawImage.texture == webcamTexture && webcamTexture.width > 16)
		{
			// The negated angle turns the image back against the feed's reported rotation.
			rawImage.transform.localEulerAngles = new Vector3(0, 0, -webcamTexture.videoRotationAngle);
			float fitWBGratio = (float)webcamTexture.height / (float)webcamTexture.width;
			// For example, a 1280x720 feed gives a ratio of 0.5625 and a uvRect of (0.21875, 0,
			// 0.5625, 1), which is the centred 720x720 part.
			rawImage.uvRect = new Rect((1 - fitWBGratio) * 0.5f, 0, fitWBGratio, 1);
		}
	}

	/// <summary>
	/// カメラの映像を止める
	/// </summary>
	public void StopCamera()
	{
		if (webcamTexture != null)
		{
			webcamTexture.Stop();
		}
	}

	/// <summary>
	/// カメラの映像を映す（撮影した写真を捨てる）
	/// </summary>
	public void StartCamera()
	{
		// This is set even when Init returned early and webcamTexture is null, which leaves the
		// image without a texture.
		rawImage.texture = webcamTexture;
		if (webcamTexture != null)
		{
			webcamTexture.Play();
		}
	}

	/// <summary>
	/// 撮影した写真を映す
	/// </summary>
	public void OverrideTexture(Texture2D texture)
	{
		rawImage.texture = texture;
		// 写真は画面から撮ったものなので、回さずに全体を映す
		rawImage.transform.localEulerAngles = Vector3.zero;
		rawImage.uvRect = new Rect(0, 0, 1, 1);
	}

	private void OnDestroy()
	{
		if (webcamTexture != null)
		{
			webcamTexture.Stop();
			// The texture is stopped before it is destroyed, so the device is released.
			Destroy(webcamTexture);
		}
	}
}
