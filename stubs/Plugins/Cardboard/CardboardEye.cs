// Stand-in for the Cardboard SDK's CardboardEye: an eye camera that takes its view settings from the mono camera it sits under.
using UnityEngine;

public class CardboardEye : MonoBehaviour
{
    /// <summary>Copies the parent (mono) camera's field of view, clip planes and culling mask to this eye's camera.</summary>
    public void UpdateStereoValues()
    {
        Camera eye = GetComponent<Camera>();
        Camera mono = transform.parent != null ? transform.parent.GetComponent<Camera>() : null;
        if (eye == null || mono == null)
        {
            return;
        }
        eye.fieldOfView = mono.fieldOfView;
        eye.nearClipPlane = mono.nearClipPlane;
        eye.farClipPlane = mono.farClipPlane;
        eye.cullingMask = mono.cullingMask;
    }
}
