using UnityEngine;

/// <summary>
/// カメラシステム
/// </summary>
public class CameraSystem : Singleton<CameraSystem>
{
	public CameraSystem()
	{
		// 本体作成
		cameraViewer = new AndroidCameraViewer();
	}

	/// <summary>
	/// 表示
	/// </summary>
	public void Show()
	{
		if (cameraViewer != null)
		{
			cameraViewer.Show();
		}
	}

	/// <summary>
	/// 非表示
	/// </summary>
	public void Hide()
	{
		if (cameraViewer != null)
		{
			cameraViewer.Hide();
		}
	}

	ICameraViewer cameraViewer;
}
