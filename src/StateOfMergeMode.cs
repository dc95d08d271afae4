/*
 * Runs the merge-mode state of a Unity scene. OnEnter starts the OnWaitForMergeVideoInit
 * coroutine, which waits for the second camera, the scene and the text to be ready. It then either
 * does a first-time setup or restores stickers, environment and filter animations and the
 * background-video position from the saved StateData, and it reports readiness to the native side
 * through XcodeToUnity. Touch positions are mapped through the main camera's portrait viewport
 * into the second camera's pixel space and raycast to pick a hit object. The move, pinch and
 * release handlers share that object through mHitObject, beginPos, isDown and mbMultiTouchDown.
 * OnExit stores the background-video state for the next entry, and onError clears isInInit so the
 * coroutine throws away the saved data and re-enters with a fresh StateData.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Diagnostics;

/// <summary>
/// Registers under UIMERGE_MODE through the base constructor. The same instance is used on every
/// entry, so fields such as isVBG, vbgFrame and the VBG frame range carry values from OnExit into
/// the next run of the init coroutine.
/// </summary>
public class StateOfMergeMode : State
{
	/// <summary>
	/// Assigned from mStickerFramework in OnEnter before the coroutine starts. It stays null until
	/// the first OnEnter, and the coroutine and quickExit dereference it.
	/// </summary>
	private StickerManager stickerManager;
	/// <summary>
	/// Returned by getWait; OnEnter resets it to false on each real entry.
	/// </summary>
	public bool isWait;
	/// <summary>
	/// Filled from the resource manager's mStateData only while it is null. Later passes keep the
	/// object it first received, and the coroutine reads every restore flag from it.
	/// </summary>
	public StateData mStateInfo;
	public bool mIsAction;
	/// <summary>
	/// Cached framework reference; OnEnter fills it if null, and the coroutine overwrites it with
	/// the same singleton member.
	/// </summary>
	private VideoFramework mVideoFramework;
	/// <summary>
	/// Copied from the scene manager in OnExit. When true, the next init seeks the background video
	/// back to the stored start and end frames.
	/// </summary>
	private bool isVBG;
	/// <summary>
	/// Updated in OnExit from the VBG control. Cleared during restore when no recorded data exists.
	/// </summary>
	public bool isVBGPause;
	/// <summary>
	/// Frame recorded by the VBG control at exit; OnExit seeks the control to it before leaving.
	/// </summary>
	public int vbgFrame;
	private int vbgStartFrame;
	/// <summary>
	/// Starts at -1 and keeps that value until OnExit copies an end time from the scene manager,
	/// which only happens when a VBG control exists.
	/// </summary>
	private int vbgEndFrame = -1;
	/// <summary>
	/// True from construction and cleared only at the end of a successful restore pass.
	/// </summary>
	public bool mInit;
	/// <summary>
	/// Set true on each touch down. OnMove clears it once a drag passes 5 units without a movable
	/// non-text object held. Touch up needs it true before reporting a click.
	/// </summary>
	public bool isEnableClick;
	/// <summary>
	/// True while the init coroutine is running. onError clears it, and each check of this flag
	/// then sends the coroutine to quickExit, which rebuilds the state data and enters again.
	/// </summary>
	public bool isInInit;
	/// <summary>
	/// Guards OnEnter so only one init coroutine runs at a time. The coroutine clears it when it
	/// finishes or restarts.
	/// </summary>
	public bool isOnEnter;
	/// <summary>
	/// Seed compared by filterTimer on every frame. A different value stops the running timer and
	/// keeps it from setting mFilterEnd.
	/// </summary>
	public int filterSeed;
	/// <summary>
	/// Result of the touch-down raycast. It is only refreshed when no hit object is held, and it is
	/// cleared on release and on long click.
	/// </summary>
	public bool mIsHit;
	public bool mIsLongClick;
	/// <summary>
	/// Long-click timer. OnTouchDown starts it with OnLongClick as the callback. It is stopped when
	/// the finger moves more than 13 units, on release, and on any multi-touch move.
	/// </summary>
	private AlarmTimer clickTime;
	/// <summary>
	/// Reset and started on each touch down and stopped on touch up.
	/// </summary>
	private Stopwatch swClick;//点击时间
	
	/// <summary>
	/// True between touch down and release; OnEventTouchMov only calls OnMove while it is set.
	/// </summary>
	public bool isDown;
	
	/// <summary>
	/// Touch-down point in second-camera screen pixels with z forced to 0. Every drag offset and
	/// click distance is measured from it, not from the previous move.
	/// </summary>
	public UnityEngine.Vector3 beginPos;
	public UnityEngine.Vector3 movPos;
	/// <summary>
	/// Object whose collider was hit at touch down. The raycast is skipped while it is non-null.
	/// Release, button clicks and long clicks set it back to null.
	/// </summary>
	public GameObject mHitObject;
	public float mHitDistance;
	/// <summary>
	/// Raycast result kept from touch down so that release can hand it to OnClick.
	/// </summary>
	private RaycastHit hit;
	public bool mbTouchDown;
	/// <summary>
	/// Set by multi-touch input; a release while it is true is not reported as a single click.
	/// </summary>
	public bool mbMultiTouchDown;
	private float textOldOffsetY;

	/// <summary>
	/// Reciprocal of the near-plane width. OnMove multiplies an x offset by it to get a 0..1 lerp
	/// factor; for example, a width of 4 gives a step of 0.25, so an offset of 2 maps to 0.5.
	/// </summary>
	private float lengthXStep;
	private float lengthYStep;

	/// <summary>
	/// Created lazily in OnTouchDown the first time a character is touched, then driven only by
	/// SendMessage calls. OnExit finds the button by name rather than through this field.
	/// </summary>
	private GameObject trash_button;

	public GameObject mFocusCharacterGameObject;
	/// <summary>
	/// Local position of the multi-character pivot captured at touch down. Each OnMove adds the
	/// whole offset since touch down to it, so the drag is absolute rather than cumulative.
	/// </summary>
	public Vector3 mMultiPlayPivtorMarkPos;
	public Vector3 mCharacterRotation;
	/// <summary>
	/// Position captured at touch down for a single-character sticker. Whether it is local or world
	/// space depends on the sticker's animation category, and OnMove builds the dragged position
	/// from it.
	/// </summary>
	public Vector3 mCharacterMarkPos;
	/// <summary>
	/// Second camera, refreshed on each OnTouchDown.
	/// </summary>
	public Camera mCamera;
	
	
	
	public StateOfMergeMode () : base(StateMachine.StateName.UIMERGE_MODE)
	{
		this.mInit = true;
		this.isEnableClick = true;
		// Both steps divide by near-plane lengths taken from ErrorHandle when the state is
		// constructed; later changes to those lengths are not picked up.
		this.lengthXStep = 1f / ErrorHandle.mNearPlanlengthX;
		this.lengthYStep = 1f / ErrorHandle.mNearPlanlengthY;
		this.swClick = new Stopwatch ();
		this.clickTime = new AlarmTimer ();
	}
	
	/// <summary>
	/// Looked up through the sticker framework on every access, so it reflects whichever
	/// environment character currently exists.
	/// </summary>
	private Character mEnvCharacter {
		get {
			return FrameworkManager.Instance.mStickerFramework.GetEnvCharacter ();
		}
	}
	
	private Character mFilterCharacter{
		get{
			return FrameworkManager.Instance.mStickerFramework.GetFilterCharacter();
		}
	}

	/// <summary>
	/// Init coroutine started by OnEnter. It waits frame by frame for the camera, the video, the
	/// scene and the text, then takes either the first-time branch or the restore branch. Both
	/// branches fall through to enableSave and the quickExit block. An error detected through
	/// isInInit jumps straight to quickExit, which skips enableSave.
	/// </summary>
	private IEnumerator OnWaitForMergeVideoInit()
	{
		FrameworkManager.Instance.mVideoFramework.mIsVr = false;
		// Polls once per frame until the scene manager has created the second camera; every later
		// step renders through that camera.
		while(FrameworkManager.Instance.mSceneManager.mSecondCamera == null)
		{
			yield return new WaitForEndOfFrame ();
		}
		
		
		ResourceManager resourceManager = FrameworkManager.Instance.mResourceManager;
		// Loads the saved state and then turns saving off, so the restore steps below do not write
		// partial state. Saving comes back on only when the coroutine completes normally.
		resourceManager.mStateData.Load ();
		resourceManager.mStateData.disableSave ();
		FrameworkManager.Instance.mVideoFramework.mCheckRotationEvent.setUVS (ScreenOrientation.Portrait);

		if(FrameworkManager.Instance.mSceneManager.mSecondCamera == null)
		{
			Log.E("second camera = null");
		}

		// Publishes the second camera, its render texture and the draw canvas under
		// resource-manager keys for other components to fetch.
		FrameworkManager.Instance.mResourceManager.SetValue (ResourceManager.DRAW_RENDERTEXTURE, FrameworkManager.Instance.mSceneManager.mSecondCamera.targetTexture);
		FrameworkManager.Instance.mResourceManager.SetValue (ResourceManager.DRAW_TEXTURE, FrameworkManager.Instance.mSceneManager.mDrawCanvas);
		FrameworkManager.Instance.mResourceManager.SetValue (ResourceManager.DRAW_CAMERA, FrameworkManager.Instance.mSceneManager.mSecondCamera);
		// The ScreenRender mesh displays whatever the second camera renders into its target
		// texture.
		GameObject.Find ("ScreenRender").GetComponent<MeshRenderer> ().material.mainTexture = FrameworkManager.Instance.mSceneManager.mSecondCamera.targetTexture;
		
		
		
		// Ensures a vrScene object exists and has zero rotation, and resets the video framework's
		// stored scene angle to 0 in both cases.
		GameObject vrScene = GameObject.Find("vrScene");
		if(vrScene == null)
		{
			vrScene = new GameObject();
			vrScene.name = "vrScene";
			FrameworkManager.Instance.mVideoFramework.vrSceneAngle = 0;
		}
		else
		{
			vrScene.transform.localEulerAngles = Vector3.zero;
			FrameworkManager.Instance.mVideoFramework.vrSceneAngle = 0;
		}
		
		
		
		
		yield return new WaitForEndOfFrame();
		
		// On the first entry after boot, the coroutine marks isBoot, switches the state machine to
		// NONE and ends without restoring anything. It clears isOnEnter so that a later entry runs
		// the full sequence.
		if(!FrameworkManager.Instance.mResourceManager.mStateData.isBoot)
		{
			resourceManager.mStateData.isBoot = true;
			isInInit = true;
			FrameworkManager.Instance.mStateMachine.ChangeState(StateMachine.StateName.NONE);
			isOnEnter = false;
			yield break;
		}

		this.isInInit = true;
		float beginTime = Time.realtimeSinceStartup;
		
		
		// Pauses and mutes the background video while restoring. Later branches unpause it and set
		// the volume from the saved pause flag.
		XcodeToUnity.OnPauseVideoBackGround (true);
		XcodeToUnity.OnSetVideoVolume (0);
		
		this.mVideoFramework = FrameworkManager.Instance.mVideoFramework;
		// Waits until video playback has stopped and the scene manager reports that it is
		// initialised.
		while (this.mVideoFramework.mIsPlay || !FrameworkManager.Instance.mSceneManager.isInit) {
			Log.E("wait for init:"+this.mVideoFramework.mIsPlay+":"+FrameworkManager.Instance.mSceneManager.isInit);
			yield return new WaitForEndOfFrame ();
		}
		Camera cam = FrameworkManager.Instance.mSceneManager.mSecondCamera;
		// Disables the second camera during the restore. It is re-enabled after the VBG setup and
		// again after quickExit.
		cam.enabled = false;
		FrameworkManager.Instance.mSceneManager.Show (true);
		UnityEngine.Time.timeScale = 1;
		
		if (this.mStateInfo == null) {
			this.mStateInfo = FrameworkManager.Instance.mResourceManager.mStateData;
		}
		
		TextProperty property = this.mVideoFramework.mTextProperty;
		// Rebuilds the text from the saved JSON, then calls OnCheckVideoReady once per frame until
		// the text reports mIsReady; reload runs only after that.
		property.ReadJson (FrameworkManager.Instance.mResourceManager.mStateData.mTextJson);
		property.SetPos (property.mPos);
		Log.E("property = '"+property.TEXT+"':'"+property.mTextAttrib+"':"+property.isTextVisible.ToString());
		property.mIsReady = false;
		while (!property.mIsReady) {
			property.OnCheckVideoReady ();
			yield return new WaitForEndOfFrame();
		}
		
		property.reload ();
		bool isNeedReset = false;
		
		// With no stickers, the coroutine adds the environment and filter stickers and waits until
		// both keys exist and both focus characters report isReady.
		if(stickerManager.sortedStickers.Count == 0){
			yield return new WaitForEndOfFrame();
			stickerManager.AddEnvironmentSticker();
			stickerManager.AddFilterSticker();
			isNeedReset = true;
			
			yield return new WaitForEndOfFrame();
			while(!stickerManager.stickers.ContainsKey("env") || !stickerManager.stickers.ContainsKey("filter") || stickerManager.stickers["env"].focusCharacter == null || stickerManager.stickers["filter"].focusCharacter == null || !stickerManager.stickers["env"].focusCharacter.isReady() || !stickerManager.stickers["filter"].focusCharacter.isReady()){
				Log.E("============================");
				yield return new WaitForEndOfFrame();
			}
		}


		// onError may have cleared isInInit during the waits above; in that case all restore work
		// is skipped.
		if (this.isInInit == false) {
			goto quickExit;
		}

		
		float timeLength = Time.realtimeSinceStartup - beginTime;
		beginTime += timeLength;
		
		yield return new WaitForEndOfFrame ();
		
		this.mVideoFramework.mTextProperty.isTextVisible = this.mVideoFramework.mTextProperty.mIsVisible;
		//cancel merge choice character
		this.mVideoFramework.clearChoice ();
		// Resets the video to its defaults, loads the default scene and applies the saved
		// background mask before either branch runs.
		Utility.resetVideoToDefault ();
		FrameworkManager.Instance.mVideoFramework.LoadDefaultScene ();
		FrameworkManager.Instance.mVideoFramework.SetBackGroundMask (this.mStateInfo.mBackGroundMask);
		
		// Re-applies the background-video range stored by the last OnExit.
		if(isVBG){
			FrameworkManager.Instance.mSceneManager.SeekVideoTime(vbgStartFrame, vbgEndFrame, false);
		}
		
		Log.E("isFirstTime = "+this.mStateInfo.isFirstTimeInit);
		// Runs on the first initialisation of this StateData. It notifies the native side with
		// zero clip frames and an empty resource, marks the data as initialised, and stores a JSON
		// snapshot of the stickers as characterData.
		if (this.mStateInfo.isFirstTimeInit) {
			FrameworkManager.Instance.mStickerFramework.onStickerChange();
			
			// An empty text string hides the text even if the saved JSON marked it visible.
			if (this.mVideoFramework.mTextProperty.mText.Length == 0) {
				this.mVideoFramework.mTextProperty.isTextVisible = false;
			}
			this.mVideoFramework.mRecordDataList.Clear();
			Log.E("call mFinsihCallBack");
			// In this branch the finish callback is invoked whenever it is set. The restore branch
			// also requires isInInit.
			if (this.mFinsihCallBack != null) {
				this.mFinsihCallBack (this);
			}
			this.mVideoFramework.clearChoice ();
			this.mVideoFramework.choiceExport ();
			
			XcodeToUnity.OnGetTotalClipFrames (0);
			XcodeToUnity.OnLoadResourceReady (string.Empty);
			
			XcodeToUnity.OnUnity3dReady ();
			
			this.mStateInfo.isFirstTimeInit = false;
			this.mStateInfo.isInit = true;
			mIsReady = true;
			
			FrameworkManager.Instance.mStickerFramework.onStickerChange();
			Log.E("first time init!!!");
			// Saving is switched off again before characterData is overwritten, so this snapshot
			// is not written until enableSave runs at the end.
			FrameworkManager.Instance.mResourceManager.mStateData.disableSave();
			FrameworkManager.Instance.mResourceManager.mStateData.characterData = FrameworkManager.Instance.mStickerFramework.ToJson (false);
			XcodeToUnity.OnState((int)StateMachine.StateName.UIMERGE_MODE);
		} else {
			yield return new WaitForEndOfFrame ();
			if (this.mStateInfo.mEnvVisible) {
				// A visible environment replays its saved animation and is added to the choice
				// list. A hidden one has its animation id emptied and its effects cleared.
				mEnvCharacter.PlayAnimation (mStateInfo.mEnvAnimationId, mStateInfo.mEnvAnimationPkgId, 2, false);
				this.mVideoFramework.setChoice (this.mEnvCharacter, true);
			} else {
				mEnvCharacter.mAnimationId = string.Empty;
				mEnvCharacter.ClearEffect();
			}
			
			stickerManager.GetEnvCharacter().Show( this.mStateInfo.mEnvVisible);
			
			if (this.mStateInfo.mFilterVisible) {
				mFilterCharacter.PlayAnimation (mStateInfo.mFilterAnimationId,mStateInfo.mFilterAnimationPkgId, 3, false);
				mFilterCharacter.Show (this.mStateInfo.mFilterVisible);
			} else {
				mFilterCharacter.mAnimationId = string.Empty;
				mFilterCharacter.ClearEffect();
			}
			
			yield return new WaitForEndOfFrame ();
			
			bool filterVisible = mStateInfo.mFilterVisible;
			if(filterVisible){
				mFilterCharacter.Show(filterVisible);
			}
			
			// Resumes the environment animation at the stored mEnvTime only when it is visible and
			// the time is positive, then zeroes the time so it is applied only once.
			if (mEnvCharacter.IsVisible && FrameworkManager.Instance.mVideoFramework.mEnvTime > 0) {
				AnimationControl.setBeginFrame (mEnvCharacter, mVideoFramework.mEnvTime);
				mVideoFramework.mEnvTime = 0;
			}
			
			// A finished filter starts at (length - 90) / 30; for a length of 300 that is 7.
			// Otherwise the filter resumes at mFilterTime, and filterTimer counts from ceil(length
			// * time) up to 90; a length of 120 and a time of 0.25 start the count at 30.
			if (mVideoFramework.mFilterEnd) {
				AnimationControl.setBeginFrame (this.mFilterCharacter,  (mFilterCharacter.getAnimationLength() - 90 ) / 30f);
			} else {
				AnimationControl.setBeginFrame (this.mFilterCharacter, mVideoFramework.mFilterTime);
				int beginframe = Mathf.CeilToInt(mFilterCharacter.getAnimationLength() * mVideoFramework.mFilterTime);
				FrameworkManager.Instance.StartCoroutine (filterTimer (beginframe, filterSeed));
			}
			
			
			// The first restore only marks the data as initialised. Later restores also unpause
			// the background video here.
			if (this.mStateInfo.isInit == false) {
				this.mStateInfo.isInit = true;
			}
			else {
				XcodeToUnity.OnPauseVideoBackGround (false);
			}
			
			
			
			// Rebuilds the stickers from the saved JSON and waits for the framework to be ready,
			// abandoning the wait if onError clears isInInit. Out-of-range stickers are fixed
			// before focus is restored from the same JSON.
			if (this.mStateInfo.characterData != null) {
				FrameworkManager.Instance.mStickerFramework.Serialize (this.mStateInfo.characterData);

				while (!FrameworkManager.Instance.mStickerFramework.isReady ()) {
					Log.E("FrameworkManager.Instance.mStickerFramework wait!!!");
					yield return new WaitForEndOfFrame ();
					
					if(!isInInit){
						goto quickExit;
					}
				}
				
				FrameworkManager.Instance.mStickerFramework.fixOutRanegeSticker();

				FrameworkManager.Instance.mStickerFramework.SetFocus (mStateInfo.characterData);
			}
			

			
			
			// call callback
			if (this.mFinsihCallBack != null && isInInit) {
				this.mFinsihCallBack (this);
			}
			
			
			// Marks the state ready and re-enables touch and property recording after the sticker
			// data has been restored.
			this.mInit = false;
			this.mIsReady = true;
			this.mVideoFramework.mIsTouch = true;
			if (this.mVideoFramework.mCurrentData != null) {
				this.mVideoFramework.mCurrentData.mEnableAddProperty = true;
			}
			
			// With no recorded clips, the pause flag kept from the last exit is dropped.
			if(FrameworkManager.Instance.mVideoFramework.mRecordDataList.Count == 0){
				this.isVBGPause = false;
			}
			
			// When a VBG control exists, the coroutine restores its pause flag and record frame
			// from the state data, seeks to the saved frame, and sets the volume to 1 when playing
			// or 0 when paused.
			if (FrameworkManager.Instance.mSceneManager.mVbgControl != null) {
				VBGControl control = FrameworkManager.Instance.mSceneManager.mVbgControl;
				control.isPause = this.mStateInfo.isVBGPause;
				control.mRecordFrame = this.mStateInfo.mVBGRecordFrame;
				
				
				control.Seek (this.mStateInfo.vbgFrame);
				XcodeToUnity.OnPauseVideoBackGround (false);
				
				if (this.mStateInfo.isVBGPause == false) {
					XcodeToUnity.OnSetVideoVolume (1);
				} else {
					XcodeToUnity.OnSetVideoVolume (0);
				}


				Log.E("vbg is = "+FrameworkManager.Instance.mSceneManager.isVbg+":"+FrameworkManager.Instance.mSceneManager.mFilePath+":");
			}
			else{
				XcodeToUnity.OnPauseVideoBackGround (false);
				XcodeToUnity.OnSetVideoVolume (1);
				Log.E("vbg control = NULL");
			}


			XcodeToUnity.OnPauseVideoBackGround (false);
			cam.enabled = true;

			stickerManager.onStickerChange();

			// Rebuilds the choice list from scratch: both side characters of each multi-character
			// sticker, the focus character of every other sticker, and the environment and filter
			// according to their visibility. The list is then exported.
			mVideoFramework.clearChoice();

			for(int i = 0 ;i < stickerManager.sortedStickers.Count;i++)
			{
				Sticker sticker = stickerManager.GetSicker(stickerManager.sortedStickers[i]);
				if(sticker.isMultiCharacter)
				{
					mVideoFramework.setChoice(sticker.characters[Character.Position.LEFT]);
					mVideoFramework.setChoice(sticker.characters[Character.Position.RIGHT]);
				}
				else 
				{
					mVideoFramework.setChoice(sticker.focusCharacter);
				}
			}
			mVideoFramework.setChoice(mEnvCharacter, mEnvCharacter.IsVisible);
			mVideoFramework.setChoice(mFilterCharacter, mFilterCharacter.IsVisible);
			mVideoFramework.choiceExport();
			XcodeToUnity.OnUnity3dReady ();




			XcodeToUnity.OnState ((int)StateMachine.StateName.UIMERGE_MODE);

			
			//check time
			timeLength = Time.realtimeSinceStartup - beginTime;
		

			yield return new WaitForEndOfFrame();
			// One frame later, the native side is told which character holds focus, if any sticker
			// does.
			Sticker focus = stickerManager.GetFocusSticker();
			if(focus != null)
			{
				XcodeToUnity.OnFocusCharacter(focus.focusCharacter.characterId);
			}

			Log.E ("merge mode end");

		}
		
		// Reached by both the first-time and restore branches but skipped by the jump to quickExit
		// and by the boot exit, so saving stays off on those paths.
		FrameworkManager.Instance.mResourceManager.mStateData.enableSave ();
		
		
		
		
		
		
		// On error, the coroutine reads the default animation values, creates a fresh first-time
		// StateData after deleting its asset, resets the character position index to 1, and clears
		// the stickers. It then calls OnEnter again, which starts a new coroutine. int.Parse
		// throws if the stored type is not an integer.
		quickExit:
		if(!isInInit){
			Log.E("===========================");
//			to animation id
			String animationId = resourceManager.GetValue (ResourceManager.DEFAULT_ANIMATION_ID).ToString ();
			
//			to animation package id
			String animationPKGId = resourceManager.GetValue(ResourceManager.DEFAULT_ANIMATION_PKGID).ToString();
			
//			to type
			int type = int.Parse (resourceManager.GetValue (ResourceManager.DEFAULT_ANIMATION_TYPE).ToString ());

			StateData data = new StateData (false);
			data.deleteAsset ();
			data.isFirstTimeInit = true;
			ErrorHandle.mCharacterPositionIndex = 1;
			this.stickerManager.clear (false);
			FrameworkManager.Instance.mResourceManager.mStateData = data;
			this.isOnEnter = false;
			OnEnter(null);
			
		}
		else{
			// On normal completion, clears both flags so the next OnEnter can start a new init.
			this.isOnEnter = false;
			this.isInInit = false;

		}
		cam.enabled = true;
		Log.E("currentState = "+FrameworkManager.Instance.mStateMachine.CurrentState.STATE_NAME.ToString()+":"+isInInit);
		
	}

	/// <summary>
	/// Does nothing while an init is already in progress. Otherwise it caps the frame rate at 30,
	/// blocks property recording until the restore finishes, and starts the init coroutine on the
	/// framework manager. It also shows the trash button's renderer if one exists.
	/// </summary>
	public override void OnEnter (State previousState)
	{
		Log.E ("onEnter:"+this.isOnEnter);
		if (this.isOnEnter == false) {
			this.isOnEnter = true;
			Application.targetFrameRate = 30;
			
			if (mVideoFramework == null) {
				mVideoFramework = FrameworkManager.Instance.mVideoFramework;
			}
			
			if (mVideoFramework.mCurrentData != null) {
				mVideoFramework.mCurrentData.mEnableAddProperty = false;
			}
			
			isWait = false;
			this.mIsReady = false;

			this.stickerManager = FrameworkManager.Instance.mStickerFramework;
			FrameworkManager.Instance.StartCoroutine (OnWaitForMergeVideoInit ());
			
			GameObject trashButton = GameObject.Find (ResourceManager.TRASH_BUTTON);
			if (trashButton != null) {
				MeshRenderer renderer = trashButton.GetComponent<MeshRenderer>();
				renderer.enabled = true;
			}
		}
	}
	
	/// <summary>
	/// Disables touch and property recording. It stores the VBG flag, pause state, record frame and
	/// start and end times for the next entry, updates and locks the state data, and hides the
	/// trash button. nextState must be non-null because its name is read.
	/// </summary>
	public override void OnExit (State nextState)
	{
		this.mVideoFramework.mIsTouch = false;
		
		FrameworkManager.Instance.UnloadUnusedAssets ();
		
		if (this.mVideoFramework.mCurrentData != null) {
			this.mVideoFramework.mCurrentData.mEnableAddProperty = false;
		}
		
		this.isVBG = FrameworkManager.Instance.mSceneManager.isvbg;
		if (FrameworkManager.Instance.mSceneManager.mVbgControl != null) {
			this.isVBGPause = FrameworkManager.Instance.mSceneManager.mVbgControl.isPause;
			this.vbgFrame = FrameworkManager.Instance.mSceneManager.mVbgControl.mRecordFrame;
			
			this.vbgStartFrame = FrameworkManager.Instance.mSceneManager.mVBGStartTime;
			this.vbgEndFrame = FrameworkManager.Instance.mSceneManager.mVBGEndTime;
			
			// Seeks the VBG control to the frame just captured before the state is left.
			FrameworkManager.Instance.mSceneManager.mVbgControl.Seek(vbgFrame);
			Log.E("OnLeave vbg range:"+vbgStartFrame+","+vbgEndFrame+","+vbgFrame+","+isVBGPause);
		}
		
		FrameworkManager.Instance.mResourceManager.mStateData.UpdateCharacterLastState();
		FrameworkManager.Instance.mResourceManager.mStateData.disableSave();
		GameObject trash_button = GameObject.Find(ResourceManager.TRASH_BUTTON);
		if (trash_button != null) {
			MeshRenderer renderer = trash_button.GetComponent<MeshRenderer>();
			renderer.enabled = false;
		}
		
		// When moving to the change-photo state, passes it the focused character id, or an empty
		// string when nothing has focus.
		if (nextState.STATE_NAME.Equals (StateMachine.StateName.CHANGE_PHOTO)) {
			StateOfChangePhoto _nextState = (StateOfChangePhoto)nextState;
			if (FrameworkManager.Instance.mStickerFramework.GetFocusSticker () != null) {
				_nextState.mFocusCharacterId = FrameworkManager.Instance.mStickerFramework.GetFocusSticker ().focusCharacter.characterId;
			} else {
				_nextState.mFocusCharacterId = string.Empty;
			}
		}
	}
	
	/// <summary>
	/// Counts end-of-frame ticks from beginFrame until frame exceeds 90, then sets mFilterEnd. A
	/// beginFrame of 30 waits 61 frames, and one above 90 sets the flag at once. If filterSeed
	/// changes from the captured seed, the loop stops and the flag is left alone.
	/// </summary>
	private IEnumerator filterTimer(int beginFrame, float seed){
		int frame = beginFrame;
		while(frame <= 90){
			if(seed != filterSeed){
				Log.E("filter not end yet!!!");
				break;
			}
			yield return new WaitForEndOfFrame();
			frame++;
		}
		if(seed == filterSeed){
			mVideoFramework.mFilterEnd = true;
		}
	}
	
	public override bool getWait ()
	{
		return this.isWait;
	}

	public override  void AddCharacter (bool isLocalUser, string userId, int characterId, Character.CharacterCreatedCallback onCreatedCallback, Character.CharacterCreatedCallback animationCallback, bool quickEnter)
	{
		
		base.AddCharacter (isLocalUser, userId, characterId, onCreatedCallback, animationCallback,quickEnter);
	}

	/// <summary>
	/// While recording, appends a position property for the character, but only when the current
	/// frame data already holds properties. Any non-null character then updates the saved character
	/// data.
	/// </summary>
	public override void OnCharacterMove (Character focusCharacter)
	{
		if (FrameworkManager.Instance.mVideoFramework.mIsRecord && mVideoFramework.mCurrentData.mPropertys.Count > 0) {
			FrameDataProperty data = new FrameDataProperty.CharacterPosProperty (focusCharacter);
			mVideoFramework.mCurrentData.AddProperty (data);
		}
		
		if (focusCharacter != null) {
			FrameworkManager.Instance.mResourceManager.mStateData.UpdateCharacterData ();
		}
	}
	
	/// <summary>
	/// Clearing isInInit makes a running init coroutine take the quickExit path on its next check.
	/// </summary>
	public override void onError ()
	{
		if (isInInit == true) {
			isInInit = false;
		}
	}

	public override void onReset ()
	{
		Log.E("reset uimerge mode");
		FrameworkManager.Instance.mStickerFramework.clear();
	}

	/// <summary>
	/// Converts the raw position through the main camera's portrait viewport into second-camera
	/// pixels with z zeroed. It restarts the click stopwatch and raycasts only when no object is
	/// already held. The value returned is mIsHit, which keeps its previous value when the raycast
	/// is skipped.
	/// </summary>
	public override bool OnEventTouchDown(Vector3 pos)
	{
		Vector3 origPos = Utility.getViewPos(Camera.main, pos, ScreenOrientation.Portrait);
		this.mIsLongClick = false;
		isEnableClick = true;
		Camera cam = FrameworkManager.Instance.mSceneManager.mSecondCamera;
		Vector3 actorScreenPos = cam.ViewportToScreenPoint (origPos);
		actorScreenPos.Set (actorScreenPos.x, actorScreenPos.y, 0);

		Log.E ("OnEventTouchDown = " + actorScreenPos + " pos = " + pos);
		this.swClick.Reset();
		this.swClick.Start();
		this.beginPos = actorScreenPos;
		
		if(mHitObject == null)
		{
			mIsHit = Utility.HitObject (cam, beginPos, out hit);
			if (mIsHit == true) {
				mHitObject = hit.collider.gameObject;
				mHitDistance = hit.distance;
			}
		}
		
		
		this.OnTouchDown (actorScreenPos);
		this.isDown = true;			

		return mIsHit;
	}

	/// <summary>
	/// Maps the position the same way as touch down. Moving more than 13 units from beginPos
	/// cancels the long-click timer, for example 20 units away does while 10 does not.
	/// </summary>
	public override void OnEventTouchMov(Vector3 pos)
	{
		Vector3 origPos = Utility.getViewPos(Camera.main, pos, ScreenOrientation.Portrait);
		Camera cam = FrameworkManager.Instance.mSceneManager.mSecondCamera;
		Vector3 actorScreenPos = cam.ViewportToScreenPoint (origPos);
		actorScreenPos.Set (actorScreenPos.x, actorScreenPos.y, 0);
		
		/* start touch move */
		float distance = Mathf.Abs (Vector3.Distance (actorScreenPos, this.beginPos));
		int maxDistance = 13;
		if (distance > maxDistance) {
			clickTime.Stop();
		}
		
		// While a non-text object is held, the first hit whose name contains _button receives
		// onTouchOver. If no such hit exists, the trash button receives onTouchLeave.
		Ray ray = FrameworkManager.Instance.mSceneManager.mSecondCamera.ScreenPointToRay (actorScreenPos);
		RaycastHit[] hits = Physics.RaycastAll (ray);
		bool move = true;
		if (mHitObject != null && mHitObject.name.StartsWith("text") == false) {
			for (int i = 0; i < hits.Length; ++i) {
				if(hits[i].transform.name.Contains("_button"))
				{
					hits[i].transform.SendMessage("onTouchOver");
					move = false;
					break;
				}
			}
			
			if(move && trash_button != null){
				trash_button.SendMessage("onTouchLeave");
			}
		}


		if (this.isDown) {
			OnMove(this.beginPos, actorScreenPos);
		}

	}

	/// <summary>
	/// A release after a long click only resets the touch state and returns, so neither OnClick nor
	/// OnTouchUp runs.
	/// </summary>
	public override void OnEventTouchUp(Vector3 pos)
	{

		Vector3 origPos = Utility.getViewPos(Camera.main, pos, ScreenOrientation.Portrait);
		Camera cam = FrameworkManager.Instance.mSceneManager.mSecondCamera;
		Vector3 actorScreenPos = cam.ViewportToScreenPoint (origPos);
		this.swClick.Stop ();

		if(mIsLongClick){
			mIsHit = false;
			this.isDown = false;
			mbMultiTouchDown = false;
			Log.E("set mHitObject = null");
			this.mHitObject = null;
			return;
		}

		clickTime.Stop();



		actorScreenPos.Set (actorScreenPos.x, actorScreenPos.y, 0);
		Ray ray = cam.ScreenPointToRay(actorScreenPos);

		// A release over any _button object sends that object OnClick and returns; on this path
		// only mHitObject is cleared.
		RaycastHit[] hits = Physics.RaycastAll (ray);
		for (int i = 0; i < hits.Length; ++i) {
			if(hits[i].transform.name.Contains("_button"))
			{
				hits[i].transform.SendMessage("OnClick");
				mHitObject = null;
				return;
			}
		}

		if(trash_button != null){
			trash_button.SendMessage("OnHide");
		}

		// Reports a single click only when the release lands within 13 units of beginPos, no
		// multi-touch happened, and no drag has disabled clicks. A release 10 units away counts;
		// 15 does not.
		float distance = Mathf.Abs (Vector3.Distance (actorScreenPos, beginPos));
		XcodeToUnity.OnLog ("distance = " + distance);

		int maxDistance = 13;
		if (distance < maxDistance && mbMultiTouchDown == false && isEnableClick) {
			this.OnClick (mIsHit, hit);
		}

		// OnTouchUp runs before the touch flags are cleared because it still reads mHitObject.
		this.OnTouchUp (actorScreenPos);
		mIsHit = false;
		this.isDown = false;
		this.mbMultiTouchDown = false;
		this.mHitObject = null;



	}

	/// <summary>
	/// Raises the event multi touch move event.
	/// </summary>
	/// <param name="diff">Diff.</param>
	/// <param name="pos1">Position1.</param>
	/// <param name="pos2">Position2.</param>
	public override void OnEventMultiTouchMov(float diff, Vector3 pos1, Vector3 pos2)
	{
		// A pinch cancels the long-click timer and only acts while an object is held and the
		// current state is merge mode. The diff value drives the focused sticker's scale.
		clickTime.Stop();

		Vector3 origPos = Utility.getViewPos(Camera.main, pos1, ScreenOrientation.Portrait);
		Vector3 origPos2 = Utility.getViewPos(Camera.main, pos2, ScreenOrientation.Portrait);
		Camera cam = FrameworkManager.Instance.mSceneManager.mSecondCamera;
		Vector3 actorScreenPos = cam.ViewportToScreenPoint (origPos);
		Vector3 actorScreenPos2 = cam.ViewportToScreenPoint (origPos2);
		if (mHitObject != null) {
			mbMultiTouchDown = true;
			State state = FrameworkManager.Instance.mStateMachine.CurrentState;
			if (state.STATE_NAME.Equals (StateMachine.StateName.UIMERGE_MODE)) {
				Sticker sticker = FrameworkManager.Instance.mStickerFramework.GetFocusSticker ();
				if(sticker == null){
					return;
				}
				if(sticker.isMultiCharacter)
				{
					mFocusCharacterGameObject = sticker.multiPlayerPivot;
					if(diff != 0){
						Vector3 orig = mFocusCharacterGameObject.transform.localScale;
						
						// For a multi-character sticker, diff is added to the current absolute x
						// scale; a scale of 1 and a diff of 40 give 1.1. The new value is applied
						// only inside the ErrorHandle min and max, with x negated when the sticker
						// is flipped. The old scale is restored if the position check then fails.
						float newScale = Mathf.Abs(orig.x) + diff * 0.0025f;
						
						if(newScale <= ErrorHandle.mScaleMaxRatio && newScale >= ErrorHandle.mScaleMinRatio){
							if(sticker.mFlip){
								sticker.scale = new Vector3(-newScale, newScale, newScale);
							}
							else{
								sticker.scale = new Vector3(newScale, newScale, newScale);
							}
						}

						if(!sticker.isCheckPosition()){
							sticker.scale = orig;
						}
					}
				}
				else {
				
				
				
					// For a single sticker, the vector sent to the scale setter is diff times a
					// factor: a per-scaleType table entry for category 4, otherwise 0.0025, so a
					// diff of 40 sends 0.1 on each axis. A failed position check restores
					// normalScale from the old scale.
					if (diff != 0 ) {
						Vector3 oldScale = sticker.scale;
						float scale = 1f;
						if(sticker.animationCategory == 4){
							scale = diff * ErrorHandle.mOtherScaleDiff[sticker.focusCharacter.scaleType];
						}
						else{
							scale = diff * 0.0025f;
						}

						sticker.scale = new Vector3 (scale, scale, scale);
						
						
						if(!sticker.isCheckPosition()){
							sticker.normalScale = oldScale;
						}
					}
				}
				if (FrameworkManager.Instance.mVideoFramework.mIsRecord) {
					sticker.OnWriteFramePos ();
				}
			}
		}
	}

	/// <summary>
	/// Callback of the long-click timer; it does nothing while recording. It sets mIsLongClick so
	/// the release skips click handling. A held character sticker becomes the only choice, the
	/// native side gets its id, and the touch state is reset. With nothing held, an empty id is
	/// reported.
	/// </summary>
	public void OnLongClick()
	{
		if (FrameworkManager.Instance.mVideoFramework.mIsRecord) {
			return;
		}
		Log.E("OnLongClick!!");
		this.mIsLongClick = true;
		if (mHitObject != null && !mHitObject.name.StartsWith("Text")) {
			Sticker sticker = FrameworkManager.Instance.mStickerFramework.GetFocusSticker();
			if(sticker != null){
				VideoFramework video = FrameworkManager.Instance.mVideoFramework;
				video.clearChoice();
				if(sticker.isMultiCharacter)
				{
					video.setChoice(sticker.characters[Character.Position.RIGHT]);
					video.setChoice(sticker.characters[Character.Position.LEFT]);
				}else{
					video.setChoice(sticker.focusCharacter);
				}
				video.choiceExport();

				XcodeToUnity.OnLongClick(sticker.focusCharacter.characterId);
				if(trash_button != null){
					trash_button.SendMessage("OnHide");	
				}
				mIsHit = false;
				this.isDown = false;
				this.mbMultiTouchDown = false;
				Log.E("set mHitObject = null");
				this.mHitObject = null;
			}
		}
		else if(mHitObject == null){
			XcodeToUnity.OnLongClick(string.Empty);
		}
	}

	/// <summary>
	/// Marks multi-touch so the next release is not reported as a click.
	/// </summary>
	public void OnMultiTouch(UnityEngine.Input input){
		this.mbMultiTouchDown = true;
	}

	/// <summary>
	/// Raises the click event.
	/// </summary>
	/// <param name="hit">Hit.</param>
	private void OnClick(bool isHit, RaycastHit hit){
		// A hit on a root object in the Hide or photo layer counts as empty. Text roots report
		// "Text". For character roots, the second and third _-separated parts of the character
		// name are joined, so a name such as a_7_LEFT reports 7_LEFT; the name must have at least
		// three parts.
		if (isHit && 
		    hit.transform.root.gameObject.layer != LayerMask.NameToLayer ("Hide") &&
		    hit.transform.root.gameObject.layer != LayerMask.NameToLayer ("photo")) {
			Log.E("hit object = "+hit.transform.root.gameObject.name);
			if(hit.transform.root.gameObject.name.StartsWith("Text")){
				XcodeToUnity.OnSingleClick("Text");
			}
			else if(hit.transform.root.gameObject.name.StartsWith("character") || hit.transform.root.gameObject.name.StartsWith("MultiPlayerPivot")){
				string[] parts = Utility.getChatacterName(hit.transform.gameObject).Split('_');
				string focusname = parts[1] + "_" + parts[2];
				XcodeToUnity.OnSingleClick(focusname);
			}
			else{
				XcodeToUnity.OnSingleClick(string.Empty);
			}
		
		}else{
			XcodeToUnity.OnSingleClick(string.Empty);
		}
		
	}

	/// <summary>
	/// Ignores points whose y is above 640. Past 5 units of drag, the trash button starts animating
	/// if a non-Text object is held; with no such object, click reporting is disabled. The offset
	/// from beginPos then moves the text or the focused sticker.
	/// </summary>
	private void OnMove(Vector3 beginpos, Vector3 endpos){
		if (endpos.y > 640)
			return;
		float distance = Vector3.Distance (beginpos, endpos);
		if (distance > 5 && mHitObject != null && !mHitObject.name.StartsWith("Text")) {
			
			if(trash_button != null){
				trash_button.SendMessage("startAnimation");	
			}
			
		} else if(distance > 5){
			isEnableClick = false;
		}
		
		Vector3 offset = new Vector3 (endpos.x - beginpos.x, endpos.y - beginpos.y, 0f);
		if (this.mHitObject != null) {
			// Text objects move by the raw pixel offset. While recording, the text position is
			// written to the frame, and a single-clip record list is cleared.
			if (mHitObject.name.StartsWith("text")) {
				FrameworkManager.Instance.mVideoFramework.mTextProperty.setMove (offset);
				if (FrameworkManager.Instance.mVideoFramework.mIsRecord) {
					FrameworkManager.Instance.mVideoFramework.mTextProperty.OnWriteFramePos ();
				}
				if (FrameworkManager.Instance.mVideoFramework.mRecordDataList.mIsSingleClip) {
					FrameworkManager.Instance.mVideoFramework.mRecordDataList.Clear ();
				}
			} else {
				
				State state = FrameworkManager.Instance.mStateMachine.CurrentState;
				Sticker _sticker = FrameworkManager.Instance.mStickerFramework.GetFocusSticker ();
				
				if (_sticker != null) {
					if(_sticker.isMultiCharacter){
						Vector3 temppos = _sticker.pos;
						Vector3 temprot = _sticker.rot;
						//focus mode
						float x;
						// The multi-character pivot moves from its touch-down position by the
						// offset times mPixelToNearRange, with x inverted. The position is clamped
						// between the front corners, with y reversed because the top bound is the
						// larger one. Rotation is lerped from the normalised position, and pos and
						// rot are restored if the position check fails.
						x = -offset.x * ErrorHandle.mPixelToNearRange + mMultiPlayPivtorMarkPos.x;

						float y = offset.y * ErrorHandle.mPixelToNearRange + mMultiPlayPivtorMarkPos.y;


						x = Mathf.Max(ErrorHandle.mFrontLeftTopPos.x, x);
						x = Mathf.Min(ErrorHandle.mFrontRightBottomPos.x, x);

						y = Mathf.Min(ErrorHandle.mFrontLeftTopPos.y, y);
						y = Mathf.Max(ErrorHandle.mFrontRightBottomPos.y, y);


						float yRot = Mathf.Lerp (ErrorHandle.mMaxNearRightRot, ErrorHandle.mMaxNearLeftRot, Mathf.Abs ((x + ErrorHandle.mFrontLeftTopPos.x)* lengthXStep));
						float xRot = Mathf.Lerp (ErrorHandle.mMaxNearBottomRot, ErrorHandle.mMaxNearTopRot, Mathf.Abs ((y - ErrorHandle.mFrontRightBottomPos.y)* lengthYStep));
						_sticker.pos = new Vector3(x, y, ErrorHandle.mChaeckDistance);
						_sticker.rot = new Vector3( xRot, yRot, 0);

						if(!_sticker.isCheckPosition()){
							_sticker.pos = temppos;
							_sticker.rot = temprot;
						}
						
					} 
					else {

						// Each category works out x the same way; categories 5 and 6 test the
						// root's scale sign. After both negations, the final position is mark.x
						// minus offset.x times the range for a positive scale, and mark.x plus it
						// for a mirrored one, so drag direction follows the mirroring.
						float x;
						if(_sticker.animationCategory == 0 || _sticker.animationCategory == 1){
							if(_sticker.focusCharacter.mGameObject.transform.localScale.x < 0){
								x = offset.x * ErrorHandle.mPixelToNearRange + mCharacterMarkPos.x;
							}
							else{
								x = -offset.x * ErrorHandle.mPixelToNearRange + mCharacterMarkPos.x;
							}
							x = -x;
						}
						else if(_sticker.animationCategory.Equals(5) || _sticker.animationCategory.Equals(6)){

							if(_sticker.focusCharacter.mGameObject.transform.root.localScale.x < 0){
								x = offset.x * ErrorHandle.mPixelToNearRange + mCharacterMarkPos.x;
							}
							else{
								x = -offset.x * ErrorHandle.mPixelToNearRange + mCharacterMarkPos.x;
							}
							x = -x;

						}
						else{
							if(_sticker.focusCharacter.mGameObject.transform.localScale.x < 0){
								x = offset.x * ErrorHandle.mPixelToNearRange + mCharacterMarkPos.x;
							}
							else{
								x = -offset.x * ErrorHandle.mPixelToNearRange + mCharacterMarkPos.x;
							}
							x = -x;
						}
						float y = offset.y * ErrorHandle.mPixelToNearRange + mCharacterMarkPos.y;
						Vector3 temppos = _sticker.pos;
						Vector3 temprot = _sticker.rot;
						//focus mode
						if(_sticker.animationCategory == 0){
							x = Mathf.Max(ErrorHandle.mFrontLeftTopPos.x, x);
							x = Mathf.Min(ErrorHandle.mFrontRightBottomPos.x, x);

							y = Mathf.Min(ErrorHandle.mFrontLeftTopPos.y, y);
							y = Mathf.Max(ErrorHandle.mFrontRightBottomPos.y, y);
						}
						
						float yRot = Mathf.Lerp (ErrorHandle.mMaxNearRightRot, ErrorHandle.mMaxNearLeftRot, Mathf.Abs ((x + ErrorHandle.mFrontLeftTopPos.x)* lengthXStep));
						float xRot = Mathf.Lerp (ErrorHandle.mMaxNearBottomRot, ErrorHandle.mMaxNearTopRot, Mathf.Abs ((y - ErrorHandle.mFrontRightBottomPos.y)*lengthYStep));
						// The lerped x rotation is floored at -5. Categories 5 and 6 get no
						// rotation, and the rest use the negated y rotation.
						if(xRot < -5){
							xRot = -5;
						}

						if(_sticker.animationCategory.Equals(6) || _sticker.animationCategory.Equals(5)){
							_sticker.rot = Vector3.zero;
						}
						else{
							_sticker.rot = new Vector3( xRot, -yRot, 0);
						}
						// z is fixed to one constant for every single-character sticker; a failed
						// position check restores both rot and pos.
						Vector3 pos = new Vector3(-x, y,-107.1619f);
						
						_sticker.pos = pos;
						
						if(!_sticker.isCheckPosition()){
							_sticker.rot = temprot;
							_sticker.pos = temppos;
						}
						
						_sticker.focusCharacter.SetOldPos ();
					}
					
					// Updates the VR state data when the current state is the VR editor and the
					// normal state data otherwise; the frame position is written only while
					// recording.
					if (FrameworkManager.Instance.mStateMachine.CurrentState.STATE_NAME.Equals (StateMachine.StateName.VR_EDITOR_MODE)) {
						FrameworkManager.Instance.mResourceManager.mVRStateData.UpdateCharacterData ();
					} else {
						FrameworkManager.Instance.mResourceManager.mStateData.UpdateCharacterData ();
					}
					if (FrameworkManager.Instance.mVideoFramework.mIsRecord) {
						_sticker.OnWriteFramePos ();
					}
				}
				if (FrameworkManager.Instance.mVideoFramework.mRecordDataList.mIsSingleClip) {
					FrameworkManager.Instance.mVideoFramework.mRecordDataList.Clear ();
				}
				
			}
		}
	}
	
	/// <summary>
	/// Text hits are checked with a lowercase "text" prefix; text positions are marked and the
	/// native side gets "Text". Any other touch starts the 0.5 long-click timer. Touching empty
	/// space hides the trash button, reports an empty name and returns before mbTouchDown is set.
	/// </summary>
	private void OnTouchDown(Vector3 pos){
		mCamera = FrameworkManager.Instance.mSceneManager.mSecondCamera;
		// canvasX is a quarter of the render-texture width through a shift by two; a width of 1024
		// gives 256.
		int canvasX = this.mCamera.targetTexture.width >> 2;
		int canvasY = 640;
		if (mHitObject != null && mHitObject.name.StartsWith("text")) {
			
			Transform textTransform = FrameworkManager.Instance.mVideoFramework.mTextProperty.mTextObject.transform;
			FrameworkManager.Instance.mVideoFramework.mTextProperty.MarkPos ();
			
			if (trash_button != null) {
				trash_button.SendMessage ("OnHide");
			}
			XcodeToUnity.OnTouchDown ("Text");
		} else {
			clickTime.Start(0.5f, OnLongClick);
			if (mHitObject != null) {
				// The character name splits into an id at index 1 and a Character.Position name at
				// index 2. Enum.Parse throws if that part does not name a member. Focus moves to
				// that character before the trash button is created or shown.
				string name = Utility.getChatacterName(mHitObject.gameObject);
				if (name != null) {
					string[] parts = name.Split('_');
					string id = parts[1];
					FrameworkManager.Instance.mStickerFramework.SetFocus (id, (Character.Position)System.Enum.Parse (typeof(Character.Position), parts[2]));
					XcodeToUnity.OnTouchDown (name);
					if (trash_button == null) {
						// The first character touch creates the trash button from its prefab and
						// registers it under TRASH_BUTTON. Later touches only move it back to the
						// Default layer before showing it.
						trash_button = UnityEngine.Object.Instantiate (Resources.Load ("Prefabs/trash_button")) as GameObject;
						trash_button.GetComponent<MeshRenderer>().material.renderQueue = 3004;
						trash_button.name = ResourceManager.TRASH_BUTTON;
						FrameworkManager.Instance.mResourceManager.SetValue (ResourceManager.TRASH_BUTTON, trash_button);
						trash_button.SendMessage ("OnShow");
					} else {
						Utility.SetGameObjectLayer(trash_button, LayerMask.NameToLayer("Default"));
						trash_button.SendMessage ("OnShow");
					}
					
					
				}
			} else {
				if (trash_button != null) {
					trash_button.SendMessage ("OnHide");
				}				
				XcodeToUnity.OnTouchDown (string.Empty);
				return;
			}
			
			Sticker focusSticker = FrameworkManager.Instance.mStickerFramework.GetFocusSticker ();
			if(focusSticker != null){
				Ray ray = mCamera.ScreenPointToRay(new Vector3((float)(mCamera.targetTexture.width - canvasX), (float)(canvasY), 0));
				// Captures the drag origin that OnMove adds offsets to. Multi stickers use the
				// pivot's local position. Category 4 uses the character's world position, and
				// categories 5 and 6 its local position. Other categories focus the body_skeleton
				// child but keep the root's local position and angles.
				if(focusSticker.isMultiCharacter)
				{
					mFocusCharacterGameObject = focusSticker.multiPlayerPivot;
					mMultiPlayPivtorMarkPos = focusSticker.multiPlayerPivot.transform.localPosition;
				}
				else if(focusSticker.animationCategory.Equals(4)){
					mFocusCharacterGameObject = focusSticker.focusCharacter.GameObject;
					mCharacterMarkPos = mFocusCharacterGameObject.transform.position;
					mCharacterRotation = mFocusCharacterGameObject.transform.localEulerAngles;
				}
				else if(focusSticker.animationCategory.Equals(5) || focusSticker.animationCategory.Equals(6)){
					Log.E("name = "+focusSticker.focusCharacter.GameObject.name+","+focusSticker.focusCharacter.mGameObject.name);
					mFocusCharacterGameObject = focusSticker.focusCharacter.GameObject.transform.gameObject;

					Log.E("character markpos = "+mFocusCharacterGameObject.gameObject.name+","+mFocusCharacterGameObject.transform.position.x+","+mFocusCharacterGameObject.transform.position.y+","+mFocusCharacterGameObject.transform.position.z);
					mCharacterMarkPos = mFocusCharacterGameObject.transform.localPosition;
					mCharacterRotation = mFocusCharacterGameObject.transform.localEulerAngles;
				}
				else{
					mFocusCharacterGameObject = focusSticker.focusCharacter.GameObject.transform.FindChild("Root_Joint/ch_a/ch_b/body_skeleton").gameObject;
					Log.E("character markpos = "+mFocusCharacterGameObject.gameObject.name+","+mFocusCharacterGameObject.transform.localPosition.x+","+mFocusCharacterGameObject.transform.localPosition.y+","+mFocusCharacterGameObject.transform.localPosition.z);
					mCharacterMarkPos = focusSticker.focusCharacter.GameObject.transform.localPosition;
					mCharacterRotation = focusSticker.focusCharacter.GameObject.transform.localEulerAngles;
				}
				
			}
		}
		
		mbTouchDown = true;
	}
	
	/// <summary>
	/// While recording, commits the text position or reports a character move, then resumes
	/// recording, frame playback and the background video. Otherwise it stores the text position,
	/// writes the text JSON only if saving is enabled, saves, and reports the character move.
	/// </summary>
	private void OnTouchUp(Vector3 pos){
		this.mbTouchDown = false;
		ResourceManager resourceManager = FrameworkManager.Instance.mResourceManager;
		StickerManager stickerManager = FrameworkManager.Instance.mStickerFramework;
		if (FrameworkManager.Instance.mVideoFramework.mIsRecord) {
			
			if (mHitObject != null && mHitObject.name.ToLower ().StartsWith ("text")) {
				Vector3 textPos = FrameworkManager.Instance.mVideoFramework.mTextProperty.mTextObject.transform.localPosition;
				FrameworkManager.Instance.mVideoFramework.mTextProperty.SetPos (textPos);
			}
			else {
				
				Sticker _sticker = FrameworkManager.Instance.mStickerFramework.GetFocusSticker ();
				if (_sticker != null){
					FrameworkManager.Instance.mStateMachine.CurrentState.OnCharacterMove(_sticker.focusCharacter);
				}
				
			}
			
			FrameworkManager.Instance.mVideoFramework.VideoRecordResume ();
			FrameworkManager.Instance.mVideoFramework.FrameResume ();
			XcodeToUnity.OnPauseVideoBackGround (false);
		} else {
			
			Vector3 textPos = FrameworkManager.Instance.mVideoFramework.mTextProperty.mTextObject.transform.localPosition;
			FrameworkManager.Instance.mVideoFramework.mTextProperty.SetPos (textPos);
			StateData data = FrameworkManager.Instance.mResourceManager.mStateData;
			if (data.isSave) {
				data.mTextJson = FrameworkManager.Instance.mVideoFramework.mTextProperty.ToJson ();
			}
			
			data.Save ();
			
			
			Sticker _sticker = FrameworkManager.Instance.mStickerFramework.GetFocusSticker ();
			if (_sticker != null) {
				FrameworkManager.Instance.mStateMachine.CurrentState.OnCharacterMove(_sticker.focusCharacter);
			}
		}
		
		// Marks and updates the text position in both cases. mHitObject is then cleared and the
		// trash can is told to close.
		FrameworkManager.Instance.mVideoFramework.mTextProperty.MarkPos ();
		FrameworkManager.Instance.mVideoFramework.mTextProperty.UpdatePos ();
		
		this.mHitObject = null;
		if (trash_button != null) {
			trash_button.SendMessage ("close_trashcan");
		}
	}
	
	public delegate void onExecuteCallBack();
}
