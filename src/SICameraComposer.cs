/*
 * Combines the images of several face cameras into one shared render target each frame and keeps a
 * CPU copy of the result. Awake creates the CPU texture and takes the render target from the
 * framework. The face textures are assigned from outside; SICameraGrabber fills them in its Awake.
 * OnPreRender discards the target, and OnPostRender draws one GL quad per face, with a layout that
 * depends on the background model. It then reads the target back into screenTexture, which
 * getTexture and the Space-key PNG save both use.
 */
using UnityEngine;
using System.IO;
using System.Linq;

public class SICameraComposer : MonoBehaviour {
	public RenderTexture texTop;
	public RenderTexture texBottom;
	public RenderTexture texFront;
    public RenderTexture texRight;
    public RenderTexture texLeft;
    RenderTexture renderTexture;
	public Texture2D screenTexture;
    public Texture2D screenTopTexture;
    public Texture2D screenFrontTexture;
    public Material fisheyeMat;
    public Material cylindricalMat;

	public bool enableWrite = false;
    // screen space
    public int width = ErrorHandle.mVrCaptureWidth;
    public int height = ErrorHandle.mVrCaptureHeight;

	// Use this for initialization
	void Start () {
	}

    // allocate RAM for textures, snapshot buffer... 
    void Awake() {
		// OnPostRender reads the render target into this texture starting at its origin, so the
		// texture is sized to the capture size.
		screenTexture = new Texture2D(ErrorHandle.mVrCaptureWidth, ErrorHandle.mVrCaptureHeight, TextureFormat.ARGB32, false);
		screenTexture.wrapMode = TextureWrapMode.Clamp;
		screenTexture.name = "screenTexture";

        // The framework owns this target, and this component only draws into it, which is why
        // Resize and OnDestroy do not destroy it.
        renderTexture = FrameworkManager.Instance.mVideoFramework.getVRRenderTarget;
	}
    

	// Update is called once per frame
	void Update () {
        // GetKey is true on every frame the key is held, so the toggle and the file write repeat
        // on each of those frames.
        if (Input.GetKey(KeyCode.Space))
        {
            enableWrite = !enableWrite;

            // This encodes the frame that the last OnPostRender composed.
            byte[] bytes = screenTexture.EncodeToPNG();
            System.IO.File.WriteAllBytes("/Users/sampleuser/pictemp/screenshot.png", bytes);
            Debug.Log("Saved \"screenshot.png\" to /Users/sampleuser/pictemp/screenshot.png");
        }
        

	}


    void OnPreRender()
    {
        // Colour and depth are discarded before the camera renders, because OnPostRender redraws
        // every face quad over the whole target.
        renderTexture.DiscardContents(true, true);
    }

    /// <summary>
    /// Temporarily makes buffer the active target, because ReadPixels reads from
    /// RenderTexture.active, then restores the previous target and returns PNG bytes. The
    /// destination texture must be at least as large as buffer.
    /// </summary>
    public byte[] readRenderTexture(RenderTexture buffer, Texture2D screenTexture)
    {
        RenderTexture bkActive = RenderTexture.active;
        RenderTexture.active = buffer;
        screenTexture.ReadPixels(new Rect(0, 0, buffer.width, buffer.height), 0, 0);
        screenTexture.Apply();
        byte[] bytes = screenTexture.EncodeToPNG();
        RenderTexture.active = bkActive;
        return bytes;
    }

	/// <summary>
	/// The previous active target is saved here and restored at the end, so rendering after this
	/// callback is not redirected into the composed target.
	/// </summary>
	void OnPostRender() {
        RenderTexture bkActive = RenderTexture.active;
        RenderTexture.active = renderTexture;

        // In cylinder mode only the front, left and right faces are drawn. SICameraGrabber gives
        // the top and bottom cameras a 1x1 texture in this mode.
        if (FrameworkManager.Instance.mVideoFramework.mModel == VR_BGMODEL.VR_CYLINDER)
        {
            DrawQuad(new Rect(0 , 0.001f, 0.67f, 2.0f), 0.1f, texFront, fisheyeMat, false, false);
            DrawQuad(new Rect(-0.666666f, 0.001f, 0.67f, 2.0f), 0.1f, texLeft, fisheyeMat, false, false);
            DrawQuad(new Rect(0.666666f, 0.001f, 0.6666f, 2.0f), 0.1f, texRight, fisheyeMat, false, false);
        }
        else
        {
            // The top and bottom faces use the cylindrical material at depth 0.05; top is flipped
            // in Y and bottom in X. The three side faces follow at depth 0.1.
            DrawQuad(new Rect(0f, 0.21775f, 1.0f, 0.57f), 0.05f, texTop, cylindricalMat, false, true);
            DrawQuad(new Rect(0f, -0.219f, 1.0f, 0.57f), 0.05f, texBottom, cylindricalMat, true, false);
            DrawQuad(new Rect(0, 0.001f, 0.3343883f, 0.6668f), 0.1f, texFront, fisheyeMat, false, false);
            DrawQuad(new Rect(-0.333333f, 0.001f, 0.3343883f, 0.6668f), 0.1f, texLeft, fisheyeMat, false, false);
            DrawQuad(new Rect(0.333333f, 0.001f, 0.3339f, 0.6668f), 0.1f, texRight, fisheyeMat, false, false);
        }
        

		// This read must happen while the composed target is still active; once bkActive is
		// restored, it would read the wrong texture.
		screenTexture.ReadPixels(new Rect(0, 0, RenderTexture.active.width, RenderTexture.active.height), 0, 0);
		screenTexture.Apply();

        RenderTexture.active = bkActive;
    }

