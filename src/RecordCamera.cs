/*
 * Exposes the camera's pre-render and post-render events as assignable delegates, each called only
 * when set.
 */
using UnityEngine;

public class RecordCamera : MonoBehaviour {

	public delegate void OnRenderDelegate(RecordCamera camera);

	public OnRenderDelegate mOnAfterRender;
	public OnRenderDelegate mOnBeforeRender;
	void OnPreRender()
	{
		if (this.mOnBeforeRender != null)
		{
			this.mOnBeforeRender(this);
		}
	}
	void OnPostRender()
	{
		if (this.mOnAfterRender != null)
		{
			this.mOnAfterRender(this);
		}
	}
}
