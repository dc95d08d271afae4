// Stand-in for UnityEngine.Component, Behaviour and MonoBehaviour: parts attached to a GameObject.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject mGameObject;

		public GameObject gameObject
		{
			get { return mGameObject; }
		}

		public Transform transform
		{
			get { return mGameObject == null ? null : mGameObject.transform; }
		}

		public string tag
		{
			get { return mGameObject.tag; }
			set { mGameObject.tag = value; }
		}

		public override string name
		{
			get { return mGameObject == null ? base.name : mGameObject.name; }
			set { if (mGameObject == null) base.name = value; else mGameObject.name = value; }
		}

		public T GetComponent<T>() where T : Component
		{
			return mGameObject.GetComponent<T>();
		}

		public T[] GetComponents<T>() where T : Component
		{
			return mGameObject.GetComponents<T>();
		}

		public T[] GetComponentsInChildren<T>() where T : Component
		{
			return mGameObject.GetComponentsInChildren<T>();
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive) where T : Component
		{
			return mGameObject.GetComponentsInChildren<T>(includeInactive);
		}

		public T GetComponentInParent<T>() where T : Component
		{
			return mGameObject.GetComponentInParent<T>();
		}

		public void SendMessage(string methodName)
		{
			mGameObject.SendMessage(methodName);
		}

		// Hook after Instantiate copied the fields: engine parts that hold their own state objects
		// (clip lists, ...) make them their own here.
		internal virtual void OnCloned(Component source)
		{
		}

		internal override void DestroyNow()
		{
			if (!mDestroyed)
				Lifecycle.DestroyComponent(this);
		}
	}

	public class Behaviour : Component
	{
		bool mEnabled = true;
		internal bool mAwoken;
		internal bool mStarted;

		public bool enabled
		{
			get { return mEnabled; }
			set
			{
				if (mEnabled == value)
					return;
				mEnabled = value;
				if (mGameObject == null || !mGameObject.mInScene || !mAwoken || !mGameObject.activeInHierarchy)
					return;
				if (value)
					Lifecycle.EnableNow(this);
				else
					Lifecycle.DisableNow(this);
			}
		}

		// Set without messages (prefab building, cloning).
		internal void SetEnabledQuiet(bool value)
		{
			mEnabled = value;
		}
	}

	public class MonoBehaviour : Behaviour
	{
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			if (routine == null)
				throw new ArgumentNullException("routine");
			if (!mGameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
				return null;
			}
			return Coroutines.Start(this, routine);
		}
	}
}
