// Stand-in for UnityEngine.Object: base of engine objects (name, identity, Destroy, Instantiate).
using System;

namespace UnityEngine
{
	public class Object
	{
		internal bool mDestroyed;
		string mName = "";

		public virtual string name
		{
			get { return mName; }
			set { mName = value ?? ""; }
		}

		public override string ToString()
		{
			return name + " (" + GetType().FullName + ")";
		}

		// Destroyed objects compare equal to null, as in Unity.
		internal static bool IsNull(Object o)
		{
			return ReferenceEquals(o, null) || o.mDestroyed;
		}

		public static bool operator ==(Object a, Object b)
		{
			bool an = IsNull(a), bn = IsNull(b);
			if (an || bn)
				return an && bn;
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b)
		{
			return !(a == b);
		}

		public static implicit operator bool(Object o)
		{
			return !IsNull(o);
		}

		public static void Destroy(Object obj)
		{
			Destroy(obj, 0f);
		}

		public static void Destroy(Object obj, float t)
		{
			if (IsNull(obj))
				return;
			Player.ScheduleDestroy(obj, t);
		}

		public static void DestroyImmediate(Object obj)
		{
			if (IsNull(obj))
				return;
			obj.DestroyNow();
		}

		// Marks this object destroyed; GameObject and Component run their messages first.
		internal virtual void DestroyNow()
		{
			mDestroyed = true;
		}

		// Copy made by Instantiate for non-GameObject objects (textures, materials...).
		// Types holding buffers override it to copy them.
		internal virtual Object CloneObject()
		{
			return (Object)MemberwiseClone();
		}

		public static Object Instantiate(Object original)
		{
			return Clone(original, null, null);
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			return Clone(original, position, rotation);
		}

		// Position and rotation apply to scene objects only.
		static Object Clone(Object original, Vector3? position, Quaternion? rotation)
		{
			if (IsNull(original))
				throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject go = original as GameObject;
			if (go != null)
				return Cloner.InstantiateGameObject(go, position, rotation);
			Component c = original as Component;
			if (c != null)
				return Cloner.InstantiateComponent(c, position, rotation);
			Object copy = original.CloneObject();
			copy.name = original.name + "(Clone)";
			return copy;
		}

		public static T Instantiate<T>(T original) where T : Object
		{
			return (T)Instantiate((Object)original);
		}
	}
}
