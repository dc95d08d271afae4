using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Touch receiver on a sticker's root object (Sticker adds it), fed per finger by
/// CheckRotationEvent.checkTouch1 in viewport positions. The touches are handed on to the current
/// state's handlers in screen positions, as checkTouch does, so the state focuses, moves, pinches
/// and clicks the sticker.
/// </summary>
public class TouchBehaviour : MonoBehaviour
{
	// Last screen position of each finger on this sticker; a finger's touch-up is sent there.
	private Dictionary<int, Vector3> mTouchPos = new Dictionary<int, Vector3>();

	// Finger distance of the last pinch frame; below zero until a pinch starts.
	private float mPreDistance = -1;

	public void OnTouchDown(int finger, Vector3 viewPos, GameObject hit)
	{
		Vector3 pos = Camera.main.ViewportToScreenPoint(viewPos);
		mTouchPos[finger] = pos;
		FrameworkManager.Instance.mStateMachine.CurrentState.OnEventTouchDown(pos);
	}

	public void OnTouchMove(int finger, Vector3 viewPos)
	{
		Vector3 pos = Camera.main.ViewportToScreenPoint(viewPos);
		mTouchPos[finger] = pos;
		// A drag is one finger only; two fingers are a pinch, reported by OnMultiTouch.
		if (mTouchPos.Count == 1)
			FrameworkManager.Instance.mStateMachine.CurrentState.OnEventTouchMov(pos);
	}

	public void OnTouchUp(int finger)
	{
		Vector3 pos;
		if (!mTouchPos.TryGetValue(finger, out pos))
			return;
		mTouchPos.Remove(finger);
		if (mTouchPos.Count < 2)
			mPreDistance = -1;
		FrameworkManager.Instance.mStateMachine.CurrentState.OnEventTouchUp(pos);
	}

	/// <summary>
	/// Reports the change of the finger distance since the last call; the first call of a pinch
	/// reports 0.
	/// </summary>
	public void OnMultiTouch(int finger1, Vector3 viewPos1, int finger2, Vector3 viewPos2)
	{
		Vector3 pos1 = Camera.main.ViewportToScreenPoint(viewPos1);
		Vector3 pos2 = Camera.main.ViewportToScreenPoint(viewPos2);
		float distance = Vector3.Distance(pos1, pos2);
		if (mPreDistance < 0)
			mPreDistance = distance;
		FrameworkManager.Instance.mStateMachine.CurrentState.OnEventMultiTouchMov(distance - mPreDistance, pos1, pos2);
		mPreDistance = distance;
	}
}
