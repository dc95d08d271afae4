using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.IO;
using UnityStandardAssets.ImageEffects;

public class SceneManager : Framework {
	private const string PATH = "Prefabs/Scenes/";

	public string mFilePath = string.Empty;
	private GameObject mGameObjectOfManager;
	private EffectPlayer mEffectPlayerOfScene;
	private GameObject mRenderTexture;
	private List<GameObject> mBackgroundObjects;
	private GameObject mCurrentPlayingObject;
	private AnimationState mCurrentPlayingAnimation;
	public Material mSceneMaterial;
	public Material mMirrorSceneMaterial;
	public Camera mSecondCamera;
	public Camera mMainCamera;
	public RenderTexture mRt;
	
	public List<IDictionary<string,string>> mDataList;

	public float mCaptionBegin;
	public float mCaptionEnd;
	public Vector3 mCaptionScreenBegin;
	public Vector3 mCaptionScreenEnd;

	public Texture2D mVideoTexture;
	public Texture2D mDrawCanvas;
	public VBGControl mVbgControl;
	public GameObject mSceneObject;
	public GameObject mSceneMaskObject;

	private bool mIsAnimationOn = true;

	private bool isScreenVisible = true;

	public bool IsAnimationOn {
		get {
			return mIsAnimationOn;
		}
		set {
			mIsAnimationOn = value;
			if(mGameObjectOfScene != null) {
				Animation[] anms = mGameObjectOfScene.GetComponentsInChildren<Animation>();
				foreach(Animation anm in anms) {
					anm.enabled = mIsAnimationOn;
				}
				AnimatedTextureUV[] animatedtextureuv = mGameObjectOfScene.GetComponentsInChildren<AnimatedTextureUV>();
				foreach(AnimatedTextureUV auv in animatedtextureuv) {
					auv.enabled = mIsAnimationOn;
				}

				ParticleSystem[] particleSystems = mGameObjectOfScene.GetComponentsInChildren<ParticleSystem>();
				foreach(ParticleSystem ps in particleSystems) {
					if(mIsAnimationOn) {
						ps.Play();
					} else {
						ps.Stop();
						ps.Clear();
					}
				}
			}
		}
	}

	private GameObject mGameObjectOfScene {
		get {
			return mgameobjectofscene;
		}
		set {
			mgameobjectofscene = value;
		}
	}

	public MeshRenderer mCustomSceneRender {
		get{
			return mcustomscenerender;
		}
		set{
			mcustomscenerender = value;
		}
	}

	public int mVBGStartTime {
		get {
			return mvbgstarttime;
		}
		set{
			mvbgstarttime = value;
		}
	}

	public int mVBGInfo {
		get {
			return mvbginfo;
		}
		set { 
			mvbginfo = value;
		}
	}

	public bool isVbg {
		get {
			return isvbg;
		}
		set {
			isvbg = value;
		}
	}

	public override void Init ()
	{
	}

	public void InitSceneManager() {
		mGameObjectOfManager = new GameObject("SceneManager");
		mEffectPlayerOfScene = mGameObjectOfManager.AddComponent<EffectPlayer>();
		mBackgroundObjects = new List<GameObject>();
		InitCamera();
		InitRenderTexture();
		mSceneMaterial = Resources.Load<Material>("Meshes/Scenes/Materials/change_pic_bg");
		mMirrorSceneMaterial = Resources.Load<Material>("Meshes/Scenes/Materials/change_pic_bg_mirror");
		isInit = true;
	}

