/*
 * Plays a sticker character's clip on the Animation component of its GameObject. PlayAnimation
 * stores the request, then either asks the resource manager to load the clip from an asset bundle,
 * with OnLoadAnimationSucceed as the callback, or replays at once through DoAnimationPlayback. The
 * load callback removes all old clips and adds the loaded ones, with a wrap mode chosen by the
 * current state and sticker id. It then plays the default clip and marks the character ready.
 * DoAnimationPlayback chooses plain Play or CrossFade, and while the character is in action it
 * aligns clip time with the video clock. Two AlarmTimer instances carry delayed callbacks, and
 * Stop halts both.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

[AddComponentMenu("")]
public class AnimationPlayer : MonoBehaviour
{
    private const string PATH = "Animations/";
    /// <summary>
    /// With a limit of 1, CheckClipCount drops every recorded clip as soon as one is held.
    /// </summary>
    private const int MAX_CLIP_COUNT = 1;
    private const int COMBO_NAME_LENGTH = 11;
	public static string Tag = "AnimationPlayer";

    public Animation mAnimation;
    private AlarmTimer.TimeUpCallback mCurrentanimationEndCallback;
    private GameObject mPathGameObject;
    public int mSeed = 0;
    public bool mAction = false;
    public bool mNeedInitSeed = false;

    /// <summary>
    /// Membership in this set decides whether PlayAnimation loads the clip or only replays it.
    /// </summary>
    private HashSet<string> mAnimationNames = new HashSet<string>();
    private AlarmTimer mCallbackTimer = new AlarmTimer();

	public string currentAnimationName = string.Empty;
    public string mCurrentAnimationName //当前播放的完整文件名
	{
		get 
		{
			return currentAnimationName;
		}
		set
		{
			currentAnimationName = value;
		}
	}
    private bool mCurrentBlendingFlag = true;//当前文件是否用交叉动画
    private string mCurrentPathName = string.Empty;//当前文件的路径
    private AlarmTimer mPathTimer = new AlarmTimer();

    private AnimationData mAnimationData;

    private float mLength;

	public bool isReady=false;
	public int  mLoopPlayCount;
    void Awake()
    {
		// Random.Range with int bounds excludes the upper bound, so the seed is 0 to 9999.
		mSeed = UnityEngine.Random.Range(0,10000); 
        mAnimation = gameObject.GetComponent<Animation>();
        if (mAnimation == null)
        {
            // Adding the component when it is missing ensures mAnimation is set for the later
            // methods.
            mAnimation = gameObject.AddComponent<Animation>();
        }
    }

    public void PlayAnimation(string animationFullName, int type, AlarmTimer.TimeUpCallback animationEndCallback, bool blending, string pathName,bool bPlayLoop)
    {
		Utility.getCheckTimeWait().addCheckTime (Tag);
		isReady = false;
        // True only for ANIM_MULIT; isReady stays false until a load completes.
        mAction = type == (int)ANIMATION_TYPE.ANIM_MULIT ? true : false;
		mLoopPlayCount = 0;
		bPlayLoop = true;

        mCurrentanimationEndCallback = animationEndCallback;
        mCurrentBlendingFlag = blending;
        mCurrentPathName = pathName;
        mCurrentAnimationName = animationFullName;

        if (!mAnimationNames.Contains(mCurrentAnimationName))//如果没有此动画，则先加载
        {
            CheckClipCount();
            FrameworkManager.Instance.mResourceManager.loadAnimationFromAssetbundle(animationFullName, pathName, OnLoadAnimationSucceed,true);
       	}else
        {
	        CheckPathForAnimation();
        	waitaFrame();
		}
    }
	private void waitaFrame(){
		// The character is found by this GameObject's name, and an EffectPlayer is expected on the
		// same object.
		Character character = FrameworkManager.Instance.mStickerFramework.GetCharacterFromName (gameObject.name);
		if (character == null)
			return;

		character.mIsAnimationReady = true;
		EffectPlayer effectPlayer = gameObject.GetComponent<EffectPlayer>();
		effectPlayer.show (true);

	}

	System.Collections.IEnumerator  waitForPlay(){
		// Waits until the current frame has finished rendering before starting the default clip.
		yield return new WaitForEndOfFrame();
		mAnimation.Play();
	}

    //加载动画完成之后
    void OnLoadAnimationSucceed(bool isSuccess, AnimationData data)
    {
        // The sticker id is the second '_'-separated part of the character name, so a_b_c gives b;
        // a name without '_' throws here.
        String stickId = Utility.getChatacterName (gameObject).Split ('_') [1];
        // Cancels any pending callback left by an earlier clip before the new one is set up.
        mCallbackTimer.Stop();

        if (!isSuccess || data == null)
        {	
            // On a failed load, the sticker's focus character falls back to its idle animation.
            FrameworkManager.Instance.mStickerFramework.GetSicker(stickId).focusCharacter.PlayIdleAnimation();
            return;
        }

        if (mAnimation == null)
        {
            Log.E("mAnimation not found!!");
            return;
        }
        SetAnimationData(data);

        if (FrameworkManager.Instance.mStateMachine.CurrentState.STATE_NAME.Equals(StateMachine.StateName.STORE))
        {
            foreach (KeyValuePair<int, AnimationClip> item in data.animationLoop)
            {

                mAnimation.AddClip(item.Value, item.Value.name);
                // Each pass overwrites the default clip, so the last clip in animationLoop is the
                // one that Play starts.
                mAnimation.clip = item.Value;
                item.Value.wrapMode = WrapMode.Loop;
            }

        }
        else if (stickId.Contains("filter"))
        {
            float length = 0;
            foreach (KeyValuePair<int, AnimationClip> item in data.animationLoop)
            {
                mAnimation.AddClip(item.Value, item.Value.name);
                mAnimation.clip = item.Value;
                item.Value.wrapMode = WrapMode.Once;
                // length ends up as the last clip's length; the timer hides the focus character
                // after that many seconds, and a length of 0 starts no timer.
                length = item.Value.length;

            }

            if (length != 0)
            {
                mCallbackTimer.Start(length, delegate()
                {
                    Log.E("stickid = "+stickId);
                    FrameworkManager.Instance.mStickerFramework.GetSicker(stickId).focusCharacter.Show(false);
                });
            }
        }
        else
        {

            foreach (KeyValuePair<int, AnimationClip> item in data.animationLoop)
            {
                mAnimation.AddClip(item.Value, item.Value.name);
                mAnimation.clip = item.Value;
                item.Value.wrapMode = WrapMode.Loop;
            }
        }
		Utility.getCheckTimeWait().outLog (Tag,"animation tickets ");
        mAnimation.Play();
		waitaFrame();
		isReady = true;

    }

    public void ClearAnimationData()
    {

    }

    public void SetAnimationData(AnimationData data)
    {

        List<AnimationClip> removeList = new List<AnimationClip>();

        if (mAnimation.GetClipCount() > 0)
        {
            // Clips are gathered first and removed afterwards, so the state collection is not
            // changed while it is being enumerated.
            foreach (AnimationState s in mAnimation)
            {
                removeList.Add(s.clip);
            }

            for (int i = 0; i < removeList.Count; i++)
            {
                mAnimation.RemoveClip(removeList[i]);
            }
        }


        mAnimationNames.Clear();
    }

    private void AddComboClips(GameObject gameObject, string comboName)
    {
        Animation animation = gameObject.GetComponent<Animation>();
        foreach (AnimationState state in animation)
        {
            // This is a substring match, so every clip whose name contains comboName is copied and
            // recorded.
            if (state.clip.name.Contains(comboName))
            {
                mAnimation.AddClip(state.clip, state.clip.name);
                mAnimationNames.Add(state.clip.name);
            }
        }
    }

    /// <summary>
    /// 删除旧动画，增加新动画
    /// </summary>
    private void CheckClipCount()
    {
        //删除旧动画，增加新动画
        if (mAnimationNames.Count >= MAX_CLIP_COUNT)
        {
            foreach (string animationName in mAnimationNames)
            {
                mAnimation.RemoveClip(animationName);
            }

            mAnimationNames.Clear();
        }
    }

    //资源加载之前
    void CheckPathForAnimation()
    {
        DoAnimationPlayback();
    }

    void OnLoadPathSucceed(bool isSuccess, GameObject gameObject, System.Object userData)
    {
        if (!isSuccess)
        {
            return;
        }
        //将path变成父物体
        mPathGameObject = gameObject;

        mPathGameObject.GetComponent<Animation>().Play(mCurrentPathName);
        // Parents this object under the path object's child named path, so it follows the path
        // animation.
        this.gameObject.transform.parent = mPathGameObject.transform.FindChild("path");
        DoAnimationPlayback();

        //播放
    }
    void OnAnimationTimeUp()
    {
        // Runs the end callback, rewinds every state, then re-arms the timer so the cycle repeats
        // every mLength seconds.
        if (mCurrentanimationEndCallback != null)
        {
            mCurrentanimationEndCallback();
        }

        foreach (AnimationState a in mAnimation)
        {

            a.normalizedTime = 0f;
        }
        mCallbackTimer.Start(mLength, OnAnimationTimeUp);
    }

    void DoAnimationPlayback()
    {
        mLength = 0;

        Log.E("DoAnimationPlayback:" + mCurrentAnimationName);

        // Everything is stopped first; if no character matches the name, the method returns with
        // the animation left stopped.
        mAnimation.Stop();

        StateMachine.StateName nowState = FrameworkManager.Instance.mStateMachine.CurrentState.STATE_NAME;
        string[] names = gameObject.name.Split('_');
		Character character = FrameworkManager.Instance.mStickerFramework.GetCharacterFromName(gameObject.name);
		if(character == null)
			return;
        if (nowState == StateMachine.StateName.CHANGE_PHOTO	)
        {
            // In the change-photo state the clip plays directly, with no fade and no rewind.
            mAnimation.Play(mCurrentAnimationName);
        }
        else
        {
            if (mCurrentBlendingFlag)
            {
                // mLength was set to 0 above, so the fade time here is 0 × 0.1 = 0 seconds.
                mAnimation.CrossFade(mCurrentAnimationName, mLength * 0.1f);

                mAnimation.clip = mAnimation.GetClip(mCurrentAnimationName);
                character.mCurrentTime = Time.time;
                if (character.isInAction)
                {
                    // Seconds since the video framework's currentTime: Time.time 12.5 and
                    // currentTime 10 put all states at 2.5 s, keeping the clip in step with the
                    // video.
                    var time = Time.time - FrameworkManager.Instance.mVideoFramework.currentTime;
                    foreach (AnimationState a in mAnimation)
                    {
						a.time = time;
                    }
                }
                else
                {
                    foreach (AnimationState a in mAnimation)
                    {
						a.normalizedTime = 0f;
                    }
                }
            }
            else
            {
                ///那饿先播放一个动画，然后回到统一时间点
                mAnimation.clip = mAnimation.GetClip(mCurrentAnimationName);
                mAnimation.Play(mCurrentAnimationName);

                foreach (AnimationState a in mAnimation)
                {
					a.normalizedTime = 0f;
                }
            }
        }
	
		// Reached by every branch except the early return for a missing character.
		character.UpdateShowState();
    }

    private void RemovePathGameObject()
    {
        // Unparenting first keeps this GameObject from being destroyed along with the path
        // hierarchy.
        gameObject.transform.parent = null;
        Destroy(mPathGameObject);
    }

    public void Stop()
    {
        if (mAnimation != null)
        {
            mAnimation.Stop();
        }

        mPathTimer.Stop();
        // Stopping both timers keeps a pending end or hide callback from firing after Stop.
        mCallbackTimer.Stop();
    }
    
    public bool CheckFinish()
    {
    	// PlayAnimation resets mLoopPlayCount to 0, so this returns false for a new clip until the
    	// count is raised.
    	if(mLoopPlayCount>0)
    		return true;
    	else
    	 	return false;
    }
}
