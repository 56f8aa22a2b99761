// Stand-in for the Live2D Cubism SDK framework (Live2D.Cubism.Framework, .MouthMovement, .Physics): the mouth
// controller keeps its opening and blend mode; the physics controller is a switch, as nothing is simulated here.
using UnityEngine;

namespace Live2D.Cubism.Framework
{
	public enum CubismParameterBlendMode { Override, Additive, Multiply }
}

namespace Live2D.Cubism.Framework.MouthMovement
{
	public class CubismMouthController : MonoBehaviour
	{
		public CubismParameterBlendMode BlendMode = CubismParameterBlendMode.Multiply;
		public float MouthOpening = 1f;
	}
}

namespace Live2D.Cubism.Framework.Physics
{
	public class CubismPhysicsController : MonoBehaviour
	{
		// The project's addition: physics fades back in. Nothing is simulated here, so there is nothing to fade.
		public void StartFade() { }
	}
}
