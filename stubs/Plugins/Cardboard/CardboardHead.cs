// Stand-in for the Cardboard SDK's CardboardHead: turns its object with the tracked head pose each frame and raises OnHeadUpdated.
using UnityEngine;

public class CardboardHead : MonoBehaviour
{
    public delegate void HeadUpdatedDelegate(GameObject head);

    /// <summary>Raised after the head has taken this frame's pose, with the head's object.</summary>
    public event HeadUpdatedDelegate OnHeadUpdated;

    /// <summary>The transform the head pose is relative to; none means the head's parent.</summary>
    public Transform target;

    void LateUpdate()
    {
        Quaternion rotation = Cardboard.SDK.HeadPose.Orientation;
        if (target == null)
        {
            transform.localRotation = rotation;
        }
        else
        {
            transform.rotation = target.rotation * rotation;
        }
        if (OnHeadUpdated != null)
        {
            OnHeadUpdated(gameObject);
        }
    }
}
