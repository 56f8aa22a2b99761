// Stand-in for UnityEngine.Resources: a data table (a ScriptableObject) comes from Resources/<path>.json beside the
// program (src/Resources/ copied to the output) through JsonUtility, null where there is no file; art is a blank placeholder.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public static class Resources
	{
		static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();

		internal static string Folder { get { return Path.Combine(AppContext.BaseDirectory, "Resources"); } }

		public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }
		public static Object Load(string path) { return Load(path, TypeOf(path)); }
		public static Object Load(string path, Type type)
		{
			string key = type.FullName + ":" + path;
			if (cache.TryGetValue(key, out var found)) return found;
			Object asset;
			if (typeof(ScriptableObject).IsAssignableFrom(type))
			{
				string file = Path.Combine(Folder, path + ".json");
				asset = File.Exists(file) ? Table(type, file) : null;
			}
			else if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
			{
				var go = new GameObject(Path.GetFileName(path), true) { placeholder = true, asset = true };
				asset = type == typeof(GameObject) ? go : go.GetComponent(type);
			}
			else
			{
				asset = Blank(type, Path.GetFileName(path));
			}
			return cache[key] = asset;
		}

		public static ResourceRequest LoadAsync<T>(string path) where T : Object { return LoadAsync(path, typeof(T)); }
		public static ResourceRequest LoadAsync(string path) { return LoadAsync(path, TypeOf(path)); }
		public static ResourceRequest LoadAsync(string path, Type type)
		{
			return new ResourceRequest { assetValue = Load(path, type), done = true };
		}

		public static T[] FindObjectsOfTypeAll<T>() where T : Object { return new List<T>(Player.LiveObjects<T>(true)).ToArray(); }

		// An untyped load: a data file is the table named like it ("Assets/TalkInfo(sei)" is a TalkInfo), a sound of the
		// app's Sound folder ("Sound\\Voice\\...") a clip, else a prefab.
		static Type TypeOf(string path)
		{
			if (!File.Exists(Path.Combine(Folder, path + ".json"))) return path.Replace('\\', '/').StartsWith("Sound/") ? typeof(AudioClip) : typeof(GameObject);
			string name = Path.GetFileName(path).Split('(')[0];
			return Array.Find(Player.App.GetTypes(), t => t.Name == name && typeof(ScriptableObject).IsAssignableFrom(t)) ?? typeof(GameObject);
		}

		// A data table field that a scene would have filled: the file named after its type.
		internal static Object LoadTable(Type type)
		{
			var files = Directory.Exists(Folder) ? Directory.GetFiles(Folder, type.Name + ".json", SearchOption.AllDirectories) : new string[0];
			return files.Length > 0 ? Table(type, files[0]) : null;
		}

		static Object Table(Type type, string file)
		{
			var table = ScriptableObject.CreateInstance(type);
			table.name = Path.GetFileNameWithoutExtension(file);
			JsonUtility.FromJsonOverwrite(File.ReadAllText(file), table);
			return table;
		}

		// Art that is not written: an empty object of the asked type.
		internal static Object Blank(Type type, string name)
		{
			var o = (Object)Activator.CreateInstance(type, true);
			o.name = name;
			return o;
		}

		internal static void Reset() { cache.Clear(); }
	}
}