	public void InitSecondCamera() {
		Camera[] cameras = Camera.allCameras;
		for (int i = 0; i < cameras.Length; i++) {
			if(cameras[i].name.Equals("SecondCamera")) {
				mSecondCamera = cameras[i];
				mDrawCanvas = new Texture2D (640, 640, TextureFormat.RGB24, false, false);
				mDrawCanvas.wrapMode = TextureWrapMode.Clamp;
				mDrawCanvas.filterMode = FilterMode.Bilinear;
				mSecondCamera.enabled = true;
				mSecondCamera.cullingMask = 1 << LayerMask.NameToLayer ("Default");
				RecordCamera rc = mSecondCamera.gameObject.GetComponent<RecordCamera>();
				rc.mOnBeforeRender = (RecordCamera camera) => {
					rc.mOnBeforeRender = null;
					XcodeToUnity.OnInitCaptureTexture(camera.GetComponent<Camera>().targetTexture.GetNativeTextureID());
					GameObject.Destroy(rc);
				};
				Antialiasing aa = FrameworkManager.Instance.mSceneManager.mSecondCamera.GetComponent<Antialiasing>();
				if(aa == null) {
					aa = FrameworkManager.Instance.mSceneManager.mSecondCamera.gameObject.AddComponent<Antialiasing>();
					aa.edgeSharpness = 4.0f;
					aa.edgeThreshold = 0.2f;
					aa.edgeThresholdMin = 0.05f;
					aa.mode = AAMode.FXAA3Console;
				}
				mVideoTexture = new Texture2D (1024, 1024, TextureFormat.ARGB32, false, false);
				XcodeToUnity.OnInitVideoTexture (mVideoTexture.GetNativeTextureID (), mVideoTexture.width, mVideoTexture.height);
				mVbgControl = FrameworkManager.Instance.mSceneManager.mSecondCamera.gameObject.AddComponent<VBGControl>();
				if(RenderTexture.active == null) {
					RenderTexture.active = mSecondCamera.targetTexture;
				}
				break;
			}
		}
	}

	public void setSecondCameraRenderTexture(Camera secondCamera) {
		RecordCamera rc = secondCamera.gameObject.GetComponent<RecordCamera>();
		rc.mOnBeforeRender = (RecordCamera camera) => {
			rc.mOnBeforeRender = null;
			XcodeToUnity.OnInitCaptureTexture(camera.GetComponent<Camera>().targetTexture.GetNativeTextureID());
		};
		Log.E ("recordCamera.enable = " + rc.enabled);
		if (!rc.enabled) {
			Log.E ("recordCamera.enable = " + rc.enabled);
		}
	}

	public void InitCamera() {
		GameObject objs = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/DefaultObjects"));
		FrameworkManager.Instance.mResourceManager.SetValue(ResourceManager.MAINOBJECT,objs);
		FrameworkManager.Instance.mVideoFramework.eventDispatcher = objs.transform.FindChild("Camera Main").GetComponent<EventDispatcher>();
		InitSecondCamera();
		mSceneMaskObject = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/Scenes/screen_mask" , typeof(GameObject)));
		Utility.SetGameObjectLayer(mSceneMaskObject , LayerMask.NameToLayer("Hide"));
	}

	public void InitRenderTexture() {
		GameObject normalCameraParent = GameObject.Find("DefaultObjects(Clone)/Camera Main");
		mCaptionScreenBegin = normalCameraParent.transform.parent.FindChild("TextBegin").position;
		mCaptionScreenEnd = normalCameraParent.transform.parent.FindChild("TextEnd").position;
		mCaptionScreenBegin = mSecondCamera.WorldToScreenPoint(mCaptionScreenBegin);
		mCaptionScreenEnd = mSecondCamera.WorldToScreenPoint(mCaptionScreenEnd);
		mCaptionBegin = mCaptionScreenBegin.y;
		mCaptionEnd = mCaptionScreenEnd.y;
		UpdateAndroidCamera();
	}

	public void UpdateAndroidCamera() {
		Log.E(FrameworkManager.ScreenHeight + "," + FrameworkManager.ScreenWidth );
		float rate = ((float)FrameworkManager.ScreenHeight/(float)FrameworkManager.ScreenWidth);
		float offset = rate - 1.5f;
		float fieldOfView = 30f + (offset / 1.5f) * 16.36f;
		Camera.main.fieldOfView = fieldOfView;
	}

	public override void Destroy ()
	{
		ExitCurrentScene();
		GameObject.Destroy(mGameObjectOfManager);
		GameObject.Destroy(mRenderTexture);
		FrameworkManager.Instance.UnRegisterUpdate(OnUpdate);
	}

	public delegate void OnSetVideoReadyDelegate(SceneManager sceneManager);
	public OnSetVideoReadyDelegate mCallBack;
	public bool isWaitForVideoReadyRunnineg = false;
	public int sendbeginframe;
	public int sendendframe;
	public int sendCurrentFrame;
	public bool sendIsPause;
	public int mTimeKey;
	public bool isReady = false;

	public void ChangeScene(int sceneId) {
		isReady = false;
		mDataList = FrameworkManager.Instance.mResourceManager.Query("SELECT * FROM scenes where id = " + sceneId);
		if(mDataList.Count > 0) {
			OnSceneDataFound(mDataList);
			Texture texture = GetTexture();
			mSceneMaterial.mainTexture = texture;
			mMirrorSceneMaterial.mainTexture = texture;
			isReady = true;
		} else {
			FrameworkManager.Instance.mVideoFramework.resetScene();
			Log.E("scene not found:" + sceneId);
		}
	}

