/// <summary>
/// 外部ストレージへの書き込み
/// </summary>
public class ExternalStorageIOSystem : Singleton<ExternalStorageIOSystem>
{
	public enum FileType
	{
		JpegImage,
	}

	private IExternalStorageIOManipulator manipulator = new AndroidExternalStorageIOManipulator();

	/// <summary>
	/// Every call goes through the Android manipulator's JPEG save and returns its success flag.
	/// </summary>
	public bool WriteFileToExternalStorage(FileType fileType, string fileName, byte[] data, bool registToCameraRoll)
	{
		return manipulator.SaveJpegImageFile(fileName, data, registToCameraRoll);
	}
}
