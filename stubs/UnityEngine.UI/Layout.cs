// Stand-in for UnityEngine.UI's layout parts (LayoutElement, LayoutRebuilder, GridLayoutGroup, AspectRatioFitter) and
// ScrollRect: there is no layout pass here, so they keep their settings and a rebuild does nothing.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class LayoutElement : UIBehaviour
	{
		public virtual bool ignoreLayout { get; set; }
	}

	public static class LayoutRebuilder
	{
		public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot) { }
	}

	public class GridLayoutGroup : UIBehaviour { }

	public class AspectRatioFitter : UIBehaviour { }

	public class ScrollRect : UIBehaviour
	{
		RectTransform contentValue;

		/// <summary>The scrolled content; a scene's ScrollRect always has one, so a child "Content" is made when none was set.</summary>
		public RectTransform content
		{
			get
			{
				if (contentValue == null)
				{
					var go = new GameObject("Content");
					go.transform.SetParent(transform, false);
					contentValue = (RectTransform)go.transform;
				}
				return contentValue;
			}
			set { contentValue = value; }
		}

		public float verticalNormalizedPosition { get; set; } = 1f;
	}
}