	public void ChangeCustomBackground(Texture texture , string filepath) {
		mFilePath = filepath;
		isReady = false;
		OnLoadCustomTexture(true , texture , null);
		mSceneMaterial.mainTextureOffset = Vector2.zero;
		mSceneMaterial.mainTextureScale = Vector2.one;
		mMirrorSceneMaterial.mainTextureOffset = Vector2.zero;
		mMirrorSceneMaterial.mainTextureScale = new Vector3(-1,1);
		mCustomSceneRender.material.mainTextureOffset = Vector2.zero;
		mCustomSceneRender.material.mainTextureScale = Vector2.one;
		if (mVbgControl != null) {
			mVbgControl.isCounting = false;
		}
		isVbg = false;
		if(FrameworkManager.Instance.mStateMachine.CurrentState.STATE_NAME.Equals(StateMachine.StateName.UIMERGE_MODE)) {
			XcodeToUnity.OnSetScene(0 , filepath);
		}
		SetBackGroundMask(string.Empty);
	}
#if !UNITY_ANDROID
	public void ChangeScene(string sceneFile) {
		isReady = false;
		if (mSceneObject == null) {
			Dictionary<string , string> sceneRow = new Dictionary<string , string>();
			List<IDictionary<string , string>> data = new List<IDictionary<string , string>>();
			sceneRow.Add("id" , "0");
			sceneRow.Add("name" , "screen000");
			sceneRow.Add("prefab_name" , "screen000");
			sceneRow.Add("icon" , string.Empty);
			sceneRow.Add("is_new" , "0");
			data.Add(sceneRow);
			OnSceneDataFound(data);
			mSceneObject = GameObject.Find ("screen000(Clone)");
			VideoFramework videoFramework = FrameworkManager.Instance.mVideoFramework;
			if(videoFramework.BackGroundPath.Length > 0 && videoFramework.BackGroundPath.Equals(sceneFile) && videoFramework.mLastTexture != null) {
				OnLoadCustomTexture(true , FrameworkManager.Instance.mVideoFramework.mLastTexture , null);
			} else {
				Texture2D texture = new Texture2D (1024, 1024, TextureFormat.RGBA32, false, false);
				XcodeToUnity.OnLoadTexture(texture , sceneFile , 32);
				OnLoadCustomTexture(true , texture , mGameObjectOfScene);
			}
			isReady = true;
			mCustomSceneRender = mSceneObject.GetComponentInChildren<MeshRenderer>();
			if (mCustomSceneRender == null)
				Log.E ("mcustomSceneRender == null");
		} else {
			Texture2D texture = new Texture2D (1024, 1024, TextureFormat.RGBA32, false, false);
			XcodeToUnity.OnLoadTexture(texture , sceneFile , 32);
			OnLoadCustomTexture(true , texture , mGameObjectOfScene);
		}
		SetBackGroundMask(string.Empty);
	}
#endif

	public void OnSceneDataFound(List<IDictionary<string,string>> data) {
		if(data.Count <= 0) {
			Log.E("[ Unity ] Scene data not found");
			return;
		}
		string id = data[0]["id"];
		if(data[0]["prefab_name"].StartsWith("vbg")) {
			
			if(data[0].ContainsKey("info")) {
				mVBGInfo = int.Parse(data[0]["info"].ToString());
			}
			SetVideoBackGround(FrameworkManager.Instance.GetPathOfPackage() + data[0]["prefab_name"] ,mVBGStartTime , mVBGEndTime,mVBGFrame);
		} else {
			isVbg = false;
			if (mVbgControl != null) {
				mVbgControl.isCounting = false;
			}
			
			FrameworkManager.Instance.mResourceManager.LoadPreab(PATH + data[0]["prefab_name"] , OnLoadPrefabSucceed , PATH + data[0]["prefab_name"]);
			mSceneMaterial.mainTextureOffset = Vector2.zero;
			mSceneMaterial.mainTextureScale = Vector2.one;
			mMirrorSceneMaterial.mainTextureOffset = Vector2.zero;
			mMirrorSceneMaterial.mainTextureScale = new Vector3(-1,1);
			if(mCustomSceneRender != null) {
				mCustomSceneRender.material.mainTextureOffset = Vector2.zero;
				mCustomSceneRender.material.mainTextureScale = Vector2.one;
			}
			if(!id.Equals("0")) {
				if(FrameworkManager.Instance.mStateMachine.CurrentState.STATE_NAME.Equals(StateMachine.StateName.UIMERGE_MODE)) {
					XcodeToUnity.OnSetScene(0 , string.Empty);
					SetBackGroundMask(string.Empty);
				}
			}
		}
	}

