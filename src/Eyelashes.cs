using System;
using UnityEngine;

[AddComponentMenu ("MELNOVIA/Eyelashes")]
public class Eyelashes : MonoBehaviour {
	private const float MIN_Z = -10.97f;
	private const float MAX_Z = 73.66f;

	public string AffectedBone = "L_Up_Eyelid_Rot";

	public float Min = 0.15f;
	public float Max = 1.0f;

	private Transform mAffectedBone;
	private AnimationState mAnimationState;
	private float mLastZ = -1;

	void Start ()
	{
		Transform[] Transforms = gameObject.transform.root.GetComponentsInChildren<Transform> ();
		foreach (Transform t in Transforms)
		{
			if (t.name.Equals (AffectedBone))
			{
				mAffectedBone = t;
				break;
			}
		}
		mAnimationState = gameObject.GetComponent<Animation>() ["Take 001"];
		FrameworkManager.Instance.RegisterUpdate (this.OnUpdate);
	}
	void OnDestroy()
	{
		FrameworkManager.Instance.UnRegisterUpdate (this.OnUpdate);
	}
	/// <summary>
	/// Drives the lash animation from the eyelid bone's Z rotation instead of letting it play on
	/// its own.
	/// </summary>
	void OnUpdate ()
	{
		if (mAffectedBone == null || mAnimationState == null)
		{
			return;
		}

		float z = mAffectedBone.localEulerAngles.z;
		if (mLastZ == z)
		{
			// Skip if unchanged.
			return;
		}
		mLastZ = z;

		// Euler angles come back in 0–360, so values above 100 are moved down into the negative
		// range, e.g. 350 becomes -10.
		if (z > 100)
		{
			z -= 360;
		}

		// Maps MAX_Z to 0 and MIN_Z to 1, e.g. z = 31.345 gives about 0.5, then clamps the result
		// to [Min, Max].
		float f = (MAX_Z - z) / (MAX_Z - MIN_Z);
		f = Mathf.Clamp (f, Min, Max);
		mAnimationState.normalizedTime = f;
		// Need to turn on the animation state to make effect, but the animation state cannot
		// run free here, otherwise the normalizedTime value will keep reset. Just set its speed to 0
		// to make it a slave of normalizedTime value.
		mAnimationState.weight = 1.0f;
		mAnimationState.enabled = true;
		mAnimationState.speed = 0;
	}
}
