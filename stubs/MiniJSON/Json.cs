// Stand-in for MiniJSON: src imports the namespace and calls nothing in it.
namespace MiniJSON
{
	/// <summary>
	/// Empty here; MiniJSON's Json has Serialize and Deserialize.
	/// </summary>
	public static class Json
	{
	}
}
