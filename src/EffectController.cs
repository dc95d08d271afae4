/*
 * Holds a group of Effect entries on one object and ends them together. Awake sets StartTime,
 * which each effect's delay is measured from. Polling IsOver destroys finished effects one by one
 * until none remain. Destroy runs the end callback once, destroys the remaining effects, may show
 * the scene and then removes its own object.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[AddComponentMenu("MELNOVIA/EffectController")]
public class EffectController : MonoBehaviour
{

	public delegate void EffectEndCallback();
	private EffectEndCallback mEffectEndCallback;
	public bool DelayDestroy = false;
    //
    // Properties
    //
    public float StartTime
    {
        get;
        set;
    }
    public EffectPlayer Player
    {
        get;
        set;
    }
    public string Name
    {
        get;
        set;
    }
    public List<Effect> Effects;
    public bool IsDestroyed
    {
        get;
        private set;
    }
    private List<Effect> mRemovingList;
    
    //
    // Unity Messages
    //
    private void Awake ()
    {
		StartTime = Time.time;
		mRemovingList = new List<Effect>();
		IsDestroyed = false;
    }
    private void Start ()
    {
    }

	public void SetEffectEndCallback(EffectEndCallback callback)
	{
		mEffectEndCallback = callback;
	}

    //
    // Public Methods
    //
    public bool IsOver ()
    {
        // An empty list counts as over.
        bool result = true;
        // Finished effects are gathered first and removed after the loop, since removing while
        // indexing would skip entries.
        mRemovingList.Clear();
        
        for (int i = 0, size = Effects.Count; i < size; ++i)
        {
            if (Effects[i].IsOver())
            {
                mRemovingList.Add(Effects[i]);
            }
            else
            {
                result = false;
            }
        }
        
        for (int i = 0, size = mRemovingList.Count; i < size; ++i)
        {
            Effects.Remove(mRemovingList[i]);
            mRemovingList[i].Destroy();
        }
        
        return result;
    }
    
    public void Destroy ()
    {
        IsDestroyed = true;

		// The callback is cleared after it runs, so it fires at most once.
		if( null != mEffectEndCallback)
			mEffectEndCallback();

		mEffectEndCallback = null;

        foreach( Effect effect in Effects)
        {
            effect.Destroy();
        }
		// Takes the second '_'-separated part of the character name, e.g. "a_2_b" gives "2"; the
		// name needs at least one underscore.
		string chatacter = Utility.getChatacterName(this.gameObject).Split('_')[1];

        if( chatacter.Equals("1") || chatacter.Equals("2")) // 烏龜 小天女
	        FrameworkManager.Instance.mSceneManager.Show(true);

        // The one-argument call resolves to UnityEngine.Object.Destroy, not this class's
        // parameterless Destroy.
        Destroy(this.gameObject);
    }

	public void show( bool isShow)
	{
		foreach( Effect effect in Effects)
		{
			effect.show(isShow );
		}
	}

	public void UpdateEffectAnimationTime ( float time )
    {
		for (int i = 0, size = Effects.Count; i < size; ++i)
        {
            Effects[i].UpdateAnimationTime(time);
        }
    }

	/// <summary>
	/// True for an empty list; it stops at the first effect that is not ready.
	/// </summary>
	public bool isRady()
	{
		bool isReady = true;

		for( int i = 0, max = Effects.Count ; i < max ; ++i)
		{
			isReady &= Effects[i].GetReady();
			if( !isReady)
				break;
		}

		return isReady;
	}
}
