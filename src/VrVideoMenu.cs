/*
 * Drives a world-space next/previous bar for video playback on a StateOfVrPlayMode. OnInit builds
 * and wires the bar, aims it and registers onUpdate. onUpdate re-aims the bar when head pitch
 * crosses 15 degrees and re-enables the buttons 500 ms after onDisable. updateButton hides the
 * arrows at the ends of the video list.
 */
using UnityEngine;

public class VrVideoMenu : UI
{
	private GameObject mVideoMenu;

	private ButtonControl mNextButton;

	private ButtonControl mPrevButton;

	private StateOfVrPlayMode mVrPlayState;

	private bool isReady;

	private long waitTime;

	private bool isSetAngle;

	public VrVideoMenu(StateOfVrPlayMode state)
		: base("VrVideoMenu")
	{
		mVrPlayState = state;
	}

	public override void OnInit(GameObject rootGameObject)
	{
		var original = Resources.Load("Prefabs/VideoMenu");
		mVideoMenu = (GameObject)Object.Instantiate(original);
		mVideoMenu.transform.parent = rootGameObject.transform;
		var transform = mVideoMenu.transform.GetChild(0);
		transform.GetComponent<Canvas>().worldCamera = mVrPlayState.mVrMainCamera;
		mNextButton = transform.FindChild("NEXT").GetComponent<ButtonControl>();
		mPrevButton = transform.FindChild("PREVIOUS").GetComponent<ButtonControl>();
		mPrevButton.mClickDelegate = OnPrevButtonClick;
		mNextButton.mClickDelegate = OnNextButtonClick;
		isReady = true;
		updateButton();
		resetMenuRotation();
		FrameworkManager.Instance.UnRegisterUpdate(onUpdate);
		FrameworkManager.Instance.RegisterUpdate(onUpdate);
	}

	private void resetMenuRotation()
	{
		var localEulerAngles = mVideoMenu.transform.localEulerAngles;
		mVideoMenu.transform.LookAt(mVideoMenu.transform.position + mVrPlayState.mVrMainCamera.transform.rotation * Vector3.forward, mVrPlayState.mVrMainCamera.transform.rotation * Vector3.up);
		var lookAtEuler = mVideoMenu.transform.localEulerAngles;
		// Keeps the camera's yaw but fixes the pitch at 70 degrees and the roll at 0.
		mVideoMenu.transform.localEulerAngles = new Vector3(70f, lookAtEuler.y, 0f);
	}

	private void onUpdate()
	{
		if (mVideoMenu.activeSelf)
		{
			var localEulerAngles = mVrPlayState.mVrHead.transform.localEulerAngles;
			// One re-aim per crossing: pitch above 15 after having been below 15 triggers it, and
			// dropping below 15 re-arms it; Unity reports x from 0 to 360, so looking slightly up,
			// near 360, also counts as above 15.
			if (localEulerAngles.x > 15f && isSetAngle)
			{
				isSetAngle = false;
				resetMenuRotation();
			}
			if (localEulerAngles.x < 15f)
			{
				isSetAngle = true;
			}
		}
		// Ends the lock started by onDisable, re-enabling both buttons once more than 500
		// TickCount milliseconds have passed.
		if (System.Environment.TickCount - waitTime > 500L && !mNextButton.enabled)
		{
			onEnable();
		}
	}

	public override bool Ready()
	{
		return isReady;
	}

	public void updateButton()
	{
		if (mVrPlayState.mCurrentVideoIdIndex == 0)
		{
			mPrevButton.gameObject.SetActive(false);
		}
		else
		{
			mPrevButton.gameObject.SetActive(true);
		}
		// Example: with 5 ids, index 4 hides next; an empty list hides it too, since 0 < -1 fails.
		if (mVrPlayState.mCurrentVideoIdIndex < mVrPlayState.mVrIdList.Count - 1)
		{
			mNextButton.gameObject.SetActive(true);
		}
		else
		{
			mNextButton.gameObject.SetActive(false);
		}
	}

	private void OnPrevButtonClick(ButtonControl control)
	{
		// Disabled buttons, as during the lock after onDisable, ignore clicks.
		if (mPrevButton.enabled)
		{
			Log.E("debug button = " + mVrPlayState.mIsVideoMenuOn);
			if (mVrPlayState.mIsMenuOn)
			{
				mVrPlayState.toggleMenu();
			}
			mVrPlayState.clearTexture();
			mVrPlayState.playPrev();
			updateButton();
		}
	}

	private void OnNextButtonClick(ButtonControl control)
	{
		if (mNextButton.enabled)
		{
			Log.E("debug button = " + mVrPlayState.mIsVideoMenuOn);
			if (mVrPlayState.mIsMenuOn)
			{
				mVrPlayState.toggleMenu();
			}
			mVrPlayState.clearTexture();
			mVrPlayState.playNext();
			updateButton();
		}
	}

	public override void Hide()
	{
		if (isReady)
		{
			updateButton();
			mVideoMenu.SetActive(false);
			FrameworkManager.Instance.UnRegisterUpdate(onUpdate);
		}
	}

	public override void Show()
	{
		if (isReady)
		{
			mVideoMenu.SetActive(true);
			FrameworkManager.Instance.UnRegisterUpdate(onUpdate);
			FrameworkManager.Instance.RegisterUpdate(onUpdate);
		}
	}

	public override void onEnable()
	{
		mPrevButton.enabled = true;
		mNextButton.enabled = true;
	}

	public override void onDisable()
	{
		// Records the start of the 500 ms lock that onUpdate ends.
		waitTime = System.Environment.TickCount;
		mPrevButton.enabled = false;
		mNextButton.enabled = false;
	}
}
