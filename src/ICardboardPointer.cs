/*
 * Declares the callbacks a gaze pointer receives: gaze enabled or disabled, gaze start, stay and
 * exit on a target object, and trigger start and end.
 */
using UnityEngine;

public interface ICardboardPointer
{

    void OnGazeEnabled();
    void OnGazeDisabled();


    void OnGazeStart(Camera camera, GameObject targetObject, Vector3 intersectionPosition);
    void OnGazeStay(Camera camera, GameObject targetObject, Vector3 intersectionPosition);
    void OnGazeExit(Camera camera, GameObject targetObject);


    void OnGazeTriggerStart(Camera camera);
    void OnGazeTriggerEnd(Camera camera);
}
