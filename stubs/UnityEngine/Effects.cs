// Stand-in for UnityEngine.ParticleSystem (no particles: nothing to draw, keep or clear) and AnimationCurve
// (no keys).
using System;

namespace UnityEngine
{
	public class ParticleSystem : Component
	{
		public void Play() { }
		public void Stop() { }
		public void Clear() { }
	}

	// The scene's keys are not here: a curve without keys answers 0, as Unity's does.
	[Serializable]
	public class AnimationCurve
	{
		public float Evaluate(float time) { return 0f; }
	}
}
