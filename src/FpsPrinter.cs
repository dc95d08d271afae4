/*
 * Displays frames per second, recomputed whenever more than UPDATE_INTERVAL seconds of unscaled
 * real time have passed.
 */
using UnityEngine;

[AddComponentMenu ("MELNOVIA/FpsPrinter")]
public class FpsPrinter : MonoBehaviour {
	public const float UPDATE_INTERVAL = 0.5f;
	
	private int mFrameCount;
	private float mLastTime;
	
	private float mFps;
	
	void Start ()
	{
		this.mLastTime = Time.realtimeSinceStartup;
	}
	
	void Update ()
	{
		this.mFrameCount ++;
		
		float currTime = Time.realtimeSinceStartup;
		if (currTime > this.mLastTime + UPDATE_INTERVAL)
		{
			// For example, 31 frames over 0.52 s gives about 59.6.
			this.mFps = mFrameCount / (currTime - mLastTime);
			this.mLastTime = currTime;
			this.mFrameCount = 0;
		}
	}
	
	void OnGUI()
	{
		GUI.Label(new Rect(0, 150, 100, 40), "FPS: " + this.mFps);
	}
}
