// Stand-in for the Cardboard SDK's GazeInputModule: the event-system input module whose pointer is the gaze, a ray from the centre of the main camera along its view.
using UnityEngine;
using UnityEngine.EventSystems;

public class GazeInputModule : BaseInputModule
{
    GameObject mCurrent;

    /// <summary>The object under the gaze when the module last processed, or null.</summary>
    public GameObject GetCurrentGameObject()
    {
        return mCurrent;
    }

    // Each frame: the gaze leaves and enters objects, and a screen tap (the trigger) clicks the one
    // under it. The events go to the EventTrigger of the object or of its nearest parent.
    public override void Process()
    {
        GameObject target = GazeTarget(Camera.main);
        if (target != mCurrent)
        {
            EventTrigger left = Handler(mCurrent);
            mCurrent = target;
            if (left != null)
            {
                left.OnPointerExit();
            }
            EventTrigger entered = Handler(target);
            if (entered != null)
            {
                entered.OnPointerEnter();
            }
        }
        EventTrigger pressed = Handler(mCurrent);
        if (pressed != null && Input.GetMouseButtonDown(0))
        {
            pressed.OnPointerClick();
        }
    }

    // Leaving the module (disabled or switched off with its object) ends the gaze on its object.
    void OnDisable()
    {
        EventTrigger left = Handler(mCurrent);
        mCurrent = null;
        if (left != null)
        {
            left.OnPointerExit();
        }
    }

    static EventTrigger Handler(GameObject go)
    {
        return go != null ? go.GetComponentInParent<EventTrigger>() : null;
    }

    // The nearest collider on the camera's visible layers along its forward ray from its centre.
    internal static GameObject GazeTarget(Camera camera)
    {
        if (camera == null)
        {
            return null;
        }
        RaycastHit hit;
        Ray ray = new Ray(camera.transform.position, camera.transform.forward);
        if (Physics.Raycast(ray, out hit, camera.farClipPlane, camera.cullingMask))
        {
            return hit.collider.gameObject;
        }
        return null;
    }
}
