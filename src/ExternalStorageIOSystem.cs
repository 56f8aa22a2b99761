/// <summary>
/// 外部ストレージへの書き込み
/// </summary>
public class ExternalStorageIOSystem : Singleton<ExternalStorageIOSystem>
{
	public enum FileType
	{
		JpegImage,
		PngImage,
	}

	private IExternalStorageIOManipulator manipulator = new AndroidExternalStorageIOManipulator();

	public bool WriteFileToExternalStorage(FileType fileType, string fileName, byte[] data, bool registToCameraRoll)
	{
		if (fileType == FileType.JpegImage)
		{
			return manipulator.SaveJpegImageFile(fileName, data, registToCameraRoll);
		}
		return manipulator.SavePngImageFile(fileName, data, registToCameraRoll);
	}
}
