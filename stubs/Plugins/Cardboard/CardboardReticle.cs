// Stand-in for the Cardboard SDK's CardboardReticle: the gaze pointer under the main camera; focusObject is the object it points at.
using UnityEngine;

public class CardboardReticle : MonoBehaviour
{
    /// <summary>The object under the reticle this frame, or null.</summary>
    public GameObject focusObject;

    void LateUpdate()
    {
        focusObject = GazeInputModule.GazeTarget(GetComponentInParent<Camera>());
    }
}
