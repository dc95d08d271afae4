/*
 * Runs a VR editing mode in which stickers on a sphere or cylinder background can be dragged,
 * pinched, tapped and long-pressed, while an edit camera renders the view onto a screen mesh.
 * Entering starts a coroutine that waits for the sticker framework and the scene's second camera,
 * then reactivates or instantiates the Cardboard rig and redirects the cameras and screen mesh. It
 * then restores the saved background and character data and registers a per-frame update and a
 * head-pose callback. The touch handlers share focus fields: touch-down sets them, and touch-move
 * and touch-up read them. For cylinder backgrounds narrower than 360 degrees, both the head
 * callback and the scene drag limit yaw so the camera view stays inside the background arc. On
 * exit the callbacks are unhooked, and unless the next state plays video, the screen and cameras
 * go back to the regular scene.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;

/// <summary>
/// The state only works after waitforInit has run to its end; before that, touch-up does nothing
/// except hide the trash button.
/// </summary>
public class StateOfVrEditor : State
{
	/// <summary>
	/// Persisted VR state. When null on enter it is taken from the resource manager's VR state
	/// data, and it supplies the background paths, the init flags and the character JSON.
	/// </summary>
	public StateData mStateInfo = null;
	private GameObject eventSystem = null;
	private Texture2D texture = null;
	private GameObject screenRender= null;
	private GameObject vFocus = null;
	private GameObject uibg = null;
	public GameObject vrHeader = null;
	private GameObject defaultGameObject = null;
	private GameObject trash_button = null;
	public Camera vrMainCamera = null;
	public Camera vrEditCamera = null;
	private Camera LeftCamera = null;
	private Camera RightCamera = null;
	private float mVrSceneHeightMaxAngle = 359.5f;
	private float mVrSceneHeightMinAngle = 1.14f;
	/// <summary>
	/// Text visibility saved on enter, so OnExit can restore it when leaving for any state other
	/// than video playback.
	/// </summary>
	private bool isTextVisible = false;
	public GameObject vrScene = null;
	private CardboardHead vrCardBoardHead = null;
	private StickerManager stickerManager = null;
	private RenderTexture mBackGroundTexture = null;
	private Texture mScreenRenderTexture = null;
	/// <summary>
	/// Cleared at the start of waitforInit and set as its last step; OnEventTouchUp skips its click
	/// handling while this is false.
	/// </summary>
	private bool isReady = false;
	private GameObject mSceneRot = null;
	private float trash_can_pos = 0f;
	/// <summary>
	/// Head local Euler angles from the previous cylinder head update. Zero means there is no
	/// previous sample, and it is reset to zero on each enter.
	/// </summary>
	private Vector3 lastTimeAngle = Vector3.zero;
	private float mVrSceneAngle = 0f;
	public bool isEnableClick = true;
	private bool isAddHeaderEvent = false;
	/// <summary>
	/// Arc width in degrees of the cylinder background, copied from the video framework during head
	/// and drag updates; set to 0 when the background is not a cylinder with a non-zero arc.
	/// </summary>
	private float backGroundAngle = 0;
	/// <summary>
	/// Set when the head turns left (min) or right (max) past a cylinder edge. While either is set,
	/// the scene turns with the head; each flag is cleared only by a turn the other way.
	/// </summary>
	private bool isLockMin = false;
	private bool isLockMax = false;
	private ScreenOrientation mLastOrientation;

	/// <summary>
	/// Focus data captured on touch-down: the touched root object, the scene and object Euler
	/// angles, and the touch point in edit-camera screen space. Drags apply offsets from these
	/// starting values rather than adding per frame.
	/// </summary>
	public GameObject mFocusGameObject = null;
	public Vector3 mSceneAngle;
	public Vector3 mFocusPos;
	public Vector3 mFocusEulAngle;
	/// <summary>
	/// Set by pinch handling. It stops the next touch-up from counting as a click and is cleared
	/// there.
	/// </summary>
	public bool mbMultiTouchDown = false;
	public bool mIsHit = false;
	/// <summary>
	/// Gates OnEventTouchMov; it is set on a touch-down that misses, or by OnTouchDown after a hit,
	/// and cleared on touch-up.
	/// </summary>
	public bool mbTouchDown = false;
	public bool mIsLongClick = false;
	public RaycastHit mHit;
	private System.Diagnostics.Stopwatch swClick = null;
	public GameObject hitObject = null;

	/// <summary>
	/// Long-press timer. OnTouchDown arms it to call OnLongClick after 0.5 s; touch-up, exit, a
	/// pinch, or a drag more than 13 pixels from the touch-down point stops it.
	/// </summary>
	private AlarmTimer clickTime = new AlarmTimer();

	private bool mIsAddHeaderEvent
	{
		get { return isAddHeaderEvent; }
		// Every assignment logs the current stack trace, so adding and removing the head callback
		// can be traced.
		set { isAddHeaderEvent = value; Log.E("set HederEvernt\n "+System.Environment.StackTrace); }
	}

	public float SceneAngle
	{
		get
		{ 
			return mSceneRot.transform.localEulerAngles.y;
		}
		set
		{ 
			Vector3 temp = mSceneRot.transform.localEulerAngles;
		}
	}	

	/// <summary>
	/// Registers under the VR editor state name; only the click stopwatch is created here, and
	/// everything else is set up in waitforInit.
	/// </summary>
	public StateOfVrEditor()
		: base(StateMachine.StateName.VR_EDITOR_MODE)
	{
		swClick = new System.Diagnostics.Stopwatch();
	}

	/// <summary>
	/// Coroutine started by OnEnter. The order matters: the sticker framework must be ready before
	/// stickers are added, the second camera must exist before it is disabled, and saved characters
	/// are restored before the background is set and the callbacks are registered.
	/// </summary>
	public IEnumerator waitforInit()
	{
		FrameworkManager.Instance.mResourceManager.clearTextureCache();
		FrameworkManager.Instance.UnloadUnusedAssets();
		// Polls once per frame with no timeout until the sticker framework reports ready.
		while (FrameworkManager.Instance.mStickerFramework.isReady() == false)
		{
			Log.E("wait for mStickerFramework ready!!");
			yield return new WaitForEndOfFrame(); 
		}
		yield return new WaitForEndOfFrame (); 
		// These defaults apply when no saved custom background file exists: the default VR picture
		// as a 2048x1024 sphere.
		string path = ErrorHandle.getErrorScenePath (ErrorHandle.mVrDefaultPic);
		string bgPath = string.Empty;
		VR_BGMODEL model = VR_BGMODEL.VR_SPHERE;
		int vrbgwidth = 2048;
		int vrbgheight  = 1024;
		isReady = false;

        FrameworkManager.Instance.mVideoFramework.mIsVr = true;

		stickerManager = FrameworkManager.Instance.mStickerFramework;
		stickerManager.AddEnvironmentSticker();
		stickerManager.AddFilterSticker();
		// Reuses an existing vrScene object or creates an empty one. Its rotation is zeroed
		// because the head and drag code rotate it from there.
		vrScene = GameObject.Find ("vrScene");
		if (vrScene == null)
		{
			vrScene = new GameObject();
			vrScene.name = "vrScene";
		}
		vrScene.transform.localEulerAngles = Vector3.zero;

		Log.E ("vrEdit setScene");
		// With lastTimeAngle at zero, the next cylinder head update takes the current head angles
		// as its first sample.
		mVrSceneAngle = 0;
		lastTimeAngle = Vector3.zero;
		FrameworkManager.Instance.mVideoFramework.mRecordDataList.ClearWithoutDeleteFile ();

		// Waits for the second camera to exist, because it is disabled below and re-enabled on
		// exit.
		while (FrameworkManager.Instance.mSceneManager.mSecondCamera == null)
		{
			yield return new WaitForEndOfFrame();
		}
		yield return new WaitForEndOfFrame ();

		FrameworkManager.Instance.mSceneManager.mSecondCamera.enabled = false;
		// ScreenRender is looked up once and its original texture kept; later enters skip this
		// because the field stays set.
		if (screenRender == null)
		{
			screenRender = GameObject.Find ("ScreenRender");
			screenRender.SetActive(false);
			mScreenRenderTexture = screenRender.GetComponent<MeshRenderer> ().material.mainTexture;
		}
		// Text is hidden while in VR edit, and OnExit puts back the value cached here.
		isTextVisible = FrameworkManager.Instance.mVideoFramework.mTextProperty.isTextVisible;
		FrameworkManager.Instance.mVideoFramework.mTextProperty.isTextVisible = false;

		if (defaultGameObject == null)
		{
			defaultGameObject = (GameObject)FrameworkManager.Instance.mResourceManager.GetValue(ResourceManager.MAINOBJECT);
		}
		// The Cardboard rig is cached in the resource manager under VRMAIN, so the prefab is
		// instantiated only on the first enter and only reactivated after that.
		GameObject cardBoardMain = (GameObject)FrameworkManager.Instance.mResourceManager.GetValue (ResourceManager.VRMAIN);
		//第一次呼叫
		if (cardBoardMain == null)
		{
			UnityEngine.Object o = Resources.Load ("Prefabs/CardboardMain");
			cardBoardMain = (GameObject)UnityEngine.Object.Instantiate (o); 
			FrameworkManager.Instance.mResourceManager.SetValue (ResourceManager.VRMAIN, cardBoardMain);
		}
		else //不是第一次呼叫
		{
			if (cardBoardMain.activeSelf == false)
				cardBoardMain.SetActive (true);
		}
		// These lookups rely on the "(Clone)" name that instantiation gives the rig, so renaming
		// the prefab or its children makes them return null.
		vrCardBoardHead = GameObject.Find ("CardboardMain(Clone)/Head").GetComponent<CardboardHead> ();
		vrMainCamera = GameObject.Find ("CardboardMain(Clone)/Head/Main Camera").GetComponent<Camera>();
		RightCamera = GameObject.Find ("CardboardMain(Clone)/Head/Main Camera/Main Camera Right").GetComponent<Camera> ();
		LeftCamera = GameObject.Find ("CardboardMain(Clone)/Head/Main Camera/Main Camera Left").GetComponent<Camera> ();
		vrEditCamera = GameObject.Find ("CardboardMain(Clone)/Head/EditCamera").GetComponent<Camera>();
		trash_button = GameObject.Find ("CardboardMain(Clone)/Head/EditCamera/trash_button");
		// The trash button starts at zero scale and is moved to the "vr" layer; its OnShow and
		// OnHide messages come from the touch handlers.
		trash_button.transform.localScale = Vector3.zero;
		Utility.SetGameObjectLayer (trash_button, LayerMask.NameToLayer ("vr"));
		trash_can_pos = trash_button.transform.localPosition.z;
		vrEditCamera.enabled = true;
		vrEditCamera.gameObject.SetActive (true);
		vFocus = GameObject.Find ("CardboardMain(Clone)/Head/Main Camera/CardboardReticle");
		uibg = GameObject.Find ("CardboardMain(Clone)/Head/uibg");

		cardBoardMain.SetActive (true);
		// The reticle goes on the Hide layer and is deactivated; the same layer change is repeated
		// further down.
		Utility.SetGameObjectLayer (vFocus, LayerMask.NameToLayer ("Hide"));
		vFocus.SetActive (false);
		Log.E ("default = " + LayerMask.NameToLayer ("default"));
		// Adds layer 0 (Default) to the main camera's culling mask.
		vrMainCamera.cullingMask |= 1;

	
		FrameworkManager.Instance.mStickerFramework.AddEnvironmentSticker ();
		FrameworkManager.Instance.mStickerFramework.AddFilterSticker ();


		FrameworkManager.Instance.mSceneManager.Show (false);

		if (eventSystem == null)
		{
			eventSystem = GameObject.Find ("EventSystem");
			eventSystem.GetComponent<UnityEngine.EventSystems.EventSystem>().UpdateModules ();
		} 

		// Turns off Cardboard's stereo mode, alignment marker, settings button, back button and UI
		// layer, so the edit view is one flat camera.
		Cardboard.SDK.EnableAlignmentMarker = false;
		Cardboard.SDK.EnableSettingsButton = false;
		Cardboard.SDK.VRModeEnabled = false;
		Cardboard.SDK.BackButtonMode = Cardboard.BackButtonModes.Off;
		Cardboard.device.SetUILayerEnabled (false);
		// Disables the event system's touch, standalone and gaze input modules.
		eventSystem.GetComponent<UnityEngine.EventSystems.TouchInputModule>().enabled = false;
		eventSystem.GetComponent<UnityEngine.EventSystems.StandaloneInputModule> ().enabled = false;
		eventSystem.GetComponent<GazeInputModule> ().enabled = false;

		// Moving the MainCamera tag makes the edit camera the one Camera.main returns, and the
		// touch handlers use Camera.main to turn screen positions into viewport positions.
		vrMainCamera.tag = "Untagged";
		vrEditCamera.tag = "MainCamera";

		//for ui的指標位置
		vrMainCamera.gameObject.SetActive (false);
		LeftCamera.enabled = false;
		RightCamera.enabled = false;

		// The screen mesh now shows the edit camera's render texture, turned 90 degrees about y,
		// while the default scene object is hidden.
		screenRender.SetActive (true);
		defaultGameObject.SetActive (false);
		FrameworkManager.Instance.mSceneManager.mSecondCamera.enabled = false;
		screenRender.GetComponent<MeshRenderer> ().material.mainTexture = vrEditCamera.targetTexture;
		screenRender.transform.localEulerAngles = new Vector3 (0f, 90f, 0f);
		FrameworkManager.Instance.mVideoFramework.mCheckRotationEvent.setUVS (ScreenOrientation.Portrait);

		Utility.SetGameObjectLayer (vFocus, LayerMask.NameToLayer ("Hide"));
		setUIBGColor (Color.clear);
		// Falls back to the shared VR state data. On the very first init, the current stickers are
		// captured as JSON; on later enters, saved background paths are used only if their files
		// still exist.
		if (mStateInfo == null)
		{
			mStateInfo = FrameworkManager.Instance.mResourceManager.mVRStateData;
		}
		if (mStateInfo.isFirstTimeInit)
		{
			mStateInfo.isFirstTimeInit = false;
			mStateInfo.isInit = true;
			Log.E ("first time init!!!");
			// Serializes the current sticker layout so the next enter can restore it.
			FrameworkManager.Instance.mResourceManager.mVRStateData.characterData = FrameworkManager.Instance.mStickerFramework.ToJson (false);
		} 
		else
		{
			// A missing file leaves the default sphere picture and size in place.
			if (System.IO.File.Exists (mStateInfo.mCustomBackGroundPath))
			{
				path = mStateInfo.mCustomBackGroundPath;
				model = mStateInfo.mModel;
				vrbgwidth = mStateInfo.mVRBGWidth;
				vrbgheight = mStateInfo.mVRBGHeight;
			}
			if (System.IO.File.Exists(mStateInfo.mVRBackgroundPath))
			{
				bgPath = mStateInfo.mVRBackgroundPath;

			}
			if (mStateInfo.isInit == false)
			{
				mStateInfo.isInit = true;
			}
		}
		// Restoring characters reloads them from JSON and waits again for the framework to be
		// ready before setting focus from the same data.
		if (mStateInfo.characterData != null)
		{
			FrameworkManager.Instance.mStickerFramework.Serialize (mStateInfo.characterData);
			while (FrameworkManager.Instance.mStickerFramework.isReady() == false)
			{
				Log.E("FrameworkManager.Instance.mStickerFramework wait!!!");
				yield return new WaitForEndOfFrame(); 
			}
			FrameworkManager.Instance.mStickerFramework.SetFocus(mStateInfo.characterData);
		}

		// Cylinder backgrounds also take the separate background path; every other model goes
		// through setVrScene.
		if (model == VR_BGMODEL.VR_CYLINDER)
		{
			FrameworkManager.Instance.mVideoFramework.setVrCylinderScene (path, bgPath, vrbgwidth, vrbgheight);
		}
		else 
		{
			FrameworkManager.Instance.mVideoFramework.setVrScene (path, model, vrbgwidth, vrbgheight);
		}

		addHeadEvent ();

		if (mFinsihCallBack != null)
		{
			mFinsihCallBack (this);
		}
		// Unregistering before registering keeps onUpdate from being added twice when the state is
		// entered again.
		FrameworkManager.Instance.UnRegisterUpdate (onUpdate);
		FrameworkManager.Instance.RegisterUpdate (onUpdate);
		FrameworkManager.Instance.mStickerFramework.onStickerChange ();
		XcodeToUnity.OnState ((int)StateMachine.StateName.VR_EDITOR_MODE);
		XcodeToUnity.OnUnity3dReady ();
		// Frame rate is capped at 30, and isReady is set last so touch-up handling starts only
		// after all setup is done.
		Application.targetFrameRate = 30;
		isReady = true;
	}

	/// <summary>
	/// Cardboard head callback that constrains the head transform. Without a gyroscope it forces a
	/// (0,0,-90) pose at unit scale. For a cylinder with a non-zero arc it fixes pitch and sets
	/// roll from the framework, and below 360 degrees it also rotates vrScene so the view stays on
	/// the arc. Any other background gets only its roll replaced.
	/// </summary>
	public void onUpdateHeader(GameObject gameobject)
	{
		// Skipped entirely while capturing, so the head and the scene hold still.
		if (FrameworkManager.Instance.mVideoFramework.mIsCapture)
		{
			return;
		}
		// headEuler is read before the no-gyroscope reset, so getlockSceneAngle still gets the
		// earlier roll.
		Vector3 headEuler = gameobject.transform.localEulerAngles;
		if (ErrorHandle.mGyroscope == false)
		{
			gameobject.transform.localEulerAngles = new Vector3 (0, 0, -90);
			gameobject.transform.localScale = Vector3.one;
		} 

		if (FrameworkManager.Instance.mVideoFramework.mModel == VR_BGMODEL.VR_CYLINDER
		    && FrameworkManager.Instance.mVideoFramework.vrSceneAngle != 0)
		{
			// A full 360-degree arc skips the edge checks below but still gets pitch and roll
			// locked at the end of this branch.
			float lockY = FrameworkManager.Instance.mVideoFramework.getlockSceneAngle (headEuler.z);
			if (FrameworkManager.Instance.mVideoFramework.vrSceneAngle < 360f)
			{
				if (lastTimeAngle == Vector3.zero)
				{
					lastTimeAngle = gameobject.transform.localEulerAngles;
				}
				// The view centre is the framework's camera angle plus the head's world yaw,
				// brought down to at most 360. Example: 300 + 100 = 400 becomes 40.
				float viewCentre = FrameworkManager.Instance.mVideoFramework.vrCameraAngle;
				viewCentre = viewCentre + gameobject.transform.eulerAngles.y;
				while (viewCentre > 360)
				{
					viewCentre -= 360f;
				}
				backGroundAngle = FrameworkManager.Instance.mVideoFramework.vrSceneAngle;

				float currentScreenFov = Utility.getCurrentScreenFov(vrMainCamera);

				// An arc narrower than the edit camera's field of view cannot fill the view, so
				// the scene angle is reset, the head is locked, and the method returns early.
				if (backGroundAngle < vrEditCamera.fieldOfView)
				{
					FrameworkManager.Instance.mVideoFramework.resetSceneAngle();
					Vector3 currentEuler = gameobject.transform.localEulerAngles;
					gameobject.transform.localEulerAngles = new Vector3 (ErrorHandle.mLocakCameraAngleX, currentEuler.y, lockY);
					lastTimeAngle = currentEuler;
					return;
				}

				float sceneAngleY = vrScene.transform.localEulerAngles.y;
				float cameraAngle = vrEditCamera.fieldOfView;
				// Yaw change since the previous sample; zero means no turn and skips all the edge
				// checks.
				float addAngle = gameobject.transform.localEulerAngles.y - lastTimeAngle.y;

				Vector3 sceneFocus = vrScene.transform.localEulerAngles;

				// Arc edges around the scene's yaw. Example: scene yaw 0 with a 120-degree arc
				// gives a right edge of 60 and a left edge of -60, which is wrapped to 300 below.
				float lockSceneRight = sceneAngleY + backGroundAngle * 0.5f;
				float lockSceneLeft = sceneAngleY - backGroundAngle * 0.5f;


				// Edges of the camera view around viewCentre. Right is the centre minus half the FOV,
				// left is the centre plus half, which is the yaw sign this method uses.
				float cameraRight = viewCentre - (cameraAngle * 0.5f);
				float cameraLeft = viewCentre + (cameraAngle * 0.5f);

				if (addAngle != 0)
				{
					// Each edge is wrapped into 0..360 by a single add or subtract of 360, which
					// is enough only for values within one turn of that range.
					if (lockSceneRight > 360) {
						lockSceneRight -= 360;
					}
					if (lockSceneRight < 0) {
						lockSceneRight = 360 + lockSceneRight;
					}

					if (cameraRight > 360) {
						cameraRight -= 360;
					}
					if (cameraRight < 0) {
						cameraRight = 360 + cameraRight;
					}

					if (cameraLeft > 360) {
						cameraLeft -= 360;
					}
					if (cameraLeft < 0) {
						cameraLeft = 360 + cameraLeft;
					}

					if (lockSceneLeft > 360) {
						lockSceneLeft -= 360;
					}
					if (lockSceneLeft < 0) {
						lockSceneLeft = 360 + lockSceneLeft;
					}
					//顯示角度的中心點

					if (addAngle < -180)
					{
						addAngle += 360;
					} 
					else if (addAngle > 180)
					{
						addAngle -= 360;
					}

					// A positive turn compares the camera's left edge with the arc's right edge
					// using the y of their cross product, and a positive sign sets isLockMax. The
					// sign flips when check_angle_more180 is true and the dot value is above the
					// threshold.
					if (addAngle > 0)
					{
						//判斷從目前視覺中心點到最右邊增加的角度在不在場景裡
						Vector3 downDegree = Utility.degreeToVector (cameraLeft);
						Vector3 upDegree = Utility.degreeToVector (lockSceneRight);
						Vector3 downUpCross = Vector3.Cross (downDegree, upDegree);
						float edgeCross = downUpCross.y;
						float downUpangle = Utility.dot (downDegree, upDegree);

						if (Utility.check_angle_more180 (downDegree, upDegree) == true 
						    && downUpangle > ErrorHandle.mVrCameraFov) 
						{
							
							edgeCross = downUpCross.y * -1;

						}
						isLockMin = false;
						if (edgeCross > 0)
						{
							isLockMax = true;
						}
					} 
					else if (addAngle < 0)
					{
						//判斷從目前視覺中心點到最左邊增加的角度在不在場景裡
						Vector3 downDegree = Utility.degreeToVector (cameraRight);
						Vector3 upDegree = Utility.degreeToVector (lockSceneLeft);
						Vector3 downUpCross = Vector3.Cross (downDegree, upDegree);
						float downUpangle = Utility.dot (downDegree, upDegree);
						float edgeCross = downUpCross.y;

						if (Utility.check_angle_more180 (downDegree, upDegree) == true 
						    && downUpangle > 1.0f) 
						{
							edgeCross = downUpCross.y * -1;

						}

						isLockMax = false;
						if (edgeCross > 0)
						{
							isLockMin = true;
						}
					}

					// While a lock is set, the scene turns by the same yaw as the head so the arc
					// edge stays at the view border, and lastTimeAngle.y takes the new scene yaw.
					if (isLockMin == true || isLockMax == true)
					{
						vrScene.transform.localEulerAngles = new Vector3 (sceneFocus.x, sceneFocus.y + addAngle, sceneFocus.z);
						lastTimeAngle.y = sceneFocus.y + addAngle;

					}
					else
					{
						// With no lock, if a camera edge lies outside the arc, the scene is
						// snapped so an arc edge meets that camera edge. That is the camera's
						// right edge plus half the arc, or for positive turns its left edge minus
						// half the arc.
						float angle_x = cameraRight;
						float extendAngle = backGroundAngle * 0.5f;

						// A left edge greater than the right edge means the arc spans 0. Outside
						// is then the gap between the two edges; otherwise outside is anything
						// beyond either edge.
						if (lockSceneLeft > lockSceneRight)
						{
							if ((cameraLeft < lockSceneLeft && cameraLeft > lockSceneRight) || 
								(cameraRight < lockSceneLeft && cameraRight > lockSceneRight))
							{
								//direction:right
								if (addAngle > 0)
								{
									angle_x = cameraLeft;
									extendAngle *= -1;
								}
								vrScene.transform.localEulerAngles = new Vector3 (sceneFocus.x, angle_x + extendAngle, sceneFocus.z);
								lastTimeAngle.y = angle_x + extendAngle;
							}
						}
						else
						{
							if ((cameraLeft > lockSceneRight || cameraLeft < lockSceneLeft || 
								cameraRight > lockSceneRight || cameraRight < lockSceneLeft))
							{
								//direction:left
								if (addAngle > 0)
								{
									angle_x = cameraLeft;
									extendAngle *= -1;
								}
								vrScene.transform.localEulerAngles = new Vector3 (sceneFocus.x, angle_x + extendAngle, sceneFocus.z);
								lastTimeAngle.y = angle_x + extendAngle;
							}
						}


					}

				}
			}
			// Pitch is fixed to the configured lock angle and roll to lockY, and this pose becomes
			// the next sample.
			gameobject.transform.localEulerAngles = new Vector3 (ErrorHandle.mLocakCameraAngleX, gameobject.transform.localEulerAngles.y, lockY);
			lastTimeAngle = gameobject.transform.localEulerAngles;
		}
		else
		{
			// Other backgrounds clear the arc width and only have their roll replaced.
			backGroundAngle = 0;
			float lockY = FrameworkManager.Instance.mVideoFramework.getlockSceneAngle (headEuler.z);
			gameobject.transform.localEulerAngles = new Vector3 (gameobject.transform.localEulerAngles.x,
				gameobject.transform.localEulerAngles.y, lockY);
		}
	}


	/// <summary>
	/// Per-frame update registered in waitforInit. It keeps the trash button near the top-left of
	/// the edit view and rotates the edit camera to match the screen and device orientation.
	/// </summary>
	public void onUpdate()
	{
		//TIP: 設定刪除桶座標
		Vector3 trashScreenPos = vrEditCamera.WorldToScreenPoint (trash_button.transform.position);
		Vector3 EditView = vrEditCamera.ViewportToScreenPoint (Vector3.one);
		Vector3 zero = vrEditCamera.ViewportToScreenPoint (Vector3.zero);
		float new_x,new_y;
		// Scales a 44x60 pixel offset from a 640-pixel reference. Example: in a 1280x720 view, x =
		// 1280/640*44 = 88 and y = 720/640*60 = 67.5, so the ray starts 88 pixels in and 67.5
		// below the top.
		if (EditView.x > EditView.y)
		{
			new_x = EditView.x / 640f * 44f;
			new_y = EditView.y / 640f * 60f;
		}
		else
		{
			new_x = EditView.y / 640f * 44f;
			new_y = EditView.x / 640f * 60f;
		}
		Ray ray = vrEditCamera.ScreenPointToRay (new Vector3 (new_x, EditView.y - new_y));
		// Placing the button 4.5 units along that ray keeps it at the same screen spot whatever
		// the camera's rotation.
		trash_button.transform.position = ray.GetPoint (4.5f);
		//TIP: 設定UI旋轉
		switch (Screen.orientation)
		{
		// Landscape-left and portrait screens pick the 0 or 90 preset from the device orientation;
		// device orientations not listed, such as face up, leave the camera as it was. The other
		// two screen orientations use fixed presets.
		case ScreenOrientation.LandscapeLeft:
			switch (Input.deviceOrientation)
			{
			case DeviceOrientation.LandscapeLeft:
				vrEditCamera.transform.localEulerAngles = ErrorHandle.mVRZ0;
				break;
			case DeviceOrientation.Portrait:
				vrEditCamera.transform.localEulerAngles = ErrorHandle.mVRZ90;
				break;
			case DeviceOrientation.LandscapeRight:
				vrEditCamera.transform.localEulerAngles = ErrorHandle.mVRZ0;
				break;
			case DeviceOrientation.PortraitUpsideDown:
				vrEditCamera.transform.localEulerAngles = ErrorHandle.mVRZ90;
				break;
			}
			break;
		case ScreenOrientation.Portrait:
			switch (Input.deviceOrientation)
			{
			case DeviceOrientation.LandscapeLeft:
				vrEditCamera.transform.localEulerAngles = ErrorHandle.mVRZ0;
				break;
			case DeviceOrientation.LandscapeRight:
				vrEditCamera.transform.localEulerAngles = ErrorHandle.mVRZ0;
				break;
			case DeviceOrientation.PortraitUpsideDown:
				vrEditCamera.transform.localEulerAngles = ErrorHandle.mVRZ90;
				break;
			case DeviceOrientation.Unknown:
			case DeviceOrientation.Portrait:
				vrEditCamera.transform.localEulerAngles = ErrorHandle.mVRZ90;
				break;
			}
			break;
		case ScreenOrientation.LandscapeRight:
			vrEditCamera.transform.localEulerAngles = ErrorHandle.mVRZ180;
			break;
		case ScreenOrientation.PortraitUpsideDown:
			vrEditCamera.transform.localEulerAngles = ErrorHandle.mVRZ270;
			break;
		}
		// mLastOrientation is assigned here and read nowhere else in this class.
		mLastOrientation = Screen.orientation;

	}

	/// <summary>
	/// Tints the uibg mesh material; uibg is found in waitforInit, which also sets it to clear.
	/// </summary>
	public void setUIBGColor(Color c)
	{
		Log.E ("setUIBGColor");
		uibg.GetComponent<MeshRenderer> ().material.color = c;
	}
	/// <summary>
	/// Setup runs as a coroutine on the framework, so OnEnter returns before the state is ready.
	/// </summary>
	public override void OnEnter(State previousState)
	{
		FrameworkManager.Instance.StartCoroutine (waitforInit ());
	}

	/// <summary>
	/// Detaches the head and update callbacks first so nothing moves the scene during teardown. For
	/// video playback the VR scene and rig stay up; otherwise Cardboard is reset, the main camera
	/// is retagged, the rig is hidden, and the screen mesh gets the second camera's texture back.
	/// </summary>
	public override void OnExit(State nextState)
	{
		removeHeadEvent();
		FrameworkManager.Instance.UnRegisterUpdate (onUpdate);
		if (nextState.STATE_NAME.Equals (StateMachine.StateName.PLAY_VIDEO) == false)
		{
			FrameworkManager.Instance.mVideoFramework.hideVRScene ();
		}
		screenRender.transform.localEulerAngles = Vector3.zero;
		swClick.Stop ();
		clickTime.Stop ();
		// The edit camera goes back to a 90-degree roll whatever the next state is.
		vrEditCamera.transform.localEulerAngles = new Vector3 (0f, 0f, 90f);
		if (nextState.STATE_NAME.Equals (StateMachine.StateName.PLAY_VIDEO) == false)
		{
			if (Cardboard.SDK != null)
			{
				Cardboard.SDK.VRModeEnabled = false;
				Cardboard.SDK.EnableAlignmentMarker = false;
				Cardboard.SDK.EnableSettingsButton = false;
				Cardboard.device.SetUILayerEnabled (false);
				Cardboard.SDK.BackButtonMode = Cardboard.BackButtonModes.Off;
			}
			XcodeToUnity.OnStopVRVideo();
			if (vrMainCamera != null)
			{
				vrMainCamera.tag = "MainCamera";
				vrMainCamera.targetTexture = null;
			}
			Log.E ("vrMainCamera Texture = null");

			FrameworkManager.Instance.mVideoFramework.mTextProperty.isTextVisible = isTextVisible;
			GameObject vrmainObject = ((GameObject)FrameworkManager.Instance.mResourceManager.GetValue (ResourceManager.VRMAIN));
			if (vrmainObject != null)
			{
				vrmainObject.SetActive (false);
			}
			if (FrameworkManager.Instance.mSceneManager != null && FrameworkManager.Instance.mSceneManager.mSecondCamera != null)
			{
				FrameworkManager.Instance.mSceneManager.mSecondCamera.enabled = true;
			}
			if (screenRender != null)
			{
				screenRender.transform.localEulerAngles = ErrorHandle.mVRZ0;
				screenRender.SetActive (true);
				screenRender.GetComponent<MeshRenderer> ().material.mainTexture = FrameworkManager.Instance.mSceneManager.mSecondCamera.targetTexture;
			}
		
			if (defaultGameObject != null)
			{
				defaultGameObject.SetActive (true);
			}
		}
		Log.E ("VrPlay:OnExit...");

	}

	public override void AddCharacter (bool isLocalUser, string userId, int characterId, Character.CharacterCreatedCallback onCreatedCallback, Character.CharacterCreatedCallback animationCallback, bool quickEnter)
	{
		base.AddCharacter (isLocalUser, userId, characterId, onCreatedCallback, animationCallback, quickEnter);
	}
	public override void EquipAccessorySet (string userId, string ids, string pkgids)
	{
		base.EquipAccessorySet (userId, ids, pkgids);
	}

	/// <summary>
	/// Sets a cylinder background, clears any mask, and saves the image path and model so the next
	/// enter can restore them.
	/// </summary>
	public override void SetBackGround(string imagePath, string background, VR_BGMODEL model, int width, int height)
	{
		FrameworkManager.Instance.mResourceManager.clearTextureCache();
		FrameworkManager.Instance.mVideoFramework.setVrCylinderScene(imagePath, background, width, height);

		StateData stateData = FrameworkManager.Instance.mResourceManager.mVRStateData;
		stateData.mCustomBackGroundPath = imagePath;
		stateData.mModel = model;
		stateData.mBackGroundMask = string.Empty;
		FrameworkManager.Instance.mVideoFramework.setVrSceneMask (string.Empty);
		stateData.Save ();
	}

	/// <summary>
	/// Same as the cylinder overload, but the background goes through setVrScene with the given
	/// model.
	/// </summary>
	public override void SetBackGround (string imagePath, VR_BGMODEL model, int width, int height)
	{
		FrameworkManager.Instance.mResourceManager.clearTextureCache();
		FrameworkManager.Instance.mVideoFramework.setVrScene(imagePath, model, width, height);

		StateData stateData = FrameworkManager.Instance.mResourceManager.mVRStateData;
		stateData.mCustomBackGroundPath = imagePath;
		stateData.mModel = model;
		stateData.mBackGroundMask = string.Empty;
		FrameworkManager.Instance.mVideoFramework.setVrSceneMask (string.Empty);
		stateData.Save ();
	}

	/// <summary>
	/// Applies the mask and stores its path; either SetBackGround overload clears it again.
	/// </summary>
	public override void setBGMask (string filepath)
	{
		FrameworkManager.Instance.mVideoFramework.setVrSceneMask (filepath);
		StateData stateData = FrameworkManager.Instance.mResourceManager.mVRStateData;
		stateData.mBackGroundMask = filepath;
		stateData.Save ();
	}

	/// <summary>
	/// Converts the touch to viewport coordinates with Camera.main and raycasts from the edit
	/// camera. On a hit it takes the first entry of the hit array, sets focus, arms the long press,
	/// shows the trash button and returns true; on a miss it clears focus and returns false.
	/// </summary>
	public override bool OnEventTouchDown(Vector3 pos)
	{
		swClick.Reset ();
		swClick.Start ();
		mIsLongClick = false;
		Vector3 viewPos= UnityEngine.Camera.main.ScreenToViewportPoint (pos);
		mFocusPos = vrEditCamera.ViewportToScreenPoint (viewPos);
		RaycastHit[] hitAll = hitAllObject(viewPos);

		mSceneAngle = vrScene.transform.localEulerAngles;
		if (hitAll != null && hitAll.Length > 0)
		{
			mHit = hitAll [0];
			hitObject = hitAll[0].collider.transform.gameObject;
			Log.E("hitObect = "+hitObject.name);
			// Maps the hit collider to its object. If that object's parent name starts with
			// "position", focus moves two levels up so the whole group is dragged.
			mFocusGameObject = Utility.getCharacterGameObject (hitObject);
			if (mFocusGameObject.transform.parent != null && mFocusGameObject.transform.parent.name.StartsWith("position"))
			{
				mFocusGameObject = mFocusGameObject.transform.parent.parent.gameObject;
			}
			mFocusEulAngle = mFocusGameObject.transform.localEulerAngles;
			Log.E ("focus gameobject = " + mFocusGameObject.name);
			OnTouchDown (viewPos);
			trash_button.SendMessage ("OnShow");
			mIsHit = true;
			return true;
		}
		else
		{
			mFocusGameObject = null;
			trash_button.SendMessage ("OnHide");
		}

		// A miss still sets mbTouchDown, so the drag rotates the scene instead of an object.
		mbTouchDown =  true;
		return false;
	}
	/// <summary>
	/// Drag handler. With a focused object it turns that object by angles from the finger offset
	/// since touch-down; without one it turns vrScene in yaw within the cylinder limits. Pixel
	/// offsets become degrees through field of view per screen pixel.
	/// </summary>
	public override void OnEventTouchMov(Vector3 pos)
	{
		if (mbTouchDown == true)
		{
			Vector3 viewPos= UnityEngine.Camera.main.ScreenToViewportPoint (pos);
			Vector3 moveViewPos = vrEditCamera.ViewportToScreenPoint (viewPos);
			Vector3 editViewPort = vrEditCamera.ViewportToScreenPoint (Vector3.one);
			float xMove = moveViewPos.x - mFocusPos.x;
			// y is negated so that an upward drag counts as a positive move.
			float yMove = -(moveViewPos.y - mFocusPos.y);


			Ray ray = vrEditCamera.ScreenPointToRay (pos);
			RaycastHit[] hit;
			hit = Physics.RaycastAll (ray);
			bool isRotButton = true;
			// While an object is being dragged, hovering over any "_button" object sends it
			// onTouchOver; otherwise the trash button gets onTouchLeave.
			if (mFocusGameObject != null)
			{
				for (int i = 0; i < hit.Length; i++)
				{
					if (hit [i].transform.name.Contains ("_button"))
					{
						hit [i].transform.SendMessage ("onTouchOver");
						isRotButton = false;
						break;
					}
				} 
				if (isRotButton)
				{
					if (trash_button != null)
					{
						trash_button.SendMessage ("onTouchLeave");
					}
				}
			}


			Pose3D headPose = Cardboard.SDK.HeadPose;
			// Head angles come from Cardboard only when a gyroscope is in use; otherwise they are
			// zero, which always lands in the last else branch below.
			Vector3 headAngles = ErrorHandle.mGyroscope ? headPose.Orientation.eulerAngles : Vector3.zero;
			bool isUp = false;
			if (Input.deviceOrientation == DeviceOrientation.LandscapeLeft
				|| Input.deviceOrientation == DeviceOrientation.LandscapeRight)
			{
				isUp = true;
			}

			if (mFocusGameObject != null)
			{
				// Moves past the bottom or left of the edit view are ignored.
				if (moveViewPos.y < 0 || moveViewPos.x < 0)
				{
					return;
				}
				float distance = Mathf.Abs (Vector3.Distance (moveViewPos, mFocusPos));
				int greateDistance = 13; 

				// Moving more than 13 pixels from the touch-down point cancels the long press.
				if (distance > greateDistance)
				{
					clickTime.Stop ();
				}

				if (headAngles.x >= 89.99 && headAngles.z == 0)
				{
					// The finger offset is rotated by the head roll; this branch requires roll 0,
					// so cos is 1, sin is 0, and the offsets pass through unchanged.
					float degree = headAngles.z * Mathf.Deg2Rad;
					float cosA = Mathf.Cos (degree);
					float sinA = Mathf.Sin (degree);
					float result_x = xMove * cosA + yMove * sinA;
					float result_y = yMove * cosA - xMove * sinA;


					float fov = vrEditCamera.fieldOfView;
					// Horizontal field of view is taken as the aspect ratio times the vertical
					// one. Example: 60 degrees at 1920x1080 gives about 106.7 degrees, or about
					// 0.056 degrees per pixel across a 1920-pixel view.
					float widthFov = (float)Screen.width / (float)Screen.height * fov;
					float heightRatio = fov / editViewPort.y;
					float widthRatio = widthFov / editViewPort.x;

					float heightAngle = heightRatio * result_x;
					float widthAngle = widthRatio * result_y;
					if (FrameworkManager.Instance.mVideoFramework.mModel == VR_BGMODEL.VR_CYLINDER)
					{
						// Cylinders accept a resulting pitch above 334 or below 20, other models
						// above 300 or below 50. A move outside those bands is dropped and the
						// object stays where it was.
						if ((mFocusEulAngle.x + heightAngle > 334) 
							|| (mFocusEulAngle.x + heightAngle < 20))
						{
							mFocusGameObject.transform.localEulerAngles = new Vector3 (mFocusEulAngle.x - widthAngle, mFocusEulAngle.y + heightAngle, mFocusEulAngle.z);
						}
					}
					else
					{
						
						if ((mFocusEulAngle.x + heightAngle > 300) 
							|| (mFocusEulAngle.x + heightAngle < 50))
						{
							
							mFocusGameObject.transform.localEulerAngles = new Vector3 (mFocusEulAngle.x + heightAngle, mFocusEulAngle.y + widthAngle, mFocusEulAngle.z);
						}
					}
					
				}
				else if (headAngles.x == 270 && mFocusEulAngle.z == 0)
				{
					//do nothing
				}
				else
				{

					// General case: the offsets are rotated by the head roll, and for landscape
					// devices the screen axes are swapped with sign changes before being added to
					// the starting pitch and yaw.
					float degree = headAngles.z * Mathf.Deg2Rad;
					float cosA = Mathf.Cos (degree);
					float sinA = Mathf.Sin (degree);
					float result_x = xMove * cosA + yMove * sinA;
					float result_y = yMove * cosA - xMove * sinA;

					float cameraFov = vrEditCamera.fieldOfView;
					float widthCameraFov = (float)Screen.width / (float)Screen.height * cameraFov;
					float widthRatio = widthCameraFov / editViewPort.x;
					float heightRatio = cameraFov / editViewPort.y;

					float widthAngle = widthRatio * result_x;
					float heightAngle = heightRatio * result_y;

					if (Input.deviceOrientation == DeviceOrientation.LandscapeLeft)
					{
						widthAngle = -widthRatio * result_y;
						heightAngle = heightRatio * result_x;
					} 
					else if (Input.deviceOrientation == DeviceOrientation.LandscapeRight)
					{
						widthAngle = widthRatio * result_y;
						heightAngle = -heightRatio * result_x;
					}
					// The pose before this move is kept so it can be put back if the focused
					// sticker fails its position check.
					Vector3 eul = mFocusGameObject.transform.localEulerAngles;
					if (FrameworkManager.Instance.mVideoFramework.mModel == VR_BGMODEL.VR_CYLINDER)
					{
						if ((mFocusEulAngle.x + widthAngle > 334) 
							|| (mFocusEulAngle.x + widthAngle < 20))
						{
							mFocusGameObject.transform.localEulerAngles = new Vector3 (mFocusEulAngle.x + widthAngle, mFocusEulAngle.y + heightAngle, mFocusEulAngle.z);
						}
					}
					else
					{
						if ((mFocusEulAngle.x + widthAngle > 300) 
							|| (mFocusEulAngle.x + widthAngle < 50))
						{
							mFocusGameObject.transform.localEulerAngles = new Vector3 (mFocusEulAngle.x + widthAngle, mFocusEulAngle.y + heightAngle, mFocusEulAngle.z);
						}
					}

						if (FrameworkManager.Instance.mStickerFramework.GetFocusSticker().isCheckPosition() == false)
						{
							mFocusGameObject.transform.localEulerAngles = eul;
						}

				}
			}
			else
			{
				// Scene drag: heightAngle is the yaw step. With a gyroscope, the pixel-to-degree
				// ratios swap between the edit view's width and height.
				float degree = headAngles.z * Mathf.Deg2Rad;
				float cosA = Mathf.Cos (degree);
				float sinA = Mathf.Sin (degree);

				float result_x = xMove * cosA + yMove * sinA;
				float result_y = yMove * cosA - xMove * sinA;



				float cameraFov = vrMainCamera.fieldOfView;
				float heightRatio = cameraFov / editViewPort.y;
				float widthRatio = cameraFov / editViewPort.x;
				if (ErrorHandle.mGyroscope)
				{
					heightRatio = cameraFov / editViewPort.x;
					widthRatio = cameraFov / editViewPort.y;
				}

				float widthAngle = heightRatio * result_x;
				float heightAngle = widthRatio * result_y;
				float sceneRotAngle = mSceneAngle.y + heightAngle;

					float sinSenceRotAngle = Mathf.Sin (sceneRotAngle);
					float cosSenceRotAngle = Mathf.Cos (sceneRotAngle);
					
					float rot_x = yMove * sinSenceRotAngle;
					float rot_y = yMove * cosSenceRotAngle;
				// A zero yaw step returns before any edge checks.
				if (heightAngle == 0)
				{
					return;
				}
				//VR_CYLINDER&&cameraAngle!=0&&vrSceneAngle<360
				if (FrameworkManager.Instance.mVideoFramework.mModel == VR_BGMODEL.VR_CYLINDER 
					&& FrameworkManager.Instance.mVideoFramework.vrSceneAngle != 0 
					&& FrameworkManager.Instance.mVideoFramework.vrSceneAngle < 360  
					&& FrameworkManager.Instance.mVideoFramework.vrSceneAngle > vrEditCamera.fieldOfView)
				{
					//find get vr camera view angle
					float axisY = FrameworkManager.Instance.mVideoFramework.vrCameraAngle;
					// The camera view centre is the framework camera angle, plus the head yaw when
					// a gyroscope is in use, wrapped once.
					if (ErrorHandle.mGyroscope)
					{
						axisY += Cardboard.SDK.HeadPose.Orientation.eulerAngles.y;
					}
					if (axisY > 360)
					{
						axisY -= 360;
					}
					//lock SceneAngle , backGroundAngle = cylinder angle
					backGroundAngle = FrameworkManager.Instance.mVideoFramework.vrSceneAngle;
					//only rotation with vrScene y
					float sceneAngleY = vrScene.transform.localEulerAngles.y;
					//calculation with focus camera means shooting zone
					float cameraAngleRight = sceneAngleY + (backGroundAngle * 0.5f) + heightAngle ;
					float axisYAngleRight = axisY + (vrEditCamera.fieldOfView * 0.5f);

					float cameraAngleLeft = sceneAngleY - (backGroundAngle * 0.5f) + heightAngle;
					float axisYAngleLeft = axisY - (vrEditCamera.fieldOfView * 0.5f);

					if (axisYAngleRight > 360)
					{
						axisYAngleRight -= 360;
					}
					if (cameraAngleRight > 360)
					{
						cameraAngleRight -= 360;
					}
					if (cameraAngleRight < 0)
					{
						cameraAngleRight += 360;
					}
					if (cameraAngleLeft > 360)
					{
						cameraAngleLeft -= 360;
					}

					if (cameraAngleLeft < 0)
					{
						cameraAngleLeft = 360 + cameraAngleLeft;
					}

				if (heightAngle < 0)
					{
						Vector3 downDegree = Utility.degreeToVector (axisYAngleRight);
						Vector3 upDegree = Utility.degreeToVector (cameraAngleRight);
						Vector3 downUpCross = Vector3.Cross (downDegree, upDegree);
						float downUpangle = Utility.dot (downDegree, upDegree);
						float edgeCross = downUpCross.y;
						if (Utility.check_angle_more180 (downDegree, upDegree) == true 
							&& downUpangle > ErrorHandle.mVrCameraFov) 
						{
							edgeCross = downUpCross.y * -1;

						}

						if (edgeCross > 0)
						{
							return;

						}
					}
					else if (heightAngle > 0)
					{
						Vector3 downDegree = Utility.degreeToVector (axisYAngleLeft);
						Vector3 upDegree = Utility.degreeToVector (cameraAngleLeft);
						Vector3 downUpCross = Vector3.Cross (downDegree, upDegree);
						float downUpangle = Utility.dot (downDegree, upDegree);
						float edgeCross = downUpCross.y;
						if (Utility.check_angle_more180 (downDegree, upDegree) == true 
							&& downUpangle > 1.0f) 
						{
							edgeCross = downUpCross.y * -1;

						}
						isLockMax = false;
						if (edgeCross > 0)
						{

							return;
						}
					}


					// Same wrap rule as in onUpdateHeader: when left is greater than right, the
					// arc spans 0 and a camera edge between them lies outside.
					if (cameraAngleLeft > cameraAngleRight)
					{
						
						if (axisYAngleRight < cameraAngleLeft && axisYAngleRight > cameraAngleRight 
							||axisYAngleLeft < cameraAngleLeft 
							&& axisYAngleLeft > cameraAngleRight)
						{
							return;
						}
					}
					else if (axisYAngleRight > cameraAngleRight || axisYAngleRight < cameraAngleLeft
						|| axisYAngleLeft > cameraAngleRight
						|| axisYAngleLeft < cameraAngleLeft)
					{
						return;
					}

				}
				// The yaw step is applied only when scene pitch plus drag pitch plus head pitch is
				// above 330 or below 80; the scene's pitch itself is never changed here.
				if (mSceneAngle.x + widthAngle + headAngles.x > 330 || mSceneAngle.x + widthAngle + headAngles.x < 80)
				{
					vrScene.transform.localEulerAngles = new Vector3 (mSceneAngle.x, mSceneAngle.y + heightAngle, mSceneAngle.z);
				}
			}
		}
	}

	/// <summary>
	/// Until isReady is set, this only hides the trash button. Releasing over a "_button" object
	/// clicks it and clears focus, skipping the click and the save. Otherwise a release within 13
	/// pixels of touch-down with no pinch counts as a single click, and character data is saved.
	/// </summary>
	public override void OnEventTouchUp(Vector3 pos)
	{
		if (isReady)
		{
			Vector3 viewPos= UnityEngine.Camera.main.ScreenToViewportPoint (pos);
			Vector3 moveViewPos = vrEditCamera.ViewportToScreenPoint (viewPos);

			swClick.Stop ();
			clickTime.Stop ();

			Ray ray = vrEditCamera.ScreenPointToRay (moveViewPos);
			RaycastHit[] hit;
			hit = Physics.RaycastAll (ray);

			for (int i = 0; i < hit.Length; i++)
			{
				if (hit [i].transform.name.Contains ("_button"))
				{
					hit [i].transform.SendMessage ("OnClick");
					trash_button.SendMessage ("OnHide");
					mFocusGameObject = null;
					return;
				}
			} 
			float distance = Mathf.Abs (Vector3.Distance (moveViewPos, mFocusPos));

			XcodeToUnity.OnLog ("distance = " + distance);
			int greateDistance = 13; 
			if (distance < greateDistance && mbMultiTouchDown == false && isEnableClick)
			{
				OnClick (this.mIsHit,this.mHit);
			}
			OnTouchUp (moveViewPos);
			mbTouchDown = false;
			mbMultiTouchDown = false;
			mIsHit = false;
		}
		if (trash_button != null)
		{
			trash_button.SendMessage ("OnHide");
		}
	}

	/// <summary>
	/// Pinch handler: diff is the change in finger spread, scaled by 0.0025. Character data is
	/// saved after any pinch on a focused object, even when the scale did not change.
	/// </summary>
	public override void OnEventMultiTouchMov(float diff,Vector3 pos1, Vector3 pos2)
	{
		Log.E ("OnEventMultiTouchMov:"+diff);
		clickTime.Stop ();
		Vector3 viewPos1= Utility.getViewPos (UnityEngine.Camera.main,pos1,ScreenOrientation.Portrait);
		Vector3 viewPos2= Utility.getViewPos (UnityEngine.Camera.main,pos2,ScreenOrientation.Portrait);
		Vector3 moveViewPos1 = vrEditCamera.ViewportToScreenPoint (viewPos1);
		Vector3 moveViewPos2 = vrEditCamera.ViewportToScreenPoint (viewPos2);
		if (mFocusGameObject != null)
		{
			// Marks a pinch so the next touch-up does not count as a click.
			mbMultiTouchDown = true;
			State state = FrameworkManager.Instance.mStateMachine.CurrentState;

				Sticker sticker = FrameworkManager.Instance.mStickerFramework.GetFocusSticker ();
				if (sticker == null)
				{
					return;
				}
				if (sticker.isMultiCharacter)
				{
					if (diff != 0)
					{
						Vector3 normalScale;
						normalScale = mFocusGameObject.transform.GetChild(0).localScale;
						// Multi-character stickers grow from the current child scale. Example:
						// scale 1.0 with diff 40 gives 1.1, applied only inside the configured
						// min/max, with x kept negative when flipped and the old scale restored on
						// a failed position check.
						float ratio = Mathf.Abs(normalScale.x) + diff * 0.0025f;
						if (ratio >= ErrorHandle.mVRScaleMinRatio && ratio < ErrorHandle.mVrScaleMaxRatio)
						{
							if (sticker.mFlip)
							{
								sticker.scale = new Vector3 (-ratio, ratio, ratio);
							}
							else
							{
								sticker.scale = new Vector3 (ratio, ratio, ratio);
							}

							if (sticker.isCheckPosition () == false)
							{
								sticker.scale = normalScale;
							}
						} 
						Log.E("ratio = "+ratio);
					}
				} 
				else
				{
					if (diff != 0)
					{
						float ratio = 1f;
						
						ratio = diff * 0.0025f;
						Vector3 scale = sticker.scale;
						// Single stickers take diff*0.0025 directly as their x and y scale. On a
						// failed position check, the previous scale is written to normalScale.
						sticker.scale = new Vector3 (ratio, ratio, 1f);

						if (sticker.isCheckPosition () == false)
						{
							Log.E ("reset scale = " + scale.x+","+scale.y+","+scale.z+":"+ratio);
							sticker.normalScale = new Vector3 (scale.x, scale.y, scale.z);
						} 
						else
						{
							Log.E ("scale = " + ratio+","+scale);
						}
					}
				}
			mStateInfo.onSaveCharacterData ();
		}

	}


	/// <summary>
	/// Returns every collider along the edit camera's ray through the viewport point, or an empty
	/// array when nothing is hit.
	/// </summary>
	public RaycastHit[] hitAllObject(Vector3 viewPos)
	{
		Ray ray = vrEditCamera.ViewportPointToRay (viewPos);
		return Physics.RaycastAll (ray);
	}


	/// <summary>
	/// Reports a single click through XcodeToUnity. For focused objects named "character..." or
	/// "MultiPlayerPivot...", the key is the second and third "_" parts of the hit's character
	/// name, so a_b_c gives b_c. Photo-layer objects, other objects and empty taps report an empty
	/// key.
	/// </summary>
	private void OnClick(bool isHit, RaycastHit hit)
	{
		if (mFocusGameObject != null && mFocusGameObject.layer != LayerMask.NameToLayer("photo"))
		{
			Log.E("hit object = "+ hit.transform.root.gameObject.name);

			if (mFocusGameObject.name.StartsWith("character") || mFocusGameObject.name.StartsWith("MultiPlayerPivot"))
			{
				string[] nameParts = Utility.getChatacterName (hitObject).Split ('_');
				string key =  nameParts [1] + "_" + nameParts [2];

				XcodeToUnity.OnSingleClick (key);
			}
			else
			{
				XcodeToUnity.OnSingleClick (string.Empty);
			}
		}
		else 
		{
			XcodeToUnity.OnSingleClick(string.Empty);
		}
	}

	/// <summary>
	/// Called by clickTime 0.5 s after OnTouchDown unless it was cancelled, and ignored while
	/// recording. For a focused non-text sticker it selects characters for export, reports the
	/// focus character id, and drops focus. With no focus it reports an empty id; a focused text
	/// object reports nothing.
	/// </summary>
	public void OnLongClick()
	{
		if (FrameworkManager.Instance.mVideoFramework.mIsRecord)
		{
			return;
		}
		Log.E("OnLongClick!!");
		mIsLongClick = true;
		if (mFocusGameObject != null && mFocusGameObject.name.StartsWith("Text") == false)
		{
			
			Sticker sticker = FrameworkManager.Instance.mStickerFramework.GetFocusSticker ();
			if (sticker != null)
			{
				//rebase for multi character  2014/5/21
				VideoFramework videoFramework = FrameworkManager.Instance.mVideoFramework;
				videoFramework.clearChoice ();
				if (sticker.isMultiCharacter)
				{
					// Multi-character stickers export both the RIGHT and LEFT characters; others
					// export only the focused one.
					videoFramework.setChoice (sticker.characters[Character.Position.RIGHT], true);
					videoFramework.setChoice (sticker.characters[Character.Position.LEFT], true);

				}
				else 
				{
					videoFramework.setChoice (sticker.focusCharacter,true);
				}
				videoFramework.choiceExport();
				XcodeToUnity.OnLongClick(sticker.focusCharacter.characterId);

				if (trash_button != null)
				{
					trash_button.SendMessage ("OnHide");
				}
				mIsHit = false;
				mbMultiTouchDown = false;
				Log.E("set mHitObject = null");
				mFocusGameObject = null;
			}
		}
		else if (mFocusGameObject == null)
		{
			XcodeToUnity.OnLongClick(string.Empty);
		}
	}

	public void OnMultiTouch(UnityEngine.Input input)
	{
		mbMultiTouchDown = true;
	}

	/// <summary>
	/// Saves character data after every handled touch-up, so drags and pinches are kept.
	/// </summary>
	private void OnTouchUp(Vector3 pos)
	{
		mbTouchDown = false;
		mStateInfo.onSaveCharacterData ();
	}


	/// <summary>
	/// Arms the long-press timer, then splits the focused hit's character name on "_". Part 1 is
	/// the sticker id, and part 2 must name a Character.Position or Enum.Parse throws.
	/// </summary>
	private void OnTouchDown(Vector3 pos)
	{
		Log.E ("onTouchDown");
		clickTime.Start (0.5f, OnLongClick);
		if (mFocusGameObject != null)
		{
			string name = Utility.getChatacterName(hitObject);
			if (name != null)
			{
				string [] arName = name.Split ('_');
				string id = arName [1];
				FrameworkManager.Instance.mStickerFramework.SetFocus (id, (Character.Position)Enum.Parse (typeof(Character.Position), arName [2]));
				XcodeToUnity.OnTouchDown (name);
			}
        }
		else
		{
			XcodeToUnity.OnTouchDown(string.Empty);
			return;
		}
		mbTouchDown = true;
	}

	private bool isAddAngle(Vector3 v1, Vector3 v2)
	{

		return false;
	}

	public override void onReset ()
	{
		// Clears all stickers and restores the default 2048x1024 sphere without touching the saved
		// state data.
		FrameworkManager.Instance.mStickerFramework.clear ();
		// setVrScene puts the sphere under the scene root, which the merge editor may have made
		// before this state was ever entered.
		vrScene = GameObject.Find ("vrScene");
		FrameworkManager.Instance.mVideoFramework.setVrScene (ErrorHandle.getErrorScenePath (ErrorHandle.mVrDefaultPic), VR_BGMODEL.VR_SPHERE, 2048, 1024);
	}

	/// <summary>
	/// Removing before adding keeps one subscription however often this runs; it does nothing until
	/// waitforInit has found the head.
	/// </summary>
	public void addHeadEvent()
	{
		if (vrCardBoardHead != null)
		{
			vrCardBoardHead.OnHeadUpdated -= onUpdateHeader;
			vrCardBoardHead.OnHeadUpdated += onUpdateHeader;
			mIsAddHeaderEvent = true;
		}
	}

	/// <summary>
	/// Removing a handler that is not attached has no effect in C#, so this also works on exit when
	/// add never ran.
	/// </summary>
	public void removeHeadEvent()
	{
		if (vrCardBoardHead != null)
		{
			vrCardBoardHead.OnHeadUpdated -= onUpdateHeader;
			mIsAddHeaderEvent = false;
		}
	}

	/// <summary>
	/// Reports the flag kept by add and remove, not the event's real handler list.
	/// </summary>
	public bool isAddHeadEvent()
	{
		return mIsAddHeaderEvent;
	}
}
