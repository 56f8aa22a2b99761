// Stand-in for UnityEngine.JsonUtility: what Unity serializes (public and [SerializeField] fields of [Serializable]
// types, arrays, lists, nested classes, enums as numbers, ISerializationCallbackReceiver), handed on to System.Text.Json.
// It also keeps DateTime values, which Unity's would drop.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace UnityEngine
{
	public interface ISerializationCallbackReceiver
	{
		void OnBeforeSerialize();
		void OnAfterDeserialize();
	}

	public static class JsonUtility
	{
		const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		public static string ToJson(object obj) { return ToJson(obj, false); }
		public static string ToJson(object obj, bool prettyPrint)
		{
			if (obj == null) return "";
			return WriteObject(obj).ToJsonString(new JsonSerializerOptions { WriteIndented = prettyPrint, Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping });
		}

		public static T FromJson<T>(string json) { return (T)FromJson(json, typeof(T)); }
		public static object FromJson(string json, Type type)
		{
			if (string.IsNullOrEmpty(json)) return null;
			// Here a ScriptableObject type is created and filled. Unity's FromJson throws for
			// ScriptableObject and MonoBehaviour types, which it can only fill through
			// FromJsonOverwrite.
			object obj = typeof(ScriptableObject).IsAssignableFrom(type) ? ScriptableObject.CreateInstance(type) : Create(type);
			FromJsonOverwrite(json, obj);
			return obj;
		}

		public static void FromJsonOverwrite(string json, object objectToOverwrite)
		{
			var node = JsonNode.Parse(json) as JsonObject;
			if (node != null) ReadObject(node, objectToOverwrite);
		}

		// Like Unity, a type without a parameterless constructor is made without one.
		static object Create(Type type)
		{
			return type.IsValueType || type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
				? Activator.CreateInstance(type, true) : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type);
		}

		static IEnumerable<FieldInfo> SerializedFields(Type type)
		{
			var chain = new List<Type>();
			for (var t = type; t != null && t != typeof(object) && t != typeof(Object) && t != typeof(ScriptableObject) && t != typeof(MonoBehaviour); t = t.BaseType) chain.Insert(0, t);
			foreach (var t in chain)
			{
				foreach (var f in t.GetFields(Fields))
				{
					if (Player.IsSerialized(f) && IsSerializable(f.FieldType)) yield return f;
				}
			}
		}

		static bool IsSerializable(Type t)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(DateTime) || typeof(Object).IsAssignableFrom(t)) return true;
			if (t.IsArray) return t.GetArrayRank() == 1 && IsSerializable(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsSerializable(t.GetGenericArguments()[0]);
			return t.IsDefined(typeof(SerializableAttribute), false) && !t.IsAbstract && !typeof(Delegate).IsAssignableFrom(t) && !t.IsGenericType;
		}

		static JsonObject WriteObject(object obj)
		{
			(obj as ISerializationCallbackReceiver)?.OnBeforeSerialize();
			var o = new JsonObject();
			foreach (var f in SerializedFields(obj.GetType())) o[f.Name] = Write(f.GetValue(obj), f.FieldType);
			return o;
		}

		static JsonNode Write(object value, Type type)
		{
			if (type == typeof(string)) return JsonValue.Create((string)value ?? "");
			if (type.IsEnum) return JsonValue.Create(Convert.ToInt64(value));
			if (type == typeof(bool)) return JsonValue.Create((bool)value);
			if (type == typeof(float)) return JsonValue.Create((float)value);
			if (type == typeof(double)) return JsonValue.Create((double)value);
			if (type.IsPrimitive) return JsonValue.Create(Convert.ToInt64(value));
			if (type == typeof(DateTime)) return JsonValue.Create(((DateTime)value).ToString("o", CultureInfo.InvariantCulture));
			// A reference to a Unity object is written as the number 0 here. Unity writes it as an
			// object holding the referenced instance's ID.
			if (typeof(Object).IsAssignableFrom(type)) return JsonValue.Create(0);
			if (type.IsArray || typeof(IList).IsAssignableFrom(type))
			{
				var a = new JsonArray();
				var elem = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
				if (value != null) foreach (var v in (IList)value) a.Add(Write(v, elem));
				return a;
			}
			return WriteObject(value ?? Create(type));
		}

		static void ReadObject(JsonObject node, object obj)
		{
			foreach (var f in SerializedFields(obj.GetType()))
			{
				if (!node.TryGetPropertyValue(f.Name, out var v) || v == null) continue;
				if (typeof(Object).IsAssignableFrom(f.FieldType))
				{
					// An art reference in a data file: a blank placeholder stands in for it.
					if (!f.FieldType.IsAbstract && f.GetValue(obj) == null) f.SetValue(obj, Resources.Blank(f.FieldType, v.ToString()));
					continue;
				}
				f.SetValue(obj, Read(v, f.FieldType, f.GetValue(obj)));
			}
			(obj as ISerializationCallbackReceiver)?.OnAfterDeserialize();
		}

		static object Read(JsonNode v, Type type, object current)
		{
			if (type == typeof(string)) return v.GetValueKind() == JsonValueKind.String ? v.GetValue<string>() : v.ToString();
			if (type.IsEnum) return Enum.ToObject(type, v.GetValue<long>());
			if (type == typeof(bool)) return v.GetValueKind() == JsonValueKind.True || (v.GetValueKind() == JsonValueKind.Number && v.GetValue<double>() != 0);
			if (type == typeof(DateTime)) return DateTime.Parse(v.GetValue<string>(), CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
			if (type == typeof(float) || type == typeof(double)) return Convert.ChangeType(v.GetValue<double>(), type, CultureInfo.InvariantCulture);
			if (type.IsPrimitive) return Convert.ChangeType(v.AsValue().TryGetValue<long>(out var l) ? l : (long)v.GetValue<double>(), type, CultureInfo.InvariantCulture);
			if (type.IsArray || typeof(IList).IsAssignableFrom(type))
			{
				var elem = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
				var items = v.AsArray();
				IList list = type.IsArray ? Array.CreateInstance(elem, items.Count) : (IList)Activator.CreateInstance(type);
				for (int i = 0; i < items.Count; i++)
				{
					object e = typeof(Object).IsAssignableFrom(elem) ? (elem.IsAbstract ? null : Resources.Blank(elem, items[i]?.ToString())) : items[i] == null ? null : Read(items[i], elem, null);
					if (type.IsArray) list[i] = e; else list.Add(e);
				}
				return list;
			}
			object obj = current ?? Create(type);
			ReadObject(v.AsObject(), obj);
			return obj;
		}
	}
}
