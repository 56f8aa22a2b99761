/// <summary>
/// 端末の権限確認
/// </summary>
public interface IPermissionChecker
{
	/// <summary>
	/// Each check reports camera or external storage permission as a PermissionCheckSystem state.
	/// </summary>
	PermissionCheckSystem.PermissionState CheckCameraPermission();
	PermissionCheckSystem.PermissionState CheckWriteExternalStoragePermission();
	PermissionCheckSystem.PermissionState CheckReadExternalStoragePermission();
}
