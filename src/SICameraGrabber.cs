/*
 * Gives each face camera its own render texture and passes it to the SICameraComposer on this
 * object or a parent. The texture's size comes from the object's name, the framework's background
 * model and its export quality. After each render of this camera it calls Take and then the
 * optional result callback. OnDestroy releases the texture and clears the callback.
 */
using UnityEngine;
using System;

[RequireComponent(typeof(Camera))]
public class SICameraGrabber : MonoBehaviour
{
	/// <summary>
	/// Created in Awake and destroyed in OnDestroy, while the composer holds a second reference to
	/// it.
	/// </summary>
	RenderTexture renderTexture;
    /// <summary>
    /// Invoked after every render of this camera and cleared on destroy.
    /// </summary>
    public Action result;
    float time;
    public float updateWait=1;
    /// <summary>
    /// This 1024x1024 default stays when no branch in Awake matches, for example when the name is
    /// not one of the five face names.
    /// </summary>
    int width = 1024;
    int height = 1024;

    void Awake()
    {
        // In cylinder mode the top and bottom cameras get 1x1 textures, because the composer does
        // not draw those faces in that mode.
        if (FrameworkManager.Instance.mVideoFramework.mModel == VR_BGMODEL.VR_CYLINDER)
        {
            if (gameObject.name == "1Cam_Top" || gameObject.name == "2Cam_Bottom")
            {
                width = 1;
                height = 1;
            }

            if (gameObject.name == "3Cam_Front" || gameObject.name == "5Cam_Left" || gameObject.name == "4Cam_Right")
            {
                // The side faces take the full export size. A value outside the five cases keeps
                // 1024x1024.
                switch (FrameworkManager.Instance.mVideoFramework.mVRExportTextureQuality)
                {
                    case VR_TEXTURE_EXPORT_QUALITY.VR_TEXTURE_1024_512:
                        width = 1024;
                        height = 512;
                        break;
                    case VR_TEXTURE_EXPORT_QUALITY.VR_TEXTURE_512:
                        width = 512;
                        height = 512;
                        break;
                    case VR_TEXTURE_EXPORT_QUALITY.VR_TEXTURE_1024_1024:
                        width = 1024;
                        height = 1024;
                        break;
                    case VR_TEXTURE_EXPORT_QUALITY.VR_TEXTURE_2048_1024:
                        width = 2048;
                        height = 1024;
                        break;
                    case VR_TEXTURE_EXPORT_QUALITY.VR_TEXTURE_2048:
                        width = 2048;
                        height = 2048;
                        break;
                    default:
                        break;

                }
            }
        }
        else
        {
            // The top and bottom faces are capped. 1024_512 and 512 map directly, and every other
            // quality gives 1024x1024. Example: VR_TEXTURE_2048 makes the top face 1024x1024 while
            // each side face gets 2048x2048.
            if (gameObject.name == "1Cam_Top" || gameObject.name == "2Cam_Bottom")
            {
                switch (FrameworkManager.Instance.mVideoFramework.mVRExportTextureQuality)
                {
                    case VR_TEXTURE_EXPORT_QUALITY.VR_TEXTURE_1024_512:
                        width = 1024;
                        height = 512;
                        break;
                    case VR_TEXTURE_EXPORT_QUALITY.VR_TEXTURE_512:
                        width = 512;
                        height = 512;
                        break;
                    default:
                        width = 1024;
                        height = 1024;
                        break;

                }
            }

            if (gameObject.name == "3Cam_Front" || gameObject.name == "4Cam_Right" || gameObject.name == "5Cam_Left")
            {
                switch (FrameworkManager.Instance.mVideoFramework.mVRExportTextureQuality)
                {
                    case VR_TEXTURE_EXPORT_QUALITY.VR_TEXTURE_1024_512:
                        width = 1024;
                        height = 512;
                        break;
                    case VR_TEXTURE_EXPORT_QUALITY.VR_TEXTURE_512:
                        width = 512;
                        height = 512;
                        break;
                    case VR_TEXTURE_EXPORT_QUALITY.VR_TEXTURE_1024_1024:
                        width = 1024;
                        height = 1024;
                        break;
                    case VR_TEXTURE_EXPORT_QUALITY.VR_TEXTURE_2048_1024:
                        width = 2048;
                        height = 1024;
                        break;
                    case VR_TEXTURE_EXPORT_QUALITY.VR_TEXTURE_2048:
                        width = 2048;
                        height = 2048;
                        break;
                }
            }
        }

        Log.E("create Texture:" + width + ":" + height + ":" + gameObject.name);

        // RGB565 stores 16-bit colour with no alpha, alongside a 24-bit depth buffer and 2x
        // multisampling.
        renderTexture = new RenderTexture(width, height, 24, RenderTextureFormat.RGB565);
        renderTexture.filterMode = FilterMode.Bilinear;
        renderTexture.antiAliasing = 2;
        renderTexture.wrapMode = TextureWrapMode.Clamp;
        GetComponent<Camera>().targetTexture = renderTexture;
        // The aspect is forced to 1, so the projection stays square even for sizes like 2048x1024,
        // whose image is then stretched horizontally.
        GetComponent<Camera>().aspect = 1;

        // GetComponentInParent checks this object first, then its ancestors. Each texture goes to
        // the composer field that matches the exact object name.
        SICameraComposer comp = gameObject.GetComponentInParent<SICameraComposer>();
        if (comp != null)
        {
            if (gameObject.name == "1Cam_Top")
                comp.texTop = renderTexture;

            if (gameObject.name == "2Cam_Bottom")
                comp.texBottom = renderTexture;

            if (gameObject.name == "3Cam_Front")
                comp.texFront = renderTexture;

            if (gameObject.name == "4Cam_Right")
                comp.texRight = renderTexture;

            if (gameObject.name == "5Cam_Left")
                comp.texLeft = renderTexture;
        }     
    }

    void Update()
    {
    }


    /// <summary>
    /// Take runs before the callback, so the callback sees whatever Take produced for this frame.
    /// </summary>
    void OnPostRender()
    {
        Take();
        if (result != null)
        {
            result();
        }
    }

    // resize the screenshot texture and render target
    // note: this triggers reallocation, copy... Screenshots take pretty long. Time shouldn't be wasted on resizing while manipulating stuff.	
    protected void Resize()
    {
        // Only the stored size changes; the render texture created in Awake keeps its original
        // size.
        width = Screen.width;
        height = Screen.height;
    }

    public void Take()
    {
    }


    void OnDestroy()
    {		
		// This releases the GPU texture created in Awake. Clearing result stops any callback from
		// outliving this component.
		Destroy(renderTexture);
		Log.E ("destory rendertexture!!!!");
        result = null;
	}
}