	private void OnLoadPrefabSucceed(bool isSuccess , GameObject gameObject , object userData) {
		if (!isSuccess) {
			Log.E("scene not found!!!!" + userData.ToString());
			return;
		}
		ExitCurrentScene();
		mGameObjectOfScene = gameObject;
		mGameObjectOfScene.transform.position = Vector3.zero;
		Show(isScreenVisible);
		Transform _bg = mGameObjectOfScene.transform.FindChild("bg");
		if(_bg != null) {
			foreach(Transform child in _bg) {
				if(child.GetComponent<Animation>() != null && child.GetComponent<Animation>().GetClipCount() > 0) {
					mBackgroundObjects.Add(child.gameObject);
				}
			}
		}
	}

	public void OnLoadCustomTexture(bool isOk , Texture texture , object cusData) {
		if (isOk) {
			mSceneObject = GameObject.Find ("screen000(Clone)");
			if (mSceneObject == null) {
				Dictionary<string , string> sceneRow = new Dictionary<string , string>();
				List<IDictionary<string , string>> data = new List<IDictionary<string , string>>();
				sceneRow.Add("id" , "0");
				sceneRow.Add("name" , "screen000");
				sceneRow.Add("prefab_name" , "screen000");
				sceneRow.Add("icon" , string.Empty);
				sceneRow.Add("is_new" , "0");
				data.Add(sceneRow);
				OnSceneDataFound(data);
				mSceneObject = GameObject.Find ("screen000(Clone)");
				if(FrameworkManager.Instance.mVideoFramework.BackGroundPath.Length > 0) {
					OnLoadCustomTexture(true , FrameworkManager.Instance.mVideoFramework.mLastTexture , null);
				}
				isReady = true;
			}
			mCustomSceneRender = mSceneObject.GetComponentInChildren<MeshRenderer>();
			if (mCustomSceneRender == null)
				Log.E ("mcustomSceneRender == null");
			if (mSceneObject != null) {
				refreshCustomTexture (mSceneObject, texture);
			} else {
				Log.E("mSceneObject = nulll");
			}
			if(mSceneMaskObject != null) {
				refreshCustomTexture(mSceneMaskObject , texture);
			}
		} else {
			FrameworkManager.Instance.mVideoFramework.resetScene();
		}
	}

	private void refreshCustomTexture(GameObject sceneObject , Texture texture) {
		MeshRenderer mesh = sceneObject.GetComponentInChildren<MeshRenderer>();
		
		if(mesh != null) {
			foreach (Material mat in mesh.materials) {
				if(mat.name.StartsWith ("change_pic_bg") || mat.name.StartsWith ("scenemask")) {
					mat.mainTexture = texture;
				}
			}
			Texture tex = GetTexture();
			mSceneMaterial.mainTexture = tex;
			mMirrorSceneMaterial.mainTexture = tex;
			isReady = true;
		}
	}
	
	IEnumerator DelayedSwitch() {
		yield return false;
		IsAnimationOn = mIsAnimationOn;
	}
	
	public void ExitCurrentScene() {
		if(mGameObjectOfScene != null) {
			mBackgroundObjects.Clear();
			mCurrentPlayingObject = null;
			mCurrentPlayingAnimation = null;
			mEffectPlayerOfScene.Stop();
			GameObject.Destroy(mGameObjectOfScene);
			mGameObjectOfScene = null;
		}
	}
	
	public void Clear() {
		ExitCurrentScene();
	}
	
