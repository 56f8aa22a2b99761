// Stand-in for UnityEngine.UI's graphics (Graphic, Image, RawImage) and GraphicRaycaster: they keep what they show;
// nothing is drawn. A graphic is hit where its RectTransform's rect lies on the screen.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public abstract class Graphic : UIBehaviour
	{
		Color colorValue = Color.white;
		bool raycastTargetValue = true;

		public virtual Color color { get { return colorValue; } set { colorValue = value; } }
		public virtual bool raycastTarget { get { return raycastTargetValue; } set { raycastTargetValue = value; } }

		// Layout, material and mesh are rebuilt before drawing in Unity: nothing is drawn here.
		public virtual void SetLayoutDirty() { }
		public virtual void SetVerticesDirty() { }
		public virtual void SetMaterialDirty() { }

		// Whether the point hits this graphic: inside its rect, under no disabled GraphicRaycaster nor a CanvasGroup
		// that blocks no raycasts, and let through by every ICanvasRaycastFilter on it and its parents.
		internal bool Raycast(Vector2 sp, Camera eventCamera)
		{
			if (!RectTransformUtility.WorldRect((RectTransform)transform).Contains(sp)) return false;
			for (var t = transform; t != null; t = t.parent)
			{
				foreach (var c in t.gameObject.GetComponents<Component>())
				{
					if (c is GraphicRaycaster r && !r.enabled) return false;
					if (c is Behaviour b && !b.enabled) continue;
					if (c is CanvasGroup g && !g.blocksRaycasts) return false;
					if (c is ICanvasRaycastFilter f && !f.IsRaycastLocationValid(sp, eventCamera)) return false;
				}
			}
			return true;
		}
	}

	public class Image : Graphic
	{
		Sprite spriteValue, overrideSpriteValue;
		public Sprite sprite { get { return spriteValue; } set { spriteValue = value; } }
		public Sprite overrideSprite { get { return overrideSpriteValue != null ? overrideSpriteValue : spriteValue; } set { overrideSpriteValue = value; } }
		public float fillAmount = 1f;
	}

	public class RawImage : Graphic
	{
		Texture textureValue;
		Rect uvRectValue = new Rect(0f, 0f, 1f, 1f);
		public Texture texture { get { return textureValue; } set { textureValue = value; } }
		public Rect uvRect { get { return uvRectValue; } set { uvRectValue = value; } }
	}

	public class GraphicRaycaster : UIBehaviour { }
}
