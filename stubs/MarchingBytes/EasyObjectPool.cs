// Stand-in for EasyObjectPool (namespace MarchingBytes): src imports the namespace and calls nothing in it.
namespace MarchingBytes
{
	public class EasyObjectPool : UnityEngine.MonoBehaviour
	{
	}
}
