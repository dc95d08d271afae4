/*
 * Runs the VR video playback state: it takes over the scene, drives a Cardboard camera rig, and
 * forwards playback, tag and back events to the native side through XcodeToUnity. OnEnter starts
 * the waitforInit coroutine, which waits for the sticker framework and the second camera. It then
 * frees caches, finds or builds the Cardboard rig, subscribes to SDK and head callbacks, resumes
 * any pending post and applies the screen mode through setVrMode. While active, onUpdate and the
 * head callback fix camera orientation every frame, and the touch handlers turn drags into yaw of
 * the "vrScene" object and taps into tag clicks. For cylinder backgrounds narrower than 360
 * degrees, both drags and head turns are held so the panorama's edges do not enter the view.
 * OnExit unsubscribes, releases the background and hands the second camera and ScreenRender back
 * to the normal scene.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using JsonFx;
using JsonFx.Json;
using UnityEngine.UI;

public class StateOfVrPlayMode : State
{
	/// <summary>
	/// Post id that incoming tags must match in setTags; it is also sent with tag clicks and is
	/// cleared in OnExit.
	/// </summary>
	public string mKeepPostId = string.Empty;

	/// <summary>
	/// Video texture taken from the resource manager in setVrSceneModel; clearTexture paints it
	/// black.
	/// </summary>
	private Texture2D texture;
	public List<GameObject> mFocusObjects = new List<GameObject>();

	private GameObject mVrBackground;
	private GameObject mTargetScreenRender;
	private GameObject mUIEventSystem;
	private GameObject mVrFocus;
	private GameObject mUIBackground;
	public GameObject mVrHead;
	private GameObject mDefaultGameObject;
	/// <summary>
	/// Created once per state object and cleared whenever a new video starts, on exit, and when
	/// tags arrive with an empty post id.
	/// </summary>
	public TagManager mTagManager;

	public GameObject mVrScene;
	public bool mIsMenuOn = false;
	public Camera mVrMainCamera;
	public Camera mVrEditCamera;
	private Camera mVrLeftCamera;
	private Camera mVrRightCamera;
	/// <summary>
	/// Id of the post last passed to playVR; if it is still set when the state is re-entered,
	/// waitforInit plays it again.
	/// </summary>
	public string mPlayPostId = string.Empty;
	/// <summary>
	/// Position in mVrIdList used only by playNext and playPrev; playVR called directly does not
	/// update it.
	/// </summary>
	public int mCurrentVideoIdIndex;
	/// <summary>
	/// Ids appended by setVRList in arrival order without removing duplicates; toggleMenu refuses
	/// to open the menu while it is empty.
	/// </summary>
	public List<string> mVrIdList = new List<string>();
    private CardboardReticle mReticle;

	public string mThumbURL;
	public string mVideoURL;

	/// <summary>
	/// True while a list request sent by getVrList is waiting for setVRList.
	/// </summary>
	private bool mGetVrlist = false;
	/// <summary>
	/// Set once setVRList receives an empty batch, after which getVrList stops asking for more.
	/// </summary>
	private bool mVrlistFinish = false;
	/// <summary>
	/// Applied by waitforInit through setVrMode, and then overwritten by each later setVrMode call.
	/// </summary>
	public VR_SCREEN_MODE mVrScreenMode = VR_SCREEN_MODE.VR_SCREEN_MODE_HOME;
	private RenderTexture mRenderTexture;
	private Texture mScreenRenderTexture;
	public bool mIsVideoMenuOn = false;
	private int mVrStartPage = 0;
	private int mVrTotalPage = 0;
	/// <summary>
	/// Text visibility saved on entry, because entry forces text off; OnExit restores it.
	/// </summary>
	private bool mIsTextVisible = false;
	private UIManager mUIManager;
	private VrPlayerMenu mVrPlayMenu;
	private VrVideoMenu mVrVideoMenu;
	/// <summary>
	/// Gate for toggleMenu. It is false during setup and in fullscreen and home modes, true in
	/// cardboard mode, and reset to true in OnExit.
	/// </summary>
	private bool mOnTrigger = true;
	/// <summary>
	/// One 64x64 block of opaque black (4096 pixels), built once in waitforInit and stamped across
	/// the texture by clearTexture.
	/// </summary>
	Color32[] mColorBuffer = null;
	/// <summary>
	/// True from the start of waitforInit until setup finishes. isInit reports it to the state
	/// machine.
	/// </summary>
	bool mIsInit = false;
    private CardboardHead mVrCardBoardHead;
    /// <summary>
    /// Horizontal span in degrees of the cylinder panorama. It is recomputed on every drag and head
    /// update, and reduced in fullscreen by the gap between visible and vertical field of view.
    /// </summary>
    private float mBackgroundAngle = 0;
    private float mVrSceneAngle = 0;
    /// <summary>
    /// Head euler angles from the previous head update. The yaw difference against the current head
    /// gives headTurn.
    /// </summary>
    public Vector3 mLastHeaderAngle = Vector3.zero;

	/// <summary>
	/// Edge locks set when a head turn carries a view edge past the panorama's lower (Min) or upper
	/// (Max) edge. While either lock is set, the scene is turned with the head.
	/// </summary>
	private bool mIsLockMin = false;
	private bool mIsLockMax = false;
	private float mVrSceneHeightMaxAngle = 359.5f;
	private float mVrSceneHeightMinAngle = 1.14f;

	public VR_BGMODEL mBackgroundModel = VR_BGMODEL.VR_UNKNOW;
    /// <summary>
    /// When true, the next head update only records the baseline head angle and clears both edge
    /// locks.
    /// </summary>
    public bool mIsResetLastHeadAngle = true;
    public bool isEnableClick = true;
    public DeviceOrientation mLastDeviceOrientation;
    /// <summary>
    /// Main camera angle recorded in onUpdate for cylinder fullscreen playback in the four upright
    /// device orientations; FaceUp and FaceDown do not record it.
    /// </summary>
    public Vector3 lastCameraAngle;

	public StateOfVrPlayMode(): base(StateMachine.StateName.VRPLAY_MODE)
	{
		mTagManager = new TagManager ();
	}

	/// <summary>
	/// Valid only after waitforInit has found the Cardboard head.
	/// </summary>
	public Transform Target
	{
		get 
		{ return mVrHead.GetComponent<CardboardHead>().target; }
	}

	/// <summary>
	/// Coroutine started by OnEnter. Each wait yields one frame at a time, so entry can take
	/// several frames. Setup runs only if this state is still current once the waits end.
	/// </summary>
	public IEnumerator waitforInit()
	{
		mIsInit = true;

		// Built only on the first entry; its 64x64 size matches the block size used in
		// clearTexture.
		if (mColorBuffer == null) 
		{
			mColorBuffer = new Color32[4096];
			Color black = new Color32 (0, 0, 0, 255);
			for (int i = 0; i < mColorBuffer.Length; i++) 
			{
				mColorBuffer [i] = black;
			}
		}

		yield return new WaitForEndOfFrame ();
		// Polls once per frame until the sticker framework reports ready, logging each miss.
		while (!FrameworkManager.Instance.mStickerFramework.isReady ()) 
		{
			Log.E ("wait for mStickerFramework ready!!");
			yield return new WaitForEndOfFrame ();
		}
		yield return new WaitForEndOfFrame ();
		FrameworkManager.Instance.mVideoFramework.hideVRScene ();

		// The second camera must exist, because setup disables it and the modes read its
		// targetTexture.
		while (FrameworkManager.Instance.mSceneManager.mSecondCamera == null) {
			Log.E ("wait for seconde camera");
			yield return new WaitForEndOfFrame ();
		}

        XcodeToUnity.OnStopVRVideo();
		// The state machine may have moved on during the waits. In that case setup is skipped and
		// mIsInit stays true.
		if (!FrameworkManager.Instance.mStateMachine.CurrentState.STATE_NAME.Equals (STATE_NAME)) 
		{
			Log.E ("VrPlay state is not current!!!");
		}
		else
		{
			// Blocks menu toggling until setVrMode decides whether triggers are allowed in the
			// chosen mode.
			mOnTrigger = false;
			// Menus are registered with the UIManager once per state object; later entries reuse
			// them.
			if (mUIManager == null) 
			{
				mUIManager = GameObject.Find ("UIManager").GetComponent<UIManager> ();
				mVrPlayMenu = (VrPlayerMenu)mUIManager.registerUI (new VrPlayerMenu (this));
				mVrVideoMenu = (VrVideoMenu)mUIManager.registerUI (new VrVideoMenu (this));
			}

			FrameworkManager.Instance.mSceneManager.mSecondCamera.enabled = false;
			FrameworkManager.Instance.mStickerFramework.clear (false);
			// Frees the video framework's background texture and its file name before VR content
			// loads.
			if(FrameworkManager.Instance.mVideoFramework.mBackgroundTexture != null)
			{
				FrameworkManager.Instance.mVideoFramework.mBackgroundFilename = string.Empty;
				GameObject.Destroy(FrameworkManager.Instance.mVideoFramework.mBackgroundTexture);
				FrameworkManager.Instance.mVideoFramework.mBackgroundTexture = null;
			}
			// Empties face, text, texture and asset bundle caches, then unloads unused assets, to
			// make room for the VR video.
			FrameworkManager.Instance.mResourceManager.mFaceTextureControl.Clear();
			FrameworkManager.Instance.mResourceManager.mTextTextureManager.clear ();
			FrameworkManager.Instance.mResourceManager.clearTextureCache ();
			FrameworkManager.Instance.mResourceManager.mAssetBundleCache.clearAll ();
			FrameworkManager.Instance.UnloadUnusedAssets ();

			// ScreenRender is found only once and hidden here; setVrMode shows it again for
			// fullscreen and home modes.
			if (mTargetScreenRender == null) 
			{
				mTargetScreenRender = GameObject.Find ("ScreenRender");
				mTargetScreenRender.SetActive (false);
			}
				
			// Reuses an existing "vrScene" or creates an empty one. The yaw is reset to 90 on
			// every entry, so drags from an earlier session do not carry over.
			mVrScene = GameObject.Find ("vrScene");
			if (mVrScene == null) 
			{
				mVrScene = new GameObject ();
				mVrScene.name = "vrScene";
			}
			mVrScene.transform.localEulerAngles = new Vector3 (0, 90, 0);

			mIsTextVisible = FrameworkManager.Instance.mVideoFramework.mTextProperty.isTextVisible;
			FrameworkManager.Instance.mVideoFramework.mTextProperty.isTextVisible = false;
			if (mDefaultGameObject == null) 
			{
				mDefaultGameObject = (GameObject)FrameworkManager.Instance.mResourceManager.GetValue (ResourceManager.MAINOBJECT);
			}
			// The Cardboard rig is cached under VRMAIN. On re-entry it is reactivated and the
			// reticle and menus are hidden; mVrFocus here still holds the reticle found on the
			// previous entry.
			GameObject cardBoardMain = (GameObject)FrameworkManager.Instance.mResourceManager.GetValue (ResourceManager.VRMAIN);
			if (cardBoardMain != null) 
			{
				cardBoardMain.SetActive (true);
				mVrFocus.SetGameObjectLayer (LayerMask.NameToLayer ("Hide"));
				mUIManager.Hide (mVrPlayMenu.UIName);
				mUIManager.Hide (mVrVideoMenu.UIName);
				mIsMenuOn = false;
			} 
			else 
			{
				Object prefabs = Resources.Load("Prefabs/CardboardMain");
				cardBoardMain = Object.Instantiate(prefabs) as GameObject;
				// The clone name must match the paths passed to GameObject.Find below, or every
				// lookup fails.
				cardBoardMain.name = "CardboardMain(Clone)";
				FrameworkManager.Instance.mResourceManager.SetValue (ResourceManager.VRMAIN, cardBoardMain);
			}
			// All rig lookups below depend on this exact hierarchy under
			// CardboardMain(Clone)/Head.
			mVrMainCamera = GameObject.Find ("CardboardMain(Clone)/Head/Main Camera").GetComponent<Camera> ();
			mVrMainCamera.GetComponent<Camera>().cullingMask = ErrorHandle.vrPlayModeCullMask;
			mVrEditCamera = GameObject.Find ("CardboardMain(Clone)/Head/EditCamera").GetComponent<Camera> ();
	        mVrEditCamera.transform.localEulerAngles = Vector3.zero;
			mVrEditCamera.enabled = false;
	        mVrCardBoardHead = GameObject.Find("CardboardMain(Clone)/Head").GetComponent<CardboardHead>();
			mVrRightCamera = GameObject.Find ("CardboardMain(Clone)/Head/Main Camera/Main Camera Right").GetComponent<Camera>();
			mVrLeftCamera = GameObject.Find ("CardboardMain(Clone)/Head/Main Camera/Main Camera Left").GetComponent<Camera>();
			mVrFocus = GameObject.Find ("CardboardMain(Clone)/Head/Main Camera/CardboardReticle");
			// The trash button is moved to the "Hide" layer so it is not drawn in this state.
			GameObject vrTrushCan = GameObject.Find ("CardboardMain(Clone)/Head/trash_button"); 
			vrTrushCan.SetGameObjectLayer (LayerMask.NameToLayer("Hide"));
			mVrHead = GameObject.Find ("CardboardMain(Clone)/Head");
	        mReticle = mVrFocus.GetComponent<CardboardReticle>();
			mUIBackground = GameObject.Find ("CardboardMain(Clone)/Head/uibg");
			// The reticle stays active but on the "Hide" layer, and the UI background is made
			// fully transparent, until a mode or click shows them.
			mVrFocus.SetActive (true);

			mVrFocus.SetGameObjectLayer(LayerMask.NameToLayer("Hide"));
			setUIBGColor (new Color(1, 1, 1, 0));

			FrameworkManager.Instance.mSceneManager.mSecondCamera.enabled = false;
			if (mUIEventSystem == null) 
			{
				mUIEventSystem = GameObject.Find ("EventSystem");
				mUIEventSystem.GetComponent<UnityEngine.EventSystems.EventSystem>().UpdateModules();
			}

			// Each handler is removed before it is added, so repeated entries never leave
			// duplicate subscriptions.
			Cardboard.SDK.OnBackButton -= onVrBack;
			Cardboard.SDK.OnBackButton += onVrBack;

			Cardboard.SDK.OnTrigger -= onTrigger;
			Cardboard.SDK.OnTrigger += onTrigger;

			Cardboard.SDK.OnClick -= onClick;
			Cardboard.SDK.OnClick += onClick;

			mVrCardBoardHead.OnHeadUpdated -= onVrPlayUpdateHeader;
			mVrCardBoardHead.OnHeadUpdated += onVrPlayUpdateHeader;

			// Resumes the last post and moves the play menu to its page.
			if (!string.IsNullOrEmpty (mPlayPostId)) 
			{
				mVrPlayMenu.SetCurrentPageByPageId (mPlayPostId);
				playVR (mPlayPostId);
			}
				
			// Needs the cameras, reticle, event system and ScreenRender found above.
			setVrMode (mVrScreenMode);

			XcodeToUnity.OnState ((int)StateMachine.StateName.VRPLAY_MODE);
			XcodeToUnity.OnUnity3dReady ();

			// Unregistered first so that re-entry cannot register onUpdate twice.
			FrameworkManager.Instance.UnRegisterUpdate (onUpdate);
			FrameworkManager.Instance.RegisterUpdate (onUpdate);
			mIsInit = false;
		}

		Log.E ("quality = " + FrameworkManager.Instance.mVideoFramework.mVRModelQuality + ":" + FrameworkManager.Instance.mVideoFramework.mVRExportTextureQuality);
		
		Log.E("VrPlay:VrPlay init ok");
	}

    public override void OnEnter(State previousState)
    {
		FrameworkManager.Instance.StartCoroutine (waitforInit ());
    }

	/// <summary>
	/// Handles a click on empty space. In fullscreen it only opens the menu. In cardboard mode, a
	/// hidden reticle is moved to the "vr" layer, or a visible reticle that has no focus object is
	/// hidden; either way the menu is toggled and the video menu disabled. Home mode does nothing.
	/// </summary>
	public void OnEnumClick()
	{
		Log.E ("action onclick ");
		if (mVrScreenMode == VR_SCREEN_MODE.VR_SCREEN_MODE_FULLSCREEN) 
		{
			if (!mIsMenuOn) 
			{
				toggleMenu ();
			}
		} 
		else if (mVrScreenMode == VR_SCREEN_MODE.VR_SCREEN_MODE_CARDBOARD) 
		{
			if (mVrFocus.layer == LayerMask.NameToLayer ("Hide")) 
			{
				mVrFocus.SetGameObjectLayer (LayerMask.NameToLayer ("vr"));
				toggleMenu ();
				mUIManager.Disable (mVrVideoMenu.UIName);
			}
			else if(mReticle.focusObject == null)
			{
				mVrFocus.SetGameObjectLayer (LayerMask.NameToLayer ("Hide"));
				toggleMenu ();
				mUIManager.Disable (mVrVideoMenu.UIName);
			}
		}

		// Removes itself from the frame update list, so if it has been registered as an update
		// callback it runs only once.
		FrameworkManager.Instance.UnRegisterUpdate (OnEnumClick);
	}

	void onClick()
	{
		// Only clicks that land on no UI object under the gaze go on to OnEnumClick; clicks on UI
		// are left to the event system.
		GazeInputModule gaze = mUIEventSystem.GetComponent<GazeInputModule>();
		GameObject go = gaze.GetCurrentGameObject();
		if (go == null) 
		{
			OnEnumClick ();
		}
	}

    void onTrigger()
    {
        if (!mOnTrigger)
        {
            return;
        }
    }

	/// <summary>
	/// The back button is handled entirely by the native side.
	/// </summary>
	void onVrBack()
	{
		XcodeToUnity.OnVrBack ();
	}

	/// <summary>
	/// Per-frame update registered by waitforInit. It fixes the main camera's roll from the
	/// background model, the screen mode and the orientation, then notifies the native side.
	/// </summary>
	void onUpdate()
	{ 
		if (mBackgroundModel == VR_BGMODEL.VR_CYLINDER) {
			// Cylinder in cardboard mode: the camera is zeroed, leaving orientation to the head.
			if (mVrScreenMode == VR_SCREEN_MODE.VR_SCREEN_MODE_CARDBOARD) {
				mVrMainCamera.transform.localEulerAngles = Vector3.zero;
			} else if (mVrScreenMode == VR_SCREEN_MODE.VR_SCREEN_MODE_HOME) {
				// Cylinder in home mode: the roll follows the screen orientation the app is
				// displayed in.
				switch (Screen.orientation) {
				case ScreenOrientation.LandscapeLeft:
					{
						mVrMainCamera.transform.localEulerAngles = ErrorHandle.mVRZ270;
						break;
					}
				case ScreenOrientation.Portrait:
					{
						mVrMainCamera.transform.localEulerAngles = ErrorHandle.mVRZ0;
						break;
					}
				case ScreenOrientation.LandscapeRight:
					{
						mVrMainCamera.transform.localEulerAngles = ErrorHandle.mVRZ90;
						break;
					}
				case ScreenOrientation.PortraitUpsideDown:
					{
						mVrMainCamera.transform.localEulerAngles = ErrorHandle.mVRZ180;
						break;
					}
				default:
					break;
				}
			} else {
				// Cylinder in fullscreen follows the physical device orientation instead. Both
				// landscape orientations map to one angle, and both portrait orientations plus
				// face-up/down map to another.
				switch (Input.deviceOrientation) {
				case DeviceOrientation.LandscapeLeft: {
                        mVrMainCamera.transform.localEulerAngles = ErrorHandle.mVRZ0;
                        lastCameraAngle = mVrMainCamera.transform.localEulerAngles;
                        break;
                    }
				case DeviceOrientation.Portrait: {
                        mVrMainCamera.transform.localEulerAngles = ErrorHandle.mVRZ90;
                        lastCameraAngle = mVrMainCamera.transform.localEulerAngles;
                        break;
                    }
				case DeviceOrientation.LandscapeRight: {
                        mVrMainCamera.transform.localEulerAngles = ErrorHandle.mVRZ0;
                        lastCameraAngle = mVrMainCamera.transform.localEulerAngles;
                        break;
                    }
				case DeviceOrientation.PortraitUpsideDown: {
                        mVrMainCamera.transform.localEulerAngles = ErrorHandle.mVRZ90;
                        lastCameraAngle = mVrMainCamera.transform.localEulerAngles;
                        break;
                    }
                case DeviceOrientation.FaceUp:
                case DeviceOrientation.FaceDown:
                    {
                        mVrMainCamera.transform.localEulerAngles = ErrorHandle.mVRZ90;
                        break;
                    }
				default :
					break;
				}
			}
		} 
		else 
		{
            // Sphere or unknown model: the edit camera copies the main camera's field of view each
            // frame.
            mVrEditCamera.fieldOfView = mVrMainCamera.fieldOfView;
			if(mVrScreenMode == VR_SCREEN_MODE.VR_SCREEN_MODE_HOME)
			{
                switch (Screen.orientation)
                {
                    case ScreenOrientation.LandscapeLeft:
                        {
                            mVrMainCamera.transform.localEulerAngles = ErrorHandle.mVRZ270;
                            break;
                        }
                    case ScreenOrientation.Portrait:
                        {
                            mVrMainCamera.transform.localEulerAngles = ErrorHandle.mVRZ0;
                            break;
                        }
                    case ScreenOrientation.LandscapeRight:
                        {
                            mVrMainCamera.transform.localEulerAngles = ErrorHandle.mVRZ90;
                            break;
                        }
                    case ScreenOrientation.PortraitUpsideDown:
                        {
                            mVrMainCamera.transform.localEulerAngles = ErrorHandle.mVRZ180;
                            break;
                        }
                }
            }else
			{
				// Outside home mode, the main camera is zeroed and the edit camera gets a fixed
				// rotation.
				mVrMainCamera.transform.localEulerAngles = Vector3.zero;
				mVrEditCamera.transform.localEulerAngles = ErrorHandle.mVRZ90;
			}
		}
		XcodeToUnity.OnUpdateVRVideo ();
	}

    /// <summary>
    /// Undoes entry. It turns off Cardboard VR features and unsubscribes all callbacks, then
    /// releases the background and gives the second camera and ScreenRender back to the regular
    /// scene. The null checks let it run even if setup never finished.
    /// </summary>
    public override void OnExit(State nextState)
    {
		if (Cardboard.SDK != null) 
		{
			Cardboard.SDK.VRModeEnabled = false;
			Cardboard.SDK.EnableAlignmentMarker = false;
			Cardboard.SDK.EnableSettingsButton = false;
			Cardboard.device.SetUILayerEnabled(false);
			Cardboard.SDK.BackButtonMode = Cardboard.BackButtonModes.Off;

			Cardboard.SDK.OnBackButton -= onVrBack;
			Cardboard.SDK.OnTrigger -= onTrigger;
			Cardboard.SDK.OnClick -= onClick;
			if (mVrCardBoardHead != null)
				mVrCardBoardHead.OnHeadUpdated -= onVrPlayUpdateHeader;
		}
		mTagManager.clear ();
		XcodeToUnity.OnStopVRVideo ();
		destoryBackground ();
		mOnTrigger = true;
		if (mVrMainCamera != null) 
		{
			mVrMainCamera.targetTexture = null;
			mVrMainCamera.transform.localEulerAngles = Vector3.zero;
		}

		FrameworkManager.Instance.mVideoFramework.mTextProperty.isTextVisible = mIsTextVisible;
		FrameworkManager.Instance.UnRegisterUpdate (onUpdate);
		GameObject cardBoardMain = (GameObject)FrameworkManager.Instance.mResourceManager.GetValue (ResourceManager.VRMAIN);
		if (cardBoardMain != null) 
		{
			cardBoardMain.SetActive (false);
		}
		if (FrameworkManager.Instance.mSceneManager != null && FrameworkManager.Instance.mSceneManager.mSecondCamera != null) 
		{
			FrameworkManager.Instance.mSceneManager.mSecondCamera.enabled = true;
		}
		if (mTargetScreenRender != null) 
		{
			mTargetScreenRender.transform.localEulerAngles = new Vector3 (0, 0, 0);
			mTargetScreenRender.SetActive (true);	
			// ScreenRender shows the second camera's output again instead of the VR render target.
			mTargetScreenRender.GetComponent<MeshRenderer> ().material.mainTexture = FrameworkManager.Instance.mSceneManager.mSecondCamera.targetTexture;
		}
		if (mDefaultGameObject != null) 
		{
			mDefaultGameObject.SetActive (true);
		}

		if (mUIManager != null) 
		{
			if (mVrPlayMenu != null) 
			{
				mUIManager.Hide (mVrVideoMenu.UIName);
			}
			if (mVrVideoMenu != null) 
			{
				mUIManager.Hide (mVrPlayMenu.UIName);
			}
		}

		if (mVrEditCamera != null) {
			mVrEditCamera.transform.localEulerAngles = ErrorHandle.mVRDefaultEditCameraRot;
		}
		mIsMenuOn = false;
		mKeepPostId = string.Empty;

		Log.E ("VrPlay:OnExit...");
    }

    public override void AddCharacter(bool isLocalUser, string userId, int characterId, Character.CharacterCreatedCallback onCreatedCallback, Character.CharacterCreatedCallback animationCallback, bool quickEnter)
    {
        // not support
    }

    public override void EquipAccessorySet(string userId, string ids, string pkgids)
    {
        // not support
    }

	/// <summary>
	/// Called with each batch of ids. For example, a list of 3 receiving ["a","b"] grows to 5. An
	/// empty batch marks the list finished so getVrList stops requesting.
	/// </summary>
	public void setVRList(string[] ids)
	{
		Log.E ("mIdlist = " + mVrIdList.Count + ":" + ids.Length);
		mGetVrlist = false;
		if (ids.Length == 0) 
		{
			mVrlistFinish = true;
		}
		for (int i = 0; i < ids.Length; i++) 
		{
			mVrIdList.Add (ids [i]);
		}
	}

    /// <summary>
    /// Returns false without changing anything when triggers are disabled or no ids have arrived;
    /// otherwise it flips the play menu.
    /// </summary>
    public bool toggleMenu()
    {
		if (!mOnTrigger || mVrIdList.Count == 0) 
		{
			return false;
		}
		showUI (!mIsMenuOn);
		return true;
    }

	/// <summary>
	/// Keeps mIsMenuOn and mIsVideoMenuOn equal to whether the play menu is showing.
	/// </summary>
	public void showUI(bool isShow)
	{
		if (isShow) 
		{
			mUIManager.Show (mVrPlayMenu.UIName);
			mIsMenuOn = true;
			mIsVideoMenuOn = true;
		} 
		else 
		{
			mUIManager.Hide (mVrPlayMenu.UIName);
			mIsMenuOn = false;
			mIsVideoMenuOn = false;
		}
	}

	/// <summary>
	/// Plain concatenation: id "abc" gives mVideoURL followed by "abc.mp4", so mVideoURL must
	/// already end with any separator.
	/// </summary>
	public string getVideoUrl(string id)
	{
		return mVideoURL + id + ".mp4";

	}

	public string getThumburl(string id)
	{
		return mThumbURL + id + ".jpg";
	}

	/// <summary>
	/// Needs texture from setVrSceneModel and mColorBuffer from waitforInit. The tile counts use
	/// integer division: a 1000-pixel-wide texture gets 15 blocks covering 960 columns, and the
	/// last 40 stay untouched.
	/// </summary>
	public void clearTexture()
	{
		Log.E ("clear texture!!!");
        int w = texture.width / 64;
        int h = texture.height / 64;
        for (int i = 0; i < w; i++)
        {
            for (int j = 0; j < h; j++)
            {
				texture.SetPixels32(i * 64, j * 64, 64, 64, mColorBuffer);
            }
        }
        // Apply uploads the modified pixels to the GPU; without it the black would not show.
        texture.Apply();
	}

	/// <summary>
	/// Records the post, then asks the native side for its info as JSON. An empty string skips
	/// straight to playback.
	/// </summary>
	public void playVR(string videoid)
	{
		mPlayPostId = videoid;
		string info = XcodeToUnity.OnGetVideoInfo(videoid);
		if(info.Length > 0)
		{
			
			Debug.LogError("OnGetVideoInfo:" + info);
			Dictionary<string, object> infoTags = JsonReader.Deserialize<Dictionary<string,object>> (info);

			bool isvr = false;
			float sceneangle = 0;
			if(infoTags.ContainsKey("isvr"))
			{
				// Only the exact value "1" counts as VR. Then scene_angle must be present and
				// parseable by float.Parse, which throws otherwise.
				isvr = infoTags["isvr"].ToString ().Equals ("1");
			}
			if(isvr)
			{
				sceneangle = float.Parse(infoTags["scene_angle"].ToString());
				FrameworkManager.Instance.mVideoFramework.resetSceneAngle(sceneangle, videoid);
			}
		}
		// Tags of the previous video are dropped before the new one starts.
		mTagManager.clear ();
		XcodeToUnity.OnPlayVRVideo (getVideoUrl(videoid));
	}

	/// <summary>
	/// Rewires cameras, input modules, menus and ScreenRender for one of three modes, then stores
	/// the mode. It requires that waitforInit has found all rig objects.
	/// </summary>
	public void setVrMode(VR_SCREEN_MODE mode)
	{
		switch(mode)
		{
		case VR_SCREEN_MODE.VR_SCREEN_MODE_CARDBOARD:
			{
                // Cardboard mode uses stereo rendering straight to the screen through the eye
                // cameras. Input comes only from gaze, and triggers are enabled.
                Application.targetFrameRate = 30; // 视频30帧
				Cardboard.SDK.VRModeEnabled = true;
				Cardboard.SDK.EnableAlignmentMarker = true;
				Cardboard.SDK.EnableSettingsButton = true;
				Cardboard.device.SetUILayerEnabled(true);
				Cardboard.SDK.BackButtonMode = Cardboard.BackButtonModes.On;
				mUIEventSystem.GetComponent<UnityEngine.EventSystems.TouchInputModule>().enabled = false;
				mUIEventSystem.GetComponent<UnityEngine.EventSystems.StandaloneInputModule>().enabled = false;
				mUIEventSystem.GetComponent<GazeInputModule>().enabled = true;
				mOnTrigger = true;
				FrameworkManager.Instance.mSceneManager.mSecondCamera.enabled = false;
				Log.E ("main camera root = " + Camera.main.transform.root.name);
				mTargetScreenRender.transform.localEulerAngles = Vector3.zero;
				mTargetScreenRender.GetComponent<MeshRenderer> ().material.mainTexture = FrameworkManager.Instance.mSceneManager.mSecondCamera.targetTexture;
				mTargetScreenRender.SetActive (false);
				mDefaultGameObject.SetActive (false);
				// Tagging it MainCamera makes Camera.main return this camera. The other modes
				// untag it, so Camera.main resolves to another camera.
				mVrMainCamera.tag = "MainCamera";
				mVrMainCamera.targetTexture = null;
				mVrLeftCamera.targetTexture = null;
				mVrRightCamera.targetTexture = null;
				mVrLeftCamera.enabled = true;
				mVrRightCamera.enabled = true;
				Log.E ("main camera root = " + Camera.main.transform.root.name);
				// mOnTrigger is already true here, so an open menu is closed unless the id list is
				// empty.
				if (mIsMenuOn) 
				{
					toggleMenu ();
				}
				mVrMainCamera.transform.localEulerAngles = Vector3.zero;
				mUIManager.Show (mVrVideoMenu.UIName);
				mUIManager.gameObject.SetActive (true);
				setUIBGColor (Color.clear);
				mVrFocus.SetGameObjectLayer(LayerMask.NameToLayer("vr"));
			}
			break;
		// Fullscreen mode renders the main camera into the video framework's VR render target and
		// shows that texture on ScreenRender. The UIManager object is deactivated.
		case VR_SCREEN_MODE.VR_SCREEN_MODE_FULLSCREEN:
			{
				Application.targetFrameRate = 30;
				Cardboard.SDK.EnableAlignmentMarker = false;
				Cardboard.SDK.EnableSettingsButton = false;
				Cardboard.SDK.VRModeEnabled = false;
				Cardboard.SDK.BackButtonMode = Cardboard.BackButtonModes.On;
				Cardboard.device.SetUILayerEnabled (true);
				mUIEventSystem.GetComponent<UnityEngine.EventSystems.TouchInputModule>().enabled = false;
				mUIEventSystem.GetComponent<UnityEngine.EventSystems.StandaloneInputModule>().enabled = false;
				mUIEventSystem.GetComponent<GazeInputModule>().enabled = false;
				mOnTrigger = false;
				mUIManager.Hide (mVrVideoMenu.UIName);
				mUIManager.gameObject.SetActive (false);
				mRenderTexture = FrameworkManager.Instance.mVideoFramework.getVRRenderTarget;
				mVrMainCamera.tag = "Untagged";
				mVrMainCamera.targetTexture = mRenderTexture;
				mVrLeftCamera.enabled = false;
				mVrRightCamera.enabled = false;
				mTargetScreenRender.SetActive (true);	
				mDefaultGameObject.SetActive (true);
				FrameworkManager.Instance.mSceneManager.mSecondCamera.enabled = false;
				mTargetScreenRender.GetComponent<MeshRenderer> ().material.mainTexture = mRenderTexture;
				mTargetScreenRender.transform.localEulerAngles = new Vector3 (0, 0, 0);

				mVrFocus.SetGameObjectLayer(LayerMask.NameToLayer("Hide"));
				setUIBGColor (Color.clear);
                // UVs are set for portrait, matching how the render target is laid out on
                // ScreenRender.
                FrameworkManager.Instance.mVideoFramework.mCheckRotationEvent.setUVS(ScreenOrientation.Portrait);
			}
			break;
		// Home mode renders the main camera into the second camera's target texture, shown on
		// ScreenRender with landscape-right UVs. It leaves the frame rate unchanged.
		case VR_SCREEN_MODE.VR_SCREEN_MODE_HOME:
			{
                Cardboard.SDK.EnableAlignmentMarker = false;
				Cardboard.SDK.EnableSettingsButton = false;
				Cardboard.SDK.VRModeEnabled = false;
				Cardboard.SDK.BackButtonMode = Cardboard.BackButtonModes.Off;
				Cardboard.device.SetUILayerEnabled(false);
				mUIEventSystem.GetComponent<UnityEngine.EventSystems.TouchInputModule>().enabled = false;
				mUIEventSystem.GetComponent<UnityEngine.EventSystems.StandaloneInputModule>().enabled = false;
				mUIEventSystem.GetComponent<GazeInputModule>().enabled = false;
				mOnTrigger = false;
                mVrMainCamera.transform.localEulerAngles = Vector3.zero;
                mVrMainCamera.tag = "Untagged";
				mVrMainCamera.targetTexture = FrameworkManager.Instance.mSceneManager.mSecondCamera.targetTexture;
				mVrLeftCamera.enabled = false;
				mVrRightCamera.enabled = false;
				mVrMainCamera.gameObject.SetActive (true);
				mTargetScreenRender.SetActive (true);	
				mDefaultGameObject.SetActive (true);
				FrameworkManager.Instance.mSceneManager.mSecondCamera.enabled = false;

				mTargetScreenRender.GetComponent<MeshRenderer> ().material.mainTexture = mVrMainCamera.targetTexture;
				mUIManager.Hide (mVrVideoMenu.UIName);
				mUIManager.gameObject.SetActive (false);
				setUIBGColor (Color.clear);
				mVrFocus.SetGameObjectLayer(LayerMask.NameToLayer("Hide"));
				Log.E ("main camera = " + Camera.main.name);
                FrameworkManager.Instance.mVideoFramework.mCheckRotationEvent.setUVS(ScreenOrientation.LandscapeRight);
            }
			break;
		}
		// Stored after the switch, so a value matching no case only updates the field.
		mVrScreenMode = mode;
		Log.E ("vrScreenMode = " + mode + ":" + mOnTrigger);
	}

	public void onBgClick(ButtonControl control)
	{
		toggleMenu ();	
	}

	/// <summary>
	/// Sends at most one request at a time, and none after an empty batch has arrived.
	/// </summary>
	public void getVrList()
	{
		if (!mGetVrlist && !mVrlistFinish) 
		{
			mGetVrlist = true;
			XcodeToUnity.OnGetVRList ();
		}
	}

	/// <summary>
	/// Plays first and then advances the index. At index 2 with 3 ids, index 3 is not below the
	/// count, so nothing happens.
	/// </summary>
	public void playNext()
	{
		int index = mCurrentVideoIdIndex + 1;
		if (index < mVrIdList.Count) 
		{ 
			playVR(mVrIdList[index]);
			mCurrentVideoIdIndex = index;
		}
	}

	/// <summary>
	/// Steps back one id; at index 0 nothing happens.
	/// </summary>
	public void playPrev()
	{
		int index = mCurrentVideoIdIndex - 1;
		if (index >= 0) 
		{
			playVR (mVrIdList[index]);
			mCurrentVideoIdIndex = index;
		}
	}

	public void setUIBGColor(Color c)
	{
		Log.E ("setUIBGColor");
		mUIBackground.GetComponent<MeshRenderer> ().material.color = c; 
	}

    public override void OnResume()
    {

    }

    public override void OnPause()
    {

    }
 
    public override bool isInit()
    {
        return mIsInit;
    }

	private bool mbMultiTouchDown = false;
	public bool mIsHit = false;
	/// <summary>
	/// Anchor of the current drag in the VR main camera's screen pixels; it is moved forward when a
	/// drag is held at an edge.
	/// </summary>
	public Vector3 mFocusPos;
	public Vector3 mFocusEulAngle;
	public GameObject mFocusGameObject;
	/// <summary>
	/// Scene rotation at touch-down. Each move sets the yaw to this plus the drag's total offset
	/// instead of adding to the last frame.
	/// </summary>
	public Vector3 mSceneAngle = Vector3.zero;
	public bool mbTouchDown = false;
	public bool lastLockLeft = false;
	public bool lastLockRight = false;
	
	/// <summary>
	/// Pixel distance of the drag from its anchor. Beyond 13 pixels the touch no longer counts as a
	/// tag tap.
	/// </summary>
	public float movDistance = 0;
	public bool mIsDisableTag = false;
	/// <summary>
	/// Converts the touch through portrait viewport coordinates into the VR camera's pixel space,
	/// then records the drag start and re-enables tapping.
	/// </summary>
	public override bool OnEventTouchDown(Vector3 pos)
	{
		Vector3 point = Utility.getViewPos (Camera.main, pos,
			                UnityEngine.ScreenOrientation.Portrait);
		mFocusPos = mVrMainCamera.ViewportToScreenPoint (point);
		mSceneAngle = mVrScene.transform.localEulerAngles;
		mbTouchDown = true;
		mIsDisableTag = false;
		Log.E ("OnEventTouchDown:" + pos + ":" + mFocusPos + ":" + Camera.main.gameObject.name);
		return true;
	}

	/// <summary>
	/// Turns a drag into scene yaw. The pixel delta is rotated by the head's roll and scaled to
	/// degrees per pixel. For cylinder panoramas narrower than 360 degrees, a move that would put a
	/// panorama edge inside the view is refused.
	/// </summary>
	public override void OnEventTouchMov(Vector3 pos)
	{
		if (!mbTouchDown) 
		{
			return;
		}
		Vector3 viewPos = Camera.main.ScreenToViewportPoint (pos);
        Vector3 moveto = mVrMainCamera.ViewportToScreenPoint(viewPos);
        float moveX = moveto.x - mFocusPos.x;
        // Y is negated so that dragging up gives a positive value.
        float moveY = -(moveto.y - mFocusPos.y);
        Vector3 viewSize = mVrMainCamera.ViewportToScreenPoint(Vector3.one);
		Log.E ("OnEventTouchMov:" + moveto + ":" + mFocusPos + ":" + Camera.main.gameObject.name);
		movDistance = Vector3.Distance (mFocusPos, moveto);
		if (movDistance > 13) 
		{
			mIsDisableTag = true;
		}
		Pose3D pose = Cardboard.SDK.HeadPose;
		Vector3 headerangle = ErrorHandle.mGyroscope ? pose.Orientation.eulerAngles : Vector3.zero;
		float tempMainAngleZ = headerangle.z * Mathf.Deg2Rad;
		float cosVal = Mathf.Cos (tempMainAngleZ);
		float sinVal = Mathf.Sin (tempMainAngleZ);
		// 矫正坐标方向
		float correctedX = moveX * cosVal + moveY * sinVal;
		float correctedY = moveY * cosVal - moveX * sinVal;
        
		float fov = mVrMainCamera.fieldOfView;
		float horizontalFov = Utility.getCurrentScreenFov (mVrMainCamera);
		// Degrees per pixel. A 90 degree horizontal field of view over 900 pixels gives 0.1, so a
		// 100-pixel drag turns the scene 10 degrees.
		float current_diff_x = horizontalFov / viewSize.x;
		float current_diff_y = fov / viewSize.y;
		float angleX = current_diff_x * correctedX;
		float angleY = current_diff_y * correctedY;
		// Pitch test used below: yaw changes apply only while this sum is above 330 or below 80.
		float combinedPitch = mSceneAngle.x + angleX + headerangle.x;
		if (mBackgroundModel == VR_BGMODEL.VR_CYLINDER) 
		{
			// Edge limits apply only to a partial panorama that is wider than the camera's field
			// of view.
			if(FrameworkManager.Instance.mVideoFramework.vrSceneAngle != 0 && FrameworkManager.Instance.mVideoFramework.vrSceneAngle < 360f 
				&& FrameworkManager.Instance.mVideoFramework.vrSceneAngle > mVrMainCamera.fieldOfView)
			{
				// View centre is the video framework's camera angle plus the head yaw, wrapped
				// once into 0..360.
				float cameraAngle = FrameworkManager.Instance.mVideoFramework.vrCameraAngle;
				cameraAngle += ErrorHandle.mGyroscope ? Cardboard.SDK.HeadPose.Orientation.eulerAngles.y : 0;
				if (cameraAngle > 360f) {
					cameraAngle -= 360f;
				}
                mBackgroundAngle = FrameworkManager.Instance.mVideoFramework.vrSceneAngle;
                float visibleFov = Utility.getCurrentScreenFov(mVrMainCamera);
                if (mVrScreenMode == VR_SCREEN_MODE.VR_SCREEN_MODE_FULLSCREEN)
                {
                    // In fullscreen, a panorama narrower than the visible field of view is not
                    // draggable at all.
                    if (mBackgroundAngle < visibleFov)
                    {
                        return;
                    }
					mBackgroundAngle -= (visibleFov - mVrMainCamera.fieldOfView);
                }
				float sceneYaw = mVrScene.transform.localEulerAngles.y ;
				float viewUpperEdge;
				float sceneLowerEdge;
				float editFov = mVrEditCamera.fieldOfView;
				// sceneUpperEdge and sceneLowerEdge are the panorama's two edges after this move, and
				// viewLowerEdge and viewUpperEdge are the view's edges; all four are brought into
				// 0..360 before they are compared.
				float sceneUpperEdge = sceneYaw + mBackgroundAngle * 0.5f + angleX;
				// In home mode the screen is rotated, so vertical finger motion (angleY) drives
				// yaw.
				if (mVrScreenMode == VR_SCREEN_MODE.VR_SCREEN_MODE_HOME) {
					sceneUpperEdge = sceneYaw + mBackgroundAngle * 0.5f + angleY;
				}
				viewUpperEdge = cameraAngle + editFov * 0.5f;
				sceneLowerEdge = sceneYaw - mBackgroundAngle * 0.5f + angleX;
				if (mVrScreenMode == VR_SCREEN_MODE.VR_SCREEN_MODE_HOME) {
					sceneLowerEdge = sceneYaw - mBackgroundAngle * 0.5f + angleY;
				}
				float viewLowerEdge = cameraAngle - editFov * 0.5f;
				if (viewUpperEdge > 360) {
					viewUpperEdge -= 360;
				}
				if (viewUpperEdge < 0) {
					viewUpperEdge += 360;
				}
				if (viewLowerEdge < 0) {
					viewLowerEdge += 360;
				} 
				if (viewLowerEdge > 360)
                {
                    viewLowerEdge -= 360;
                }
                if (sceneUpperEdge > 360)
                {
                    sceneUpperEdge -= 360;
                }
				if (sceneUpperEdge < 0) {
					sceneUpperEdge += 360;
				}
				if (sceneLowerEdge > 360)
                {
                    sceneLowerEdge -= 360;
                }
                if (sceneLowerEdge < 0)
                {
					sceneLowerEdge = 360 + sceneLowerEdge;
                }
                // When viewLowerEdge is below viewUpperEdge, the view does not cross 0 degrees and
                // one range test suffices. For example, cameraAngle 0 with editFov 60 gives edges
                // 330 and 30; that view wraps, so the else branch splits the test at 360/0.
                if (viewLowerEdge < viewUpperEdge)
                {
                    if ((viewLowerEdge <= sceneLowerEdge && sceneLowerEdge <= viewUpperEdge) || (viewLowerEdge <= sceneUpperEdge && sceneUpperEdge <= viewUpperEdge))
                    {
						// Move refused: the anchor jumps to the current finger and the start yaw
						// to the current scene yaw, so moving back releases the edge without a
						// jump.
						mFocusPos = moveto;
						mSceneAngle.y = sceneYaw;
                        return;
                    }
                }
				else
				{
					if ((sceneLowerEdge > viewLowerEdge && sceneLowerEdge < 360) || (sceneUpperEdge > viewLowerEdge && sceneUpperEdge < 360) || (sceneLowerEdge < viewUpperEdge && sceneLowerEdge >= 0) || (sceneUpperEdge < viewUpperEdge && sceneUpperEdge >= 0))
					{
						mFocusPos = moveto;
						mSceneAngle.y = sceneYaw;
                        return;
					}
				}
               if ((combinedPitch > 330 || combinedPitch < 80))
                {
					if (mVrScreenMode == VR_SCREEN_MODE.VR_SCREEN_MODE_HOME) {
						mVrScene.transform.localEulerAngles = new Vector3 (mSceneAngle.x, mSceneAngle.y + angleY, mSceneAngle.z);
					} else {
						mVrScene.transform.localEulerAngles = new Vector3 (mSceneAngle.x, mSceneAngle.y + angleX, mSceneAngle.z);
					}
                }
			}
		}

		// Home mode applies angleY without the pitch test. Other modes apply angleX only inside
		// the allowed pitch band.
		if (mVrScreenMode == VR_SCREEN_MODE.VR_SCREEN_MODE_HOME) 
		{
			Log.E ("set vrScene = " + mVrScene.transform.localEulerAngles);
			mVrScene.transform.localEulerAngles = new Vector3 (mSceneAngle.x, mSceneAngle.y + angleY, mSceneAngle.z);
		} 
		else 
		{
			if ((combinedPitch > 330 || combinedPitch < 80))
            {
                mVrScene.transform.localEulerAngles = new Vector3(mSceneAngle.x, mSceneAngle.y + angleX, mSceneAngle.z);

				Log.E("set vrScene = " + mVrScene.transform.localEulerAngles);
            }
		}
	}

	/// <summary>
	/// Treats the release as a tap on a tag unless the drag passed 13 pixels. It works only in
	/// fullscreen and home modes and always ends the drag.
	/// </summary>
	public override void OnEventTouchUp(Vector3 pos)
	{
		if (mVrMainCamera == null) 
		{
			return;
		}
        if (mVrScreenMode == VR_SCREEN_MODE.VR_SCREEN_MODE_FULLSCREEN || mVrScreenMode == VR_SCREEN_MODE.VR_SCREEN_MODE_HOME)
        {
			Vector3 viewPos = Camera.main.ScreenToViewportPoint (pos);

			if(mVrScreenMode == VR_SCREEN_MODE.VR_SCREEN_MODE_HOME)
			{
				// Home mode's rotated screen is undone by a 90 degree viewport rotation: (x, y)
				// becomes (1 - y, x).
				viewPos = new Vector3(1 -viewPos.y, viewPos.x, 0);
			}
			if (!mIsDisableTag) {
				Ray ray = mVrMainCamera.ViewportPointToRay (viewPos);
				// RaycastAll does not order its hits by distance. The first hit under "vrScene"
				// that has a "tag"-tagged ancestor wins.
				RaycastHit[] hits = Physics.RaycastAll (ray, Mathf.Infinity);
				for (int i = 0; i < hits.Length; i++) {
					if (hits [i].transform.root.name.Equals ("vrScene")) {
						Transform tag = hits [i].transform;
						Debug.LogError ("hit object = " + tag.name);
						// Walks up from the hit object to the nearest ancestor tagged "tag"; its
						// name is the tag id reported to the native side.
						while (tag != null && !tag.tag.Equals ("tag")) {
							tag = tag.parent;
						}
						if (tag != null) {
							XcodeToUnity.OnTagClick (mKeepPostId, tag.name);
							break;
						}
					}
				}
			}
			mIsDisableTag = false;

		}
		mbTouchDown = false;
	}

    /// <summary>
    /// Head-tracking callback from the Cardboard head. It locks pitch and roll, keeps a partial
    /// cylinder panorama's edges from leaving the view by turning the scene with the head, and sets
    /// the reticle layer.
    /// </summary>
    public void onVrPlayUpdateHeader(GameObject gameobject)
    {
        Vector3 headEuler = gameobject.transform.localEulerAngles;
        // Without a gyroscope, the head is forced to a fixed orientation and unit scale every
        // update.
        if (!ErrorHandle.mGyroscope)
        {
            gameobject.transform.localEulerAngles = ErrorHandle.mVRZ270;
            gameobject.transform.localScale = Vector3.one;
            return;
        }
		float lockedRoll = FrameworkManager.Instance.mVideoFramework.getlockSceneAngle (headEuler.z);

        if (mBackgroundModel == VR_BGMODEL.VR_CYLINDER && FrameworkManager.Instance.mVideoFramework.vrSceneAngle != 0)
        {
            if (FrameworkManager.Instance.mVideoFramework.vrSceneAngle < 360)
            {
                // The first update after a reset only stores the baseline, so headTurn is never
                // measured against a stale angle.
                if (mIsResetLastHeadAngle)
                {
                    mLastHeaderAngle = gameobject.transform.localEulerAngles;
					mIsLockMax = false;
					mIsLockMin = false;
                    mIsResetLastHeadAngle = false;
                    return;
                }
                float cameraAngle = FrameworkManager.Instance.mVideoFramework.vrCameraAngle;
                cameraAngle += gameobject.transform.eulerAngles.y;
                while (cameraAngle > 360f)
                {
                    cameraAngle -= 360f;
                }

                mBackgroundAngle = FrameworkManager.Instance.mVideoFramework.vrSceneAngle;
                float visibleFov = Utility.getCurrentScreenFov(mVrMainCamera);

                if (mVrScreenMode == VR_SCREEN_MODE.VR_SCREEN_MODE_FULLSCREEN)
                {
                    // A panorama narrower than the visible field of view resets the scene angle
                    // and only locks the head's pitch and roll.
                    if (mBackgroundAngle < visibleFov)
                    {
                        FrameworkManager.Instance.mVideoFramework.resetSceneAngle();
                        Vector3 euler = gameobject.transform.localEulerAngles;
                        gameobject.transform.localEulerAngles = new Vector3(ErrorHandle.mLocakCameraAngleX, euler.y, lockedRoll);
                        mLastHeaderAngle = euler;
                        return;
                    }
					mBackgroundAngle -= (visibleFov - mVrMainCamera.fieldOfView);
                }
                float sceneYaw = mVrScene.transform.localEulerAngles.y;
                float editFov = mVrEditCamera.fieldOfView;
                // Yaw the head moved since the last update, later brought into -180..180.
                float headTurn = gameobject.transform.localEulerAngles.y - mLastHeaderAngle.y;
                Vector3 sceneEuler = mVrScene.transform.localEulerAngles;
				float sceneUpperEdge = sceneYaw + mBackgroundAngle * 0.5f;
				float sceneLowerEdge = sceneYaw - mBackgroundAngle * 0.5f;
				float viewLowerEdge = cameraAngle - editFov * 0.5f;
				float viewUpperEdge = cameraAngle + editFov * 0.5f;
                if (headTurn != 0)
                {
                    if (sceneUpperEdge > 360)
                    {
                        sceneUpperEdge -= 360;
                    }
                    if (sceneUpperEdge < 0)
                    {
                        sceneUpperEdge = 360f + sceneUpperEdge;
                    }
                    if (viewLowerEdge > 360)
                    {
                        viewLowerEdge -= 360;
                    }
                    if (viewLowerEdge < 0)
                    {
                        viewLowerEdge = 360f + viewLowerEdge;
                    }
                    if (viewUpperEdge > 360)
                    {
                        viewUpperEdge -= 360;
                    }
                    if (viewUpperEdge < 0)
                    {
                        viewUpperEdge = 360f + viewUpperEdge;
                    }
					if (sceneLowerEdge > 360)
					{
						sceneLowerEdge -= 360;
					}
					if (sceneLowerEdge < 0)
					{
						sceneLowerEdge = 360f + sceneLowerEdge;
					}

					// Unwrapping across 0/360: last yaw 350 and current 10 give -340, which
					// becomes +20.
					if (headTurn < -180) // 当方向向左 即增加
					{
						headTurn += 360;

					} 
					else if (headTurn > 180)
					{
						headTurn -= 360;
					}
					// Turning toward the upper side: the sign of the cross product's Y between the
					// view and panorama upper-edge directions shows which side of the view edge
					// the panorama edge lies on. Positive sets the max lock. Turning the other way
					// clears it.
					if (headTurn > 0) 
					{
						Vector3 viewEdgeDir = Utility.degreeToVector (viewUpperEdge);
						Vector3 sceneEdgeDir = Utility.degreeToVector (sceneUpperEdge);
						Vector3 crossVal = Vector3.Cross (viewEdgeDir, sceneEdgeDir);
						float clockVal = crossVal.y;
						mIsLockMin = false;
						if (clockVal > 0) 
						{
							mIsLockMax = true;
						}
					}
					else if (headTurn < 0) 
					{
						Vector3 viewEdgeDir = Utility.degreeToVector (viewLowerEdge);
						Vector3 sceneEdgeDir = Utility.degreeToVector (sceneLowerEdge);
						Vector3 crossVal = Vector3.Cross (viewEdgeDir, sceneEdgeDir);
						float clockVal = crossVal.y;
						mIsLockMax = false;
						if (clockVal < 0) 
						{
							mIsLockMin = true;
						}
					}
					// While locked, the scene turns by the same headTurn as the head, so the
					// panorama edge stays pinned to the view edge.
					if (mIsLockMin || mIsLockMax) 
					{
						mVrScene.transform.localEulerAngles = new Vector3 (sceneEuler.x, sceneEuler.y + headTurn, sceneEuler.z);
						mLastHeaderAngle.y = sceneEuler.y + headTurn;
					} 
					else 
					{
						float maxAngle = viewLowerEdge;
						float oldMaxAngle = mBackgroundAngle / 2;
						if (sceneLowerEdge > sceneUpperEdge) {
							if ((viewUpperEdge < sceneLowerEdge && viewUpperEdge > sceneUpperEdge) || (viewLowerEdge < sceneLowerEdge && viewLowerEdge > sceneUpperEdge)) {
								if (headTurn > 0) {
									maxAngle = viewUpperEdge;
									oldMaxAngle = -mBackgroundAngle / 2;
								}
								mLastHeaderAngle.y = maxAngle + oldMaxAngle;
							}
						} else {
							if (viewUpperEdge > sceneUpperEdge || viewUpperEdge < sceneLowerEdge || viewLowerEdge > sceneUpperEdge || viewLowerEdge < sceneLowerEdge) {
									if(headTurn > 0)
									{
										maxAngle = viewUpperEdge;
										oldMaxAngle = -mBackgroundAngle / 2;
									}

									mLastHeaderAngle.y = maxAngle + oldMaxAngle;
							}
						}
					}


				}
            }
            // For any cylinder panorama, pitch is forced to the fixed camera angle and roll to the
            // framework's locked value. The result becomes the next baseline.
            gameobject.transform.localEulerAngles = new Vector3(ErrorHandle.mLocakCameraAngleX, gameobject.transform.localEulerAngles.y, lockedRoll);
            mLastHeaderAngle = gameobject.transform.localEulerAngles;
        }
        else
        {
            mBackgroundAngle = 0;
        }
        // The reticle is drawn only in cardboard mode; every other mode keeps it on the "Hide"
        // layer.
        if (mVrScreenMode == VR_SCREEN_MODE.VR_SCREEN_MODE_CARDBOARD)
        {
			mVrFocus.SetGameObjectLayer (LayerMask.NameToLayer ("vr"));
        }
        else
        {
			mVrFocus.SetGameObjectLayer (LayerMask.NameToLayer ("Hide"));
        }
    }

	/// <summary>
	/// Does nothing if the model is unchanged. Otherwise it replaces the background with a prefab
	/// chosen by model and quality: high or low sphere, or high or low cylinder.
	/// </summary>
	public void setVrSceneModel(VR_BGMODEL model)
	{
		if (model != mBackgroundModel) 
		{
			GameObject.Destroy (mVrBackground);
		} 
		else 
		{
			return;
		}
		string modelFile = "Prefabs/VRSphere";
		if (FrameworkManager.Instance.mVideoFramework.mVRModelQuality == VR_MODEL_QUALITY.VR_MODEL_HIGH) {
			modelFile = "Prefabs/VRSphere";
		} else {
			modelFile = "Prefabs/VRLowSphere";
		}
		if (model == VR_BGMODEL.VR_CYLINDER) 
		{
			if (FrameworkManager.Instance.mVideoFramework.mVRModelQuality == VR_MODEL_QUALITY.VR_MODEL_HIGH) {
				modelFile = "Prefabs/Cylinder_180";
			} else {
				modelFile = "Prefabs/VRLowCylinder";
			}
		}
		Object modelPrefab = Resources.Load (modelFile);
		mVrBackground = Object.Instantiate (modelPrefab) as GameObject;
		// Parented under vrScene, so drag and head-lock rotations of the scene move the background
		// too.
		mVrBackground.transform.parent = mVrScene.transform;
		mVrBackground.transform.localEulerAngles = Vector3.zero;
		texture = (Texture2D)FrameworkManager.Instance.mResourceManager.GetValue (ResourceManager.VRVIDEOTEXTURE);
		mVrBackground.GetComponent<MeshRenderer> ().material.mainTexture = texture;
		mBackgroundModel = model;
		// In cardboard mode the eye cameras refresh their stereo values for the new mesh.
		if (mVrScreenMode == VR_SCREEN_MODE.VR_SCREEN_MODE_CARDBOARD) 
		{
			CardboardEye[] scripts = mVrMainCamera.GetComponentsInChildren<CardboardEye> ();
			for (int i = 0; i < scripts.Length; i++) 
			{
				scripts [i].UpdateStereoValues ();
			}
		}
		updateGaze ();
		Log.E ("load resource = " + modelFile);
	}

	/// <summary>
	/// Resetting the model to unknown forces the next setVrSceneModel call to load a new prefab.
	/// </summary>
	public void destoryBackground()
	{
		if (mVrBackground != null) 
		{
			GameObject.Destroy (mVrBackground);
			mVrBackground = null;
		}
		mBackgroundModel = VR_BGMODEL.VR_UNKNOW;
	}

	/// <summary>
	/// Applied one frame later. An empty post id clears all tags, and tags for any post other than
	/// mKeepPostId are dropped.
	/// </summary>
	IEnumerator setTags(string postid, IDictionary<string, object>  tags)
	{
		yield return new WaitForEndOfFrame ();
		if (postid.Length == 0) 
		{
			mTagManager.clear ();
		}
		else if(mKeepPostId.Equals (postid))
		{
			mTagManager.setTags (tags);
		}
	}

	public override void OnSetTags(string postid, IDictionary<string, object> tags)
	{
		FrameworkManager.Instance.StartCoroutine (setTags (postid, tags));
	}

	/// <summary>
	/// The reticle is drawn smaller over a cylinder background than over a sphere.
	/// </summary>
	public void updateGaze()
	{
		if (mBackgroundModel == VR_BGMODEL.VR_CYLINDER) 
		{
			mVrFocus.transform.localScale = new Vector3 (0.4f, 0.4f, 1);
		} 
		else 
		{
			mVrFocus.transform.localScale = Vector3.one;
		}
	}
}
