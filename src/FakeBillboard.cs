/*
 * Each frame copies focusCamera's forward and up directions onto this object, keeping it parallel
 * to the view; it does nothing while unset.
 */
using UnityEngine;

[AddComponentMenu ("MELNOVIA/FakeBillboard")]
public class FakeBillboard : MonoBehaviour {
	public Camera focusCamera;
	
	void Update () {
		if(focusCamera != null)
		{
			this.transform.LookAt(this.transform.position + focusCamera.transform.rotation * Vector3.forward,
			                      focusCamera.transform.rotation * Vector3.up);
		}
	}
}
