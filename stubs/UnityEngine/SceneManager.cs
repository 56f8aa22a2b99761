// Stand-in for UnityEngine.SceneManagement: scene files are not written, so loading scene "X" builds one root object
// named "X" carrying the app's class for that scene, "XScene". A single load destroys the previous scenes' objects.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode { Single, Additive }

	public struct Scene
	{
		internal int handle;
		public string name { get { return SceneManager.names.TryGetValue(handle, out var n) ? n : null; } }
		public bool IsValid() { return handle != 0 && SceneManager.loaded.Contains(handle); }
		public GameObject[] GetRootGameObjects()
		{
			var list = new List<GameObject>();
			foreach (var go in Player.LiveObjects<GameObject>(true))
			{
				if (go.transform.parent == null && go.sceneValue.handle == handle) list.Add(go);
			}
			return list.ToArray();
		}
		public static bool operator ==(Scene a, Scene b) { return a.handle == b.handle; }
		public static bool operator !=(Scene a, Scene b) { return a.handle != b.handle; }
		public override bool Equals(object o) { return o is Scene s && s.handle == handle; }
		public override int GetHashCode() { return handle; }
	}

	public static class SceneManager
	{
		internal static readonly Dictionary<int, string> names = new Dictionary<int, string>();
		internal static readonly List<int> loaded = new List<int>();
		static readonly List<KeyValuePair<AsyncOperation, Action>> pending = new List<KeyValuePair<AsyncOperation, Action>>();
		static int nextHandle = 1;
		internal static Scene activeScene;
		internal static Scene dontDestroyScene = new Scene { handle = -1 };

		/// <summary>After a scene's objects are awake, before their Start: where a host supplies what the scene file would
		/// hold (arrays, a second object of a kind). The host's handlers stay across Player.Reset.</summary>
		public static event Events.UnityAction<Scene, LoadSceneMode> sceneLoaded;

		public static int sceneCount { get { return loaded.Count; } }
		public static Scene GetSceneByName(string name)
		{
			foreach (var h in loaded) if (names[h] == name) return new Scene { handle = h };
			return default(Scene);
		}

		public static void LoadScene(string sceneName) { LoadScene(sceneName, LoadSceneMode.Single); }
		public static void LoadScene(string sceneName, LoadSceneMode mode) { Build(sceneName, mode); }
		public static AsyncOperation LoadSceneAsync(string sceneName) { return LoadSceneAsync(sceneName, LoadSceneMode.Single); }
		public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
		{
			var op = new AsyncOperation();
			pending.Add(new KeyValuePair<AsyncOperation, Action>(op, () => Build(sceneName, mode)));
			return op;
		}
		public static AsyncOperation UnloadSceneAsync(string sceneName)
		{
			var op = new AsyncOperation();
			pending.Add(new KeyValuePair<AsyncOperation, Action>(op, () => Unload(GetSceneByName(sceneName))));
			return op;
		}

		// Async loads finish at the start of the next frame.
		internal static void ProcessPending()
		{
			var now = pending.ToArray();
			pending.Clear();
			foreach (var p in now)
			{
				p.Value();
				p.Key.done = true;
			}
		}

		static void Build(string sceneName, LoadSceneMode mode)
		{
			if (mode == LoadSceneMode.Single)
			{
				foreach (var h in loaded.ToArray()) Unload(new Scene { handle = h });
			}
			var scene = new Scene { handle = nextHandle++ };
			names[scene.handle] = sceneName;
			loaded.Add(scene.handle);
			if (mode == LoadSceneMode.Single || !activeScene.IsValid()) activeScene = scene;
			var root = new GameObject(sceneName, true) { sceneValue = scene };
			Player.Register(root);
			var type = Player.App.GetType(sceneName + "Scene");
			if (type != null) root.AddComponent(type);
			sceneLoaded?.Invoke(scene, mode);
		}

		static void Unload(Scene scene)
		{
			if (!scene.IsValid()) return;
			foreach (var go in scene.GetRootGameObjects()) Object.DestroyImmediate(go);
			loaded.Remove(scene.handle);
		}

		internal static void Reset()
		{
			names.Clear(); loaded.Clear(); pending.Clear();
			activeScene = default(Scene);
		}
	}
}
