// Stand-in for UnityEngine.Camera: pinhole projection math and the per-frame render messages (no pixels).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		public float fieldOfView = 60f;
		public float nearClipPlane = 0.3f;
		public float farClipPlane = 1000f;
		public int cullingMask = -1;
		public float depth;
		public RenderTexture targetTexture;
		float mAspect;
		RenderTexture mSource;
		readonly List<RenderTexture> mTemps = new List<RenderTexture>();

		// First enabled camera tagged MainCamera.
		public static Camera main
		{
			get
			{
				foreach (Behaviour b in Scene.Behaviours)
				{
					Camera c = b as Camera;
					if (c != null && Lifecycle.Runs(c) && c.tag == "MainCamera")
						return c;
				}
				return null;
			}
		}

		// Enabled cameras on active objects, in depth order.
		public static Camera[] allCameras
		{
			get
			{
				List<Camera> list = new List<Camera>();
				foreach (Behaviour b in Scene.Behaviours)
				{
					Camera c = b as Camera;
					if (c != null && Lifecycle.Runs(c))
						list.Add(c);
				}
				Camera[] a = list.ToArray();
				float[] keys = Array.ConvertAll(a, c => c.depth);
				Array.Sort(keys, a);
				return a;
			}
		}

		int pixelWidth
		{
			get { return targetTexture != null ? targetTexture.width : Screen.width; }
		}

		int pixelHeight
		{
			get { return targetTexture != null ? targetTexture.height : Screen.height; }
		}

		// Width over height of the target, unless set.
		public float aspect
		{
			get { return mAspect > 0f ? mAspect : (float)pixelWidth / pixelHeight; }
			set { mAspect = value; }
		}

		// Distance along the view direction to the image plane at which one unit of y is half the height.
		float Focal
		{
			get { return 1f / (float)Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad); }
		}

		/// <summary>
		/// The projection is always a perspective one over the whole target: there is no
		/// orthographic mode and no viewport rect here, unlike Unity's Camera, which supports both.
		/// </summary>
		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Transform t = transform;
			Vector3 v = Quaternion.Inverse(t.rotation) * (position - t.position);
			float f = Focal;
			float nx = v.x * f / (aspect * v.z);
			float ny = v.y * f / v.z;
			return new Vector3((nx + 1f) * 0.5f * pixelWidth, (ny + 1f) * 0.5f * pixelHeight, v.z);
		}

		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			return ScreenToViewportPoint(WorldToScreenPoint(position));
		}

		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			float nx = position.x / pixelWidth * 2f - 1f;
			float ny = position.y / pixelHeight * 2f - 1f;
			float f = Focal;
			Vector3 v = new Vector3(nx * aspect * position.z / f, ny * position.z / f, position.z);
			Transform t = transform;
			return t.position + t.rotation * v;
		}

		public Vector3 ViewportToScreenPoint(Vector3 position)
		{
			return new Vector3(position.x * pixelWidth, position.y * pixelHeight, position.z);
		}

		public Vector3 ScreenToViewportPoint(Vector3 position)
		{
			return new Vector3(position.x / pixelWidth, position.y / pixelHeight, position.z);
		}

		// From the near plane, away from the camera through the screen point.
		public Ray ScreenPointToRay(Vector3 position)
		{
			Vector3 near = ScreenToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
			return new Ray(near, near - transform.position);
		}

		public Ray ViewportPointToRay(Vector3 position)
		{
			return ScreenPointToRay(ViewportToScreenPoint(position));
		}

		// The render step of a frame: OnPreRender, OnRenderImage (chained through blank textures) and
		// OnPostRender on the behaviours of each camera's object.
		internal static void RenderAll()
		{
			foreach (Camera cam in allCameras)
			{
				if (!Lifecycle.Runs(cam))
					continue;
				List<Behaviour> parts = new List<Behaviour>();
				List<Behaviour> effects = new List<Behaviour>();
				foreach (Component c in cam.mGameObject.mComponents.ToArray())
				{
					MonoBehaviour b = c as MonoBehaviour;
					if (b == null || !b.mAwoken)
						continue;
					parts.Add(b);
					if (Messages.Find(b.GetType(), "OnRenderImage") != null)
						effects.Add(b);
				}
				foreach (Behaviour b in parts)
				{
					if (Lifecycle.Runs(b))
						Messages.Call(b, "OnPreRender");
				}
				// The source and every intermediate texture handed to OnRenderImage are blank,
				// since nothing draws into them; Unity renders the camera's view into the source
				// first.
				RenderTexture src = cam.Blank(ref cam.mSource);
				for (int i = 0; i < effects.Count; i++)
				{
					if (!Lifecycle.Runs(effects[i]))
						continue;
					RenderTexture dst = cam.targetTexture;
					if (i < effects.Count - 1)
					{
						while (cam.mTemps.Count <= i)
							cam.mTemps.Add(null);
						RenderTexture temp = cam.mTemps[i];
						dst = cam.Blank(ref temp);
						cam.mTemps[i] = temp;
					}
					Messages.Call(effects[i], "OnRenderImage", src, dst);
					src = dst;
				}
				foreach (Behaviour b in parts)
				{
					if (Lifecycle.Runs(b))
						Messages.Call(b, "OnPostRender");
				}
			}
		}

		RenderTexture Blank(ref RenderTexture rt)
		{
			if (rt == null || rt.width != pixelWidth || rt.height != pixelHeight)
				rt = new RenderTexture(pixelWidth, pixelHeight, 24);
			return rt;
		}
	}
}
