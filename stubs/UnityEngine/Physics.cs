// Stand-in for Unity physics queries: Collider, BoxCollider, Ray, RaycastHit and Physics.Raycast(All) against boxes.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Collider : Component
	{
		public bool enabled = true;

		// Distance along the ray to where it enters this collider, or false.
		internal virtual bool Hit(Ray ray, float maxDistance, out RaycastHit hit)
		{
			// A collider type without its own Hit is never reported by Raycast in this stub, while
			// Unity tests every collider shape.
			hit = default(RaycastHit);
			return false;
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 center = Vector3.zero;
		public Vector3 size = Vector3.one;

		// Slab test in the box's local space (the object's transform, scale included).
		internal override bool Hit(Ray ray, float maxDistance, out RaycastHit hit)
		{
			hit = default(RaycastHit);
			Transform t = transform;
			// A box scaled to nothing on an axis (a button shrunk away) has no surface to hit.
			Vector3 scale = t.lossyScale;
			if (scale.x == 0f || scale.y == 0f || scale.z == 0f)
				return false;
			Vector3 o = t.InverseTransformPoint(ray.origin);
			Vector3 d = t.InverseTransformPoint(ray.origin + ray.direction) - o;
			Vector3 min = center - size * 0.5f, max = center + size * 0.5f;
			float enter = float.NegativeInfinity, exit = float.PositiveInfinity;
			int axis = -1;
			float sign = 0f;
			for (int i = 0; i < 3; i++)
			{
				if (Math.Abs(d[i]) < 1e-9f)
				{
					if (o[i] < min[i] || o[i] > max[i])
						return false;
					continue;
				}
				float t1 = (min[i] - o[i]) / d[i], t2 = (max[i] - o[i]) / d[i];
				float s = -1f;
				if (t1 > t2)
				{
					float tmp = t1; t1 = t2; t2 = tmp;
					s = 1f;
				}
				if (t1 > enter)
				{
					enter = t1;
					axis = i;
					sign = s;
				}
				exit = Math.Min(exit, t2);
			}
			// Unity reports no hit for a ray that starts inside the box.
			if (enter > exit || enter < 0f || axis < 0)
				return false;
			Vector3 point = ray.origin + ray.direction * enter;
			float distance = enter;
			if (distance > maxDistance)
				return false;
			Vector3 n = Vector3.zero;
			n[axis] = sign;
			hit.point = point;
			hit.distance = distance;
			hit.normal = (t.rotation * n).normalized;
			hit.collider = this;
			return true;
		}
	}

	public struct Ray
	{
		Vector3 mOrigin;
		Vector3 mDirection;

		public Ray(Vector3 origin, Vector3 direction)
		{
			mOrigin = origin;
			mDirection = direction.normalized;
		}

		public Vector3 origin
		{
			get { return mOrigin; }
			set { mOrigin = value; }
		}

		public Vector3 direction
		{
			get { return mDirection; }
			set { mDirection = value.normalized; }
		}

		public Vector3 GetPoint(float distance)
		{
			return mOrigin + mDirection * distance;
		}

		public override string ToString()
		{
			return "Origin: " + mOrigin + ", Dir: " + mDirection;
		}
	}

	public struct RaycastHit
	{
		public Vector3 point;
		public Vector3 normal;
		public float distance;
		public Collider collider;

		public Transform transform
		{
			get { return collider == null ? null : collider.transform; }
		}
	}

	public static class Physics
	{
		public const int DefaultRaycastLayers = ~(1 << 2);

		public static bool Raycast(Ray ray, out RaycastHit hitInfo)
		{
			return Raycast(ray, out hitInfo, float.PositiveInfinity, DefaultRaycastLayers);
		}

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
		{
			RaycastHit[] hits = RaycastAll(ray, maxDistance, layerMask);
			hitInfo = hits.Length > 0 ? hits[0] : default(RaycastHit);
			return hits.Length > 0;
		}

		public static RaycastHit[] RaycastAll(Ray ray)
		{
			return RaycastAll(ray, float.PositiveInfinity, DefaultRaycastLayers);
		}

		public static RaycastHit[] RaycastAll(Ray ray, float maxDistance)
		{
			return RaycastAll(ray, maxDistance, DefaultRaycastLayers);
		}

		// Enabled colliders on active objects of the scene, nearest first.
		public static RaycastHit[] RaycastAll(Ray ray, float maxDistance, int layerMask)
		{
			List<RaycastHit> hits = new List<RaycastHit>();
			foreach (GameObject go in Scene.Objects.ToArray())
			{
				if (go.mDestroyed || !go.activeInHierarchy || (layerMask & (1 << go.layer)) == 0)
					continue;
				foreach (Component c in go.mComponents)
				{
					Collider col = c as Collider;
					RaycastHit hit;
					if (col != null && col.enabled && col.Hit(ray, maxDistance, out hit))
						hits.Add(hit);
				}
			}
			// Unity returns RaycastAll hits in no set order, while this stub sorts them by
			// distance, so Raycast's hits[0] is the nearest box.
			hits.Sort((a, b) => a.distance.CompareTo(b.distance));
			return hits.ToArray();
		}
	}
}
