// Stand-in for UnityEngine.EventSystems: UIBehaviour, the EventSystem (its raycast hits the UI graphics under a point,
// topmost first), the event data a handler receives, and the handler interfaces. Pointer events are delivered by the
// host calling the handler the scene would have wired.
using System.Collections.Generic;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
	public abstract class UIBehaviour : MonoBehaviour
	{
		protected virtual void OnEnable() { }
		public virtual bool IsActive() { return isActiveAndEnabled; }
	}

	public class EventSystem : UIBehaviour
	{
		/// <summary>The live, enabled EventSystem. Every Unity scene has one, so one is made in the active scene when
		/// there is none at all; one that the app disabled gives null, as in Unity.</summary>
		public static EventSystem current
		{
			get
			{
				bool any = false;
				foreach (var es in Player.LiveObjects<EventSystem>(false))
				{
					if (es.enabled) return es;
					any = true;
				}
				if (any) return null;
				return new GameObject("EventSystem").AddComponent<EventSystem>();
			}
		}

		/// <summary>The active, enabled graphics with raycastTarget under the pointer, topmost (last drawn) first.</summary>
		public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
		{
			raycastResults.Clear();
			var drawn = new List<Graphic>();
			foreach (var go in Player.LiveObjects<GameObject>(false))
			{
				if (go.transform.parent == null) Collect(go.transform, drawn);
			}
			var cam = Camera.main;
			for (int i = drawn.Count - 1; i >= 0; i--)
			{
				var g = drawn[i];
				if (g.enabled && g.raycastTarget && g.Raycast(eventData.position, cam)) raycastResults.Add(new RaycastResult { gameObject = g.gameObject });
			}
		}

		// The drawing order: a parent before its children, children in sibling order.
		static void Collect(Transform t, List<Graphic> drawn)
		{
			if (!t.gameObject.activeSelf) return;
			drawn.AddRange(t.gameObject.GetComponents<Graphic>());
			foreach (var child in t.children) Collect(child, drawn);
		}
	}

	public interface IEventSystemHandler { }
	public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
	public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
	public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
	public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }

	public class BaseEventData
	{
		public BaseEventData(EventSystem eventSystem) { }
	}

	public class PointerEventData : BaseEventData
	{
		public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }

		public Vector2 position { get; set; }
		public Vector2 delta { get; set; }
		public Vector2 pressPosition { get; set; }
		public RaycastResult pointerPressRaycast { get; set; }
		/// <summary>The UI's camera; every camera here maps the screen onto the world alike.</summary>
		public Camera pressEventCamera { get { return Camera.main; } }
	}

	public struct RaycastResult
	{
		public GameObject gameObject { get; set; }
	}
}
