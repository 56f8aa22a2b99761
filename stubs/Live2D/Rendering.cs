// Stand-in for the Live2D Cubism SDK rendering (Live2D.Cubism.Rendering, .Masking): a renderer keeps its colour and
// texture, masks keep which renderer they follow; nothing is drawn.
using UnityEngine;

namespace Live2D.Cubism.Rendering
{
	public class CubismRenderer : MonoBehaviour
	{
		public Color Color = Color.white;
		public Texture2D MainTexture;

		// Nothing is drawn, so there is no mesh to set up.
		public void TryInitialize() { }
	}
}

namespace Live2D.Cubism.Rendering.Masking
{
	public class CubismMaskController : MonoBehaviour
	{
		// The masked drawables grouped by their masks; the model file would give them, so a test may.
		public CubismMaskMaskedJunction[] Junctions { get; set; }

		// Builds the junctions when there are none: no drawable here carries masks, so there are none to group.
		public void TryRevive()
		{
			if (Junctions == null) Junctions = new CubismMaskMaskedJunction[0];
		}
	}

	public class CubismMaskMaskedJunction
	{
		public CubismMaskRenderer[] Masks { get; private set; } = new CubismMaskRenderer[0];

		public CubismMaskMaskedJunction SetMasks(CubismMaskRenderer[] value)
		{
			Masks = value;
			return this;
		}
	}

	public class CubismMaskRenderer
	{
		internal CubismRenderer MainRenderer;

		public CubismMaskRenderer SetMainRenderer(CubismRenderer value)
		{
			MainRenderer = value;
			return this;
		}
	}
}
