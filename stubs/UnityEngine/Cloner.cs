// Unity engine stand-in: Instantiate as a deep clone of a hierarchy. Serialized fields (public or
// [SerializeField]) are copied as Unity's serializer would, and references into the cloned
// hierarchy are pointed at the clones.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	static class Cloner
	{
		const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		static readonly FieldInfo activeField = typeof(GameObject).GetField("active", BindingFlags.Instance | BindingFlags.NonPublic);

		internal static Object Instantiate(Object original, Vector3? position, Quaternion? rotation)
		{
			GameObject source = original as GameObject ?? (original as Component)?.gameObject;
			if (source == null) return original.CloneAsset();

			Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			GameObject clone = null;
			Engine.Build(() =>
			{
				clone = CloneHierarchy(source, null, map);
				foreach (KeyValuePair<Object, Object> pair in map)
					if (pair.Key is Component) CopyFields(pair.Key, pair.Value, map);
				clone.name = source.name + "(Clone)";
				if (position.HasValue) clone.transform.position = position.Value;
				if (rotation.HasValue) clone.transform.rotation = rotation.Value;
			});
			return original is Component ? map[original] : clone;
		}

		static GameObject CloneHierarchy(GameObject source, Transform parent, Dictionary<Object, Object> map)
		{
			GameObject go = new GameObject(source.name);
			map[source] = go;
			map[source.transform] = go.transform;
			go.tag = source.tag;
			go.layer = source.layer;
			activeField.SetValue(go, source.activeSelf);
			if (parent != null) { go.transform.parentRef = parent; parent.children.Add(go.transform); }
			foreach (Component c in source.components)
			{
				if (c is Transform || c.destroyed) continue;
				Component copy = (Component)Activator.CreateInstance(c.GetType());
				go.Attach(copy);
				Engine.ComponentAdded(copy);
				map[c] = copy;
			}
			foreach (Transform child in source.transform.children) CloneHierarchy(child.gameObject, go.transform, map);
			return go;
		}

		static bool Serialized(FieldInfo f)
		{
			if (f.IsInitOnly || f.IsLiteral || f.IsNotSerialized) return false;
			if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) return false;
			return SerializableType(f.FieldType);
		}

		static bool SerializableType(Type t)
		{
			if (typeof(Delegate).IsAssignableFrom(t)) return false;
			// Arrays and lists nested in arrays or lists pass here, while Unity's serializer skips
			// such fields.
			if (t.IsArray) return t.GetArrayRank() == 1 && SerializableType(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return SerializableType(t.GetGenericArguments()[0]);
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
			// Every UnityEngine struct passes here, while Unity serializes only the engine structs
			// it supports.
			if (t.Namespace == "UnityEngine" && t.IsValueType) return true;
			return t.IsSerializable && !t.IsGenericType && !typeof(IEnumerable).IsAssignableFrom(t) && t != typeof(object);
		}

		static void CopyFields(object from, object to, Dictionary<Object, Object> map)
		{
			for (Type t = from.GetType(); t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(Fields))
					if (Serialized(f)) f.SetValue(to, CopyValue(f.GetValue(from), f.FieldType, map));
		}

		static object CopyValue(object value, Type type, Dictionary<Object, Object> map)
		{
			if (value == null) return null;
			if (value is Object o) return map.TryGetValue(o, out Object mapped) ? mapped : o;
			if (value is Array array)
			{
				Type element = type.GetElementType() ?? value.GetType().GetElementType();
				Array copy = Array.CreateInstance(element, array.Length);
				for (int i = 0; i < array.Length; i++) copy.SetValue(CopyValue(array.GetValue(i), element, map), i);
				return copy;
			}
			if (value is IList list && type.IsGenericType)
			{
				Type element = type.GetGenericArguments()[0];
				IList copy = (IList)Activator.CreateInstance(type);
				foreach (object item in list) copy.Add(CopyValue(item, element, map));
				return copy;
			}
			Type vt = value.GetType();
			// A reference-type value from UnityEngine comes back shared with the original, whereas
			// Unity's Instantiate gives the clone its own copy of serialized data.
			if (vt.IsPrimitive || vt.IsEnum || value is string || vt.Namespace == "UnityEngine") return value;
			object inner = vt.IsValueType || vt.GetConstructor(Fields & ~BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null) != null
				? Activator.CreateInstance(vt, true) : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(vt);
			CopyFields(value, inner, map);
			return inner;
		}
	}
}
