// Stand-in for the Unity 4 engine: Unity's serialisation rules, used to initialise script fields,
// to copy objects in Instantiate and to read and write data assets as JSON of their public fields.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.Json.Nodes;

namespace UnityEngine
{
	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute { }

	internal static class Serialization
	{
		static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();

		/// <summary>The fields Unity serialises: public or [SerializeField], not static, readonly or [NonSerialized], of a serialisable type.</summary>
		internal static FieldInfo[] Fields(Type type)
		{
			FieldInfo[] result;
			if (fieldCache.TryGetValue(type, out result)) return result;
			List<FieldInfo> list = new List<FieldInfo>();
			for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsInitOnly || f.IsNotSerialized) continue;
					if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null && !(type.IsValueType && type.Namespace == "UnityEngine")) continue;
					if (!IsSerializable(f.FieldType)) continue;
					list.Add(f);
				}
			}
			result = list.ToArray();
			fieldCache[type] = result;
			return result;
		}

		internal static bool IsSerializable(Type t)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string)) return true;
			if (typeof(Object).IsAssignableFrom(t)) return true;
			// Jagged arrays pass this check here, because the element array is itself rank 1, and
			// so do arrays and lists of lists. Unity does not serialise such nested containers.
			if (t.IsArray) return t.GetArrayRank() == 1 && IsSerializable(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsSerializable(t.GetGenericArguments()[0]);
			if (t.IsGenericType || t.IsAbstract || typeof(Delegate).IsAssignableFrom(t)) return false;
			if (t.Namespace == "UnityEngine" && (t.IsValueType || t == typeof(AnimationCurve))) return true;
			return t.IsSerializable || t.GetCustomAttribute<SerializableAttribute>() != null;
		}

		static bool IsDataClass(Type t)
		{
			return !t.IsValueType && !t.IsArray && t != typeof(string) && !typeof(Object).IsAssignableFrom(t) && !t.IsGenericType && IsSerializable(t);
		}

		/// <summary>As Unity does on deserialising a script: null strings, arrays, lists and data classes become empty ones.</summary>
		internal static void InitFields(object target, int depth = 0)
		{
			if (depth > 6) return;
			foreach (FieldInfo f in Fields(target.GetType()))
			{
				if (f.GetValue(target) != null) continue;
				Type t = f.FieldType;
				object value = null;
				if (t == typeof(string)) value = string.Empty;
				else if (t.IsArray) value = Array.CreateInstance(t.GetElementType(), 0);
				else if (t.IsGenericType) value = Activator.CreateInstance(t);
				else if (IsDataClass(t) && t.GetConstructor(Type.EmptyTypes) != null)
				{
					value = Activator.CreateInstance(t);
					InitFields(value, depth + 1);
				}
				if (value != null) f.SetValue(target, value);
			}
		}

		internal static void CopyFields(object from, object to, Dictionary<Object, Object> map)
		{
			foreach (FieldInfo f in Fields(from.GetType())) f.SetValue(to, Copy(f.GetValue(from), map));
		}

		internal static object Copy(object value, Dictionary<Object, Object> map)
		{
			if (value == null) return null;
			Object o = value as Object;
			if (!ReferenceEquals(o, null))
			{
				Object mapped;
				return map != null && map.TryGetValue(o, out mapped) ? mapped : o;
			}
			Type t = value.GetType();
			if (t.IsPrimitive || t.IsEnum || t == typeof(string)) return value;
			if (t.IsArray)
			{
				Array src = (Array)value;
				Array dst = Array.CreateInstance(t.GetElementType(), src.Length);
				for (int i = 0; i < src.Length; i++) dst.SetValue(Copy(src.GetValue(i), map), i);
				return dst;
			}
			if (value is IList)
			{
				IList dst = (IList)Activator.CreateInstance(t);
				foreach (object e in (IList)value) dst.Add(Copy(e, map));
				return dst;
			}
			if (t == typeof(AnimationCurve)) return new AnimationCurve(((AnimationCurve)value).keys);
			object copy = t.IsValueType ? value : RuntimeHelpers.GetUninitializedObject(t);
			if (!t.IsValueType && t.GetConstructor(Type.EmptyTypes) != null) copy = Activator.CreateInstance(t);
			CopyFields(value, copy, map);
			return copy;
		}

		// JSON assets ----------------------------------------------------------------------------

		internal static JsonNode ToJson(object value, Type t)
		{
			if (value == null || value is Object) return null;
			// Enums are written by name. Unity's own asset files store an enum field as its
			// integer value.
			if (t.IsEnum) return JsonValue.Create(value.ToString());
			if (t == typeof(string)) return JsonValue.Create((string)value);
			if (t == typeof(bool)) return JsonValue.Create((bool)value);
			if (t == typeof(float)) return JsonValue.Create((float)value);
			if (t == typeof(double)) return JsonValue.Create((double)value);
			if (t.IsPrimitive) return JsonValue.Create(Convert.ToInt64(value, CultureInfo.InvariantCulture));
			if (t == typeof(AnimationCurve)) return ToJson(((AnimationCurve)value).keys, typeof(Keyframe[]));
			if (value is IList)
			{
				Type et = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
				JsonArray arr = new JsonArray();
				foreach (object e in (IList)value) arr.Add(ToJson(e, et));
				return arr;
			}
			JsonObject obj = new JsonObject();
			foreach (FieldInfo f in Fields(t))
			{
				if (typeof(Object).IsAssignableFrom(f.FieldType)) continue;
				obj[f.Name] = ToJson(f.GetValue(value), f.FieldType);
			}
			return obj;
		}

		internal static object FromJson(JsonNode node, Type t)
		{
			if (node == null || typeof(Object).IsAssignableFrom(t)) return null;
			if (t.IsEnum)
			{
				JsonValue v = node.AsValue();
				string s;
				return v.TryGetValue(out s) ? Enum.Parse(t, s) : Enum.ToObject(t, v.GetValue<long>());
			}
			if (t == typeof(string)) return node.GetValue<string>();
			if (t == typeof(bool)) return node.GetValue<bool>();
			if (t.IsPrimitive) return Convert.ChangeType(node.GetValue<double>(), t, CultureInfo.InvariantCulture);
			if (t == typeof(AnimationCurve)) return new AnimationCurve((Keyframe[])FromJson(node, typeof(Keyframe[])));
			if (t.IsArray)
			{
				JsonArray arr = node.AsArray();
				Array a = Array.CreateInstance(t.GetElementType(), arr.Count);
				for (int i = 0; i < arr.Count; i++) a.SetValue(FromJson(arr[i], t.GetElementType()), i);
				return a;
			}
			if (t.IsGenericType)
			{
				IList list = (IList)Activator.CreateInstance(t);
				foreach (JsonNode e in node.AsArray()) list.Add(FromJson(e, t.GetGenericArguments()[0]));
				return list;
			}
			object result = Activator.CreateInstance(t);
			FillFromJson(result, node.AsObject());
			return result;
		}

		internal static void FillFromJson(object target, JsonObject obj)
		{
			foreach (FieldInfo f in Fields(target.GetType()))
			{
				JsonNode n;
				if (obj.TryGetPropertyValue(f.Name, out n) && n != null) f.SetValue(target, FromJson(n, f.FieldType));
			}
			InitFields(target);
		}

		internal static string Write(object asset)
		{
			JsonObject obj = new JsonObject();
			foreach (FieldInfo f in Fields(asset.GetType()))
				if (!typeof(Object).IsAssignableFrom(f.FieldType)) obj[f.Name] = ToJson(f.GetValue(asset), f.FieldType);
			return obj.ToJsonString();
		}
	}

	internal static class Cloner
	{
		internal static Object Instantiate(Object original, Vector3? position, Quaternion? rotation)
		{
			GameObject source = original as GameObject ?? (original is Component ? ((Component)original).gameObject : null);
			if (source == null)
			{
				Object copy = (Object)Activator.CreateInstance(original.GetType());
				Serialization.CopyFields(original, copy, null);
				copy.name = original.name + "(Clone)";
				return copy;
			}
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			GameObject clone = null;
			Engine.Build(delegate
			{
				clone = CloneTree(source, map);
				clone.name = source.name + "(Clone)";
				foreach (KeyValuePair<Object, Object> pair in map)
					if (pair.Key is Component && !(pair.Key is Transform)) Serialization.CopyFields(pair.Key, pair.Value, map);
				if (position.HasValue) clone.transform.position = position.Value;
				if (rotation.HasValue) clone.transform.rotation = rotation.Value;
			});
			Object result;
			return map.TryGetValue(original, out result) ? result : clone;
		}

		static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map)
		{
			GameObject dst = new GameObject(src.name);
			map[src] = dst;
			map[src.transform] = dst.transform;
			dst.layer = src.layer;
			dst.tag = src.tag;
			dst.activeSelf_ = src.activeSelf_;
			dst.transform.localPosition = src.transform.localPosition;
			dst.transform.localRotation = src.transform.localRotation;
			dst.transform.localScale = src.transform.localScale;
			foreach (Component c in src.components)
			{
				if (c is Transform || c.destroyed) continue;
				Component nc = (Component)Activator.CreateInstance(c.GetType());
				nc.go = dst;
				dst.components.Add(nc);
				if (c is Behaviour) SetEnabledSilently((Behaviour)nc, ((Behaviour)c).enabled);
				map[c] = nc;
			}
			foreach (Transform child in src.transform.children)
			{
				GameObject cc = CloneTree(child.go, map);
				cc.transform.parentInternal = dst.transform;
				dst.transform.children.Add(cc.transform);
			}
			foreach (Component nc in dst.components)
				if (!(nc is Transform)) Engine.ComponentAdded(nc);
			return dst;
		}

		static readonly FieldInfo enabledField = typeof(Behaviour).GetField("_enabled", BindingFlags.Instance | BindingFlags.NonPublic);
		static void SetEnabledSilently(Behaviour b, bool value) { enabledField.SetValue(b, value); }
	}
}
