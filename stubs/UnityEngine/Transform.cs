// Stand-in for UnityEngine.Transform: position, rotation and scale in the parent/child hierarchy.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		internal Transform mParent;
		internal readonly List<Transform> mChildren = new List<Transform>();
		Vector3 mLocalPosition = Vector3.zero;
		Quaternion mLocalRotation = Quaternion.identity;
		Vector3 mLocalScale = Vector3.one;

		internal Transform()
		{
		}

		public Transform parent
		{
			get { return mParent; }
			set { SetParent(value, true); }
		}

		void SetParent(Transform p, bool worldPositionStays)
		{
			if (ReferenceEquals(p, mParent))
				return;
			for (Transform t = p; t != null; t = t.mParent)
			{
				if (t == this)
					return;
			}
			Vector3 pos = position;
			Quaternion rot = rotation;
			Vector3 scale = lossyScale;
			bool before = mGameObject.activeInHierarchy;
			if (mParent != null)
				mParent.mChildren.Remove(this);
			mParent = p;
			if (p != null)
				p.mChildren.Add(this);
			if (worldPositionStays)
			{
				position = pos;
				rotation = rot;
				Vector3 ps = p == null ? Vector3.one : p.lossyScale;
				mLocalScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
			}
			if (mGameObject.mInScene && before != mGameObject.activeInHierarchy)
				Lifecycle.ActiveChanged(mGameObject, !before);
		}

		static float Div(float a, float b)
		{
			return b == 0f ? 0f : a / b;
		}

		public Vector3 localPosition
		{
			get { return mLocalPosition; }
			set { mLocalPosition = value; }
		}

		public Quaternion localRotation
		{
			get { return mLocalRotation; }
			set { mLocalRotation = value; }
		}

		public Vector3 localScale
		{
			get { return mLocalScale; }
			set { mLocalScale = value; }
		}

		public Vector3 localEulerAngles
		{
			get { return mLocalRotation.eulerAngles; }
			set { mLocalRotation = Quaternion.Euler(value); }
		}

		public Vector3 position
		{
			get { return mParent == null ? mLocalPosition : mParent.TransformPoint(mLocalPosition); }
			set { mLocalPosition = mParent == null ? value : mParent.InverseTransformPoint(value); }
		}

		public Quaternion rotation
		{
			get { return mParent == null ? mLocalRotation : mParent.rotation * mLocalRotation; }
			set { mLocalRotation = mParent == null ? value : Quaternion.Inverse(mParent.rotation) * value; }
		}

		public Vector3 eulerAngles
		{
			get { return rotation.eulerAngles; }
			set { rotation = Quaternion.Euler(value); }
		}

		// Scale in the world, ignoring the skew that rotated parents with uneven scale give.
		public Vector3 lossyScale
		{
			get { return mParent == null ? mLocalScale : Vector3.Scale(mParent.lossyScale, mLocalScale); }
		}

		public Vector3 right
		{
			get { return rotation * Vector3.right; }
		}

		public Vector3 up
		{
			get { return rotation * Vector3.up; }
		}

		public Vector3 forward
		{
			get { return rotation * Vector3.forward; }
		}

		public Transform root
		{
			get
			{
				Transform t = this;
				while (t.mParent != null)
					t = t.mParent;
				return t;
			}
		}

		public int childCount
		{
			get { return mChildren.Count; }
		}

		/// <summary>
		/// An index outside the children throws the list's ArgumentOutOfRangeException in this
		/// stub, whereas Unity throws a UnityException saying the transform child is out of bounds.
		/// </summary>
		public Transform GetChild(int index)
		{
			return mChildren[index];
		}

		// Child by name or "a/b" path, inactive ones included.
		public Transform Find(string name)
		{
			Transform t = this;
			foreach (string part in name.Split('/'))
			{
				Transform found = null;
				foreach (Transform c in t.mChildren)
				{
					if (c.mGameObject.name == part)
					{
						found = c;
						break;
					}
				}
				if (found == null)
					return null;
				t = found;
			}
			return t;
		}

		public Transform FindChild(string name)
		{
			return Find(name);
		}

		public IEnumerator GetEnumerator()
		{
			return new List<Transform>(mChildren).GetEnumerator();
		}

		public Vector3 TransformPoint(Vector3 p)
		{
			Vector3 inParent = mLocalPosition + mLocalRotation * Vector3.Scale(mLocalScale, p);
			return mParent == null ? inParent : mParent.TransformPoint(inParent);
		}

		public Vector3 InverseTransformPoint(Vector3 p)
		{
			Vector3 inParent = mParent == null ? p : mParent.InverseTransformPoint(p);
			Vector3 v = Quaternion.Inverse(mLocalRotation) * (inParent - mLocalPosition);
			return new Vector3(Div(v.x, mLocalScale.x), Div(v.y, mLocalScale.y), Div(v.z, mLocalScale.z));
		}

		public void LookAt(Vector3 worldPosition)
		{
			LookAt(worldPosition, Vector3.up);
		}

		public void LookAt(Vector3 worldPosition, Vector3 worldUp)
		{
			Vector3 dir = worldPosition - position;
			if (dir.sqrMagnitude > 0f)
				rotation = Quaternion.LookRotation(dir, worldUp);
		}

		// Euler angles in degrees, about the local axes.
		public void Rotate(Vector3 eulerAngles)
		{
			mLocalRotation = mLocalRotation * Quaternion.Euler(eulerAngles);
		}

		public void Rotate(Vector3 axis, float angle)
		{
			mLocalRotation = mLocalRotation * Quaternion.AngleAxis(angle, axis);
		}

		// Unity 4: angle in radians about an axis in local space.
		public void RotateAroundLocal(Vector3 axis, float angle)
		{
			Rotate(axis, angle * Mathf.Rad2Deg);
		}

		// As in Unity: a Transform goes only with its GameObject.
		internal override void DestroyNow()
		{
			Debug.LogError("Can't destroy Transform component of '" + name + "'. If you want to destroy the game object, please call 'Destroy' on the game object instead.");
		}
	}
}
