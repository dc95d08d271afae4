// Stand-in for UnityEngine.GameObject: named node of the scene holding a Transform and components.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> mComponents = new List<Component>();
		// False for prefab templates (Resources / AssetBundle): they get no messages.
		internal bool mInScene;
		bool mActiveSelf = true;
		string mTag = "Untagged";
		Transform mTransform;

		/// <summary>
		/// A plain field with no range check in this stub; Unity accepts only layers 0 to 31 and
		/// reports an error for any other value.
		/// </summary>
		public int layer;

		public GameObject() : this("New Game Object")
		{
		}

		public GameObject(string name) : this(name, true)
		{
		}

		internal GameObject(string name, bool inScene)
		{
			base.name = name;
			mTransform = new Transform();
			mTransform.mGameObject = this;
			mComponents.Add(mTransform);
			mInScene = inScene;
			if (inScene)
				Scene.Objects.Add(this);
		}

		public Transform transform
		{
			get { return mTransform; }
		}

		public GameObject gameObject
		{
			get { return this; }
		}

		public string tag
		{
			get { return mTag; }
			// Any string is accepted as a tag here, and null becomes "Untagged"; Unity rejects a
			// tag that is not defined in its tag list with an error.
			set { mTag = value ?? "Untagged"; }
		}

		public bool activeSelf
		{
			get { return mActiveSelf; }
		}

		public bool activeInHierarchy
		{
			get
			{
				Transform p = mTransform.mParent;
				return mActiveSelf && (p == null || p.mGameObject.activeInHierarchy);
			}
		}

		public void SetActive(bool value)
		{
			if (mActiveSelf == value)
				return;
			bool before = activeInHierarchy;
			mActiveSelf = value;
			if (mInScene && before != activeInHierarchy)
				Lifecycle.ActiveChanged(this, !before);
		}

		// Unity 4 shortcuts still used by the code.
		public Animation animation
		{
			get { return GetComponent<Animation>(); }
		}

		public Renderer renderer
		{
			get { return GetComponent<Renderer>(); }
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(Type type)
		{
			// Only the first type named by each RequireComponent is added here; Unity's attribute
			// can name up to three types and adds each one that is missing.
			foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
			{
				if (GetComponent(r.m_Type0) == null)
					AddComponent(r.m_Type0);
			}
			Component c = (Component)Activator.CreateInstance(type, true);
			Attach(c);
			if (mInScene)
				Lifecycle.Added(c);
			return c;
		}

		// Puts a component on this object without messages (prefab building, cloning).
		internal void Attach(Component c)
		{
			c.mGameObject = this;
			mComponents.Add(c);
			if (mInScene && c is Behaviour)
				Scene.Behaviours.Add((Behaviour)c);
		}

		public T GetComponent<T>() where T : Component
		{
			return (T)GetComponent(typeof(T));
		}

		public Component GetComponent(Type type)
		{
			foreach (Component c in mComponents)
			{
				if (type.IsInstanceOfType(c))
					return c;
			}
			return null;
		}

		public T[] GetComponents<T>() where T : Component
		{
			List<T> list = new List<T>();
			foreach (Component c in mComponents)
			{
				if (c is T)
					list.Add((T)c);
			}
			return list.ToArray();
		}

		public T GetComponentInChildren<T>() where T : Component
		{
			T[] all = GetComponentsInChildren<T>(false);
			return all.Length > 0 ? all[0] : null;
		}

		public T[] GetComponentsInChildren<T>() where T : Component
		{
			return GetComponentsInChildren<T>(false);
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive) where T : Component
		{
			List<T> list = new List<T>();
			Collect(this, includeInactive, list);
			return list.ToArray();
		}

		static void Collect<T>(GameObject go, bool includeInactive, List<T> list) where T : Component
		{
			if (!includeInactive && !go.activeInHierarchy)
				return;
			foreach (Component c in go.mComponents)
			{
				if (c is T)
					list.Add((T)c);
			}
			foreach (Transform child in go.mTransform.mChildren)
				Collect(child.mGameObject, includeInactive, list);
		}

		public T GetComponentInParent<T>() where T : Component
		{
			for (Transform t = mTransform; t != null; t = t.mParent)
			{
				if (!t.mGameObject.activeInHierarchy)
					continue;
				T c = t.mGameObject.GetComponent<T>();
				if (c != null)
					return c;
			}
			return null;
		}

		public void SendMessage(string methodName)
		{
			Messages.Send(this, methodName, null, true);
		}

		public void SendMessage(string methodName, object value)
		{
			Messages.Send(this, methodName, value, true);
		}

		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			Messages.Send(this, methodName, value, options == SendMessageOptions.RequireReceiver);
		}

		// Active scene object by name, or by "a/b" path ("/a/b": a is a root).
		// The path's first name must be an active object; below it the path is followed as
		// Transform.Find does, so the object found may itself be inactive (as in Unity).
		public static GameObject Find(string name)
		{
			string[] parts = name.Split('/');
			bool fromRoot = name.StartsWith("/");
			foreach (GameObject go in Scene.Objects)
			{
				Transform top;
				if (!go.mDestroyed && MatchesPath(go, parts, fromRoot, out top) && top.mGameObject.activeInHierarchy)
					return go;
			}
			return null;
		}

		static bool MatchesPath(GameObject go, string[] parts, bool fromRoot, out Transform top)
		{
			Transform t = go.mTransform;
			top = t;
			int first = fromRoot ? 1 : 0;
			for (int i = parts.Length - 1; i >= first; i--)
			{
				if (t == null || t.mGameObject.name != parts[i])
					return false;
				top = t;
				t = t.mParent;
			}
			return !fromRoot || t == null;
		}

		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			List<GameObject> list = new List<GameObject>();
			foreach (GameObject go in Scene.Objects)
			{
				if (!go.mDestroyed && go.activeInHierarchy && go.mTag == tag)
					list.Add(go);
			}
			return list.ToArray();
		}

		internal override void DestroyNow()
		{
			if (mDestroyed)
				return;
			Lifecycle.DestroyHierarchy(this);
		}
	}
}
