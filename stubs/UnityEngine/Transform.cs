// Stand-in for UnityEngine.Transform and RectTransform: the hierarchy and the values the scripts read (no rotation maths).
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		internal Transform parentValue;
		internal readonly List<Transform> children = new List<Transform>();

		public Vector3 localPosition;
		public Vector3 localScale = Vector3.one;
		public Vector3 localEulerAngles;
		public Vector3 position
		{
			// Unlike Unity, which applies the parent's full transform, world position here is just
			// the parent's position plus localPosition, ignoring parent rotation and scale.
			get { return parentValue == null ? localPosition : parentValue.position + localPosition; }
			set { localPosition = parentValue == null ? value : value - parentValue.position; }
		}

		public Transform parent { get { return parentValue; } set { SetParent(value, true); } }
		public Transform root { get { var t = this; while (t.parentValue != null) t = t.parentValue; return t; } }
		public int childCount { get { return children.Count; } }
		public Transform GetChild(int index) { return children[index]; }
		public IEnumerator GetEnumerator() { return new List<Transform>(children).GetEnumerator(); }

		public void SetParent(Transform p, bool worldPositionStays)
		{
			if (p == parentValue) return;
			bool was = gameObject.activeInHierarchy;
			Vector3 world = position;
			var oldScene = gameObject.scene;
			if (parentValue != null) parentValue.children.Remove(this);
			parentValue = p;
			if (p == null) gameObject.sceneValue = oldScene;
			if (p != null) p.children.Add(this);
			if (worldPositionStays) position = world;
			Player.ActiveChanged(gameObject, was);
		}

		public Transform Find(string n)
		{
			Transform cur = this;
			foreach (var part in n.Split('/'))
			{
				Transform next = null;
				foreach (var c in cur.children) if (c.name == part) { next = c; break; }
				if (next == null) return null;
				cur = next;
			}
			return cur;
		}



		internal string Path() { return parentValue == null ? "/" + name : parentValue.Path() + "/" + name; }
		internal virtual void CopyFrom(Transform t)
		{
			localPosition = t.localPosition; localScale = t.localScale; localEulerAngles = t.localEulerAngles;
		}
	}

	public sealed class RectTransform : Transform
	{
		public Vector2 anchoredPosition;
		public Vector2 sizeDelta = new Vector2(100f, 100f);
		public Vector2 anchorMin = new Vector2(0.5f, 0.5f);
		public Vector2 anchorMax = new Vector2(0.5f, 0.5f);
		public Vector2 pivot = new Vector2(0.5f, 0.5f);
		/// <summary>
		/// Unlike Unity, where anchors set apart add a share of the parent's size, this rect uses
		/// only sizeDelta and pivot.
		/// </summary>
		public Rect rect { get { return new Rect(-pivot.x * sizeDelta.x, -pivot.y * sizeDelta.y, sizeDelta.x, sizeDelta.y); } }
		internal override void CopyFrom(Transform t)
		{
			base.CopyFrom(t);
			if (t is RectTransform r)
			{
				anchoredPosition = r.anchoredPosition; sizeDelta = r.sizeDelta; anchorMin = r.anchorMin; anchorMax = r.anchorMax; pivot = r.pivot;
			}
		}
	}
}
