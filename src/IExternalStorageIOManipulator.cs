/// <summary>
/// 外部ストレージの読み書き
/// </summary>
public interface IExternalStorageIOManipulator
{
	string GetExternalStorageDirectoryPath();
	/// <summary>
	/// Each save reports success as a bool and can also register the image to the camera roll.
	/// </summary>
	bool SavePngImageFile(string fileName, byte[] rawData, bool registToCameraRoll);
	bool SaveJpegImageFile(string fileName, byte[] rawData, bool registToCameraRoll);
	byte[] ReadJpegImageFile(string fileName);
	bool DeleteFile(string fileName);
}
