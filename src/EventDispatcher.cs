/*
 * Records an edited video offline, one frame at a time. MakeRecordVideo starts one of the record
 * coroutines on FrameworkManager, choosing it from the state that preceded play mode. Each
 * coroutine first asks playback to stop and waits until the record data reports ready. While
 * Time.timeScale is held at 0 it replays key-frame properties at their frames, reads each rendered
 * image into a Texture2D and sends the bytes and the frame number to XcodeToUnity. Afterwards it
 * exports, releases native buffers and puts back time scale, cameras and state. CancelVideo and
 * stopVideo stop the loops through the shared mIsCancel and mIsMakeVideo flags.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityStandardAssets.ImageEffects;
using System.Collections.Generic;

public class EventDispatcher : MonoBehaviour{
	/// <summary>
	/// Cleared when MakeRecordVideo starts a recording and set by CancelVideo and stopVideo; of the
	/// loops, only the VR loop reads it.
	/// </summary>
	public bool mIsCancel = false;
	public int mCurrent = 0;
	/// <summary>
	/// MakeRecordVideo sets this to 300 for VR, or to the rounded current record frame for merge
	/// mode (299.6 + 0.5 = 300.1, truncated to 300).
	/// </summary>
	public int mMaxCount = 360;
	public bool isApplicationFocus = true;
	public int sourceFrameRate = 0;
	public float sourceScale = 0;
	public float distance = 0;
	private string pos;
	/// <summary>
	/// Emptied by stopVideo; nothing in this class adds to it.
	/// </summary>
	private List<AnimationControl> mAnimationControls = new List<AnimationControl> ();
	/// <summary>
	/// Merge-mode recording, started by MakeRecordVideo. The current frame rate is saved so it can
	/// be put back once the recording is handed on or abandoned.
	/// </summary>
	public IEnumerator waitForAndroidRecordVideoState() {
		XcodeToUnity.OnSetVideoVolume (0);
		int frameRate = Application.targetFrameRate;
		Application.targetFrameRate = -1;
		XcodeToUnity.mergeMediaInfo ();
		Texture2D texture2d = (Texture2D)FrameworkManager.Instance.mResourceManager.GetValue (ResourceManager.DRAW_TEXTURE);
		// The native recorder is sized to DRAW_TEXTURE, which the capture callback reads into, so
		// the byte count sent per frame matches what was declared here.
		initAndroidRecord (texture2d.width, texture2d.height, FrameworkManager.Instance.mVideoFramework.mRecordDataList.GetTotalFrames());
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		// mIsLeavePlay asks playback to stop, and the loop then polls mIsPlay once per frame until
		// it clears.
		FrameworkManager.Instance.mVideoFramework.mIsLeavePlay = true;
		while(FrameworkManager.Instance.mVideoFramework.mIsPlay)
		{
			yield return new WaitForEndOfFrame();
		}
		yield return new WaitForEndOfFrame();
		FrameworkManager.Instance.mStateMachine.ChangeState(StateMachine.StateName.NONE);
		// This can wait for any number of frames: it needs playback stopped and checkVideoReady
		// true in the same frame.
		while(FrameworkManager.Instance.mVideoFramework.mIsPlay || !FrameworkManager.Instance.mVideoFramework.mRecordDataList.checkVideoReady())
		{
			yield return new WaitForEndOfFrame();
		}
		// Runs the first property of record entry 0 before counting starts; indexing mPropertys[0]
		// throws if that entry has no properties.
		FrameworkManager.Instance.mVideoFramework.mRecordDataList.GetByIndex (0).mPropertys [0].Execute ();
		yield return new WaitForEndOfFrame();
		VideoFramework videoFrameWork = FrameworkManager.Instance.mVideoFramework;
		videoFrameWork.mCurrentFrame = 0;
		videoFrameWork.mIsPlay = false;
		yield return new WaitForEndOfFrame();
		bool isExecuteCmd = true;
		// With time frozen, time-driven motion does not advance between captures, so the scene
		// changes only through the key-frame properties run below.
		Time.timeScale = 0;
		videoFrameWork.mIsFramePause = false;
		Camera mainCamera = Camera.main;
		mainCamera.enabled = true;
		// Adds the SecondCamera layer to the main camera's mask so that layer is drawn as well.
		mainCamera.cullingMask |= 1 << LayerMask.NameToLayer ("SecondCamera");
		yield return new WaitForEndOfFrame();
		videoFrameWork.generaltKeyFrameProperty();
		int endFrame = FrameworkManager.Instance.mVideoFramework.mRecordDataList.mTotalFrame;
		int frame = 0;
		int nIndex = 0;
		FrameworkManager.Instance.mSceneManager.mSecondCamera.enabled = true;
		yield return new WaitForEndOfFrame();
		bool frameAdd = true;
		RenderTexture rt = RenderTexture.active;
		RenderTexture rendertTexture = (RenderTexture)FrameworkManager.Instance.mResourceManager.GetValue (ResourceManager.DRAW_RENDERTEXTURE);
		// Because DRAW_RENDERTEXTURE is now active, ReadPixels in the capture callback reads from
		// it.
		RenderTexture.active = rendertTexture;
		Camera drawCamera = (Camera)FrameworkManager.Instance.mResourceManager.GetValue (ResourceManager.DRAW_CAMERA);
		drawCamera.enabled = true;
		// The Antialiasing component's mCallBack acts as the per-frame capture hook; if the draw
		// camera lacks one, effect is null and assigning at the callback throws.
		Antialiasing effect = drawCamera.GetComponent<Antialiasing> ();
		// Runs until mIsMakeVideo is cleared or frame passes endFrame. With mIndexFrames = [0,
		// 30], the properties of key frame 0 run and nIndex moves to 1. Frames are then captured
		// until frame reaches 30, where key frame 30 runs.
		while(FrameworkManager.Instance.mVideoFramework.mIsMakeVideo) {
			// The Count check keeps nIndex from reading past the last key frame.
			if (nIndex < videoFrameWork.mIndexFrames.Count && videoFrameWork.mIndexFrames[nIndex] == frame) {
				XcodeToUnity.OnPauseVideoBackGround(true);
				if(isExecuteCmd){
					// mKeyFrames must hold an entry for each frame listed in mIndexFrames.
					List<FrameDataProperty> propertes = videoFrameWork.mKeyFrames [frame];
					int ni = 0;
					int nsize = propertes.Count;
					while (ni < nsize) {
						propertes [ni].Execute ();
						ni++;
					}
					yield return new WaitForEndOfFrame ();
				}
				// While mIsFramePause stays set, isExecuteCmd is false, so the key frame's
				// properties are not run again and no image is captured. When the pause clears,
				// nIndex moves on.
				if (videoFrameWork.mIsFramePause) {
					isExecuteCmd = false;
					yield return new WaitForEndOfFrame ();
				} else {
					Time.timeScale = 0;
					nIndex ++;
					isExecuteCmd = true;
				}
			}
			Log.E ("video FrameWork = " + videoFrameWork.mIsFramePause + ":" + isExecuteCmd);
			if (!videoFrameWork.mIsFramePause && isExecuteCmd) {
				// Stickers advance one frame ahead of the capture callback, which then syncs them
				// to the new frame count.
				FrameworkManager.Instance.mStickerFramework.addFrame(1);
				// The callback clears itself after one capture. frame therefore grows only when
				// the effect actually rendered, not on every loop pass.
				effect.mCallBack = delegate(RenderTexture a) {
					texture2d.ReadPixels (new Rect (0, 0, texture2d.width, texture2d.height), 0, 0);
					texture2d.Apply ();
					byte[] b = Utility.Color32ArrayToByteArray (texture2d.GetPixels32 ());
					// frame is raised before addFramePoint and addFrame, so the first captured
					// image is reported as frame 1.
					frame++;
					XcodeToUnity.addFramePoint(b, texture2d.width, texture2d.height);
					FrameworkManager.Instance.mStickerFramework.updateByFrame(frame);
					FrameworkManager.Instance.mVideoFramework.mTextProperty.updateByFrame(frame);
					XcodeToUnity.addFrame(frame);
					effect.mCallBack = null;
				};
				yield return new WaitForEndOfFrame ();
			}
			// With endFrame 300, the break comes once frame reaches 301.
			if(frame > endFrame)
			{
				break;
			}
		}
		// Only after passing endFrame does the coroutine wait for the native movie to finish and
		// then export.
		if (frame > endFrame) {
			while(!XcodeToUnity.checkMovieFinish())
			{
				yield return new WaitForEndOfFrame();
			}
			FrameworkManager.Instance.mVideoFramework.mRecordDataList.ExportMovie ();
		}
		XcodeToUnity.stopRecordVideo ();
		stopVideo ();
		// If the loop ended with frame exactly at endFrame, which can happen only by mIsMakeVideo
		// being cleared, the export runs after recording stops.
		if (frame == endFrame) {
			FrameworkManager.Instance.mVideoFramework.mRecordDataList.ExportMovie ();
		}
		yield return new WaitForEndOfFrame();
		// release alloc memory	
		XcodeToUnity.releaseAllocMemory();
		// Native frame buffers and cached frame bytes are freed before control goes back to the
		// normal scene.
		Utility.clearFrameBytes();
		FrameworkManager.Instance.mVideoFramework.mIsMakeVideo = false;
		Time.timeScale = 1;
		FrameworkManager.Instance.mVideoFramework.mTextProperty.ShowCaption (false);
		FrameworkManager.Instance.mVideoFramework.LoadDefaultScene();
		// vbginfo is read before the state change and captured by the finish callback below.
		String vbginfo = FrameworkManager.Instance.mVideoFramework.mRecordDataList.getVbgInfo ();
		// On completion, stopVideoRecord and the frame-rate restore are deferred to UIMERGE_MODE's
		// finish callback. Otherwise native recording stops now and play mode resumes.
		if(frame >= endFrame)
		{
			StateOfMergeMode uimerge = (StateOfMergeMode)FrameworkManager.Instance.mStateMachine.getState(StateMachine.StateName.UIMERGE_MODE);
			uimerge.mFinsihCallBack = delegate(State state)
			{
				XcodeToUnity.stopVideoRecord(vbginfo);
				Application.targetFrameRate = frameRate;
			};
			FrameworkManager.Instance.mStateMachine.ChangeState(StateMachine.StateName.UIMERGE_MODE);
		}else{
			XcodeToUnity.stopVideoRecord(vbginfo);
			FrameworkManager.Instance.mStateMachine.ChangeState (StateMachine.StateName.PLAY_VIDEO);
			Application.targetFrameRate = frameRate;
		}
	}
	/// <summary>
	/// Records through a RecordCamera post-render hook with only the second camera enabled. The
	/// background controller is unpaused for exactly one captured frame at a time.
	/// </summary>
	public IEnumerator waitForRecordVideoState()
	{
		XcodeToUnity.OnSetVideoVolume (0);
		yield return new WaitForEndOfFrame();
		FrameworkManager.Instance.mStateMachine.ChangeState(StateMachine.StateName.NONE);
		while(FrameworkManager.Instance.mVideoFramework.mIsPlay || !FrameworkManager.Instance.mVideoFramework.mRecordDataList.checkVideoReady())
		{
			yield return new WaitForEndOfFrame();
		}
		FrameworkManager.Instance.mVideoFramework.mRecordDataList.GetByIndex (0).mPropertys[0].Execute ();
		yield return new WaitForEndOfFrame();
		showLogo ();
		VideoFramework videoFrameWork = FrameworkManager.Instance.mVideoFramework;
		videoFrameWork.mCurrentFrame = 0;
		videoFrameWork.mIsPlay = false;
		yield return new WaitForEndOfFrame();
		bool isExecuteCmd = true;
		Time.timeScale = 0;
		videoFrameWork.mIsFramePause = false;
		yield return new WaitForEndOfFrame();
		videoFrameWork.generaltKeyFrameProperty();
		int endFrame = FrameworkManager.Instance.mVideoFramework.mRecordDataList.mTotalFrame;
		int frame = 0;
		int nIndex = 0;
		Log.E ("ip6plus second textureid = " + FrameworkManager.Instance.mSceneManager.mSecondCamera.targetTexture.GetNativeTextureID ());
		FrameworkManager.Instance.mSceneManager.mSecondCamera.enabled = true;
		FrameworkManager.Instance.mSceneManager.mMainCamera.enabled = false;
		FrameworkManager.Instance.mVideoFramework.FrameResume ();
		// rt is the previously active render texture, put back after the loop.
		RenderTexture rt = RenderTexture.active;
		Texture2D texture2d = (Texture2D)FrameworkManager.Instance.mResourceManager.GetValue (ResourceManager.DRAW_TEXTURE);
		RenderTexture.active = (RenderTexture)FrameworkManager.Instance.mResourceManager.GetValue (ResourceManager.DRAW_RENDERTEXTURE);
		Camera drawCamera = (Camera)FrameworkManager.Instance.mResourceManager.GetValue (ResourceManager.DRAW_CAMERA);
		RecordCamera recod = drawCamera.GetComponent<RecordCamera>();
		while(FrameworkManager.Instance.mVideoFramework.mIsMakeVideo) {
			if (nIndex < videoFrameWork.mIndexFrames.Count && videoFrameWork.mIndexFrames[nIndex] == frame) {
				if(isExecuteCmd){
					List<FrameDataProperty> propertes = videoFrameWork.mKeyFrames [frame];
					int ni = 0;
					int nsize = propertes.Count;
					while (ni < nsize) {
						propertes [ni].Execute ();
						ni++;
					}
					yield return new WaitForEndOfFrame ();
				}
				if (videoFrameWork.mIsFramePause) {
					isExecuteCmd = false;
					yield return new WaitForEndOfFrame ();
				} else {
					Time.timeScale = 0;
					nIndex ++;
					isExecuteCmd = true;
				}
			}

			if (!videoFrameWork.mIsFramePause && isExecuteCmd) {
				// The background is unpaused only around the captured frame and paused again after
				// the yield, so it advances in step with the output frames.
				if(FrameworkManager.Instance.mSceneManager.mVbgControl != null)
				{
					FrameworkManager.Instance.mSceneManager.mVbgControl.isPause = false;
				}
				FrameworkManager.Instance.mStickerFramework.addFrame(1);
				recod.mOnAfterRender = delegate(RecordCamera recordCamera) {
					texture2d.ReadPixels (new Rect (0, 0, texture2d.width, texture2d.height), 0, 0);
					texture2d.Apply ();
					byte[] b =  Utility.Color32ArrayToByteArray(texture2d.GetPixels32 ());
					XcodeToUnity.addFramePoint(b, texture2d.width, texture2d.height);
					// Here addFrame gets the count before the increment, so the first image is
					// reported as frame 0.
					XcodeToUnity.addFrame(frame);
					frame++;
					FrameworkManager.Instance.mStickerFramework.updateByFrame(frame);
					recod.mOnAfterRender = null;
				}; 
				// Text is updated with the current count before the callback raises it.
				FrameworkManager.Instance.mVideoFramework.mTextProperty.updateByFrame(frame);
				yield return new WaitForEndOfFrame();
				if(FrameworkManager.Instance.mSceneManager.mVbgControl != null)
				{
					FrameworkManager.Instance.mSceneManager.mVbgControl.isPause = true;
				}
			}
			// frame rises by one per capture, so with endFrame 300 the export runs after images 0
			// to 299 and the loop ends.
			if(frame == endFrame)
			{
				FrameworkManager.Instance.mVideoFramework.mRecordDataList.ExportMovie();
				break;
			}
		}
		yield return new WaitForEndOfFrame();
		// Main camera and active render texture are put back before the native recording is
		// stopped.
		FrameworkManager.Instance.mSceneManager.mMainCamera.enabled = true;
		RenderTexture.active = rt;
		FrameworkManager.Instance.mVideoFramework.mIsMakeVideo = false;
		Time.timeScale = 1;
		FrameworkManager.Instance.mVideoFramework.mTextProperty.ShowCaption(false);
		stopVideo ();
		stopAndroidVideo();
		string vbginfo = FrameworkManager.Instance.mVideoFramework.mRecordDataList.getVbgInfo ();
		// On completion native recording stops. Otherwise play mode resumes with the background
		// unpaused.
		if(frame >= endFrame)
		{
			XcodeToUnity.stopVideoRecord(vbginfo);
		}else{
			FrameworkManager.Instance.mStateMachine.ChangeState (StateMachine.StateName.PLAY_VIDEO);
			if(FrameworkManager.Instance.mSceneManager.mVbgControl != null)
			{
				FrameworkManager.Instance.mSceneManager.mVbgControl.isPause = false;
			}
		}
	}
	/// <summary>
	/// The current state must be a StateOfPlayVideo or the cast throws. The coroutine is picked
	/// from the state before it; for any other previous state, none is started.
	/// </summary>
	public void MakeRecordVideo () {
		mIsCancel = false;
		Application.targetFrameRate = -1;
		FrameworkManager.Instance.mVideoFramework.mIsMakeVideo = true;
		StateOfPlayVideo current = (StateOfPlayVideo)FrameworkManager.Instance.mStateMachine.CurrentState;
		if(current.mPrevStateName.Equals(StateMachine.StateName.VR_EDITOR_MODE))
		{
			mMaxCount = 300;
			// The coroutine runs on FrameworkManager, so it is not stopped by disabling this
			// component.
			FrameworkManager.Instance.StartCoroutine(waitForRecordVRVideoState());
		}else if(current.mPrevStateName.Equals(StateMachine.StateName.UIMERGE_MODE))
		{
			mMaxCount = (int)(FrameworkManager.Instance.mVideoFramework.getCurrentRecoFrame() +0.5f);
			FrameworkManager.Instance.StartCoroutine(waitForAndroidRecordVideoState());
		}
	}
	/// <summary>
	/// Order matters here. The native recorder is started with the total frame count and the second
	/// camera's native texture ID, then reset, then given the output path, size, sound file, frame
	/// count and VR flag. mSecondCamera.targetTexture must not be null.
	/// </summary>
	public void initAndroidRecord (int width,int height,int totalFrame)
	{
		XcodeToUnity.mergeMediaInfo();
		XcodeToUnity.startVideoRecord (totalFrame, FrameworkManager.Instance.mSceneManager.mSecondCamera.targetTexture.GetNativeTextureID ());
		showLogo ();
		XcodeToUnity.videoReset ();
		XcodeToUnity.OnSetRecoredVideoInfo (FrameworkManager.Instance.mVideoFramework.mRecordDataList.current_VideoPath, width, height, FrameworkManager.Instance.mVideoFramework.mRecordDataList.CatchSoundFile, totalFrame, FrameworkManager.Instance.mVideoFramework.mIsVr);
	}
	/// <summary>
	/// VR recording. An SICamera prefab is attached at the VRMAIN object's origin, head tracking is
	/// removed and the VR scene is turned to a fixed yaw. Each frame the composer's texture is sent
	/// until totalframe frames are done or mIsCancel is set.
	/// </summary>
	private IEnumerator waitForRecordVRVideoState()
	{
		int framerate = Application.targetFrameRate;
		Log.E ("waitForRecordVRVideoState");
		GameObject MainCamera =(GameObject)FrameworkManager.Instance.mResourceManager.GetValue(ResourceManager.VRMAIN);
		UnityEngine.Object cameraPrefab = Resources.Load ("Prefabs/SICamera");
		GameObject recordCamera = (GameObject)Instantiate(cameraPrefab);
		recordCamera.transform.parent = MainCamera.transform;
		recordCamera.transform.localPosition = Vector3.zero;
		StateOfVrEditor vrEditor = (StateOfVrEditor)FrameworkManager.Instance.mStateMachine.getState (StateMachine.StateName.VR_EDITOR_MODE);
		bool isAddHeadEvent = vrEditor.isAddHeadEvent ();
		vrEditor.removeHeadEvent ();
		// The scene's angles are kept here so they can be put back after recording.
		Vector3 keep = vrEditor.vrScene.transform.localEulerAngles;
		vrEditor.vrScene.transform.localEulerAngles = new Vector3 (0, 90, 0);
		recordCamera.transform.localEulerAngles = Vector3.zero;
		FrameworkManager.Instance.mVideoFramework.lockVrSceneAngle (true);
		SICameraComposer cameraComposer = recordCamera.GetComponent<SICameraComposer>();
		if(FrameworkManager.Instance.mVideoFramework.mModel == VR_BGMODEL.VR_CYLINDER)
		{
			// The cylinder background model gets the composer turned to yaw 270; other models use
			// zero.
			cameraComposer.transform.localEulerAngles = new Vector3(0,270,0);
		}else{
			cameraComposer.transform.localEulerAngles = Vector3.zero;
		}
		int totalframe = FrameworkManager.Instance.mVideoFramework.mRecordDataList.GetTotalFrames();
		initAndroidRecord (cameraComposer.screenTexture.width,cameraComposer.screenTexture.height,totalframe);
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		FrameworkManager.Instance.mVideoFramework.mIsLeavePlay = true;
		while(FrameworkManager.Instance.mVideoFramework.mIsPlay)
		{
			yield return new WaitForEndOfFrame();
		}
		int frame = 0;
		FrameworkManager.Instance.mSceneManager.Show(false);
		FrameworkManager.Instance.mStateMachine.ChangeState(StateMachine.StateName.NONE);
		FrameworkManager.Instance.UnloadUnusedAssets ();
		while(FrameworkManager.Instance.mVideoFramework.mIsPlay || !FrameworkManager.Instance.mVideoFramework.mRecordDataList.checkVideoReady())
		{
			yield return new WaitForEndOfFrame();
		}
		FrameworkManager.Instance.mVideoFramework.lockVrSceneAngle (true);
		FrameworkManager.Instance.mVideoFramework.mRecordDataList.GetByIndex (0).mPropertys [0].Execute ();
		VideoFramework videoFrameWork = FrameworkManager.Instance.mVideoFramework;
		videoFrameWork.mCurrentFrame = 0;
		videoFrameWork.mIsPlay = false;
		yield return new WaitForEndOfFrame();
		bool isExecuteCmd = true;
		Time.timeScale = 0;
		videoFrameWork.mIsFramePause = false;
		yield return new WaitForEndOfFrame();
		videoFrameWork.generaltKeyFrameProperty();
		int endFrame = totalframe;
		int nIndex = 0;
		if(FrameworkManager.Instance.mSceneManager.mSecondCamera != null)
		{
			FrameworkManager.Instance.mSceneManager.mSecondCamera.enabled = false;
		}
		if(FrameworkManager.Instance.mSceneManager.mMainCamera != null)
		{
			FrameworkManager.Instance.mSceneManager.mMainCamera.enabled = false;
		}
		FrameworkManager.Instance.mVideoFramework.FrameResume ();
		StickerManager stickerManager = FrameworkManager.Instance.mStickerFramework;
		// With totalframe 300 and no cancel, the loop makes 300 captures and frame ends equal to
		// endFrame.
		while (totalframe != 0 && !mIsCancel) {
			// Waiting for the end of the frame first means getTexture returns the image rendered
			// in this frame.
			yield return new WaitForEndOfFrame();
			totalframe--;
			frame++;
			XcodeToUnity.addFrame(frame);
			XcodeToUnity.addFramePoint(cameraComposer.getTexture(),cameraComposer.screenTexture.width,cameraComposer.screenTexture.height);
			stickerManager.addFrame(1);
			FrameworkManager.Instance.mStickerFramework.updateByFrame(frame);
			FrameworkManager.Instance.mVideoFramework.mTextProperty.updateByFrame(frame);
		}
		Log.E ("record end");
		Destroy (recordCamera);
		recordCamera.SetActive (false);
		yield return new WaitForEndOfFrame();
		if(frame >endFrame)
		{
			while(!XcodeToUnity.checkMovieFinish())
			{
				yield return new WaitForEndOfFrame();
			}
			FrameworkManager.Instance.mVideoFramework.mRecordDataList.ExportMovie ();
		}
		XcodeToUnity.releaseAllocMemory();
		Utility.clearFrameBytes();
		XcodeToUnity.stopRecordVideo ();
		stopVideo ();
		FrameworkManager.Instance.mVideoFramework.lockVrSceneAngle (false);
		// A full run ends with frame equal to endFrame, so the export runs here. A cancelled run
		// skips the export, returns to play mode and restores the frame rate.
		if (frame >= endFrame) {
			FrameworkManager.Instance.mVideoFramework.mRecordDataList.ExportMovie ();
		}
		String vbginfo = FrameworkManager.Instance.mVideoFramework.mRecordDataList.getVbgInfo ();
		XcodeToUnity.stopVideoRecord(vbginfo);
		yield return new WaitForEndOfFrame();
		FrameworkManager.Instance.mVideoFramework.mIsMakeVideo = false;
		Time.timeScale = 1;
		// Puts back the scene angles saved before recording.
		vrEditor.vrScene.transform.localEulerAngles = keep;
		if(frame >= endFrame)
		{
			
		}else{
			FrameworkManager.Instance.mStateMachine.ChangeState (StateMachine.StateName.PLAY_VIDEO);
			Application.targetFrameRate = framerate;
		}
	}
	/// <summary>
	/// Setting mIsCancel ends the VR loop. The Camera on this GameObject loses its target texture,
	/// so a Camera component must be present or this throws.
	/// </summary>
	private void stopVideo()
	{
		mIsCancel = true;
		Time.timeScale = 1;
		RenderTexture.active = null;
		GetComponent<Camera> ().targetTexture = null;
		FrameworkManager.Instance.mVideoFramework.mIsFramePause = false;
		mAnimationControls.Clear ();
		FrameworkManager.Instance.UnloadUnusedAssets ();
	}
	/// <summary>
	/// The loops notice the flags only when their next pass starts, after the current yield.
	/// </summary>
	public void CancelVideo () {
		mIsCancel = true;
		FrameworkManager.Instance.mVideoFramework.mIsMakeVideo = false;
	}
	public void OnRotation( float angle)
	{
	}
	void Update () {
		
	}

	void Start () {
	
	}
	public static void resetTextureFormat(int textureId, int width, int height)
	{
	}
	public static void readTexture(int textureId, int width, int height)
	{
	}
	public static void stopAndroidVideo()
	{
	}
	public static void getGlData()
	{
	}
	public void showLogo()
	{
	}
	/// <summary>
	/// Pause and resume are forwarded to the current state, when there is one.
	/// </summary>
	private void OnApplicationPause(bool bPause)
	{
		Log.E ("application pause = "+bPause);
		if (bPause) {
			if(FrameworkManager.Instance.mStateMachine.CurrentState != null)
			{
				FrameworkManager.Instance.mStateMachine.CurrentState.OnPause();
			}
		}
		else
		{	
			if(FrameworkManager.Instance.mStateMachine.CurrentState != null)
			{
				FrameworkManager.Instance.mStateMachine.CurrentState.OnResume();
			}
		}
	}
	void OnApplicationFocus(bool bfocus)
	{
		Log.E ("application focus = " + bfocus);
		// Background video is paused while focus is lost and resumed when it comes back.
		XcodeToUnity.OnPauseVideoBackGround (!bfocus);
	}
}
