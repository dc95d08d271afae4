/*
 * Helpers that act on every AnimationState of every Animation component under a character's
 * GameObject: stepping time in 1/30-second frames, setting speed, reading lengths and normalized
 * times, and placing clips at a begin position. The static methods look the components up on each
 * call. An instance takes a snapshot of the states once in updateAnimation, clamps their wrap mode
 * and records their start times. Its own setSpeed and addFrame then work only on that snapshot.
 */
using UnityEngine;
using System.Collections.Generic;

public class AnimationControl
{
	private Character mCharacter;
	private List<AnimationState> mAnimationState = new List<AnimationState>();
	private Dictionary<string,float> mBegin = new Dictionary<string,float>();

	/// <summary>
	/// One frame at 30 frames per second, used to turn frame counts into seconds.
	/// </summary>
	static float step = 1f/30f;
	
	public AnimationControl (Character character)
	{
		updateAnimation(character);
	}

	public static float getAnimationTime(Character character, string animationName){
		return character.getAnimationCurrentTime ();
	}

	public static float getAnimationTime(Character character){
		if (character == null)
			return 0.0f;
		return character.getAnimationCurrentTime ();
	}

	public static void setAnimationSpeed(Character character, float speed){
		Animation[] animations = getAnimationArray (character);
		foreach (Animation animation in animations) {
			foreach (AnimationState state in animation){
				state.speed = speed;
			}
		}
	}
	
	/// <summary>
	/// Returns the longest clip length in seconds, or 0 when there are no states.
	/// </summary>
	public static float getMaxTime(Character character){
		float maxtime = 0;
		Animation[] animations = getAnimationArray (character);
		foreach (Animation animation in animations) {
			foreach (AnimationState state in animation){
				maxtime = Mathf.Max(maxtime,state.length);
			}
		}
		return maxtime;
	}
	
    /// <summary>
    /// Moves every state forward by frame × step seconds (3 frames add 0.1 s) and samples, so the
    /// pose applies at once; characters that are not visible are left untouched.
    /// </summary>
    public static void addFrame(Character character, int frame)
    {
       if (character.IsVisible)
        {
            Animation[] animations = getAnimationArray(character);
            foreach (Animation animation in animations)
            {
                foreach (AnimationState state in animation)
                {
                    state.time = state.time + frame * step;
                }
				animation.Sample();
            }
        }
    }
	
	/// <summary>
	/// State names must be unique across all components and absent from list, since Dictionary.Add
	/// throws on a duplicate key.
	/// </summary>
	public static void getStateTime(Character character, ref Dictionary<string,float> list){
		Animation[] animations = getAnimationArray (character);
		foreach (Animation animation in animations) {
			foreach (AnimationState state in animation){
				list.Add(state.name,state.normalizedTime);
			}
		}
	}
	
	public static Animation[] getAnimationArray(Character character) {
		// Called without includeInactive, so components on inactive children are left out.
		return character.mGameObject.GetComponentsInChildren<Animation>();
	}
	
	public static void setBeginFrame(Character character,float beginframe){
		Animation[] animations = getAnimationArray(character);
		// A negative value is wrapped into [0,1): -0.25 truncates to 0 and becomes 0.75, and -1.25
		// truncates to -1 and also becomes 0.75.
		if(beginframe < 0){
			int bf = (int)beginframe;
			beginframe = 1 + (beginframe - bf);
		}
		int frame = (int)beginframe;
		// Only the fractional part becomes normalized time, so 2.4 puts every clip at 0.4 of its
		// length; Clamp keeps it from wrapping.
		float pixframe = beginframe - frame;
		for(int i =0;i<animations.Length;i++){
			foreach(AnimationState state in animations[i]){
					state.wrapMode = WrapMode.Clamp;
				state.normalizedTime = pixframe;
			}
			animations[i].wrapMode = WrapMode.Clamp;
			animations[i].Sample ();
		}
	}
	
	
	public static void setSpeed(Character character, float speed) {
		Animation[] animations = getAnimationArray(character);
		int stateCount = 0;
		foreach(Animation animation in animations){
			foreach(AnimationState state in animation){
				state.normalizedSpeed = speed;
				state.wrapMode = WrapMode.Clamp;
				stateCount++;
			}
		}
	}
		
	public int Count ()
	{
		return mAnimationState.Count;
	}
		
	private void setState (Animation[] animations)
	{
		foreach (Animation animation in animations) {
			foreach(AnimationState state in animation){
				state.wrapMode = WrapMode.Clamp;
				mAnimationState.Add(state);
				// Throws on a repeated state name, for the same reason as getStateTime.
				mBegin.Add( state.name, state.time );
			}
		}
	}

	public void setSpeed (float speed)
	{
		foreach (AnimationState state in mAnimationState) {
			state.speed = speed;
		}
	}
	
	/// <summary>
	/// Unlike the static overload, this does not check visibility or call Sample.
	/// </summary>
	public void addFrame (int frame)
	{
		foreach (AnimationState state in mAnimationState) {
			state.time = state.time + frame * step;
		}
	}
	
	public void updateAnimation (Character character)
	{
		// Clearing first lets the same instance be rebound to another character without duplicate
		// keys in mBegin.
		mAnimationState.Clear();
		mBegin.Clear();
		mCharacter = character;
		Animation[] animations = getAnimationArray(character);
		setState (animations);
	}
	
}
