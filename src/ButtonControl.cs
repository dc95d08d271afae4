/*
 * Shows selection state on a button by switching its RawImage texture between two assigned
 * textures, and passes clicks to an optional handler that receives this control. OnSelect and
 * OnUnSelect only change the image, and OnClick only calls the handler.
 */
using UnityEngine;
using UnityEngine.UI;

public class ButtonControl : MonoBehaviour {

    public Texture SelectTexture;
    public Texture Texture;

    void Awak() {
        gameObject.GetComponent<Renderer>().material.mainTexture = Texture;
    }

    // Use this for initialization
    void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    public delegate void onClickDelegate(ButtonControl control);
    /// <summary>
    /// Single optional handler; while it is null, OnClick does nothing.
    /// </summary>
    public onClickDelegate mClickDelegate = null;

    public virtual void OnSelect() {
        // If SelectTexture is null or no RawImage is attached, the current texture stays as it is.
        if (SelectTexture != null) {
            RawImage image = gameObject.GetComponent<RawImage>();
            if (image != null) {
                image.texture = SelectTexture;
            }
        }
        
    }

    public virtual void OnUnSelect() {
        if (Texture != null) {
            RawImage image = gameObject.GetComponent<RawImage>();
            if (image != null) {
                image.texture = Texture;
            }
        }
        
    }

    public virtual void OnClick() {
        if (mClickDelegate != null) {
            mClickDelegate(this);
        }
    }
}
