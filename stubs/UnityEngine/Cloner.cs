// Stand-in for Unity's Instantiate of GameObjects: deep clone of a hierarchy that then enters the scene.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
#pragma warning disable SYSLIB0050 // Unity's own serialization rules read [NonSerialized] and [Serializable].

namespace UnityEngine
{
	// Components are copied field by field (scripts: public and [SerializeField] fields; engine parts: all
	// fields), references inside the hierarchy pointed at the clones; then Awake and OnEnable run.
	internal static class Cloner
	{
		const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		internal static GameObject InstantiateGameObject(GameObject original, Vector3? position, Quaternion? rotation)
		{
			Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			GameObject root = CloneTree(original, null, map);
			foreach (KeyValuePair<object, object> pair in new List<KeyValuePair<object, object>>(map))
			{
				Component from = pair.Key as Component;
				if (from != null && !(from is Transform))
				{
					Component to = (Component)pair.Value;
					CopyFields(from, to, map);
					Behaviour b = to as Behaviour;
					if (b != null)
						b.SetEnabledQuiet(((Behaviour)from).enabled);
					to.OnCloned(from);
				}
			}
			root.name = original.name + "(Clone)";
			// The clone has no parent and starts where the original is, unless told otherwise.
			Transform t = root.transform;
			t.localPosition = position ?? original.transform.position;
			t.localRotation = rotation ?? original.transform.rotation;
			EnterScene(root);
			if (root.activeInHierarchy)
				Lifecycle.ActiveChanged(root, true);
			return root;
		}

		internal static Component InstantiateComponent(Component original, Vector3? position, Quaternion? rotation)
		{
			GameObject go = InstantiateGameObject(original.gameObject, position, rotation);
			return go.mComponents[original.gameObject.mComponents.IndexOf(original)];
		}

		static GameObject CloneTree(GameObject from, Transform parent, Dictionary<object, object> map)
		{
			GameObject to = new GameObject(from.name, false);
			to.tag = from.tag;
			to.layer = from.layer;
			to.SetActive(from.activeSelf);
			map[from] = to;
			map[from.transform] = to.transform;
			Transform ft = from.transform, tt = to.transform;
			if (parent != null)
			{
				tt.mParent = parent;
				parent.mChildren.Add(tt);
			}
			tt.localPosition = ft.localPosition;
			tt.localRotation = ft.localRotation;
			tt.localScale = ft.localScale;
			foreach (Component c in from.mComponents)
			{
				if (c is Transform)
					continue;
				Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
				to.Attach(copy);
				map[c] = copy;
			}
			foreach (Transform child in ft.mChildren)
				CloneTree(child.mGameObject, tt, map);
			return to;
		}

		static void EnterScene(GameObject go)
		{
			go.mInScene = true;
			Scene.Objects.Add(go);
			foreach (Component c in go.mComponents)
			{
				if (c is Behaviour)
					Scene.Behaviours.Add((Behaviour)c);
			}
			foreach (Transform child in go.transform.mChildren)
				EnterScene(child.mGameObject);
		}

		static bool IsEngineType(Type t)
		{
			return t.Assembly == typeof(Object).Assembly;
		}

		static void CopyFields(object from, object to, Dictionary<object, object> map)
		{
			for (Type t = from.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(object); t = t.BaseType)
			{
				bool engine = IsEngineType(t);
				foreach (FieldInfo f in t.GetFields(Declared))
				{
					if (f.IsLiteral || f.IsInitOnly && !engine)
						continue;
					if (!engine && !IsSerialized(f))
						continue;
					f.SetValue(to, CopyValue(f.GetValue(from), engine, map));
				}
			}
		}

		// Unity serializes public and [SerializeField] fields of serializable types.
		static bool IsSerialized(FieldInfo f)
		{
			if ((f.Attributes & FieldAttributes.NotSerialized) != 0)
				return false;
			if (!f.IsPublic && f.GetCustomAttribute(typeof(SerializeField)) == null)
				return false;
			return IsSerializableType(f.FieldType);
		}

		static bool IsSerializableType(Type t)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t.IsValueType || typeof(Object).IsAssignableFrom(t))
				return true;
			// An array or List whose elements are themselves arrays or Lists counts as
			// serializable here and is copied, whereas Unity's serializer skips nested
			// collections.
			if (t.IsArray)
				return t.GetArrayRank() == 1 && IsSerializableType(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
				return IsSerializableType(t.GetGenericArguments()[0]);
			return t.IsClass && (t.Attributes & TypeAttributes.Serializable) != 0 && !typeof(Delegate).IsAssignableFrom(t)
				&& (t.Namespace == null || !t.Namespace.StartsWith("System"));
		}

		static object CopyValue(object v, bool engine, Dictionary<object, object> map)
		{
			// A null field of a plain serializable class stays null in the clone here, whereas
			// Unity's serializer gives the clone a new default instance of that class.
			if (v == null)
				return null;
			Object o = v as Object;
			if (o != null)
			{
				object mapped;
				return map.TryGetValue(o, out mapped) ? mapped : o;
			}
			Type t = v.GetType();
			if (t.IsArray)
			{
				Array src = (Array)v;
				Array dst = Array.CreateInstance(t.GetElementType(), src.Length);
				for (int i = 0; i < src.Length; i++)
					dst.SetValue(CopyValue(src.GetValue(i), engine, map), i);
				return dst;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList dst = (IList)Activator.CreateInstance(t);
				foreach (object item in (IList)v)
					dst.Add(CopyValue(item, engine, map));
				return dst;
			}
			// Plain serializable objects are copied to any depth here, while Unity's serializer
			// stops at ten levels of nesting and logs a warning.
			if (!engine && t.IsClass && t != typeof(string) && IsSerializableType(t))
			{
				object copy = Activator.CreateInstance(t, true);
				for (Type bt = t; bt != null && bt != typeof(object); bt = bt.BaseType)
				{
					foreach (FieldInfo f in bt.GetFields(Declared))
					{
						if (!f.IsLiteral && !f.IsInitOnly && IsSerialized(f))
							f.SetValue(copy, CopyValue(f.GetValue(v), false, map));
					}
				}
				return copy;
			}
			return v;
		}
	}
}
