/*
 * Drives a flip button for the focused sticker: a click flips it and, while recording, also logs a
 * flip entry with its id in the current frame data. OnShow and OnHide pop the button in to 0.4
 * scale or shrink it to zero, with isShow stopping repeats. The touch handlers grow it to full
 * size and back, guarded by the isEnter flag.
 */
using UnityEngine;
using System.Collections;

public class FilpButton : MonoBehaviour {

	bool isShow = false;
	public bool isEnter {
		get {
			return isenter;
		}
		set {
			isenter = value;
		}
	}
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	void OnClick(){
		Sticker s = FrameworkManager.Instance.mStickerFramework.GetFocusSticker();
		if(s != null){
			s.flip();
				// The flip is stored in the current frame data only while recording.
				if(FrameworkManager.Instance.mVideoFramework.mIsRecord){
					
					FrameworkManager.Instance.mVideoFramework.mCurrentData.AddProperty(new FrameDataProperty.FlipStickerProperty(s.stickerId));
				}
		}
	}


	void OnShow()
	{

		this.gameObject.GetComponent<MeshRenderer>().enabled = true;
		
		if(!isShow){
			Hashtable ht = new Hashtable();
			ht.Add("scale", new Vector3(0.4f, 0.4f, 0.4f));
			ht.Add("time", 0.3f);
			ht.Add("easetype", iTween.EaseType.easeOutQuad);
			// Starting from zero makes each show grow the button over 0.3 s.
			this.gameObject.transform.localScale = new Vector3(0f,0f,0f);
			iTween.ScaleTo(this.gameObject, ht);
			isShow = true;
		}
	}
	void OnHide()
	{
		if(isShow){
			Hashtable ht = new Hashtable();
			ht.Add("scale", new Vector3(0.0f, 0.0f, 0.0f));
			ht.Add("time", 0.3f);
			ht.Add("easetype", iTween.EaseType.easeOutQuad);
			iTween.ScaleTo(this.gameObject, ht);
			isShow = false;
		}
	}
	void startAnimation()
	{
	}

	private bool isenter;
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
}
