/*
 * While the left mouse button is held, turns this object about the main camera's up and right
 * axes, treating mouse delta times sensitivity as degrees.
 */
using UnityEngine;

public class RotateWithMouse : MonoBehaviour {
	
	Transform cameraTm;
	public bool down;
	public float sensitivityX = 2.0f;
	public float sensitivityY = 2.0f;

	void Start () {
		cameraTm = Camera.main.transform;
	
	}

	// Update is called once per frame
	void Update () {
		if(Input.GetMouseButtonDown(0))
		{
			down = true;
		}
		else if(Input.GetMouseButtonUp(0))
		{
			down = false;
		}
		if(	down)
		{	
			float mouseX = Input.GetAxis("Mouse X") * sensitivityX;
			float mouseY = Input.GetAxis("Mouse Y") * sensitivityY;
			
			// The sign is flipped and the value converted to radians: a mouse X of 1 at
			// sensitivity 2 gives -2 degrees, about -0.035 rad.
			transform.RotateAroundLocal(cameraTm.up, -Mathf.Deg2Rad * mouseX);
			transform.RotateAroundLocal(cameraTm.right, -Mathf.Deg2Rad * mouseY);
		}

	}
}
