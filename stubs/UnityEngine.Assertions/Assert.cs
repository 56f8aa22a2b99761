// Stand-in for UnityEngine.Assertions: src imports the namespace and calls nothing in it.
namespace UnityEngine.Assertions
{
	/// <summary>
	/// Empty here; Unity's Assert has IsTrue, AreEqual and more.
	/// </summary>
	public static class Assert
	{
	}
}
