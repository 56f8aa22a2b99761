/*
 * Exposes external-storage file operations on Android by forwarding each call to a Java class
 * through the AndroidAdapter base. The constructor binds that class and then passes the current
 * activity to its Initialize method before any other call can be made. Each method invokes the
 * Java method of the same name and returns whatever ends up in its ref local.
 */
using UnityEngine;


public class AndroidExternalStorageIOManipulator : AndroidAdapter, IExternalStorageIOManipulator
{

    public AndroidExternalStorageIOManipulator()
    {
        // Binding comes first because the following CallMethod goes through this binding.
        Initialize("jp.jalratia.makessei.externalstorageio.ExternalStorageIO");
        CallMethod("Initialize", Singleton<AndroidSystem>.Instance.Activity);
    }


    public string GetExternalStorageDirectoryPath()
    {
        // Starts empty, so the empty string is returned if CallMethod writes nothing back.
        var path = string.Empty;
        CallMethod("GetExternalStorageDirectoryPath", ref path);
        return path;
    }


    /// <summary>
	/// PNGファイル保存
	/// </summary>
	/// <returns>保存に成功したか</returns>
	/// <param name="fileName">File name.</param>
	/// <param name="rawData">Raw data.</param>
	/// <param name="registToCameraRoll">カメラロールにも登録するか</param>
	public bool SavePngImageFile(string fileName, byte[] rawData, bool registToCameraRoll)
	{
        // Stays false unless CallMethod sets it, so false also serves as the failure result.
        var result = false;
        CallMethod("SavePngImageFile", ref result, fileName, rawData, registToCameraRoll);
        return result;
    }


	/// <summary>
	/// JPEGファイル保存
	/// </summary>
	/// <returns>保存に成功したか</returns>
	/// <param name="fileName">File name.</param>
	/// <param name="rawData">Raw data.</param>
	/// <param name="registToCameraRoll">カメラロールにも登録するか</param>
	public bool SaveJpegImageFile(string fileName, byte[] rawData, bool registToCameraRoll)
	{
        var result = false;
        CallMethod("SaveJpegImageFile", ref result, fileName, rawData, registToCameraRoll);
        return result;
    }


	/// <summary>
	/// JPEGファイル読み取り
	/// </summary>
	/// <returns>The jpeg image file.</returns>
	/// <param name="fileName">File name.</param>
	public byte[] ReadJpegImageFile(string fileName)
	{
        // Null comes back when CallMethod writes no data into this local.
        byte[] jpegData = null;
        CallMethod("ReadJpegImageFile", ref jpegData, fileName);
        return jpegData;
    }


    public bool DeleteFile(string fileName)
    {
        var result = false;
        CallMethod("DeleteFile", ref result, fileName);
        return result;
    }
}
