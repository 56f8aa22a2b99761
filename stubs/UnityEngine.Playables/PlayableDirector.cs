// Stand-in for UnityEngine.Playables: src imports the namespace and calls nothing in it.
namespace UnityEngine.Playables
{
	/// <summary>
	/// Empty here: there is no Play, Stop or time, unlike Unity's.
	/// </summary>
	public class PlayableDirector : Behaviour
	{
	}
}
