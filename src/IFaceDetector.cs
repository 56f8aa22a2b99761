/// <summary>
/// 顔検出
/// </summary>
public interface IFaceDetector
{
	void DetectFace(string filePath);
}
