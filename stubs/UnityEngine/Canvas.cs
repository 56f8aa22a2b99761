// Stand-in for UnityEngine.Canvas, CanvasGroup, CanvasRenderer, ICanvasRaycastFilter and RectTransformUtility:
// a canvas spans the screen at scale 1; the rect maths is plain 2D over a RectTransform's world position.
namespace UnityEngine
{
	public sealed class Canvas : Behaviour
	{
		float scale = 1f;
		public Rect pixelRect { get { return new Rect(0f, 0f, Screen.width, Screen.height); } }
		public float scaleFactor { get { return scale; } set { scale = value; } }
	}

	public sealed class CanvasGroup : Behaviour
	{
		public float alpha = 1f;
		public bool interactable = true;
		public bool blocksRaycasts = true;
	}

	public sealed class CanvasRenderer : Component { }

	public interface ICanvasRaycastFilter
	{
		bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera);
	}

	public static class RectTransformUtility
	{
		public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
		{
			Vector2 scale = LossyScale(rect);
			Vector2 d = screenPoint - (Vector2)rect.position;
			if (scale.x == 0f || scale.y == 0f) { localPoint = Vector2.zero; return false; }
			localPoint = new Vector2(d.x / scale.x, d.y / scale.y);
			return true;
		}

		public static bool ScreenPointToWorldPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector3 worldPoint)
		{
			worldPoint = new Vector3(screenPoint.x, screenPoint.y, rect.position.z);
			return true;
		}

		// The rect that a RectTransform covers on the screen: its world position, size, pivot and scale.
		internal static Rect WorldRect(RectTransform rect)
		{
			Vector2 scale = LossyScale(rect);
			Rect r = rect.rect;
			Vector3 p = rect.position;
			float w = r.width * Mathf.Abs(scale.x), h = r.height * Mathf.Abs(scale.y);
			return new Rect(p.x - rect.pivot.x * w, p.y - rect.pivot.y * h, w, h);
		}

		static Vector2 LossyScale(Transform t)
		{
			var s = Vector2.one;
			for (; t != null; t = t.parent) s = new Vector2(s.x * t.localScale.x, s.y * t.localScale.y);
			return s;
		}
	}
}
