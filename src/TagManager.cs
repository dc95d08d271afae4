/*
 * Places tag objects under the scene object "vrScene". Every tag root and the placeholder carry
 * the Unity tag "tag", which lets clear, showTags and hideTags find them with
 * FindGameObjectsWithTag. Visibility is switched by moving objects between the "Default" and
 * "Hide" layers. A single placeholder, mPretag, is built in Init, turned toward the camera by
 * addPreTag, and copied into a real tag by addTagFromPreTag. Each tag created from the camera or
 * the placeholder reports its id, rotation and position to the host as JSON, and mLastSelectTag
 * tracks the one selected tag whose animations play.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
public class TagManager : Framework {
	/// <summary>
	/// Lazily loaded "Prefabs/touch_tag", shared by addTag(string) and addTagFromPreTag.
	/// </summary>
	private Object mTagResouce;
	/// <summary>
	/// The one placeholder tag; it is hidden rather than destroyed when dismissed through removeTag
	/// or hidePreTag.
	/// </summary>
	public GameObject mPretag;
	/// <summary>
	/// Root of the selected tag. It is set to null when that tag is removed so no destroyed object
	/// is kept.
	/// </summary>
	public GameObject mLastSelectTag;
	/// <summary>
	/// These four children of the pre_tag prefab are assigned only in Init, so Init must run before
	/// addPreTag switches their layers.
	/// </summary>
	public GameObject mPostLeft;
	public GameObject mPostRight;
	public GameObject mWebLeft;
	public GameObject mWebRight;
	/// <summary>
	/// Prefab caches, loaded on first use and reused afterwards.
	/// </summary>
	private Object mPreTagResource;
	private Object mSavedTagResource;
	
	/// <summary>
	/// Uses "Prefabs/tag"; the other addTag and addTagFromPreTag share mTagResouce, which holds
	/// "Prefabs/touch_tag".
	/// </summary>
	public void addTag(string key, IDictionary<string,object> tag)
	{
		// Loaded once and reused by later calls.
		if(mSavedTagResource == null)
		{
			mSavedTagResource = Resources.Load("Prefabs/tag");
		}
		
		// The root is named after the key so removeTag and removeTagFromUI can find it with
		// GameObject.Find.
		GameObject root = new GameObject(key);
		root.tag = "tag";
		
		GameObject tagInstance = (GameObject)Object.Instantiate(mSavedTagResource);
		tagInstance.transform.parent = root.transform;
	
		// GameObject.Find returns null if "vrScene" is absent, and the next line then throws.
		GameObject vrScene = GameObject.Find("vrScene");
		root.transform.parent = vrScene.transform;
		// Both "pos" and "rot" are optional; a missing one leaves the local default in place.
		if(tag.ContainsKey("pos"))
		{
			root.transform.localPosition = Utility.ParserToVector3(tag["pos"].ToString());
		}
		
		if(tag.ContainsKey("rot"))
		{
			root.transform.localEulerAngles = Utility.ParserToVector3(tag["rot"].ToString());
		}
		
		
		// The prefab must contain a ButtonControl, or the delegate assignment throws.
		ButtonControl button = root.GetComponentInChildren<ButtonControl>();
		// Clicks reach the host only in VR play mode while in the Cardboard screen mode, where the
		// gaze clicks the button; otherwise they do nothing.
		button.mClickDelegate = delegate(ButtonControl control)
		{ 
			if(FrameworkManager.Instance.mStateMachine.CurrentState.STATE_NAME.Equals(StateMachine.StateName.VRPLAY_MODE))
			{
				StateOfVrPlayMode state = (StateOfVrPlayMode)FrameworkManager.Instance.mStateMachine.CurrentState;
				if(state.mVrScreenMode == VR_SCREEN_MODE.VR_SCREEN_MODE_CARDBOARD)
				{
					XcodeToUnity.OnTagClick(state.mKeepPostId, control.transform.parent.name);
				}
			}
		};
	}
	
	/// <summary>
	/// The camera comes from the ADD_TAG state object whatever state is current. A camera at (10,
	/// 30, 0) faces the placeholder at (-10, 210, 0).
	/// </summary>
	public void addPreTag(Vector3 rot, bool left)
	{
		if(mPreTagResource == null)
		{
			mPreTagResource= Resources.Load("Prefabs/pre_tag");
		}
		
		StateOfAddTag state = (StateOfAddTag)FrameworkManager.Instance.mStateMachine.getState(StateMachine.StateName.ADD_TAG);
		Vector3 cameraEuler = state.mMainCamera.transform.eulerAngles;
		GameObject vrScene = GameObject.Find("vrScene");

		if(mPretag == null)
		{
			GameObject preTag = new GameObject("pre_tag");
			preTag.tag = "tag";
			
			GameObject root = (GameObject)Object.Instantiate(mPreTagResource);
			root.transform.parent = preTag.transform;
			preTag.transform.localEulerAngles = new Vector3(-cameraEuler.x, cameraEuler.y + 180.0f, 0.0f);
			preTag.transform.parent = vrScene.transform;
			
			mPretag = preTag;
		}
		
		// Rotation is set while unparented, i.e. in world space, and reparenting then keeps that
		// world rotation.
		mPretag.transform.parent = null;
		mPretag.transform.localEulerAngles = new Vector3(-cameraEuler.x, cameraEuler.y + 180.0f, 0.0f);
		
		
		mPretag.transform.parent = vrScene.transform;
		Utility.SetGameObjectLayer(mPretag,LayerMask.NameToLayer("Default"));
		// rot is applied last in vrScene's local space, so it sets the final orientation.
		mPretag.transform.localEulerAngles = rot;
		// Shows the post and web pieces for the chosen side and moves the opposite pair to "Hide".
		if(left)
		{
			Utility.SetGameObjectLayer(mPostLeft,LayerMask.NameToLayer("Default"));
			Utility.SetGameObjectLayer(mWebLeft,LayerMask.NameToLayer("Default"));
			Utility.SetGameObjectLayer(mPostRight,LayerMask.NameToLayer("Hide"));
			Utility.SetGameObjectLayer(mWebRight,LayerMask.NameToLayer("Hide"));

		}else
		{
			Utility.SetGameObjectLayer(mPostLeft,LayerMask.NameToLayer("Hide"));
			Utility.SetGameObjectLayer(mWebLeft,LayerMask.NameToLayer("Hide"));
			Utility.SetGameObjectLayer(mPostRight,LayerMask.NameToLayer("Default"));
			Utility.SetGameObjectLayer(mWebRight,LayerMask.NameToLayer("Default"));
		}
	}
	
	/// <summary>
	/// Builds a touch tag facing the camera, using the same angle mapping as addPreTag.
	/// </summary>
	public void addTag(string tagid)
	{
		if(mTagResouce == null)
		{
			mTagResouce = Resources.Load("Prefabs/touch_tag");
		}
		
		GameObject root = new GameObject(tagid);
		root.tag = "tag";
		
		GameObject tagInstance = (GameObject)Object.Instantiate(mTagResouce);
		tagInstance.transform.parent = root.transform;
		
		StateOfAddTag state = (StateOfAddTag)FrameworkManager.Instance.mStateMachine.getState(StateMachine.StateName.ADD_TAG);
		Vector3 cameraEuler = state.mMainCamera.transform.eulerAngles;
		root.transform.localEulerAngles = new Vector3(-cameraEuler.x, cameraEuler.y + 180.0f, 0.0f);

		GameObject vrScene = GameObject.Find("vrScene");
		// The rotation is set before parenting, so the localEulerAngles reported below are
		// relative to vrScene.
		root.transform.parent = vrScene.transform;
		
		// Reading .material gives each renderer its own material copy. Queue 3002 draws these
		// after the standard Transparent queue (3000).
		MeshRenderer[] renders = root.GetComponentsInChildren<MeshRenderer>();
		for(int i = 0;i < renders.Length; i++){
			
			Log.E("Text render queue = " + renders[i].material.renderQueue);
			renders[i].material.renderQueue = 3002;
		}
		
		//tag添加完成后第一时间通知上层，不然需要自己添加的情况下拿不到数据
		IDictionary<string,object> tag = new Dictionary<string,object>();
		
		tag.Add("tagId", tagid);
		// "0.##" keeps at most two decimals, written with the invariant culture and no group
		// separators, so a value of 1234.567 is written as "1234.57".
		tag.Add("rot", string.Empty
			+ string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0:0.##}", root.transform.localEulerAngles.x) + "," 
			+ string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0:0.##}", root.transform.localEulerAngles.y) + ","
			+ string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0:0.##}", root.transform.localEulerAngles.z)
		);
		tag.Add("pos", string.Empty
			+ string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0:0.##}", root.transform.localPosition.x) + "," 
			+ string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0:0.##}", root.transform.localPosition.y) + "," 
			+ string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0:0.##}", root.transform.localPosition.z)
		);
		
		// The host receives tagId, rot and pos as one JSON string.
		XcodeToUnity.OnUpdateTagPosition(JsonFx.Json.JsonWriter.Serialize(tag));
		
		// The previous selection's animations are stopped; the new tag becomes selected but only
		// animationEnable starts playback.
		if(mLastSelectTag != null)
		{
			Animation[] animations = mLastSelectTag.GetComponentsInChildren<Animation>();
			for(int i = 0;i < animations.Length; i++){
				
				animations[i].Stop();
			}
		}
		mLastSelectTag = root;
	}
	
	
	/// <summary>
	/// The placeholder carries the same tag, so it is destroyed here as well. Object.Destroy takes
	/// effect at the end of the frame.
	/// </summary>
	public void clear()
	{
		GameObject[] tag = GameObject.FindGameObjectsWithTag("tag");
		for(int i = 0; i < tag.Length; i++){
			
			Object.Destroy(tag[i]);
		}
		
		mLastSelectTag = null;
	}
	
	/// <summary>
	/// Moves every tagged object, the placeholder included, to the "Default" layer; hideTags below
	/// does the reverse.
	/// </summary>
	public void showTags()
	{
		GameObject[] tags = GameObject.FindGameObjectsWithTag("tag");
		for(int i = 0;i < tags.Length; i++){
			Utility.SetGameObjectLayer(tags[i],LayerMask.NameToLayer("Default"));
		}
	}
	
	public void hideTags()
	{
		GameObject[] tags = GameObject.FindGameObjectsWithTag("tag");
		for(int i = 0;i < tags.Length; i++){
			Utility.SetGameObjectLayer(tags[i],LayerMask.NameToLayer("Hide"));
		}
	}
	
	/// <summary>
	/// Replaces every tag. Each key becomes an object name, and each value must be a dictionary or
	/// the cast throws.
	/// </summary>
	public void setTags(IDictionary<string,object> tags)
	{
		clear();
		
		foreach(KeyValuePair<string,object> item in tags)
		{
			addTag(item.Key, (IDictionary<string,object>)item.Value);
		}
	}
	
	/// <summary>
	/// Builds the placeholder only if missing, and always leaves it hidden. FindChild returns null
	/// for a missing child name, and reading .gameObject then throws.
	/// </summary>
	public override void Init()
	{

		if(mPreTagResource == null)
		{
			mPreTagResource = Resources.Load("Prefabs/pre_tag");
		}
		
		if(mPretag==null)
		{
			GameObject preTag = new GameObject("pre_tag");
			preTag.tag = "tag";
			
			GameObject root = (GameObject)Object.Instantiate(mPreTagResource);
			mPostLeft = root.transform.FindChild("post_left").gameObject;
			mPostRight = root.transform.FindChild("post_right").gameObject;
			mWebLeft = root.transform.FindChild("web_left").gameObject;
			mWebRight = root.transform.FindChild("web_right").gameObject;
						   
			root.transform.parent = preTag.transform;
			
			StateOfAddTag state = (StateOfAddTag)FrameworkManager.Instance.mStateMachine.getState(StateMachine.StateName.ADD_TAG);
			Vector3 cameraEuler = state.mMainCamera.transform.eulerAngles;
			preTag.transform.localEulerAngles = new Vector3(-cameraEuler.x, cameraEuler.y + 180.0f, 0.0f);
			
			GameObject vrScene = GameObject.Find("vrScene");
			preTag.transform.parent = vrScene.transform;
			
			mPretag = preTag;
		}
		
		Utility.SetGameObjectLayer(mPretag, LayerMask.NameToLayer("Hide"));		
	}
	
	/// <summary>
	/// Tears down by destroying every tagged object, as clear does.
	/// </summary>
	public override void Destroy()
	{
		clear();
	}
	
	/// <summary>
	/// Only logs each tag's screen position; nothing is returned or stored.
	/// </summary>
	public void getTagScreenPoint(Camera camera)
	{
		GameObject[] tags = GameObject.FindGameObjectsWithTag("tag");
		
		if(tags.Length > 0)
		{
			Vector3 screenPos = Vector3.zero;
			for(int i = 0;i < tags.Length; i++)
			{
				screenPos = camera.WorldToScreenPoint(tags[i].transform.position); 
				Log.E(tags[i].name + ":" + screenPos);
			}
		}
	}
	
	/// <summary>
	/// "pre_tag" is only hidden, with no host notification. Any other found tag is destroyed and
	/// reported through OnRemoveTag, and an unknown id does nothing.
	/// </summary>
	public void removeTag(string tagId)
	{ 
		if(tagId.Equals("pre_tag")){
			Utility.SetGameObjectLayer(mPretag, LayerMask.NameToLayer("Hide"));
			return;
		}
		
		GameObject tag = GameObject.Find(tagId);
		if(tag!=null){
			if(mLastSelectTag != null && mLastSelectTag == tag)
			{
				mLastSelectTag = null;	
			}
			Object.Destroy(tag);
			XcodeToUnity.OnRemoveTag(tagId);
		}
	}
	
	/// <summary>
	/// Same as removeTag without the host notification or the "pre_tag" case, so passing "pre_tag"
	/// destroys the placeholder.
	/// </summary>
	public void removeTagFromUI(string tagId)
	{ 		
		GameObject tag = GameObject.Find(tagId);
		if(tag!=null){
			if(mLastSelectTag != null && mLastSelectTag == tag)
			{
				mLastSelectTag = null;	
			}
			Object.Destroy(tag);
		}	
	}
	
	/// <summary>
	/// Stops the previous selection and plays every Animation under the given object; a null
	/// argument throws at GetComponentsInChildren.
	/// </summary>
	public void animationEnable(GameObject gameObject)
	{
		if(mLastSelectTag != null)
		{
			Animation[] animations = mLastSelectTag.GetComponentsInChildren<Animation>();
			for(int i = 0;i < animations.Length; i++){
				
				animations[i].Stop();
			}
		}
		mLastSelectTag = gameObject;
		Animation[] selectedAnimations = mLastSelectTag.GetComponentsInChildren<Animation>();
		for(int i = 0;i < selectedAnimations.Length; i++){
			
			selectedAnimations[i].Play();
		}
	}

	/// <summary>
	/// The host learns the new guid before the tag object exists.
	/// </summary>
	public void onPreTagPost()
	{
		System.Guid tagID = System.Guid.NewGuid();
		XcodeToUnity.OnClickPostFromTag(tagID.ToString());
		addTagFromPreTag(tagID.ToString());
	}
	
	/// <summary>
	/// Same as onPreTagPost, but notifies the host through OnClickWebFromTag.
	/// </summary>
	public void onPreTagWeb()
	{
		System.Guid tagID = System.Guid.NewGuid();
		XcodeToUnity.OnClickWebFromTag(tagID.ToString());
		addTagFromPreTag(tagID.ToString());
	}
	
	/// <summary>
	/// Copies the placeholder's rotation after parenting, so both share vrScene's local space.
	/// Render queue, host report and selection work as in addTag(string), and the placeholder is
	/// hidden at the end.
	/// </summary>
	public void addTagFromPreTag(string tagid)
	{
		if(mTagResouce == null)
		{
			mTagResouce = Resources.Load("Prefabs/touch_tag");
		}
		
		GameObject root = new GameObject(tagid);
		root.tag = "tag";
		
		GameObject tagInstance = (GameObject)Object.Instantiate(mTagResouce);
		tagInstance.transform.parent = root.transform;
		
		StateOfAddTag state = (StateOfAddTag)FrameworkManager.Instance.mStateMachine.getState(StateMachine.StateName.ADD_TAG);
		GameObject vrScene = GameObject.Find("vrScene");
		root.transform.parent = vrScene.transform;
		root.transform.localEulerAngles = mPretag.transform.localEulerAngles;
		
		MeshRenderer[] renders = root.GetComponentsInChildren<MeshRenderer>();
		for(int i = 0;i < renders.Length; i++){
			
			Log.E("Text render queue = " + renders[i].material.renderQueue);
			renders[i].material.renderQueue = 3002;
		}
		
		//tag添加完成后第一时间通知上层，不然需要自己添加的情况下拿不到数据
		IDictionary<string,object> tag = new Dictionary<string,object>();
		
		tag.Add("tagId", tagid);
		tag.Add("rot", string.Empty
			+ string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0:0.##}", root.transform.localEulerAngles.x) + "," 
			+ string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0:0.##}", root.transform.localEulerAngles.y) + ","
			+ string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0:0.##}", root.transform.localEulerAngles.z)
		);
		tag.Add("pos", string.Empty
			+ string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0:0.##}", root.transform.localPosition.x) + "," 
			+ string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0:0.##}", root.transform.localPosition.y) + "," 
			+ string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0:0.##}", root.transform.localPosition.z)
		);
		
		XcodeToUnity.OnUpdateTagPosition(JsonFx.Json.JsonWriter.Serialize(tag));
		
		if(mLastSelectTag != null)
		{
			Animation[] animations = mLastSelectTag.GetComponentsInChildren<Animation>();
			for(int i = 0;i < animations.Length; i++){
				
				animations[i].Stop();
			}
		}
		mLastSelectTag = root;
		
		Utility.SetGameObjectLayer(mPretag, LayerMask.NameToLayer("Hide"));
	}
	/// <summary>
	/// Hides the placeholder without destroying it.
	/// </summary>
	public void hidePreTag()
	{
		Utility.SetGameObjectLayer(mPretag, LayerMask.NameToLayer("Hide"));		
	}
}
