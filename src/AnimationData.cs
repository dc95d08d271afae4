/*
 * Stores a seed plus animation clips keyed by consecutive numbers, starting at 1 and rising by one
 * per added clip.
 */
using System.Collections.Generic;
using UnityEngine;

public class AnimationData
{
	public int mSeed;

	public Dictionary<int, AnimationClip> animationLoop = new Dictionary<int, AnimationClip>();

	public int mIndex = 1;

	public AnimationData(int seed)
	{
		mSeed = seed;
	}

	public void AddAnimations(AnimationClip animation)
	{
		animationLoop.Add(mIndex, animation);
		mIndex++;
	}
}
