/*
 * Indexes every bone under the direct child named by baseBone by Transform name, walking the
 * hierarchy depth-first, and Dictionary.Add throws if two bones share a name. FindBone logs a miss
 * and returns null, and GetBones returns the live dictionary itself.
 */
using System.Collections.Generic;
using UnityEngine;

public class AvatarBones
{
	private Dictionary<string, Transform> mBones = new Dictionary<string, Transform>();

	private const string baseBone = "ch_code";

	public AvatarBones(Transform transform)
	{
		var baseBoneTransform = transform.FindChild(baseBone);
		mBones.Clear();
		if (baseBoneTransform != null)
		{
			mBones.Add(baseBoneTransform.name, baseBoneTransform);
			AddBones(baseBoneTransform);
		}
	}

	public void AddBones(Transform transform)
	{
		var childCount = transform.childCount;
		for (var i = 0; i < childCount; i++)
		{
			var child = transform.GetChild(i);
			mBones.Add(child.name, child);
			AddBones(child);
		}
	}

	public Transform FindBone(string BoneName)
	{
		Transform value;
		if (!mBones.TryGetValue(BoneName, out value))
		{
			Log.E("[ Unity ] Bone not found: " + BoneName);
		}
		return value;
	}

	public Dictionary<string, Transform> GetBones()
	{
		return mBones;
	}
}
