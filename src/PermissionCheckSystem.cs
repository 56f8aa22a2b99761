/// <summary>
/// パーミッションチェックシステム
/// </summary>
public class PermissionCheckSystem : Singleton<PermissionCheckSystem>
{
    /// <summary>
    /// Error is -1, so Granted is 0, Denied is 1 and Undetermined is 2.
    /// </summary>
    public enum PermissionState
    {
        Error = -1,
        Granted,
        Denied,
        Undetermined,
    }

    public enum PermissionType
    {
        Camera,
        WriteExternalStorage,
        ReadExternalStorage
    }

    // パーミッションチェッカー
    private IPermissionChecker permissionChecker;

    public PermissionCheckSystem()
    {
        // Every instance uses the Android checker.
        permissionChecker = new AndroidPermissionChecker();
    }

    /// <summary>
    /// Sends each permission type to the matching check on the checker.
    /// </summary>
    public PermissionState CheckPermission(PermissionType permissionType)
    {
        if (permissionChecker != null)
        {
            switch (permissionType)
            {
                case PermissionType.Camera:
                    return permissionChecker.CheckCameraPermission();

                case PermissionType.WriteExternalStorage:
                    return permissionChecker.CheckWriteExternalStoragePermission();

                case PermissionType.ReadExternalStorage:
                    return permissionChecker.CheckReadExternalStoragePermission();
            }
        }

        // Reached when there is no checker or the value is not one of the three listed types.
        return PermissionState.Error;
    }
}