    /// <summary>
    /// rect.x and rect.y give the quad's centre in GL.LoadOrtho space, not its corner. Example:
    /// Rect(0, 0.001, 0.67, 2.0) gives corners from x -0.335 to 0.335 and from y -0.999 to 1.001.
    /// The flip flags reach the shader as the ints 0 or 1. If mat is null, the quad draws with
    /// whatever pass is already set.
    /// </summary>
    void DrawQuad(Rect rect, float depth, RenderTexture texture, Material mat, bool flipX, bool flipY)
    {
        // Push/PopMatrix keep the LoadOrtho projection from leaking into later GL drawing.
        GL.PushMatrix();
        if (mat != null)
        {
            mat.SetTexture("_MainTex", texture);
            if (flipX)
                mat.SetInt("flipX", 1);
            else
                mat.SetInt("flipX", 0);
            if (flipY)
                mat.SetInt("flipY", 1);
            else
                mat.SetInt("flipY",0);
            mat.SetPass(0);
        }
        GL.LoadOrtho();
        GL.Begin(GL.QUADS);

        // The UV runs from (0,0) at the bottom-left corner to (1,1) at the top-right, so the whole
        // texture maps onto the quad.
        GL.TexCoord2(0, 0);
        GL.Vertex3(rect.x - rect.width / 2, rect.y - rect.height / 2, depth);

        GL.TexCoord2(0, 1);
        GL.Vertex3(rect.x - rect.width / 2, rect.y + rect.height / 2, depth);

        GL.TexCoord2(1, 1);
        GL.Vertex3(rect.x + rect.width / 2, rect.y + rect.height / 2, depth);

        GL.TexCoord2(1, 0);
        GL.Vertex3(rect.x + rect.width / 2, rect.y - rect.height / 2, depth);

        GL.End();
        GL.PopMatrix();
    }

	// Get the capturing texture from GPU
	public byte[] getTexture(){
        // Returns the CPU copy filled by the last OnPostRender; it holds no pixels until the first
        // composed frame.
        return Utility.Color32ArrayToByteArray(screenTexture.GetPixels32());
	}


	// resize the screenshot texture and render target
	// note: this triggers reallocation, copy... Screenshots take pretty long. Time shouldn't be wasted on resizing while manipulating stuff.	
	protected void Resize() {
		// The screen size replaces the capture size, so screenTexture and a new target follow the
		// window size.
		width = Screen.width;
		height = Screen.height;

		// resize screenshot texture
		if (screenTexture)
			screenTexture.Resize(width, height);
		else
			screenTexture = new Texture2D(width, height, TextureFormat.RGB24, false);

		// resize rendertexture
		if (renderTexture) {
			// An existing target allocated here is destroyed before replacement so the old GPU
			// memory is released; the framework's target is left to its owner.
			if (renderTexture != FrameworkManager.Instance.mVideoFramework.getVRRenderTarget)
				Destroy (renderTexture);
			// The replacement is created explicitly, but this branch does not assign it to the
			// camera's targetTexture.
			renderTexture = new RenderTexture (width, height, 24, RenderTextureFormat.ARGB32);
			renderTexture.name = "renderTexture";
			renderTexture.enableRandomWrite = true;
			renderTexture.Create ();
		} else {
			renderTexture = new RenderTexture (width, height, 24, RenderTextureFormat.ARGB32);
			// When no target exists, the new one becomes this camera's target, so the camera
			// renders straight into it.
			GetComponent<Camera> ().targetTexture = renderTexture;
		}


	}


	void OnDestroy()
	{
		// Only the texture allocated here is destroyed; the render target may belong to the
		// framework.
		Destroy(screenTexture);
	}
        
}
