/*
 * A button whose RawImage is made transparent when thumb is set; upateImage later puts in a
 * texture and fades it in with iTween. OnSelect and OnUnSelect tween the scale between 1 and 1.1
 * over 0.3 seconds, and they add or remove this GameObject in the VR play-mode state's
 * mFocusObjects. That state is fetched from the state machine the first time it is needed.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class VideoButton : ButtonControl
{
    private StateOfVrPlayMode state;
    public string videourl;
    public string thumb
    {
        get
        {
            return mThumb;
        }
        set
        {
            mThumb = value;
            // Black with alpha 0 hides the image until upateImage fades the new one in.
            GetComponent<RawImage>().color = new Color(0, 0, 0, 0);
        }
    }
    public string mThumb;

    public string videoid;
    public int mVideoIdIndex;
    private void Awak()
    {

    }

    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public void upateImage(Texture texture)
    {
        Texture oldTexture = gameObject.GetComponent<RawImage>().texture;
        if(oldTexture !=null){
            // The previous texture is destroyed, so the button owns every texture passed in, and a
            // texture still used elsewhere must not be handed over.
            Destroy(oldTexture);
        }
		gameObject.GetComponent<RawImage>().texture = texture;
        Hashtable hash = new Hashtable();
        hash.Add("time", 0.3f);
        hash.Add("from", 0f);
        hash.Add("to", 1f);
        hash.Add("easetype", iTween.EaseType.easeOutQuad);
        hash.Add("oncomplete", gameObject.name);
        // Each tween value from 0 to 1 is sent to ChangeColorTo on this GameObject.
        hash.Add("onupdate", "ChangeColorTo");
        hash.Add("oncompletetarget", gameObject);
        iTween.ValueTo(gameObject, hash);
    }

    public void ChangeColorTo(float newValue)
    {
        // All four channels get the same value, so 0.5 gives a half-transparent gray tint and 1
        // shows the texture unchanged.
        gameObject.GetComponent<RawImage>().color =  new Color(newValue, newValue, newValue, newValue);
    }

    public override void OnSelect()
    {
		Hashtable ht = new Hashtable ();
		ht.Add ("scale", new Vector3 (1.1f, 1.1f, 1.1f));
		ht.Add ("time", 0.3f);
		ht.Add ("easetype", iTween.EaseType.easeOutQuad);
		ht.Add ("oncomplete", gameObject.name);
		ht.Add ("oncompletetarget", gameObject);
		// Resetting to 1 first makes the grow always start from normal size, even if a tween was
		// running.
		this.gameObject.transform.localScale = new Vector3(1f, 1f, 1f);
		iTween.ScaleTo (this.gameObject, ht);
		if (state == null) {
			state = (StateOfVrPlayMode)FrameworkManager.Instance.mStateMachine.getState (StateMachine.StateName.VRPLAY_MODE);
		}
		// The check keeps at most one entry per button in mFocusObjects.
		if (!state.mFocusObjects.Contains (gameObject)) {
			this.state.mFocusObjects.Add (this.gameObject);
		}
    }

    public override void OnUnSelect()
    {
		Hashtable ht = new Hashtable ();
		ht.Add ("scale", new Vector3 (1f, 1f, 1f));
		ht.Add ("time", 0.3f);
		ht.Add ("easetype", iTween.EaseType.easeOutQuad);
		ht.Add ("oncomplete", gameObject.name);
		ht.Add ("oncompletetarget", gameObject);
		this.gameObject.transform.localScale = new Vector3(1.1f, 1.1f, 1.1f);
		iTween.ScaleTo (this.gameObject, ht);
		if (state == null) {
			state = (StateOfVrPlayMode)FrameworkManager.Instance.mStateMachine.getState (StateMachine.StateName.VRPLAY_MODE);
		}
			state.mFocusObjects.Remove (this.gameObject);
    }
}
