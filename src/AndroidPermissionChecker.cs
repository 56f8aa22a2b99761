/// <summary>
/// Android用のパーミッションチェッカー
/// </summary>
public class AndroidPermissionChecker : AndroidAdapter, IPermissionChecker
{
    public AndroidPermissionChecker()
        : base()
    {
        // Initialize is given the Java class name before any CallMethod, and the constructor then
        // calls that class's own Initialize with the current activity from the AndroidSystem
        // singleton.
        Initialize("jp.jalratia.makessei.permissioncheck.PermissionCheck");
        CallMethod("Initialize", Singleton<AndroidSystem>.Instance.Activity);
    }

    public PermissionCheckSystem.PermissionState CheckCameraPermission()
    {
        // granted starts as false, so if the Java call leaves it unchanged the method reports
        // Denied.
        bool granted = false;
        CallMethod<bool>("CheckCameraPermission", ref granted);
        // Only Granted or Denied come out of these checks, and the two storage checks below repeat
        // the same pattern, each with its own Java method name.
        if (granted)
        {
            return PermissionCheckSystem.PermissionState.Granted;
        }
        else
        {
            return PermissionCheckSystem.PermissionState.Denied;
        }
    }

    public PermissionCheckSystem.PermissionState CheckWriteExternalStoragePermission()
    {
        bool granted = false;
        CallMethod<bool>("CheckWriteExternalStoragePermission", ref granted);
        if (granted)
        {
            return PermissionCheckSystem.PermissionState.Granted;
        }
        else
        {
            return PermissionCheckSystem.PermissionState.Denied;
        }
    }

    public PermissionCheckSystem.PermissionState CheckReadExternalStoragePermission()
    {
        bool granted = false;
        CallMethod<bool>("CheckReadExternalStoragePermission", ref granted);
        if (granted)
        {
            return PermissionCheckSystem.PermissionState.Granted;
        }
        else
        {
            return PermissionCheckSystem.PermissionState.Denied;
        }
    }
}
