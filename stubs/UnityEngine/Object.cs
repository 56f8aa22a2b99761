// Stand-in for UnityEngine.Object: a name, Unity's "destroyed equals null" rule, Instantiate and Destroy.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		string objName = "";
		internal bool destroyed;
		static int nextId;
		readonly int id = ++nextId;

		public virtual string name { get { return objName; } set { objName = value; } }
		public override string ToString() { return name + " (" + GetType().Name + ")"; }

		static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }
		public static implicit operator bool(Object o) { return !IsNull(o); }
		public static bool operator ==(Object a, Object b)
		{
			bool an = IsNull(a), bn = IsNull(b);
			return an || bn ? an && bn : ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public override bool Equals(object o) { return o is Object ob ? this == ob : o == null && IsNull(this); }
		public override int GetHashCode() { return id; }

		public static void Destroy(Object obj) { Destroy(obj, 0f); }
		public static void Destroy(Object obj, float t)
		{
			if (!IsNull(obj)) Player.Destroy(obj, t, false);
		}
		public static void DestroyImmediate(Object obj)
		{
			if (!IsNull(obj)) Player.Destroy(obj, 0f, true);
		}
		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject ?? (target as Component)?.gameObject;
			if (go) go.transform.root.gameObject.scene = SceneManagement.SceneManager.dontDestroyScene;
		}

		public static T FindObjectOfType<T>() where T : Object
		{
			foreach (var o in Player.LiveObjects<T>(false)) return o;
			return null;
		}
		public static T[] FindObjectsOfType<T>() where T : Object { return new List<T>(Player.LiveObjects<T>(false)).ToArray(); }

		public static T Instantiate<T>(T original) where T : Object { return (T)Clone(original, null); }
		public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Clone(original, parent); }
		/// <summary>
		/// worldPositionStays is ignored: the clone always keeps its local position under parent.
		/// Unity does that only when the flag is false and keeps the world position when it is
		/// true.
		/// </summary>
		public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object { return (T)Clone(original, parent); }
		public static Object Instantiate(Object original) { return Clone(original, null); }
		public static Object Instantiate(Object original, Transform parent) { return Clone(original, parent); }

		static Object Clone(Object original, Transform parent)
		{
			if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject src = original as GameObject ?? (original as Component)?.gameObject;
			if (original is ScriptableObject)
			{
				var table = ScriptableObject.CreateInstance(original.GetType());
				JsonUtility.FromJsonOverwrite(JsonUtility.ToJson(original), table);
				table.name = original.name + "(Clone)";
				return table;
			}
			if (src == null)
			{
				// Other objects, such as textures, are shallow copies here: reference fields like
				// a pixel array stay shared with the original. Unity's copy is independent.
				var copy = (Object)original.MemberwiseClone();
				copy.objName = original.name + "(Clone)";
				return copy;
			}
			var map = new Dictionary<Object, Object>();
			GameObject clone = CloneTree(src, map);
			clone.name = src.name + "(Clone)";
			foreach (var pair in map)
			{
				if (pair.Key is Component c && !(c is Transform)) CopyFields(c, (Component)pair.Value, map);
			}
			clone.transform.SetParent(parent, false);
			if (parent == null) clone.scene = SceneManagement.SceneManager.activeScene;
			Player.Activate(clone);
			return original is GameObject ? clone : map[original];
		}

		static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map)
		{
			var go = new GameObject(src.name, true) { activeSelf = src.activeSelf, tag = src.tag, layer = src.layer, placeholder = src.placeholder };
			map[src] = go;
			map[src.transform] = go.transform;
			go.transform.CopyFrom(src.transform);
			foreach (var c in src.components)
			{
				if (c is Transform) continue;
				map[c] = go.AddComponentSilently(c.GetType());
			}
			foreach (var child in src.transform.children)
			{
				CloneTree(child.gameObject, map).transform.SetParent(go.transform, false);
			}
			return go;
		}

		static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
		{
			for (var t = from.GetType(); t != null && t != typeof(Component); t = t.BaseType)
			{
				foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (!Player.IsSerialized(f) && t.Assembly != typeof(Object).Assembly) continue;
					if (typeof(Delegate).IsAssignableFrom(f.FieldType) || typeof(Events.UnityEventBase).IsAssignableFrom(f.FieldType) || f.Name == "gameObjectRef") continue;
					object v = f.GetValue(from);
					if (v is Object o && map.TryGetValue(o, out var mapped)) v = mapped;
					else if (v is Object[] array)
					{
						// an array of references is the clone's own, its members within the copy mapped as Unity does
						array = (Object[])array.Clone();
						for (int i = 0; i < array.Length; i++) if (!ReferenceEquals(array[i], null) && map.TryGetValue(array[i], out var m)) array[i] = m;
						v = array;
					}
					f.SetValue(to, v);
				}
			}
		}
	}
}