	void OnUpdate () {
		if(!IsAnimationOn) {
			Log.E("IsAnimationOn = off");
			return;
		}
		if(mBackgroundObjects.Count <= 0) {
			return;
		}
		if(mCurrentPlayingObject == null || mCurrentPlayingAnimation == null || !mCurrentPlayingObject.GetComponent<Animation>().IsPlaying(mCurrentPlayingAnimation.name)) {
			
			int indexSceneObject = UnityEngine.Random.Range(0, mBackgroundObjects.Count);
			mCurrentPlayingObject = mBackgroundObjects[indexSceneObject];
			
			int count = mCurrentPlayingObject.GetComponent<Animation>().GetClipCount();
			int indexClip = UnityEngine.Random.Range(0, count);
			int index = 0;
			mCurrentPlayingAnimation = null;
			foreach(AnimationState state in mCurrentPlayingObject.GetComponent<Animation>()) {
				if(index == indexClip) {
					mCurrentPlayingObject.GetComponent<Animation>().clip = state.clip;
					mCurrentPlayingAnimation = state;
					break;
				} else {
					index++;
				}
			}
			if(mCurrentPlayingAnimation != null) {
				Animation[] animations = mCurrentPlayingObject.GetComponentsInChildren<Animation>();
				foreach(Animation anm in animations) {
					anm.Play();
				}
			}
		}
	}
	
	public void PlayEffect(string effectName) {
		mEffectPlayerOfScene.PlayEffect(effectName);
	}
	
	public void PlayEffect(string effectName, EffectController.EffectEndCallback callback) {
		mEffectPlayerOfScene.PlayEffect(effectName, callback);
	}
	
	public Texture GetTexture() {
		if(mGameObjectOfScene != null) {
			MeshRenderer mesh = mGameObjectOfScene.GetComponentInChildren<MeshRenderer>();
			return mesh.material.mainTexture;
		}
		Log.E("mGameObjectOfScene = null");
		return null;
	}
	
	public void Show(bool isVisible) {
		isScreenVisible = isVisible;
		if(mGameObjectOfScene != null) {
			Utility.SetGameObjectLayer(mGameObjectOfScene , LayerMask.NameToLayer(isVisible?"Default":"Hide"));
			Utility.SetGameObjectLayer(mSceneMaskObject , LayerMask.NameToLayer(isVisible?"Default":"Hide"));
		}
	}

	public int mVBGMaxFrame;
	public int mVBGEndTime = -1;
	public long mVBGTime;
	public int mVBGFrame;
	
	public bool isVBGRightToLeft;
	public bool isCustom;
	public bool isInit;
	
	public Vector2 vbgoffset = new Vector2(0,0);
	public Vector2 vbgScale = new Vector2(1,1);
	public Vector2 mirrorOffsetSec = new Vector2(1, 0);
	public Vector2 mirrorScale = new Vector2(-1, 1);

	private int mvbginfo;

	public bool isvbg;

	public MeshRenderer mcustomscenerender;

	private GameObject mgameobjectofscene;

	public int mvbgstarttime;

	public void setMirror(string userId) {
		if(mVBGInfo == 1) {
			if(userId == "2") {
				mSceneMaterial.mainTextureOffset = mirrorOffsetSec;
				mSceneMaterial.mainTextureScale = mirrorScale;
				mMirrorSceneMaterial.mainTextureOffset = vbgoffset;
				mMirrorSceneMaterial.mainTextureScale = vbgScale;
				if(mCustomSceneRender != null) {
					mCustomSceneRender.material.mainTextureOffset = mirrorOffsetSec;
					mCustomSceneRender.material.mainTextureScale = mirrorScale;
				}
				isVBGRightToLeft = true;
			} else {
				if(mCustomSceneRender != null) {
					mCustomSceneRender.material.mainTextureOffset = vbgoffset;
					mCustomSceneRender.material.mainTextureScale = vbgScale;
				}
				mSceneMaterial.mainTextureOffset = vbgoffset;
				mSceneMaterial.mainTextureScale = vbgScale;
				mMirrorSceneMaterial.mainTextureOffset = vbgoffset;
				mMirrorSceneMaterial.mainTextureScale = vbgScale;
				isVBGRightToLeft = false;
			}
		} else if(isCustom) {
			if(userId.Equals("2")) {
				if(mCustomSceneRender != null) {
					mCustomSceneRender.material.mainTextureOffset = vbgoffset;
					mCustomSceneRender.material.mainTextureScale = vbgScale;
				}
				mSceneMaterial.mainTextureOffset = vbgoffset;
				mSceneMaterial.mainTextureScale = vbgScale;
				mMirrorSceneMaterial.mainTextureOffset = mirrorOffsetSec;
				mMirrorSceneMaterial.mainTextureScale = mirrorScale;
				isVBGRightToLeft = false;
			} else {
				if(mCustomSceneRender != null) {
					mCustomSceneRender.material.mainTextureOffset = vbgoffset;
					mCustomSceneRender.material.mainTextureScale = vbgScale;
				}
				mSceneMaterial.mainTextureOffset = vbgoffset;
				mSceneMaterial.mainTextureScale = vbgScale;
				mMirrorSceneMaterial.mainTextureOffset = vbgoffset;
				mMirrorSceneMaterial.mainTextureScale = vbgScale;
				isVBGRightToLeft = false;
			}
		} else {
			if(mCustomSceneRender != null) {
				mCustomSceneRender.material.mainTextureOffset = vbgoffset;
				mCustomSceneRender.material.mainTextureScale = vbgScale;
			}
			mSceneMaterial.mainTextureOffset = vbgoffset;
			mSceneMaterial.mainTextureScale = vbgScale;
			mMirrorSceneMaterial.mainTextureOffset = mirrorOffsetSec;
			mMirrorSceneMaterial.mainTextureScale = mirrorScale;
			isVBGRightToLeft = false;
		}
	}
	
