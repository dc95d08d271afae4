/*
 * Spawns one of three character prefabs, loads every AnimationClip under a matching Resources
 * folder onto its Animation component, and lets the user cross-fade to a clip either by typed name
 * or by stepping through the loaded names. Each spawn button destroys the previous instance, sets
 * mPath and then calls AddAnimations, which needs both mCharacter and mPath to be set already.
 * mIndex is shared by Previous, Next, the second Play button and the label, and is reset on every
 * spawn.
 */
using UnityEngine;
using System.Collections.Generic;

public class DebugMenuOfAnimation : DebugMenu
{
	private GameObject			mCharacter;
	
	private string				mAnimation = string.Empty;
	
	private string				mPath = string.Empty;
	
	/// <summary>
	/// Position in mNameList that Previous and Next move and that the label and second Play use; it
	/// wraps at both ends.
	/// </summary>
	private int					mIndex;
	
	private List<string>		mNameList = new List<string>();

	public DebugMenuOfAnimation() : base("Animation")
	{
	}
	
	public override void OnGui()
	{
		if(GUI.Button(new Rect(0, ButtonHeight * 2, ButtonWidth, ButtonHeight), "ch004"))
		{
			// Only one spawned character is kept, so the old instance is destroyed before its
			// reference is overwritten.
			if(mCharacter != null)
				GameObject.Destroy(mCharacter);
			mCharacter	= (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/Characters/ch004"));
			mPath		= "Animations/ch004";
			AddAnimations();
		}
		
		if(GUI.Button(new Rect(ButtonWidth, ButtonHeight * 2, ButtonWidth, ButtonHeight), "ch005"))
		{
			if(mCharacter != null)
				GameObject.Destroy(mCharacter);
			mCharacter	= (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/Characters/ch005"));
			mPath		= "Animations/ch005";
			AddAnimations();
		}
		
		if(GUI.Button(new Rect(ButtonWidth * 2, ButtonHeight * 2, ButtonWidth, ButtonHeight), "ch006"))
		{
			if(mCharacter != null)
				GameObject.Destroy(mCharacter);
			mCharacter	= (GameObject)(GameObject.Instantiate(Resources.Load("Prefabs/Characters/ch006")));
			mPath		= "Animations/ch006";
			AddAnimations();
		}

		mAnimation = GUI.TextField(new Rect(0, ButtonHeight * 3, ButtonWidth, ButtonHeight), mAnimation);
		if(GUI.Button(new Rect(ButtonWidth, ButtonHeight * 3, ButtonWidth, ButtonHeight), "Play"))
			mCharacter.animation.CrossFade(mAnimation);
		
		if(GUI.Button(new Rect(0, ButtonHeight * 4, ButtonWidth, ButtonHeight), "Previous"))
		{
			--mIndex;
			// Wraps to the last name, e.g. with 3 names Previous from 0 gives 2.
			if(mIndex < 0)
				mIndex = mNameList.Count - 1;
		}
		if(GUI.Button(new Rect(ButtonWidth, ButtonHeight * 4, ButtonWidth, ButtonHeight), "Next"))
		{
			++mIndex;
			if(mIndex >= mNameList.Count)
				mIndex = 0;
		}
		if(GUI.Button(new Rect(ButtonWidth * 2, ButtonHeight * 4, ButtonWidth, ButtonHeight), "Play"))
			mCharacter.animation.CrossFade(mNameList[mIndex]);
		
		// With no clips loaded yet the label is skipped, because indexing an empty list would
		// throw.
		if(mNameList.Count > 0)
			GUI.Label(new Rect(ButtonWidth * 3, ButtonHeight * 4, ButtonWidth * 3, ButtonHeight), mNameList[mIndex]);
	}
	
	private void AddAnimations()
	{
		// Clearing and zeroing first keeps mIndex inside the new list when the new character has
		// fewer clips.
		mNameList.Clear();
		mIndex = 0;
		Debug.LogWarning("adding animations");
		
		Object[] 		objs	= Resources.LoadAll(mPath, typeof(AnimationClip));
		AnimationClip	clip	= null;
		foreach(Object o in objs)
		{
			clip = (AnimationClip)o;
			mNameList.Add(clip.name);
			// Each clip is registered under its own name, so a name from mNameList or the text
			// field can be passed to CrossFade.
			mCharacter.animation.AddClip(clip, clip.name);
		}
	}
}
