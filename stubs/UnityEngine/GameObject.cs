// Stand-in for UnityEngine.GameObject: components, activity in the hierarchy, Find and tags.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool activeSelfValue = true;
		internal SceneManagement.Scene sceneValue;
		// Its contents are unknown (a filled field, a prefab): GetComponent adds what it lacks.
		internal bool placeholder;
		// A prefab or other asset: never alive in a scene.
		internal bool asset;

		public string tag = "Untagged";
		public int layer;

		public GameObject(string name) : this(name, true)
		{
			scene = SceneManagement.SceneManager.activeScene;
			Player.Register(this);
		}
		internal GameObject(string name, bool silent)
		{
			this.name = name;
			// Every object here starts with a RectTransform. A new GameObject in Unity gets a
			// plain Transform, which becomes a RectTransform only when a UI component needs one.
			var rt = new RectTransform();
			rt.gameObjectRef = this;
			components.Add(rt);
			if (!silent) Player.Register(this);
		}

		public Transform transform { get { return (Transform)components[0]; } }
		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get { return activeSelfValue; } internal set { activeSelfValue = value; } }
		public bool activeInHierarchy
		{
			get
			{
				if (destroyed) return false;
				for (var t = transform; t != null; t = t.parent)
				{
					if (!t.gameObject.activeSelfValue || t.gameObject.asset) return false;
				}
				return true;
			}
		}
		public SceneManagement.Scene scene
		{
			get { return transform.parent != null ? transform.root.gameObject.sceneValue : sceneValue; }
			internal set { sceneValue = value; }
		}

		public void SetActive(bool value)
		{
			if (activeSelfValue == value) return;
			bool was = activeInHierarchy;
			activeSelfValue = value;
			Player.ActiveChanged(this, was);
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type type)
		{
			int before = components.Count;
			var c = AddComponentSilently(type);
			Player.ComponentAdded(c);
			// What it requires wakes after it, as a scene's components are all wired before any wakes.
			foreach (var r in components.GetRange(before, components.Count - before)) if (r != c) Player.ComponentAdded(r);
			return c;
		}
		internal Component AddComponentSilently(Type type)
		{
			foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
			{
				if (req.m_Type0 != null && FindComponent(req.m_Type0) == null && Player.Concrete(req.m_Type0) != null) AddComponentSilently(Player.Concrete(req.m_Type0));
			}
			if (typeof(Transform).IsAssignableFrom(type)) return transform;
			var c = (Component)Activator.CreateInstance(type, true);
			c.gameObjectRef = this;
			components.Add(c);
			return c;
		}

		internal Component FindComponent(Type type)
		{
			foreach (var c in components)
			{
				if (!c.destroyed && type.IsInstanceOfType(c)) return c;
			}
			return null;
		}

		public Component GetComponent(Type type)
		{
			var c = FindComponent(type);
			if (c == null && placeholder && !destroyed && typeof(Component).IsAssignableFrom(type) && Player.Concrete(type) != null)
			{
				c = AddComponent(Player.Concrete(type));
			}
			return c;
		}
		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
		public T[] GetComponents<T>()
		{
			var list = new List<T>();
			foreach (var c in components)
			{
				if (!c.destroyed && c is T t) list.Add(t);
			}
			return list.ToArray();
		}
		public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
		public T GetComponentInChildren<T>(bool includeInactive)
		{
			var all = GetComponentsInChildren<T>(includeInactive);
			if (all.Length == 0 && placeholder && (includeInactive || activeInHierarchy)) return GetComponent<T>();
			return all.Length > 0 ? all[0] : default(T);
		}
		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			var list = new List<T>();
			Collect(transform, includeInactive, list);
			return list.ToArray();
		}
		static void Collect<T>(Transform t, bool includeInactive, List<T> list)
		{
			if (!includeInactive && !t.gameObject.activeSelf) return;
			list.AddRange(t.gameObject.GetComponents<T>());
			foreach (var child in t.children) Collect(child, includeInactive, list);
		}
		/// <summary>
		/// The walk also returns components on inactive objects. Unity's GetComponentInParent
		/// without includeInactive skips objects that are not active.
		/// </summary>
		public T GetComponentInParent<T>()
		{
			for (var t = transform; t != null; t = t.parent)
			{
				var c = t.gameObject.GetComponents<T>();
				if (c.Length > 0) return c[0];
			}
			return default(T);
		}

		public static GameObject Find(string name)
		{
			foreach (var go in Player.LiveObjects<GameObject>(false))
			{
				if (go.transform.parent == null && go.name == name) return go;
			}
			foreach (var go in Player.LiveObjects<GameObject>(false))
			{
				if (go.name == name || go.transform.Path().EndsWith("/" + name.TrimStart('/'))) return go;
			}
			return null;
		}
	}
}
