/*
 * Saves camera JPEGs in a Photo folder under the app's persistent data path, and copies them to
 * external storage when write permission allows. The relative paths of saved photos are kept in
 * the save data's SavedImageFilePathList and written out with SaveSystem.Save. DeletePhoto is also
 * used to undo a partial save. GetPath turns a relative path into a full file path, which
 * ReadPhoto, GetCreationTime and DeletePhoto also use.
 */
using System.Collections;
using System.IO;
using System;
using UnityEngine;

/// <summary>
/// 写真IOシステム
/// </summary>
public class PhotoIOSystem : Singleton<PhotoIOSystem>
{
    // ディレクトリパス。
    private const string DirectoryName = "/Photo/";

    /// <summary>
    /// パスを取得する。
    /// </summary>
    /// <param name="relativePath">相対パス。</param>
    /// <param name="directoryPath">ディレクトリパス。</param>
    /// <param name="filePath">ファイルパス。</param>
    public static void GetPath(string relativePath, out string directoryPath, out string filePath)
    {
        // filePath is built from relativePath alone, so relativePath must begin with DirectoryName
        // for the file to be in the directory the other methods check.
        directoryPath = Application.persistentDataPath + DirectoryName;
        filePath = Application.persistentDataPath + relativePath;
    }

    /// <summary>
    /// 写真を保存する。
    /// </summary>
    /// <returns>ファイルパス。</returns>
    /// <param name="jpegData">画像データ。</param>
    /// <param name="saveToAlbum">アルバムに保存するか。</param>
    public string SavePhoto(byte[] jpegData, bool saveToAlbum = true)
    {
        DateTime now = DateTimeEx.Now;

        // 名前は「MakeS-年-月-日-時-分-秒-ミリ秒.jpg」
        string fileName = "MakeS-" + now.Year + "-" + now.Month + "-" + now.Day + "-" + now.Hour + "-" + now.Minute + "-" + now.Second + "-" + now.Millisecond + ".jpg";
        string relativePath = DirectoryName + fileName;
        string directoryPath;
        string filePath;
        GetPath(relativePath, out directoryPath, out filePath);

        try
        {
            if (saveToAlbum)
            {
                if (!Directory.Exists(directoryPath))
                {
                    Directory.CreateDirectory(directoryPath);
                }

                // Once 99 paths are listed, nothing is written and null is returned.
                if (SingletonMono<SaveSystem>.Instance.SaveData.SavedImageFilePathList.Count >= 99)
                {
                    return null;
                }

                File.WriteAllBytes(filePath, jpegData);

                SingletonMono<SaveSystem>.Instance.SaveData.SavedImageFilePathList.Add(relativePath);
                SingletonMono<SaveSystem>.Instance.Save();
            }

            // This check runs even when saveToAlbum is false, so the external copy is still
            // attempted.
            var permissionState = Singleton<PermissionCheckSystem>.Instance.CheckPermission(PermissionCheckSystem.PermissionType.WriteExternalStorage);
            if (permissionState == PermissionCheckSystem.PermissionState.Denied)
            {
                Singleton<PopupMessageSystem>.Instance.PopupMessage("ストレージへのアクセスが\n許可されていません","端末の設定から、「MakeS」のアプリが\n端末のストレージへアクセスすることを\n許可してください。");
                if (saveToAlbum)
                {
                    // Undoes the local save, which removes the file and its list entry.
                    DeletePhoto(relativePath);
                }
                return null;
            }
            else if (permissionState == PermissionCheckSystem.PermissionState.Undetermined)
            {
                // Returns an empty string without writing externally; any local copy is kept.
                return string.Empty;
            }
            else if (permissionState == PermissionCheckSystem.PermissionState.Granted)
            {
                // The external copy uses only the file name, not the Photo folder path.
                bool success = Singleton<ExternalStorageIOSystem>.Instance.WriteFileToExternalStorage(ExternalStorageIOSystem.FileType.JpegImage, fileName, jpegData, true);
                if (!success)
                {
                    Singleton<PopupMessageSystem>.Instance.PopupMessage("写真の保存に失敗しました",string.Empty);
                    if (saveToAlbum)
                    {
                        DeletePhoto(relativePath);
                    }
                    return null;
                }
            }
        }
        catch (Exception e)
        {
            Debug.Log(e.Message);
            if (saveToAlbum)
            {
                DeletePhoto(relativePath);
            }
            return null;
        }

        // This is also reached when the permission state is Error. With saveToAlbum false, no file
        // is written at this path.
        return filePath;
    }

