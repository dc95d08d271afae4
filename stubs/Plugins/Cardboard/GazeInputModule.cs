// Stand-in for the Cardboard SDK's GazeInputModule: the event-system input module whose pointer is the gaze, a ray from the centre of the main camera along its view.
using UnityEngine;
using UnityEngine.EventSystems;

public class GazeInputModule : BaseInputModule
{
    /// <summary>The object under the gaze of the main camera, or null.</summary>
    public GameObject GetCurrentGameObject()
    {
        return GazeTarget(Camera.main);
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
