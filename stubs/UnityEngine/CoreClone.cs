// Stand-in for the Unity 4 engine (UnityEngine): Object.Instantiate. A GameObject tree is copied with
// the field values Unity would serialize; references into the copied tree point at the copies.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	internal static class Cloner
	{
		const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		static readonly Dictionary<Type, List<FieldInfo>> fieldCache = new Dictionary<Type, List<FieldInfo>>();
		static readonly Assembly engine = typeof(Object).Assembly;

		internal static Object Instantiate(Object original, bool place, Vector3 position, Quaternion rotation)
		{
			GameObject go = original as GameObject;
			Component component = original as Component;
			if (go == null && component == null) return CloneAsset(original);
			GameObject source = go ?? component.gameObject;

			Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			List<Behaviour> outer = Life.BeginDefer();
			try
			{
				GameObject copy = CopyTree(source, null, map);
				foreach (KeyValuePair<Object, Object> pair in map)
					if (pair.Key is Component && !(pair.Key is Transform)) CopyFields(pair.Key, pair.Value, map, 0);
				copy.name = source.name + "(Clone)";
				copy.transform.position = place ? position : source.transform.position;
				copy.transform.rotation = place ? rotation : source.transform.rotation;
				return component != null ? map[component] : copy;
			}
			finally { Life.EndDefer(outer); }
		}

		static GameObject CopyTree(GameObject source, Transform parent, Dictionary<Object, Object> map)
		{
			GameObject go = new GameObject(source.name);
			go.tag = source.tag;
			go.layer = source.layer;
			go.SetActiveRaw(source.activeSelf);
			go.hideFlags = source.hideFlags;
			map[source] = go;
			map[source.transform] = go.transform;
			go.transform.CopyLocal(source.transform, parent);
			foreach (Component c in source.components)
			{
				if (c is Transform) continue;
				Component n = (Component)Activator.CreateInstance(c.GetType(), true);
				map[c] = n;
				if (c is Behaviour) ((Behaviour)n).enabled = ((Behaviour)c).enabled;
				go.Attach(n);
			}
			foreach (Transform child in source.transform.children) CopyTree(child.gameObject, go.transform, map);
			return go;
		}

		static void CopyFields(object from, object to, Dictionary<Object, Object> map, int depth)
		{
			foreach (FieldInfo f in Fields(from.GetType())) f.SetValue(to, CopyValue(f.GetValue(from), map, depth));
		}

		static object CopyValue(object v, Dictionary<Object, Object> map, int depth)
		{
			// In this stub a null value stays null in the copy, whereas Unity's serializer gives a
			// null field of a serializable custom class a new default instance in the clone.
			if (v == null) return null;
			Object o = v as Object;
			if ((object)o != null)
			{
				Object copy;
				return map.TryGetValue(o, out copy) ? copy : o;
			}
			Type t = v.GetType();
			if (t.IsPrimitive || t.IsEnum || v is string || (t.IsValueType && t.Namespace == "UnityEngine")) return v;
			Array a = v as Array;
			if (a != null)
			{
				Array n = Array.CreateInstance(t.GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) n.SetValue(CopyValue(a.GetValue(i), map, depth), i);
				return n;
			}
			IList list = v as IList;
			if (list != null)
			{
				IList n = (IList)Activator.CreateInstance(t);
				foreach (object e in list) n.Add(CopyValue(e, map, depth));
				return n;
			}
			if (depth > 7) return v;
			// A serializable struct (its box is already a copy) or class, copied field by field.
			object result = t.IsValueType ? v : t.GetConstructor(Declared & ~BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null) != null
				? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);
			CopyFields(v, result, map, depth + 1);
			return result;
		}

		/// <summary>
		/// The fields Unity would serialize: for scripts, public or [SerializeField] ones of a serializable
		/// type; for the engine's own types, every field of a serializable type (their native state).
		/// </summary>
		static List<FieldInfo> Fields(Type t)
		{
			List<FieldInfo> list;
			if (fieldCache.TryGetValue(t, out list)) return list;
			list = new List<FieldInfo>();
			for (Type b = t; b != null && b != typeof(MonoBehaviour) && b != typeof(Behaviour) && b != typeof(Component) && b != typeof(object); b = b.BaseType)
				foreach (FieldInfo f in b.GetFields(Declared))
				{
					if (f.IsNotSerialized || !Serializable(f.FieldType)) continue;
					if (b.Assembly == engine || (!f.IsInitOnly && (f.IsPublic || f.IsDefined(typeof(SerializeField), false)))) list.Add(f);
				}
			fieldCache[t] = list;
			return list;
		}

		static bool Serializable(Type t)
		{
			if (t.IsArray) return t.GetArrayRank() == 1 && Plain(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Plain(t.GetGenericArguments()[0]);
			return Plain(t);
		}

		static bool Plain(Type t)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
			if (t.IsAbstract || t.IsInterface || t.IsGenericType || typeof(Delegate).IsAssignableFrom(t)) return false;
			if (t.Namespace == "UnityEngine") return true;
			return (t.Attributes & TypeAttributes.Serializable) != 0 && (t.Namespace == null || !t.Namespace.StartsWith("System"));
		}

		/// <summary>Any other Object (Material, Texture ...): a member-wise copy with its own collections.</summary>
		static Object CloneAsset(Object original)
		{
			Object copy = original.CloneRaw();
			for (Type b = original.GetType(); b != typeof(Object); b = b.BaseType)
				foreach (FieldInfo f in b.GetFields(Declared))
				{
					object v = f.GetValue(copy);
					if (v is Array) f.SetValue(copy, ((Array)v).Clone());
					else if (v is IDictionary)
					{
						IDictionary n = (IDictionary)Activator.CreateInstance(v.GetType());
						foreach (DictionaryEntry e in (IDictionary)v) n[e.Key] = e.Value;
						f.SetValue(copy, n);
					}
					else if (v is IList)
					{
						IList n = (IList)Activator.CreateInstance(v.GetType());
						foreach (object e in (IList)v) n.Add(e);
						f.SetValue(copy, n);
					}
				}
			copy.name = original.name + "(Clone)";
			return copy;
		}
	}
}