	public void checkMirror(string userId) {
		if(isVbg) {
			setMirror(userId);
		}
	}

	public int sendBeginFrame
	{
		get{return sendbeginframe;}
		set{sendbeginframe = value;}
	}

	public int sendEndFrame
	{
		get{return sendendframe;}
		set{sendendframe = value;}
	}

	public void SetVideoBackGround(string filename , int beginFrame , int endFrame , int currentFrame) {
		if (mVbgControl == null) {
			Log.E("vbg control = null");
			return;
		}
		if(mGameObjectOfScene == null) {
			Dictionary<string , string> sceneRow = new Dictionary<string , string>();
			List<IDictionary<string , string>> data = new List<IDictionary<string , string>>();
			sceneRow.Add("id" , "0");
			sceneRow.Add("name" , "screen000");
			sceneRow.Add("prefab_name" , "screen000");
			sceneRow.Add("icon" , string.Empty);
			sceneRow.Add("is_new" , "0");
			data.Add(sceneRow);
			OnSceneDataFound(data);
			mSceneObject = GameObject.Find ("screen000(Clone)");
			mCustomSceneRender = mSceneObject.GetComponentInChildren<MeshRenderer>();
			if (mCustomSceneRender == null)
				Log.E ("mcustomSceneRender == null");
			Log.E("video texture update");
			refreshCustomTexture(mSceneObject , mVideoTexture);
			refreshCustomTexture(mSceneMaskObject , mVideoTexture);
		}
		sendBeginFrame = beginFrame;
		sendEndFrame = endFrame;
		sendCurrentFrame = currentFrame;
		sendIsPause = false;
		mVbgPath = filename;
		mVBGTime = Environment.TickCount;
		Log.E("set VBG init");
		mVbgControl.mState = VBGControl.VBGControlState.WAIT_INIT;
	}

	public void InitProgressHeight(){}

	public string mVbgPath = string.Empty;

	public void SeekVideoTime(int begin , int end , bool resetPos) {
		mVBGStartTime = begin;
		mVBGEndTime = end;
		if(resetPos) {
			mVbgControl.Reset();
		}
	}

	private void setMask(string filename) {
		Log.E("show SetBackGroundMask:" + filename);
		Texture2D maskTex = new Texture2D(512,512);
		
		maskTex.LoadImage(System.IO.File.ReadAllBytes(filename));
		mSceneMaskObject.SetActive(true);
		Renderer[] renderers = mSceneMaskObject.GetComponentsInChildren<Renderer>();
		for(int i = 0 ; i < renderers.Length ; i++) {
			if(renderers[i].material.shader.name.Equals("UtwCustom/TextureWithAlpha")) {
				renderers[i].material.SetTexture("_Alpha" , maskTex);
				renderers[i].material.mainTexture = GetTexture();
			}
		}
	}

	
	public void SetBackGroundMask(string filename) {
		refreshCustomTexture(mSceneMaskObject , mSceneMaterial.mainTexture);
		if(System.IO.File.Exists(filename)) {
			setMask(filename);
		} else {
			filename = Path.GetFileName(filename);
			string searchFilename = (FrameworkManager.CUSTOM_SCENE  + "/" + filename).Replace("//" , "/");
			if(File.Exists(searchFilename)) {
				setMask(searchFilename);
			} else {
				if(filename != null && filename.Length > 0) {
					Log.E("SetBackGroundMask file not found :" + filename);
				}
				mSceneMaskObject.SetActive(false);
			}
		}
	}
}
