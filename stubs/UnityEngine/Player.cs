// Stand-in for the Unity player loop: the scene, the frame step (stand-in-only Player API) and the messages.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
	public static class Player
	{
		struct PendingDestroy
		{
			public Object target;
			public float due;
		}

		static readonly List<PendingDestroy> sPendingDestroys = new List<PendingDestroy>();

		// Folder of the Resources placeholders (the Host project copies src/Resources there).
		public static string ResourcesRoot = Path.Combine(AppContext.BaseDirectory, "Resources");

		// Runs exactly one frame.
		public static void Step()
		{
			// Each frame advances every clock by a fixed 1/targetFrameRate seconds (1/30 when no
			// rate is set), not by measured time as in Unity. For example, at targetFrameRate 60
			// and timeScale 0.5, deltaTime is about 0.0083 and realtimeSinceStartup grows by about
			// 0.0167.
			float unscaled = 1f / (Application.targetFrameRate > 0 ? Application.targetFrameRate : 30);
			Time.unscaledDeltaTime = unscaled;
			Time.deltaTime = unscaled * Time.timeScale;
			Time.time += Time.deltaTime;
			Time.frameCount++;
			Time.realtimeSinceStartup += unscaled;

			foreach (Behaviour b in Scene.Behaviours.ToArray())
			{
				if (b.mAwoken && !b.mStarted && Lifecycle.Runs(b))
				{
					b.mStarted = true;
					Messages.Call(b, "Start");
				}
			}
			// FixedUpdate runs exactly once per frame here, ahead of Update, while Unity runs it
			// on its own fixed timestep, zero or several times in a frame.
			Lifecycle.CallStarted("FixedUpdate");
			Lifecycle.CallStarted("Update");
			Coroutines.Resume(false);
			Lifecycle.CallStarted("LateUpdate");
			Lifecycle.CallStarted("OnGUI");
			Camera.RenderAll();
			Coroutines.Resume(true);

			// Delayed destroys finish only here, after LateUpdate, OnGUI and Camera.RenderAll, so
			// objects destroyed this frame are still in the scene while rendering runs. Unity
			// completes a same-frame Destroy before rendering.
			for (int i = 0; i < sPendingDestroys.Count; i++)
			{
				PendingDestroy d = sPendingDestroys[i];
				if (Time.time + 1e-4f >= d.due)
				{
					sPendingDestroys.RemoveAt(i--);
					if (!d.target.mDestroyed)
						d.target.DestroyNow();
				}
			}
			Input.EndFrame();
		}

		// The host app went to the background or came back; it lost or got the focus.
		public static void ApplicationPause(bool paused) { Lifecycle.CallStarted("OnApplicationPause", paused); }
		public static void ApplicationFocus(bool focused) { Lifecycle.CallStarted("OnApplicationFocus", focused); }

		internal static void ScheduleDestroy(Object obj, float t)
		{
			PendingDestroy d;
			d.target = obj;
			d.due = Time.time + Math.Max(0f, t);
			sPendingDestroys.Add(d);
		}

		// Clears the scene, coroutines, time, input and the loaded assets (between tests).
		public static void Reset()
		{
			foreach (GameObject go in Scene.Objects)
			{
				go.mDestroyed = true;
				foreach (Component c in go.mComponents)
					c.mDestroyed = true;
			}
			Scene.Objects.Clear();
			Scene.Behaviours.Clear();
			Coroutines.Clear();
			sPendingDestroys.Clear();
			Resources.Clear();
			Time.Reset();
			Input.Reset();
			Application.Reset();
			RenderTexture.Reset();
		}

		// UnitySendMessage from the host: method with the string argument on the named object.
		public static void SendMessage(string gameObjectName, string method, string arg)
		{
			GameObject go = GameObject.Find(gameObjectName);
			if (go == null)
			{
				Debug.LogError("SendMessage: object " + gameObjectName + " not found!");
				return;
			}
			go.SendMessage(method, arg);
		}
	}

	// The objects of the scene (prefab templates are not in it), in creation order.
	internal static class Scene
	{
		internal static readonly List<GameObject> Objects = new List<GameObject>();
		internal static readonly List<Behaviour> Behaviours = new List<Behaviour>();
	}

	internal static class Lifecycle
	{
		internal static bool Runs(Behaviour b)
		{
			return !b.mDestroyed && b.enabled && b.mGameObject.activeInHierarchy;
		}

		internal static void CallStarted(string message, params object[] args)
		{
			foreach (Behaviour b in Scene.Behaviours.ToArray())
			{
				if (b.mStarted && Runs(b))
					Messages.Call(b, message, args);
			}
		}

		// A component was added to an object of the scene.
		internal static void Added(Component c)
		{
			Behaviour b = c as Behaviour;
			if (b == null || !c.mGameObject.activeInHierarchy)
				return;
			Awake(b);
			if (b.enabled && !b.mDestroyed && b.mGameObject.activeInHierarchy)
				EnableNow(b);
		}

		static void Awake(Behaviour b)
		{
			b.mAwoken = true;
			Messages.Call(b, "Awake");
		}

		internal static void EnableNow(Behaviour b)
		{
			Messages.Call(b, "OnEnable");
		}

		internal static void DisableNow(Behaviour b)
		{
			Messages.Call(b, "OnDisable");
		}

		// go (and what is active below it) became active or inactive in the hierarchy.
		internal static void ActiveChanged(GameObject go, bool nowActive)
		{
			foreach (GameObject o in ActivePart(go))
			{
				foreach (Component c in o.mComponents.ToArray())
				{
					Behaviour b = c as Behaviour;
					if (b == null || b.mDestroyed)
						continue;
					if (nowActive)
					{
						if (!b.mAwoken)
							Awake(b);
						if (b.enabled && !b.mDestroyed && o.activeInHierarchy)
							EnableNow(b);
					}
					else
					{
						if (b.mAwoken && b.enabled)
							DisableNow(b);
						Coroutines.StopAll(b);
					}
				}
			}
		}

		// go and its descendants whose own active flags are all set (below go).
		static List<GameObject> ActivePart(GameObject go)
		{
			List<GameObject> list = new List<GameObject>();
			list.Add(go);
			for (int i = 0; i < list.Count; i++)
			{
				foreach (Transform child in list[i].transform.mChildren)
				{
					if (child.mGameObject.activeSelf)
						list.Add(child.mGameObject);
				}
			}
			return list;
		}

		internal static void DestroyComponent(Component c)
		{
			GameObject go = c.mGameObject;
			Behaviour b = c as Behaviour;
			if (b != null && go.mInScene)
			{
				if (b.mAwoken && b.enabled && go.activeInHierarchy)
					DisableNow(b);
				if (b.mAwoken)
					Messages.Call(b, "OnDestroy");
				Coroutines.StopAll(b);
				Scene.Behaviours.Remove(b);
			}
			go.mComponents.Remove(c);
			c.mDestroyed = true;
		}

		internal static void DestroyHierarchy(GameObject go)
		{
			List<GameObject> all = new List<GameObject>();
			all.Add(go);
			for (int i = 0; i < all.Count; i++)
			{
				foreach (Transform child in all[i].transform.mChildren)
					all.Add(child.mGameObject);
			}
			if (go.mInScene)
			{
				if (go.activeInHierarchy)
				{
					foreach (GameObject o in ActivePart(go))
					{
						foreach (Component c in o.mComponents.ToArray())
						{
							Behaviour b = c as Behaviour;
							if (b != null && !b.mDestroyed && b.mAwoken && b.enabled)
								DisableNow(b);
						}
					}
				}
				foreach (GameObject o in all)
				{
					foreach (Component c in o.mComponents.ToArray())
					{
						Behaviour b = c as Behaviour;
						if (b != null && !b.mDestroyed && b.mAwoken)
							Messages.Call(b, "OnDestroy");
					}
				}
			}
			Transform t = go.transform;
			if (t.mParent != null)
			{
				t.mParent.mChildren.Remove(t);
				t.mParent = null;
			}
			foreach (GameObject o in all)
			{
				o.mDestroyed = true;
				foreach (Component c in o.mComponents)
				{
					c.mDestroyed = true;
					Behaviour b = c as Behaviour;
					if (b != null && o.mInScene)
					{
						Coroutines.StopAll(b);
						Scene.Behaviours.Remove(b);
					}
				}
				if (o.mInScene)
					Scene.Objects.Remove(o);
			}
		}

		internal static void LogException(Exception e)
		{
			if (e is TargetInvocationException && e.InnerException != null)
				e = e.InnerException;
			Debug.LogError(e.GetType().FullName + ": " + e.Message + "\n" + e.StackTrace);
		}
	}

	// Messages by name on any access level, looked up once per type.
	internal static class Messages
	{
		static readonly Dictionary<Type, Dictionary<string, MethodInfo>> sCache = new Dictionary<Type, Dictionary<string, MethodInfo>>();

		internal static MethodInfo Find(Type type, string name)
		{
			Dictionary<string, MethodInfo> methods;
			if (!sCache.TryGetValue(type, out methods))
			{
				methods = new Dictionary<string, MethodInfo>();
				sCache[type] = methods;
			}
			MethodInfo found;
			if (methods.TryGetValue(name, out found))
				return found;
			for (Type t = type; t != null && t != typeof(Object) && found == null; t = t.BaseType)
			{
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (m.Name == name && m.GetParameters().Length <= 2 && !m.IsGenericMethodDefinition)
					{
						found = m;
						if (m.GetParameters().Length == 0)
							break;
					}
				}
			}
			methods[name] = found;
			return found;
		}

		// Calls the message if the type has it (missing arguments get defaults); exceptions are logged;
		// IEnumerator results run as coroutines.
		internal static bool Call(Component target, string name, params object[] given)
		{
			MethodInfo m = Find(target.GetType(), name);
			if (m == null)
				return false;
			ParameterInfo[] ps = m.GetParameters();
			object[] args = new object[ps.Length];
			for (int i = 0; i < ps.Length; i++)
			{
				object a = given != null && i < given.Length ? given[i] : null;
				Type pt = ps[i].ParameterType;
				args[i] = a == null && pt.IsValueType ? Activator.CreateInstance(pt) : a;
			}
			object result;
			try
			{
				result = m.Invoke(target, args);
			}
			catch (Exception e)
			{
				Lifecycle.LogException(e);
				return true;
			}
			IEnumerator routine = result as IEnumerator;
			MonoBehaviour mb = target as MonoBehaviour;
			if (routine != null && mb != null)
				Coroutines.Start(mb, routine);
			return true;
		}

		internal static void Send(GameObject go, string name, object value, bool requireReceiver)
		{
			if (!go.activeInHierarchy)
				return;
			bool received = false;
			foreach (Component c in go.mComponents.ToArray())
			{
				if (c is MonoBehaviour && !c.mDestroyed && Call(c, name, new object[] { value }))
					received = true;
			}
			if (!received && requireReceiver)
				Debug.LogError("SendMessage " + name + " has no receiver!");
		}
	}
}