    IEnumerator SaveToCameraRoll(string relativePath,byte[] jpegData)
    {
        var permissionState = Singleton<PermissionCheckSystem>.Instance.CheckPermission(PermissionCheckSystem.PermissionType.WriteExternalStorage);
        if (permissionState == PermissionCheckSystem.PermissionState.Denied)
        {
            Singleton<PopupMessageSystem>.Instance.PopupMessage("ストレージへのアクセスが\n許可されていません","端末の設定から、「MakeS」のアプリが\n端末のストレージへアクセスすることを\n許可してください。");
            DeletePhoto(relativePath);
            yield break;
        }

        bool success = Singleton<ExternalStorageIOSystem>.Instance.WriteFileToExternalStorage(ExternalStorageIOSystem.FileType.JpegImage, relativePath, jpegData, true);
        if (!success)
        {
            Singleton<PopupMessageSystem>.Instance.PopupMessage("写真の保存に失敗しました",string.Empty);
            DeletePhoto(relativePath);
            yield break;
        }
    }

    /// <summary>
    /// 写真を読み込む。
    /// </summary>
    /// <returns>画像データ。</returns>
    /// <param name="relativePath">相対パス。</param>
    public byte[] ReadPhoto(string relativePath)
    {
        string directoryPath;
        string filePath;
        GetPath(relativePath, out directoryPath, out filePath);

        // Logs the full path on every read.
        Debug.Log(filePath);

        try
        {
            // A missing directory or any exception, such as a missing file, gives null.
            if (!Directory.Exists(directoryPath))
            {
                return null;
            }
            return File.ReadAllBytes(filePath);
        }
        catch (Exception e)
        {
            Debug.Log(e.Message);
            return null;
        }
    }

    /// <summary>
    /// 生成日時を取得する。
    /// </summary>
    /// <returns>生成日時。</returns>
    /// <param name="relativePath">相対パス。</param>
    public DateTime? GetCreationTime(string relativePath)
    {
        string directoryPath;
        string filePath;
        GetPath(relativePath, out directoryPath, out filePath);

        try
        {
            // Returns null when the Photo directory is missing or an exception is thrown.
            if (!Directory.Exists(directoryPath))
            {
                return null;
            }
            DateTime createTime = File.GetCreationTime(filePath);
            return createTime;
        }
        catch
        {
            return null;
        }
    }

    /// <summary>
    /// 写真を削除する。
    /// </summary>
    /// <returns>成功したか。</returns>
    /// <param name="relativePath">相対パス。</param>
    public bool DeletePhoto(string relativePath)
    {
        string directoryPath;
        string filePath;
        GetPath(relativePath, out directoryPath, out filePath);

        try
        {
            if (!Directory.Exists(directoryPath))
            {
                return false;
            }
            // File.Delete does not throw for a missing file, so the list entry is still removed
            // and the save data is written.
            File.Delete(filePath);

            var saveImagePath = SingletonMono<SaveSystem>.Instance.SaveData.SavedImageFilePathList.Find(item => item == relativePath);
            if (saveImagePath != null)
            {
                SingletonMono<SaveSystem>.Instance.SaveData.SavedImageFilePathList.Remove(saveImagePath);
            }
            SingletonMono<SaveSystem>.Instance.Save();
        }
        catch
        {
            // Any failure from the delete or the save gives false, and the list may already have
            // been changed.
            return false;
        }

        return true;
    }

}
