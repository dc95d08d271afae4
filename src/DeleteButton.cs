/*
 * Animates a trash-can button that deletes the focused sticker. OnShow pops it in from zero to 0.4
 * scale, but only while not recording and in one of three editor states; otherwise it hides the
 * button. When the pop-in ends, iTween calls open_trashcan to show the open texture. OnHide
 * restores the closed texture and shrinks the button, and the isShow, isOpen and isEnter flags
 * keep repeated calls from restarting tweens or texture swaps.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// 删除按钮。
/// </summary>
public class DeleteButton : MonoBehaviour {

	/// <summary>
	/// Set when the pop-in tween starts and cleared by OnHide; it guards both methods against
	/// running twice.
	/// </summary>
	bool isShow = false;

	Texture2D trash_can;
	Texture2D trash_can_open;

	// Use this for initialization
	void Start () {
	
		// Both textures are loaded once here; a missing asset leaves its field null.
		trash_can = (Texture2D)Resources.Load ("Textures/trash_can");
		trash_can_open = (Texture2D)Resources.Load ("Textures/trash_can_open");
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	void OnClick(){

		// Deleting is blocked while recording, and nothing happens when no sticker has focus.
		if(!FrameworkManager.Instance.mVideoFramework.mIsRecord)
		{
			Sticker s = FrameworkManager.Instance.mStickerFramework.GetFocusSticker();

			if(s != null){

				// Removal is requested through XcodeToUnity using the sticker's id.
				XcodeToUnity.OnRemoveSticker(s.stickerId);
			}

		}
	}


	void OnShow()
	{
		if(!FrameworkManager.Instance.mVideoFramework.mIsRecord &&
			(FrameworkManager.Instance.mStateMachine.CurrentState.STATE_NAME.Equals(StateMachine.StateName.UIMERGE_MODE) ||
			FrameworkManager.Instance.mStateMachine.CurrentState.STATE_NAME.Equals(StateMachine.StateName.VR_EDITOR_MODE) ||
			FrameworkManager.Instance.mStateMachine.CurrentState.STATE_NAME.Equals(StateMachine.StateName.ADD_TAG))){
			Log.E("OnShow:"+isShow);
			// The renderer is enabled on every qualifying call, even when the button is already
			// shown; only the tween is skipped.
			this.gameObject.GetComponent<MeshRenderer>().enabled = true;

			if(!isShow){
				if(render == null){
					render = this.gameObject.GetComponent<MeshRenderer>();	
				}
				Hashtable ht = new Hashtable();
				ht.Add("scale", new Vector3(0.4f, 0.4f, 0.4f));
				ht.Add("time", 0.3f);
				ht.Add("easetype", iTween.EaseType.easeOutQuad);
				ht.Add("oncomplete", "open_trashcan");
				ht.Add("oncompletetarget", gameObject);
				// Scale is reset to zero first, so the tween always grows the button from nothing
				// to 0.4 over 0.3 s.
				this.gameObject.transform.localScale = new Vector3(0f,0f,0f);
				iTween.ScaleTo(this.gameObject, ht);
				isShow = true;
			}
		}else{
			OnHide();
		}
	}

	void OnHide()
	{
		if(isShow){
			if(render == null){
				render = this.gameObject.GetComponent<MeshRenderer>();	
			}
			// The closed texture is set before shrinking, and isOpen is cleared too, so the next
			// show can open it again.
			render.material.mainTexture = trash_can;
			Hashtable ht = new Hashtable();
			ht.Add("scale", new Vector3(0.0f, 0.0f, 0.0f));
			ht.Add("time", 0.3f);
			ht.Add("easetype", iTween.EaseType.easeOutQuad);
			iTween.ScaleTo(this.gameObject, ht);
			isShow = false;
			isOpen = false;
		}
	}

	bool isEnter = false;
	void onTouchOver()
	{
		if(!isEnter){
			Hashtable ht = new Hashtable();
			ht.Add("scale", new Vector3(1f, 1f, 1f));
			ht.Add("time", 0.1f);
			ht.Add("easetype", iTween.EaseType.easeOutQuad);
			iTween.ScaleTo(this.gameObject, ht);
			isEnter = true;
		}
	}

	void onTouchLeave()
	{
		if(isEnter){
			Hashtable ht = new Hashtable();
			ht.Add("scale", new Vector3(0.4f, 0.4f, 0.4f));
			ht.Add("time", 0.1f);
			ht.Add("easetype", iTween.EaseType.easeOutQuad);
			iTween.ScaleTo(this.gameObject, ht);
			isEnter = false;
		}
	}

	void startAnimation()
	{
		open_trashcan(); //开启垃圾桶
	}

	bool isOpen = false;
	MeshRenderer render;
	/// <summary>
	/// 开启垃圾桶.
	/// </summary>
	void open_trashcan()
	{
		if(!isOpen){
			if(render == null){
				render = this.gameObject.GetComponent<MeshRenderer>();	
			}
			render.material.mainTexture = trash_can_open;
			isOpen = true;
		}
	}

	/// <summary>
	/// Closes the trashcan.
	/// </summary>
	void close_trashcan()
	{
		Log.E("close_trashcan:"+isOpen);
		if(isOpen){
			if(render == null){
				render = this.gameObject.GetComponent<MeshRenderer>();	
			}
			render.material.mainTexture = trash_can;
			isOpen = false;
		}
	}
}
