/*
 * Describes one serializable visual effect and drives its life: a delay, where it attaches, which
 * animation it plays and how its end is detected. OnUpdate pins the object at the origin until
 * DelayTime has passed since the controller's StartTime, then calls Play. Play parents the object
 * under the player, the player's named bone, or the player with skin rebinding, then builds an end
 * trigger for ParticleEndMode. The owning EffectController polls IsOver and calls Destroy, which
 * removes the object at once or two frames later.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[System.SerializableAttribute]
public class Effect
{
	public const string PATH = "Prefabs/Objects/";

    public enum EndMode
    {
        BY_DURATION,
        BY_ANIMATION,
        BY_MANUAL
    }

    public float DelayTime;
    public string EffectName = string.Empty;
    public string PlayAnimation = string.Empty;
    public string EffectFolder = string.Empty;
    public string AttachToBone = string.Empty;
    public EndMode ParticleEndMode;
    public float Duration;
    public bool HasMirrorVersion;

    public GameObject ObjectOfEffect
    {
        get;
        private set;
    }

    private EffectPlayer mEffectPlayer;
    private EffectController mEffectController;
    private EffectEndTrigger mEndTrigger;


    private bool isReady = false;
    private Transform[] mTransform;

	/// <summary>
	/// Moves every stored transform to the Default or Hide layer. It needs mTransform to be filled
	/// whenever ObjectOfEffect is set.
	/// </summary>
	public void show( bool isShow )
	{
		if( null != ObjectOfEffect )
		{
			for( int i = 0, size = mTransform.Length ; i < size; ++i)
				mTransform[i].gameObject.layer = isShow ? LayerMask.NameToLayer("Default") : LayerMask.NameToLayer("Hide");
		}
	}

    /// <summary>
    /// Unregistering builds a new delegate; C# delegates for the same method and instance compare
    /// equal, so it matches the registered one.
    /// </summary>
    private void OnUpdate ()
    {
        ObjectOfEffect.transform.position = Vector3.zero;
        if (Time.time - mEffectController.StartTime >= DelayTime)
        {
            FrameworkManager.Instance.UnRegisterUpdate ( new FrameworkManager.UnityUpdateEventHandler ( OnUpdate ) );
      
            if (mEffectPlayer == null || mEffectPlayer.gameObject == null)
            {
                Log.E("[ Unity ] Effect player is null");
                return;
            }
            Play();
        }
    }
    
    public void Play ()
    {
        // BY_MANUAL creates no trigger, so IsOver stays false and the effect ends only through
        // Destroy.
        switch (ParticleEndMode)
        {
            case EndMode.BY_DURATION:
                mEndTrigger = new DurationEndTrigger(this);
                break;
            case EndMode.BY_ANIMATION:
                mEndTrigger = new AnimationEndTrigger(this);
                break;
        }
		
		Transform attachBone = null;
		
        // An empty bone name attaches to the player's root. "skin" attaches there too, after
        // rebinding skinned meshes. Any other name is looked up in the player's Bones, and a miss
        // logs and leaves the object unparented.
        if (AttachToBone.Equals(string.Empty))
        {         
			attachBone = mEffectPlayer.gameObject.transform;
        }
		else if (AttachToBone.Equals("skin"))
		{
			SetSkin(ObjectOfEffect);
			attachBone = mEffectPlayer.gameObject.transform;
		}
        else
        {
			mEffectPlayer.Bones.TryGetValue(AttachToBone, out attachBone);
        }
		
		if(attachBone != null)
        {
			// Setting parent keeps the world pose and rewrites the local values, so they are saved
			// and restored to make the prefab's local offsets relative to the bone.
			Vector3 tempPosition = ObjectOfEffect.transform.localPosition;
			Vector3 tempRotation = ObjectOfEffect.transform.localEulerAngles;
			Vector3 tempScale = ObjectOfEffect.transform.localScale;
			
            ObjectOfEffect.transform.parent = attachBone;
			ObjectOfEffect.transform.localPosition = tempPosition;
			ObjectOfEffect.transform.localEulerAngles = tempRotation;
			ObjectOfEffect.transform.localScale = tempScale;
            Utility.SetGameObjectLayer(ObjectOfEffect, ObjectOfEffect.transform.parent.gameObject.layer);
        }
        else
        {
            Log.E("[ Unity ] Attach bone not found: " + AttachToBone + ":" + ObjectOfEffect.name);
        }
        // The Animation indexer yields null for an unknown clip name, so only clips the object has
        // are played.
        if (PlayAnimation != string.Empty && ObjectOfEffect.GetComponent<Animation>()[PlayAnimation] != null)
        {
            ObjectOfEffect.GetComponent<Animation>().Play(PlayAnimation);
        }
    }
    /// <summary>
    /// False until Play has created a trigger, so an effect still waiting for its delay never
    /// counts as over.
    /// </summary>
    public bool IsOver ()
    {
        if (mEndTrigger == null)
        {
            return false;
        }
        return mEndTrigger.IsOver();
    }
    public void Destroy ()
    {
		// Unregistering first stops a still-delayed effect from playing after its object is gone.
		FrameworkManager.Instance.UnRegisterUpdate ( new FrameworkManager.UnityUpdateEventHandler ( OnUpdate ) );

		// 特效角色的延遲刪除 
		// 修正在五限不能及時出現下一個角色
		if( mEffectController != null && mEffectController.DelayDestroy )
			FrameworkManager.Instance.StartCoroutine(DoDestroy());
		else
        	if (ObjectOfEffect != null)
            	GameObject.Destroy (ObjectOfEffect);
    }

    /// <summary>
    /// Each yield waits one frame, so the object goes two frames later; it runs on FrameworkManager
    /// because Effect is not a MonoBehaviour.
    /// </summary>
    private IEnumerator DoDestroy()
    {
        yield return false;
		yield return false;
        GameObject.Destroy (ObjectOfEffect);
    }

	/// <summary>
	/// "filter" sets queue 3003 and "env" 3001, both after Unity's 3000 transparent queue; any
	/// other id changes nothing.
	/// </summary>
	private void changeBgTexture( string userId ,GameObject gameObject )
	{
		Renderer[] renders = gameObject.GetComponentsInChildren<Renderer>();
		if( userId.Equals("filter") ) 
		 {
			for(int i = 0 ; i < renders.Length ; ++i)
				renders[i].material.renderQueue = 3003;
		 } else  if( userId.Equals("env") )
		{
			for(int i = 0 ; i < renders.Length ; ++i)
				renders[i].material.renderQueue = 3001;
		}
	}
	
	/// <summary>
	/// Resets the local pose to zero, which Play then saves and restores. Each skinned mesh's bone
	/// is swapped for the player's bone of the same name, and the original is kept where none
	/// matches. The array is rebuilt and assigned whole because skin.bones returns a copy.
	/// </summary>
	private void SetSkin(GameObject gameObject)
	{
		gameObject.transform.localEulerAngles = Vector3.zero;
		gameObject.transform.localPosition = Vector3.zero;
		
		SkinnedMeshRenderer[] skinnedMeshRenderers = gameObject.GetComponentsInChildren<SkinnedMeshRenderer>();
		Transform bone = null;
		Transform[] renderBones = null;
		string boneName = string.Empty;
        foreach (SkinnedMeshRenderer skin in skinnedMeshRenderers)
        {
			renderBones = new Transform[skin.bones.Length];
			for(int i = 0; i < skin.bones.Length; i++){
				boneName = skin.bones[i].name;
				
				if(mEffectPlayer.Bones.TryGetValue(boneName, out bone)){
					renderBones[i] = bone;
				}
				else{
					renderBones[i] = skin.bones[i];
				}
			}
			skin.bones = renderBones;
        }
    }

    /// <summary>
    /// Sets every clip state of the first child Animation to the same normalized time, e.g. 0.5 for
    /// the midpoint.
    /// </summary>
    public void UpdateAnimationTime ( float time )
    {
		Animation animation = ObjectOfEffect.GetComponentInChildren<Animation>();
        if (animation != null && animation.GetClipCount() > 0)
        {
            foreach (AnimationState state in animation)
			{
                state.normalizedTime = time;
			}
        }
    }

	public bool GetReady()
	{
		return isReady;
	}
}
/// <summary>
/// The private parameterless constructor makes each subclass pass the effect it watches.
/// </summary>
public abstract class EffectEndTrigger
{
    protected Effect AttachedEffect;

    private EffectEndTrigger ()
    {
    }
    public EffectEndTrigger (Effect effect)
    {
        AttachedEffect = effect;
    }
    public abstract bool IsOver ();
}
/// <summary>
/// Timing starts when Play builds the trigger, so DelayTime is not counted; Duration 2 created at
/// time 10 is over after 12.
/// </summary>
public class DurationEndTrigger : EffectEndTrigger
{
    private float mStartTime;

    public DurationEndTrigger ( Effect effect ) : base ( effect )
    {
        mStartTime = Time.time;
    }
    public override bool IsOver ()
    {
		return Time.time - mStartTime > AttachedEffect.Duration;
    }
}
public class AnimationEndTrigger : EffectEndTrigger
{
    private Animation[] mAnimations;
	

    public AnimationEndTrigger ( Effect effect ) : base( effect )
    {
        mAnimations = AttachedEffect.ObjectOfEffect.GetComponentsInChildren<Animation> ();
    }
    /// <summary>
    /// With no Animation components it logs and reports over at once; otherwise it is over when
    /// none is playing.
    /// </summary>
    public override bool IsOver ()
    {
        if (mAnimations == null || mAnimations.Length <= 0)
        {
            Log.E("[ Unity ] Effect has no animation: " + AttachedEffect.EffectName);
            return true;
        }
        bool isPlaying = false;
        foreach (Animation animation in mAnimations)
        {
            if (animation.isPlaying)
            {
                isPlaying = true;
                break;
            }
        }
        return !isPlaying;
    }
}
