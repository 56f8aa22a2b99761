// Stand-in for the Unity player itself: the frame loop that the host (the example, a test) drives with a fixed step,
// the life cycle in Unity's order, coroutines, Invoke, and the scene content Unity would have filled from scene files.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public static class Player
	{
		const BindingFlags All = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		static readonly List<GameObject> objects = new List<GameObject>();
		static readonly HashSet<Component> awoken = new HashSet<Component>();
		static readonly HashSet<Component> started = new HashSet<Component>();
		static readonly HashSet<Component> filledOnes = new HashSet<Component>();
		static readonly List<MonoBehaviour> starting = new List<MonoBehaviour>();
		static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static readonly List<Invocation> invokes = new List<Invocation>();
		static readonly List<KeyValuePair<Object, float>> destroys = new List<KeyValuePair<Object, float>>();
		static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
		static Assembly app;

		/// <summary>The step of one frame, in seconds.</summary>
		public static float FrameStep = 1f / 30f;

		class Invocation { public MonoBehaviour owner; public string method; public float time; }

		/// <summary>The assembly of the app's own scripts ("Game").</summary>
		public static Assembly App { get { return app ?? (app = Assembly.Load("Game")); } }

		/// <summary>Starts the app as Unity does: the [RuntimeInitializeOnLoadMethod] methods, then the first scene.</summary>
		public static void Boot(string firstScene = "Launch")
		{
			RunInitializeMethods(RuntimeInitializeLoadType.BeforeSceneLoad);
			SceneManagement.SceneManager.LoadScene(firstScene);
			RunInitializeMethods(RuntimeInitializeLoadType.AfterSceneLoad);
		}

		static void RunInitializeMethods(RuntimeInitializeLoadType when)
		{
			foreach (var type in App.GetTypes())
			{
				foreach (var m in type.GetMethods(All))
				{
					var a = m.GetCustomAttribute<RuntimeInitializeOnLoadMethodAttribute>();
					if (a != null && m.IsStatic && a.loadType == when) Call(() => m.Invoke(null, null));
				}
			}
		}

		/// <summary>Runs one frame: scene loads, Start, Update, Invoke, coroutines, LateUpdate, end of frame, destruction.</summary>
		public static void Frame()
		{
			Time.frameCount++;
			// Unity measures deltaTime from the real time a frame took; here every frame is
			// FrameStep scaled by timeScale.
			Time.deltaTime = FrameStep * Time.timeScale;
			Time.time += Time.deltaTime;
			SceneManagement.SceneManager.ProcessPending();
			RunStarts();
			Send("Update");
			RunInvokes();
			RunCoroutines(false);
			Send("LateUpdate");
			RunCoroutines(true);
			for (int i = 0; i < destroys.Count; i++)
			{
				if (destroys[i].Value <= Time.time) { var o = destroys[i].Key; destroys.RemoveAt(i--); DestroyNow(o); }
			}
			Input.EndFrame();
		}

		/// <summary>Runs frames for the given seconds of the stand-in clock.</summary>
		public static void Run(float seconds)
		{
			for (float end = Time.time + seconds; Time.time < end;) Frame();
		}

		/// <summary>Runs frames until the condition holds or the seconds pass; tells whether it held.</summary>
		public static bool RunUntil(Func<bool> condition, float seconds = 60f)
		{
			for (float end = Time.time + seconds; !condition(); Frame())
			{
				if (Time.time >= end) return false;
			}
			return true;
		}

		/// <summary>The app goes to the background (true) or comes back (false).</summary>
		public static void Pause(bool pause)
		{
			foreach (var mb in LiveObjects<MonoBehaviour>(false)) Send(mb, "OnApplicationPause", pause);
		}

		/// <summary>Forgets every object, scene and clock value: a fresh start for the next test.</summary>
		public static void Reset()
		{
			foreach (var go in objects.ToArray()) foreach (var c in go.components) c.destroyed = go.destroyed = true;
			objects.Clear(); awoken.Clear(); started.Clear(); filledOnes.Clear(); starting.Clear(); coroutines.Clear(); invokes.Clear(); destroys.Clear();
			Time.time = 0f; Time.frameCount = 0; Time.timeScale = 1f;
			SceneManagement.SceneManager.Reset();
			Resources.Reset();
			Application.Reset();
			Input.Reset();
			Microphone.Reset();
			AndroidPhone.Reset();
			ResetStatics();
		}

		// What a new process would do: the app's static fields back to their first values.
		static void ResetStatics()
		{
			var types = new HashSet<Type>();
			foreach (var t in App.GetTypes())
			{
				for (var b = t; b != null && b.Assembly == App; b = b.BaseType)
				{
					if (!b.ContainsGenericParameters) types.Add(b);
				}
			}
			foreach (var t in types)
			{
				foreach (var f in t.GetFields(All))
				{
					if (f.IsStatic && !f.IsLiteral && !f.IsInitOnly) f.SetValue(null, f.FieldType.IsValueType ? Activator.CreateInstance(f.FieldType) : null);
				}
				if (t.TypeInitializer != null)
				{
					// Reflection won't run a static constructor twice; a call from IL does.
					var again = new System.Reflection.Emit.DynamicMethod("cctor", null, Type.EmptyTypes, t.Module, true);
					var il = again.GetILGenerator();
					il.Emit(System.Reflection.Emit.OpCodes.Call, t.TypeInitializer);
					il.Emit(System.Reflection.Emit.OpCodes.Ret);
					((Action)again.CreateDelegate(typeof(Action)))();
				}
			}
		}

		internal static void Register(GameObject go) { objects.Add(go); }

		internal static IEnumerable<T> LiveObjects<T>(bool includeInactive)
		{
			foreach (var go in objects.ToArray())
			{
				if (go.destroyed || !(includeInactive || go.activeInHierarchy)) continue;
				if (go is T g) { yield return g; continue; }
				foreach (var c in go.components.ToArray())
				{
					if (c is T t && !c.destroyed) yield return t;
				}
			}
		}

		// ---- life cycle ----

		internal static void ComponentAdded(Component c)
		{
			if (!(c is MonoBehaviour mb)) return;
			// Its references are there at once, as a prefab's are; it wakes once its object is active.
			if (c.gameObject.activeInHierarchy) Wake(mb);
			else Fill(mb);
		}

		static void Wake(MonoBehaviour mb)
		{
			if (!awoken.Add(mb)) return;
			var filled = Fill(mb);
			Send(mb, "Awake");
			if (!mb.destroyed)
			{
				if (mb.enabled && mb.gameObject.activeInHierarchy) Send(mb, "OnEnable");
				// Start waits until it is active and enabled, even if Awake turned its object off.
				starting.Add(mb);
			}
			// Children wake after their parent, as in a scene's hierarchy (not at all while it is inactive).
			foreach (var child in filled) ActiveChanged(child, false);
		}

		internal static void ActiveChanged(GameObject go, bool wasActive)
		{
			bool now = go.activeInHierarchy;
			if (now == wasActive) return;
			foreach (var mb in Subtree(go))
			{
				if (now && !mb.gameObject.activeInHierarchy) continue;
				if (now && !awoken.Contains(mb)) Wake(mb);
				else if (mb.enabled && awoken.Contains(mb)) Send(mb, now ? "OnEnable" : "OnDisable");
				// One that went inactive in its Awake starts once it is active again.
				if (now && awoken.Contains(mb) && !started.Contains(mb) && !starting.Contains(mb)) starting.Add(mb);
			}
		}

		// The behaviours of an object and of its children that follow its activity.
		static List<MonoBehaviour> Subtree(GameObject go)
		{
			var list = new List<MonoBehaviour>(go.GetComponents<MonoBehaviour>());
			foreach (var child in go.transform.children.ToArray())
			{
				if (child.gameObject.activeSelf) list.AddRange(Subtree(child.gameObject));
			}
			return list;
		}

		internal static void EnabledChanged(Behaviour b)
		{
			if (b is MonoBehaviour mb && awoken.Contains(mb) && mb.gameObject.activeInHierarchy)
			{
				Send(mb, mb.enabled ? "OnEnable" : "OnDisable");
			}
		}

		internal static void Destroy(Object obj, float t, bool immediate)
		{
			if (immediate) DestroyNow(obj);
			else destroys.Add(new KeyValuePair<Object, float>(obj, Time.time + t));
		}

		static void DestroyNow(Object obj)
		{
			if (obj.destroyed) return;
			// A Transform passed here is left as it is with no message, unlike Unity, which
			// refuses to destroy it and logs an error.
			if (obj is GameObject go)
			{
				if (go.activeInHierarchy) foreach (var mb in Subtree(go)) if (mb.enabled && awoken.Contains(mb)) Send(mb, "OnDisable");
				foreach (var mb in go.GetComponentsInChildren<MonoBehaviour>(true)) if (awoken.Contains(mb)) Send(mb, "OnDestroy");
				foreach (var t in go.GetComponentsInChildren<Transform>(true))
				{
					foreach (var c in t.gameObject.components) c.destroyed = true;
					t.gameObject.destroyed = true;
					objects.Remove(t.gameObject);
				}
				if (go.transform.parent != null) go.transform.parent.children.Remove(go.transform);
				go.transform.parentValue = null;
			}
			else if (obj is Component c && !(c is Transform))
			{
				if (c is MonoBehaviour mb && awoken.Contains(mb))
				{
					if (mb.isActiveAndEnabled) Send(mb, "OnDisable");
					Send(mb, "OnDestroy");
				}
				c.destroyed = true;
				c.gameObject.components.Remove(c);
			}
			else if (!(obj is Component))
			{
				obj.destroyed = true;
			}
		}

		static void RunStarts()
		{
			for (bool more = true; more;)
			{
				more = false;
				foreach (var mb in starting.ToArray())
				{
					if (mb.destroyed) { starting.Remove(mb); continue; }
					if (!mb.isActiveAndEnabled) continue;
					starting.Remove(mb);
					started.Add(mb);
					more = true;
					var m = FindMethod(mb.GetType(), "Start", 0);
					if (m == null) continue;
					Call(() =>
					{
						if (m.Invoke(mb, null) is IEnumerator e) mb.StartCoroutine(e);
					});
				}
			}
		}

		static void Send(string message)
		{
			foreach (var mb in LiveObjects<MonoBehaviour>(false))
			{
				if (mb.enabled && started.Contains(mb) && !mb.destroyed && mb.gameObject.activeInHierarchy) Send(mb, message);
			}
		}

		static void Send(MonoBehaviour mb, string message, params object[] args)
		{
			var m = FindMethod(mb.GetType(), message, args.Length);
			if (m != null) Call(() => m.Invoke(mb, args.Length == 0 ? null : args));
		}

		internal static MethodInfo FindMethod(Type type, string name, int argCount)
		{
			string key = type.FullName + ":" + name + ":" + argCount;
			if (methods.TryGetValue(key, out var found)) return found;
			for (var t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				foreach (var m in t.GetMethods(All))
				{
					if (m.Name == name && !m.IsStatic && m.GetParameters().Length == argCount) { found = m; break; }
				}
				if (found != null) break;
			}
			return methods[key] = found;
		}

		// Unity catches what a script throws, logs it and goes on.
		static void Call(Action action)
		{
			try { action(); }
			catch (Exception e)
			{
				while (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
				Debug.LogException(e);
			}
		}

		// ---- coroutines and Invoke ----

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			var co = new Coroutine { owner = owner };
			co.stack.Push(routine);
			Step(co);
			if (!co.done) coroutines.Add(co);
			return co;
		}

		static void RunCoroutines(bool endOfFrame)
		{
			foreach (var co in coroutines.ToArray())
			{
				if (co.stopped || co.owner.destroyed || !co.owner.gameObject.activeInHierarchy) { co.done = true; coroutines.Remove(co); continue; }
				if (co.endOfFrame != endOfFrame || co.frame > Time.frameCount || Time.time < co.waitUntil) continue;
				if (co.waitFor is Coroutine w && !w.done) continue;
				if (co.waitFor is AsyncOperation op && !op.isDone) continue;
				Step(co);
				if (co.done) coroutines.Remove(co);
			}
		}

		static void Step(Coroutine co)
		{
			co.waitFor = null; co.endOfFrame = false; co.waitUntil = 0f;
			co.frame = Time.frameCount + 1;
			while (co.stack.Count > 0)
			{
				var top = co.stack.Peek();
				bool next = false;
				Call(() => next = top.MoveNext());
				if (!next) { co.stack.Pop(); continue; }
				object cur = top.Current;
				if (cur is IEnumerator nested) { co.stack.Push(nested); continue; }
				if (cur is WaitForSeconds ws) co.waitUntil = Time.time + ws.seconds;
				else if (cur is WaitForEndOfFrame) { co.endOfFrame = true; co.frame = Time.frameCount; }
				else co.waitFor = cur;
				return;
			}
			co.done = true;
		}

		internal static void AddInvoke(MonoBehaviour owner, string method, float time)
		{
			invokes.Add(new Invocation { owner = owner, method = method, time = Time.time + time });
		}

		internal static void CancelInvoke(MonoBehaviour owner, string method)
		{
			invokes.RemoveAll(i => i.owner == owner && i.method == method);
		}

		static void RunInvokes()
		{
			foreach (var i in invokes.ToArray())
			{
				if (i.owner.destroyed) { invokes.Remove(i); continue; }
				if (i.time > Time.time) continue;
				invokes.Remove(i);
				Send(i.owner, i.method);
			}
		}

		// ---- scene content ----

		// A field, requirement or placeholder asking for an abstract component (Graphic, TMP_Text) gets the first
		// concrete kind of it by name (Image, TextMeshProUGUI), as the scene would have held one.
		internal static Type Concrete(Type type)
		{
			if (!type.IsAbstract || type.IsInterface) return type.IsInterface ? null : type;
			var kinds = Array.FindAll(type.Assembly.GetTypes(), t => !t.IsAbstract && type.IsAssignableFrom(t));
			Array.Sort(kinds, (a, b) => string.CompareOrdinal(a.Name, b.Name));
			return kinds.Length > 0 ? kinds[0] : null;
		}

		internal static bool IsSerialized(FieldInfo f)
		{
			if (f.IsStatic || f.IsInitOnly || f.IsLiteral) return false;
			return f.IsPublic ? !f.IsDefined(typeof(NonSerializedAttribute)) : f.IsDefined(typeof(SerializeField));
		}

		// Fills what a scene or prefab would have filled: each null object field of a serialized kind.
		// Done once, before any Awake, as a scene is wired before it wakes; the new children are returned, not yet awake.
		static List<GameObject> Fill(MonoBehaviour mb)
		{
			var filled = new List<GameObject>();
			if (mb.GetType().Assembly != App || !filledOnes.Add(mb)) return filled;
			for (var t = mb.GetType(); t != null && t.Assembly == App; t = t.BaseType)
			{
				foreach (var f in t.GetFields(All))
				{
					if (!IsSerialized(f) || f.GetValue(mb) != null) continue;
					// Unity leaves an unassigned object reference null; here a null serialized
					// field gets an object of the same scene or a new placeholder instead.
					object value = Make(f.FieldType, f.Name, mb, filled);
					if (value != null) f.SetValue(mb, value);
				}
			}
			return filled;
		}

		static object Make(Type type, string fieldName, MonoBehaviour owner, List<GameObject> filled)
		{
			if (type == typeof(string)) return "";
			if (type.IsArray) return Array.CreateInstance(type.GetElementType(), 0);
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) return Activator.CreateInstance(type);
			if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
			{
				if (type.Assembly == App)
				{
					// Not one made for another field of the same owner: several fields of a type are several objects.
					foreach (var existing in LiveObjects<Component>(true))
					{
						if (type.IsInstanceOfType(existing) && existing.gameObject.scene == owner.gameObject.scene && !filled.Contains(existing.gameObject)) return existing;
					}
				}
				var kind = Concrete(type);
				if (kind != null && kind.Assembly == App)
				{
					// A component that needs another one goes where the owner already has that one (a text's typewriter).
					foreach (RequireComponent req in kind.GetCustomAttributes(typeof(RequireComponent), true))
					{
						var host = filled.Find(g => g.FindComponent(req.m_Type0) != null && g.FindComponent(kind) == null);
						if (host != null) return Filled(host.AddComponentSilently(kind));
					}
				}
				var go = new GameObject(fieldName, true) { placeholder = true };
				go.transform.SetParent(owner.transform, false);
				objects.Add(go);
				filled.Add(go);
				if (type == typeof(GameObject)) return go;
				if (typeof(Transform).IsAssignableFrom(type)) return go.transform;
				return kind == null ? null : Filled(go.AddComponentSilently(kind));
			}
			if (typeof(ScriptableObject).IsAssignableFrom(type)) return Resources.LoadTable(type);
			if (typeof(Object).IsAssignableFrom(type) && !type.IsAbstract) return Resources.Blank(type, fieldName);
			if (!type.IsValueType && !type.IsAbstract && type.IsDefined(typeof(SerializableAttribute)) && type.GetConstructor(Type.EmptyTypes) != null && !typeof(Delegate).IsAssignableFrom(type))
			{
				return Activator.CreateInstance(type);
			}
			return null;
		}

		static Component Filled(Component c)
		{
			if (c is MonoBehaviour mb) Fill(mb);
			return c;
		}

		internal static void Activate(GameObject go)
		{
			foreach (var t in go.GetComponentsInChildren<Transform>(true))
			{
				if (!objects.Contains(t.gameObject)) objects.Add(t.gameObject);
			}
			ActiveChanged(go, false);
		}
	}
}
