using UnityEngine;

/// <summary>
/// カメラビュー
/// </summary>
public class AndroidCameraViewer : AndroidAdapter, ICameraViewer
{
	/// <summary>
	/// コンストラクタ
	/// </summary>
	public AndroidCameraViewer()
	{
		Initialize("jp.jalratia.makessei.camera.CameraViewer");
		CallMethod("Initialize", Singleton<AndroidSystem>.Instance.Activity);
	}

	/// <summary>
	/// 表示
	/// </summary>
	public void Show()
	{
		CallMethod("StartCamera");
	}

	/// <summary>
	/// 非表示
	/// </summary>
	public void Hide()
	{
		CallMethod("StopCamera");
	}
}
