/*
 * Wraps one sticker model in the scene and keeps its animation, effects, face texture, accessories
 * and transform in step. The constructor stores ids and flags, and Init starts an asynchronous
 * load chosen by the animation category. OnLoadPrefabSucceed then finishes the setup (face, bones,
 * effect player, hidden layer, mirroring, avatar) and fires the callbacks; most other members read
 * mGameObject and assume that step has run. PlayAnimation queries effect and passive data and
 * passes it to OnAnimationDataFound, which drives AnimationPlayer and EffectPlayer. toJson,
 * SetInit, checkJsonData, setCharacterPositionFromJson and createInfoFromJson share one set of
 * dictionary keys, so they must change together.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using JsonFx.Json;
using OBDAVIA;
using System.Threading;
using System.IO;
/// <summary>
/// Not a component itself: every scene operation goes through mGameObject, which stays null until
/// the asynchronous load started by Init completes.
/// </summary>
public class Character {
	public Texture faceTexture;
	/// <summary>
	/// Shared by the creation callback and the animation callback; the creation callback gets false
	/// when the load fails or when Destroy ran before the load finished.
	/// </summary>
	public delegate void CharacterCreatedCallback (bool isSuccess);
	/// <summary>
	/// Set once in the constructor. It is joined with the position to form characterId, and Show
	/// checks it for the substrings "filter" and "env" to choose which saved state slot to clear.
	/// </summary>
	public String stickerId  { get; private set; }
	public enum Position {
		LEFT,
		RIGHT
	}//控制人物的位置
	/// <summary>
	///表情资源的目录选择器 
	/// </summary>
	public enum FaceType
	{
		LocalFace = 0,//从本地沙盒中加载
		Friend = 1,
		FramyStar = 2,
		/// <summary>
		/// Used when the face texture comes from an absolute file path, as in SetInit and
		/// setCharacterPositionFromJson.
		/// </summary>
		FILE_PATH = 255,
	}
	/// <summary>
	/// Parameter bag filled by createInfoFromJson; the first constructor leaves mPos, mRot and
	/// mScale at their field defaults of zero, zero and one.
	/// </summary>
	public class AddCharacterInfo {
		public AddCharacterInfo(Position needPosition, String animationId, String animationPKGId, int animationType, float animationFrame, String stickerId, bool needFace ,bool needAvatar,bool isPassive) {
			position = needPosition;
			this.animationId = animationId;
			this.animationPkgId = animationPKGId;
			this.animationType = animationType;
			this.animationFrame = animationFrame;
			this.stickerId = stickerId;
			this.needFace = needFace;
			this.needAvatar = needAvatar;
			this.isPassive = isPassive;
		}
		public AddCharacterInfo(Position needPosition, String animationId, String animationPKGId, int animationType, Vector3 pos, Vector3 rot, Vector3 scale, float animationFrame, String stickerId, bool needFace, bool needAvatar, bool isPassive) {
			position = needPosition;
			this.animationId = animationId;
			this.animationPkgId = animationPKGId;
			this.animationType = animationType;
			this.animationFrame = animationFrame;
			this.mPos = pos;
			this.mRot = rot;
			this.mScale = scale;
			this.stickerId = stickerId;
			this.needFace = needFace;
			this.needAvatar = needAvatar;
			this.isPassive = isPassive;
		}
		public Position position { get; set; }
		public String animationId;
		public String animationPkgId;
		public string stickerId { get; private set; }
		public int animationType {
			get; set;
		}
		public bool needFace {
			get;
			set;
		}
		public bool needAvatar {
			get;
			set;
		}
		public bool isPassive;
		public float animationFrame;
		public Vector3 mPos = Vector3.zero;
		public Vector3 mRot = Vector3.zero;
		public Vector3 mScale = Vector3.one;
	}

	/// <summary>
	/// Called from OnLoadPrefabSucceed at most once per load: with false on a failed load or after
	/// Destroy, otherwise with true before mIsReady is set.
	/// </summary>
	CharacterCreatedCallback mOnCreatedCallback;
	/// <summary>
	/// When non-null after loading, it is called instead of starting the default idle animation.
	/// </summary>
	CharacterCreatedCallback mAnimationCallback;

	/// <summary>
	/// An ANIMATION_TYPE value kept as an int. It picks the asset path in Init and the transform
	/// handling in the scale and reset methods, and PlayAnimation and SetIdleId overwrite it.
	/// </summary>
	public int mAnimationCategory;
	public int mFaceIndex;
	public FaceType mFaceType;
	public float mCurrentTime;
	public bool needFace = false;
	bool needAvatar = false;
	public OBDAVIA.MobileMovieTexture movieTexture;
	public string DefaultItems;
	public Position mPosition;

	Avatar mAvatar;
	public bool isInAction = false;
	public bool mIsPassive;
	/// <summary>
	/// Visibility is layer-based: the object counts as shown only while it sits on the "Default"
	/// layer; Show moves it between that layer and "Hide".
	/// </summary>
	public bool IsVisible {
		get {
			return LayerMask.LayerToName(mGameObject.layer).Equals("Default");
		}
	}
	public bool IsLeft { get; private set; }
	public bool IsInCombo { get; set; }

	public bool IsInIdle { get; private set; }

	public String characterName {get;set;}

	/// <summary>
	/// Latch for UpdateShowState; no member of this class clears it, so only the first call shows
	/// the character.
	/// </summary>
	bool mIsNeedWaitForAnimation = false;

	public bool isPassive {
		get {
			return mIsPassive;
		}
		set {
			mIsPassive = value;
		}
	}
	/// <summary>
	/// For ANIM_OTHER this is an empty wrapper object created after loading, and the loaded prefab
	/// becomes its child.
	/// </summary>
	public GameObject mGameObject; //表情贴纸的模型实例
	public AnimationPlayer mAnimatinPlayer;
	EffectPlayer mEffectPlayer;
	public Avatar Avatar {
		get {
			return mAvatar;
		}
	}
	/// <summary>
	/// Transform target for position, scale and rotation: a child named "ch_code" if there is one,
	/// otherwise the first child. For ANIM_OTHER that first child is the wrapped prefab.
	/// </summary>
	public GameObject GameObject {
		get {
			Transform chCode = mGameObject.transform.Find("ch_code");
			if (chCode == null) {
				return mGameObject.transform.GetChild(0).gameObject;
			}
			return chCode.gameObject;
		}
	}
	public string mFacePath {
		get {
			return facepath;
			}
		set {
			facepath = value;
		}
	}

	/// <summary>
	/// Turns the current x scale back into a ratio by multiplying it by a step constant; Mathf.Abs
	/// drops the minus sign that mirroring puts on right-side characters. setScaleRatio adds its
	/// delta to this value in add mode.
	/// </summary>
	public float mScaleRatio {
		get {
			if (mAnimationCategory == (int)ANIMATION_TYPE.ANIM_OTHER) {
				if(FrameworkManager.Instance.mVideoFramework.mIsVr)
					return Mathf.Abs(GameObject.transform.localScale.x * ErrorHandle.mDefailtScaleStep);
				else
					return Mathf.Abs(GameObject.transform.localScale.x * ErrorHandle.mDefaultOtherScaleStep);
			}
			else
				return Mathf.Abs(GameObject.transform.localScale.x * ErrorHandle.mDefailtScaleStep);
		}
	}
	/// <summary>
	/// Set by Destroy and read by OnLoadPrefabSucceed, so that a load finishing after Destroy is
	/// thrown away.
	/// </summary>
	private bool mIsDestroyed = false;
	public bool mIsReady = false;
	public bool mIsAnimationReady = false;
	/// <summary>
	/// Maps transform name to transform for the whole loaded hierarchy; if two transforms share a
	/// name, the later one in GetComponentsInChildren order wins.
	/// </summary>
	public Dictionary<String, Transform> mBones;
	public bool isOrigonFace = true;
	public String passiveAnimationName = string.Empty;
	public int mShowLayer = LayerMask.NameToLayer("Default");
	public int mHide = LayerMask.NameToLayer("Hide");
	public bool isScreenShow = true;

	/// <summary>
	/// Horizontal texture offsets indexed by face number minus one; they are used when the model is
	/// mirrored.
	/// </summary>
	public static float[] MirrorTextureOffset = { 0.33f, 0.0f, 0.66f, 0.33f, 0.0f, 0.66f };
	/// <summary>
	/// Allocated with six zero entries; no member of this class writes to it.
	/// </summary>
	public static float[] TextureOffset = new float[6];

	private Character() {
	}

	/// <summary>
	/// ANIM_OTHER overrides the needFace and needAvatar arguments to false. characterId joins the
	/// sticker id and position name, e.g. "s1" on the right gives "s1_RIGHT".
	/// </summary>
	public Character(string stickerId, Position position, CharacterCreatedCallback onCreatedCallback, CharacterCreatedCallback animationCallback, bool needFace, bool needAvatar, string animationId, String animationPkgId, int type, bool isPassive) {
		this.stickerId = stickerId;
		mAnimationId = animationId;
		mAnimationPkgId = animationPkgId;
		mAnimationCategory = type;
		mIsPassive = isPassive;
		mPosition = position;
		IsInCombo = false;
		mOnCreatedCallback = onCreatedCallback;
		mAnimationCallback = animationCallback;
		if (mAnimationCategory == (int)ANIMATION_TYPE.ANIM_OTHER) {
			needFace = false;
			needAvatar = false;
		}
		this.needFace = needFace;
		this.needAvatar = needAvatar;
		characterId = stickerId + "_" + position.ToString ();
	}
	public String characterId = string.Empty;
	public string mAnimationId = string.Empty;
	public string mAnimationPkgId = string.Empty;
	public string mPassiveAnimationId = string.Empty;
	/// <summary>
	/// Must be called after construction to create the model. Each branch builds a
	/// "pkg/model/model.ext" asset path and passes OnLoadPrefabSucceed as the completion handler;
	/// only the video and image branches pass a userData value (the media file path).
	/// </summary>
	public void Init () {
		String _modelId = string.Empty;
		String _pkgId = string.Empty;
		String assetName = String.Empty;
		bool useASync = true;
		// Single and multi animations share one default model, whose ids come from the resource
		// manager's defaults.
		if (mAnimationCategory == (int)ANIMATION_TYPE.ANIM_SINGLE || mAnimationCategory == (int)ANIMATION_TYPE.ANIM_MULIT) {
			_modelId = (string)FrameworkManager.Instance.mResourceManager.GetValue (ResourceManager.DEFAULT_MODEL_ID);
			_pkgId = (string)FrameworkManager.Instance.mResourceManager.GetValue (ResourceManager.DEFAULT_MODEL_PKGID);
			assetName = _pkgId + "/" + _modelId + "/" + _modelId + ".assetbundle";
			FrameworkManager.Instance.mResourceManager.loadPrefabFromAssetbundle (_modelId, assetName, OnLoadPrefabSucceed, null, useASync);
		} else if (mAnimationCategory == (int)ANIMATION_TYPE.ANIM_ENV) {
			_modelId = (string)FrameworkManager.Instance.mResourceManager.GetValue (ResourceManager.DEFAULT_ENV_MODEL);
			_pkgId = (string)FrameworkManager.Instance.mResourceManager.GetValue (ResourceManager.DEFAULT_ENV_PKGID);
			assetName = _pkgId + "/" + _modelId + "/" + _modelId + ".assetbundle";
			FrameworkManager.Instance.mResourceManager.loadPrefabFromAssetbundle (_modelId, assetName, OnLoadPrefabSucceed, null, useASync);
		} else if (mAnimationCategory == (int)ANIMATION_TYPE.ANIM_TRANS) {
			_modelId = (string)FrameworkManager.Instance.mResourceManager.GetValue (ResourceManager.DEFAULT_FILTER_MODEL);
			_pkgId = (string)FrameworkManager.Instance.mResourceManager.GetValue (ResourceManager.DEFAULT_FILTER_PKGID);
			assetName = _pkgId + "/" + _modelId + "/" + _modelId + ".assetbundle";
			FrameworkManager.Instance.mResourceManager.loadPrefabFromAssetbundle (_modelId, assetName, OnLoadPrefabSucceed, null, useASync);
		}else if (mAnimationCategory == (int)ANIMATION_TYPE.ANIM_VIDEO) {
			_modelId = "video_root";
			_pkgId = "default";
			assetName = mAnimationPkgId + "/" + mAnimationId + "/" + mAnimationId + ".ogv";
			// Collapses doubled slashes, e.g. a folder ending in "/" plus "/" would otherwise give
			// "dir//pkg".
			string videoPath = (FrameworkManager.PACKAGE_FOLDER + "/" + assetName).Replace("//","/");
			string videoPrefabpath = "Prefabs/video_root";
			FrameworkManager.Instance.mResourceManager.loadPrefabFromInside (_modelId, videoPrefabpath, OnLoadPrefabSucceed, videoPath, useASync);

		}else if (mAnimationCategory == (int)ANIMATION_TYPE.ANIM_IMAGE) {
			// The image branch always points at default/video_root/video_root.png, independent of
			// mAnimationId.
			_modelId = "video_root";
			_pkgId = "default";
			assetName = _pkgId + "/" + _modelId + "/" + _modelId + ".png";
			string videoPath = (FrameworkManager.PACKAGE_FOLDER + "/" + assetName).Replace("//","/");
			string videoPrefabpath = "Prefabs/video_root";
			FrameworkManager.Instance.mResourceManager.loadPrefabFromInside (_modelId, videoPrefabpath, OnLoadPrefabSucceed, videoPath, useASync);
			
		} else {
			// Any other category loads the animation's own bundle, keyed by mAnimationId inside
			// mAnimationPkgId.
			_modelId = mAnimationId;
			_pkgId = mAnimationPkgId;
			assetName = mAnimationPkgId + "/" + mAnimationId + "/" + mAnimationId + ".assetbundle";
			FrameworkManager.Instance.mResourceManager.loadPrefabFromAssetbundle (_modelId, assetName, OnLoadPrefabSucceed, null, useASync);
		}
	}
	/// <summary>
	///加载表情图片成功后改变图片 
	/// </summary>
	/// <param name="isSuccess">If set to <c>true</c> is success.</param>
	/// <param name="texture">Texture.</param>
	public void OnLoadFaceTextureSucceed(bool isSuccess,Texture texture) {
		// Failed loads or null textures are ignored, so the previous face stays.
		if(isSuccess && texture!=null){
			faceTexture = texture;
			changeFace(texture);
		}
	}
	/// <summary>
	/// Re-applies mirroring and per-face offsets without changing the texture. It strips "face"
	/// from the renderer object's name, splits on '_', and parses the second-to-last part. For
	/// example, "m_facial_3_geo" splits into m, facial, 3, geo, giving 3 and offset entry [2].
	/// </summary>
	private void setFaceCurrentOffset() {
		if(!needFace)
			return;
		Vector2 Mirrorscale = new Vector2(-1,1);
		float[] offsetDatas;
		// A negative x scale means OnLoadPrefabSucceed mirrored the model, so the mirrored table
		// is used.
		if (mGameObject.transform.localScale.x < 0) {
			Mirrorscale.x = -1;
			offsetDatas = Character.MirrorTextureOffset;
		} else {
			Mirrorscale.x = 1;
			offsetDatas = Character.TextureOffset;
		}
		SkinnedMeshRenderer[] _renders = mGameObject.GetComponentsInChildren<SkinnedMeshRenderer>();
		for (int i = 0; i < _renders.Length; i++) {
			if (_renders [i].material.name.StartsWith ("change_pic_")) {
				Material faceMaterial = _renders [i].material;
				string[] parserName = _renders[i].gameObject.name.Replace("face",string.Empty).Split('_');

				int index = int.Parse (parserName[parserName.Length-2]);
				faceMaterial.mainTextureScale = Mirrorscale;
				faceMaterial.mainTextureOffset = new Vector2 (offsetDatas [index - 1], 0.0f);
			}
		}
	}
	/// <summary>
	/// Right-side models get a mirrored UV scale, and each face renderer gets its own offset. Its
	/// object name must reduce to a number after removing "m_facial_" and "_geo", or int.Parse
	/// throws. Left-side models only get the texture, on materials starting with "change_pic_ch".
	/// Renderer.material gives each renderer its own material instance, so other characters are not
	/// affected.
	/// </summary>
	public void changeFace(Texture texture) {
		if (mGameObject != null) {
			Vector2 Mirrorscale = new Vector2(-1,1);
			SkinnedMeshRenderer[] _renders = mGameObject.GetComponentsInChildren<SkinnedMeshRenderer>();
			if(mPosition == Position.RIGHT) {
				for (int i = 0; i < _renders.Length; i++) {
					Log.E("sk:"+_renders[i].gameObject.name);
					if (_renders [i].material.name.StartsWith ("change_pic_")) {
						_renders[i].material.shader = Shader.Find("Unlit/Texture");
						Material faceMaterial = _renders [i].material;
						string numberString = _renders[i].gameObject.name.Replace("m_facial_",string.Empty);
						numberString = numberString.Replace("_geo",string.Empty);
						
						int index = int.Parse (numberString);
						faceMaterial.SetTexture ("_MainTex",texture);
						faceMaterial.mainTextureScale = Mirrorscale;
						faceMaterial.mainTextureOffset = new Vector2 (MirrorTextureOffset [index - 1], 0.0f);
					}
				}
			}
			else {
				for (int i = 0; i < _renders.Length; i++) {
					if (_renders [i].material.name.StartsWith ("change_pic_ch")) {
						_renders[i].material.shader = Shader.Find("Unlit/Texture");
						_renders[i].material.SetTexture ("_MainTex", texture);
					}
				}			
			}
			faceTexture = texture;
		} else {
		}
	}
	public bool IsInAction {
		get {
			return isInAction;
		}
	}

	public string facepath = string.Empty;
	/// <summary>
	/// Completes creation. The order matters: the face and bones are set up before the avatar,
	/// which needs mBones, and callbacks run before mIsReady is set, so isReady() still returns
	/// false inside them.
	/// </summary>
	private void OnLoadPrefabSucceed (bool isSuccess, GameObject prefab, object userData) {
		Log.E("OnLoadPrefabSucceed:"+isSuccess);
		if (!isSuccess) {
			if (mOnCreatedCallback != null) {
				mOnCreatedCallback (isSuccess);
			}
			return;
		}
		// Runs before mGameObject is assigned, so it acts only on an object held from an earlier
		// load; the new prefab is hidden by the layer change further down.
		Show (false);
		// Destroy can run while the asynchronous load is still pending. The late prefab is then
		// destroyed, and the created callback reports false.
		if (mIsDestroyed) {
			UnityEngine.Object.Destroy (prefab);
			if (mOnCreatedCallback != null) {
				mOnCreatedCallback (false);
			}
			return;
		}
		mGameObject = prefab;

		// Wrapping ANIM_OTHER prefabs lets resetDefaultPosRotScale reset the wrapper's scale apart
		// from the child's. Other categories reload the face, which returns at once unless
		// needFace is set.
		if (mAnimationCategory == (int)ANIMATION_TYPE.ANIM_OTHER) {
			mGameObject = new GameObject();
			prefab.transform.parent = mGameObject.transform;
		} else {
			changeFace();
		}
		Animation _animation = mGameObject.GetComponent<Animation>();
		// AlwaysAnimate keeps the animation running while the model is on the "Hide" layer or off
		// screen.
		if (_animation != null)
			_animation.cullingType = AnimationCullingType.AlwaysAnimate;
		mGameObject.name = "character_" + stickerId + "_" + mPosition.ToString ();
		mAnimatinPlayer = mGameObject.GetComponent<AnimationPlayer>();
		if (mAnimatinPlayer == null)
			mAnimatinPlayer = mGameObject.AddComponent<AnimationPlayer>();
		// Besides filling the bone map, this collects the transforms that checkPosition tests
		// against the camera: every name starting with "max_" plus a few named joints.
		mBones = new Dictionary<string, Transform> ();
		Transform[] _bones = mGameObject.GetComponentsInChildren<Transform> ();
		foreach (Transform trans in _bones) {
			mBones [trans.name] = trans;
			if(trans.name.StartsWith("max_")){
				mCheck.Add(trans);
			}else if(trans.name.Equals("m_facial15_jnt")
			         ||trans.name.Equals("l_knee_jnt")
			         ||trans.name.Equals("l_knee_jnt")
			         ||trans.name.Equals("m_spineA_jnt")){
				mCheck.Add(trans);
			}
		}
		mEffectPlayer = mGameObject.GetComponent<EffectPlayer>();
		if (mEffectPlayer == null)
			mEffectPlayer = mGameObject.AddComponent<EffectPlayer>();
		mEffectPlayer.setBone(mBones);
		// The character starts hidden; callers make it visible through Show or
		// OnAnimationDataFound.
		Utility.SetGameObjectLayer(mGameObject, LayerMask.NameToLayer("Hide"));

		Material mate = null;
		// Right-side models are mirrored on x (except ANIM_OTHER) and moved to the parent origin,
		// and their shaders are replaced. Video gets the YUV shader, image gets unlit texture,
		// transparent-looking shaders get alpha blending, and all others get alpha testing. In
		// this branch mate ends as the material of the last renderer visited.
		if (mPosition == Position.RIGHT) {
			Vector3 scale = mGameObject.transform.localScale;
			if(mAnimationCategory != (int)ANIMATION_TYPE.ANIM_OTHER)
				scale.x *= -1;
			mGameObject.transform.localScale = scale;
			mGameObject.transform.localPosition = Vector3.zero;
			
			Renderer[] renders = mGameObject.GetComponentsInChildren<Renderer>();
			foreach (Renderer render in renders) {
				if (mAnimationCategory.Equals ((int)ANIMATION_TYPE.ANIM_VIDEO)) {
					mate = render.material;
					render.material.shader = Utility.colorspaceYUV;
					if(Utility.colorspaceYUV == null){
						Log.E("color shader == null");
					}
				}else if(mAnimationCategory.Equals((int)ANIMATION_TYPE.ANIM_IMAGE)){
					mate = render.material;
					render.material.shader = Utility.unlitTextureShader;
				}else if (render.material.shader.name.Contains ("AlphaControl") 
				          || render.material.shader.name.Contains ("Transparent")) {
					render.material.shader = Utility.alphaBlendingShader;
				} else {
					render.material.shader = Utility.alphaTestingShader;
				}
			}
		}
		// Runs after the mirroring above, so it reads the final sign of the x scale.
		setFaceCurrentOffset ();
		// The avatar is built from the bone map, and ResumeItems then restores saved or default
		// accessories.
		if (needAvatar) {
			mAvatar = new Avatar (mGameObject, characterId, mBones);
			ResumeItems ();
		}
		State _state = FrameworkManager.Instance.mStateMachine.CurrentState;
		if (mOnCreatedCallback != null) {
			mOnCreatedCallback (true);
		}
		if (mAnimationCallback != null) {
			mAnimationCallback (true);
		} else {
			// Without an animation callback, the idle animation starts unless the current state
			// asks to wait.
			if (!_state.getWait ())
				PlayIdleAnimation ();
		}
		mIsReady = true;
		// Video feeds the path from Init (userData) into a MobileMovieTexture component added to
		// the scene object of that name, and binds it to mate. Image loads the png from userData
		// at 512×512 ARGB32 straight into mate.
		if (mAnimationCategory.Equals ((int)ANIMATION_TYPE.ANIM_VIDEO)) {
			GameObject movieTextureObject = GameObject.Find ("MobileMovieTexture");
			movieTexture = movieTextureObject.AddComponent<OBDAVIA.MobileMovieTexture> ();
			movieTexture.AbsolutePath = true;
			movieTexture.Path = (string)userData;
			movieTexture.addTexture (mate);
			movieTexture.PlayAutomatically = true;
		}else if(mAnimationCategory.Equals ((int)ANIMATION_TYPE.ANIM_IMAGE)){
			ResourceManager resourceManager = FrameworkManager.Instance.mResourceManager;
			Texture2D texture = resourceManager.LoadTexture ((string)userData,512,512,TextureFormat.ARGB32);
			mate.mainTexture = texture;
		}
	}
	
	/// <summary>
	/// Switches the whole hierarchy between the show and hide layers. In UIMERGE_MODE or
	/// VR_EDITOR_MODE, hiding also clears mAnimationId and mAnimationPkgId and saves those empty
	/// ids with visible=false into the filter or env slot of the matching state data. Because of
	/// this, hiding in those modes forgets the current animation.
	/// </summary>
	public void Show(bool isVisible) {
		if (mGameObject != null) {
			int layer = isVisible ? mShowLayer : mHide;
			Utility.SetGameObjectLayer(mGameObject, layer);
			if (mEffectPlayer!=null) {
				mEffectPlayer.show(isVisible);
			}
			if (FrameworkManager.Instance.mStateMachine.CurrentState.STATE_NAME.Equals(StateMachine.StateName.UIMERGE_MODE)) {
				if (!isVisible) {
					mAnimationId = string.Empty;
					mAnimationPkgId = string.Empty;
					StateData stateData = FrameworkManager.Instance.mResourceManager.mStateData;
					if (this.stickerId.Contains ("filter")) {

						stateData.mFilterAnimationId = mAnimationId;
						stateData.mFilterAnimationPkgId = mAnimationPkgId;
						stateData.mFilterVisible = isVisible;
						stateData.Save ();
					} else if (this.stickerId.Contains ("env")) {

						stateData.menvAnimationId = mAnimationId;
						stateData.mEnvAnimationPkgId = mAnimationPkgId;
						stateData.mEnvVisible = isVisible;
						stateData.Save ();
					}
				}
			} else if (FrameworkManager.Instance.mStateMachine.CurrentState.STATE_NAME.Equals(StateMachine.StateName.VR_EDITOR_MODE)) {
				if (!isVisible) {
					mAnimationId = string.Empty;
					mAnimationPkgId = string.Empty;
					StateData stateData = FrameworkManager.Instance.mResourceManager.mVRStateData;
					if (this.stickerId.Contains ("filter")) {

						stateData.mFilterAnimationId = mAnimationId;
						stateData.mFilterAnimationPkgId = mAnimationPkgId;
						stateData.mFilterVisible = isVisible;
						stateData.Save ();
					} else if (this.stickerId.Contains ("env")) {

						stateData.menvAnimationId = mAnimationId;
						stateData.mEnvAnimationPkgId = mAnimationPkgId;
						stateData.mEnvVisible = isVisible;
						stateData.Save ();
					}
				}
			}
		}
	}

	/// <summary>
	/// Only categories whose value is at most ANIM_MULIT get an idle animation. Its ids and type
	/// come from the resource manager defaults, effects are cleared first, and the editor state
	/// data is refreshed once the sticker framework reports ready.
	/// </summary>
	public void PlayIdleAnimation () {
		if (mAnimationCategory <= (int)ANIMATION_TYPE.ANIM_MULIT) {
			String animationId = FrameworkManager.Instance.mResourceManager.GetValue (ResourceManager.DEFAULT_ANIMATION_ID).ToString ();
			String animationPkgId = FrameworkManager.Instance.mResourceManager.GetValue (ResourceManager.DEFAULT_ANIMATION_PKGID).ToString ();
			int type = int.Parse (FrameworkManager.Instance.mResourceManager.GetValue (ResourceManager.DEFAULT_ANIMATION_TYPE).ToString ());
			ClearEffect();
			PlayAnimation (animationId, animationPkgId, type, false);
			if (FrameworkManager.Instance.mStateMachine.CurrentState.STATE_NAME.Equals (StateMachine.StateName.UIMERGE_MODE)) {
				if(FrameworkManager.Instance.mStickerFramework.isReady()){
				FrameworkManager.Instance.mResourceManager.mStateData.UpdateCharacterData();
				}
			}else if(FrameworkManager.Instance.mStateMachine.CurrentState.STATE_NAME.Equals (StateMachine.StateName.VR_EDITOR_MODE)) {
				if(FrameworkManager.Instance.mStickerFramework.isReady()){
				FrameworkManager.Instance.mResourceManager.mVRStateData.UpdateCharacterData();
				}
			}
		}
	}

	public void PlayEffect (string effectName, EffectController.EffectEndCallback callback) {
		// An empty effect name is ignored.
		if (mEffectPlayer != null && effectName.Length > 0) {
			Log.M(this.stickerId + " effect = "+effectName);
			mEffectPlayer.PlayEffect (effectName, callback);
		}
	}

	public void StopEffect (string effectName) {
		if (mEffectPlayer != null) {
			mEffectPlayer.StopEffect (effectName);
		}
	}

	public void ClearEffect () {
		if (mEffectPlayer != null) {
			mEffectPlayer.ClearEffect ();
		}
	}

	/// <summary>
	/// The flag is set first so that a load still pending is discarded on arrival. Players and the
	/// avatar are stopped before the scene object is destroyed.
	/// </summary>
	public void Destroy () {
		mIsDestroyed = true;
		if (mGameObject != null) {
			if (mAnimatinPlayer != null) {
				mAnimatinPlayer.Stop ();
			}
			if (mEffectPlayer != null) {
				mEffectPlayer.Stop ();
			}
			if (mAvatar != null) {
				mAvatar.Clear ();
			}
			UnityEngine.Object.Destroy  (mGameObject);
		}
	}
	public void UnEquip(string id,string pkgid,bool isRealEquip){
		if(mAvatar != null){
			mAvatar.UnEquip(id,pkgid,isRealEquip);
		}
	}
	/// <summary>
	/// Requires mAvatar to be non-null. Defaults are filled from the resource manager only when the
	/// avatar has none. A non-empty saved JSON holds comma-separated ids and pkgids paired by
	/// index, e.g. "a,b" with "p1,p2" equips (a,p1) then (b,p2). pkgids needs at least as many
	/// entries as ids.
	/// </summary>
	public void ResumeItems () {
		string equiptItems = XcodeToUnity.OnGetEquipItem (characterId);
		if (mAvatar.mDefaultItems.Count == 0) {
			var accessoryids = FrameworkManager.Instance.mResourceManager.GetValue (ResourceManager.DEFAULT_ACCESSORY_IDS).ToString ();
			var accessorypkgids = FrameworkManager.Instance.mResourceManager.GetValue (ResourceManager.DEFAULT_ACCESSORY_PKGIDS).ToString ();
			mAvatar.setDefaultItems (accessorypkgids, accessoryids);
			mAvatar.onCheckDefaultItem();
		}
		if (equiptItems.Length > 0) {
			IDictionary<string, object> jsondata = (IDictionary<string, object>)JsonReader.Deserialize (equiptItems);
			string avataridstr = jsondata[ResourceManager.IDS].ToString ();
			string avatarpkgidstr = jsondata[ResourceManager.PKGIDS].ToString ();

			String[] ids = avataridstr.Split (',');
			String[] pkgids = avatarpkgidstr.Split (',');
			Log.E("\n=======\n equiptItems = "+equiptItems);
			mAvatar.SetDefaultItem();
			for(int i=0;i<ids.Length;i++){
				mAvatar.EquiptItemWithPKGId(ids[i],pkgids[i],false,false,false);
			}
		} else {
			mAvatar.onCheckDefaultItem();
		}
	}
	/// <summary>
	/// Same as ResetFaceTexture; the no-argument overload is what OnLoadPrefabSucceed calls.
	/// </summary>
	public void changeFace() {
		ResetFaceTexture();
	}
	/// <summary>
	/// Reloads the face recorded for this characterId; does nothing when the character has no face.
	/// </summary>
	public void ResetFaceTexture() {
		if(!needFace)
			return ;
		String faceData = XcodeToUnity.OnInitFaceData (characterId);
		changeFace(FaceType.LocalFace,faceData);
	}
	public string mCharacterFaceData = "0";
	/// <summary>
	/// Stores the face data, resolves its file path, and starts a separate thread that hashes that
	/// file into mFaceMd5 for toJson. The texture is always requested as FaceType.LocalFace; the
	/// type argument is only kept in mFaceType.
	/// </summary>
	public void changeFace(FaceType type,string facedata){
		mFaceType = type;
		mCharacterFaceData = facedata;
		mFacePath = XcodeToUnity.OnGetCharacterFacePath(0,facedata);
		Thread thread = new Thread (makeFaceMd5);
		thread.Start ();
		FrameworkManager.Instance.mResourceManager.mFaceTextureControl.LoadTexture (FaceType.LocalFace, facedata, OnLoadFaceTextureSucceed);
	}
	/// <summary>
	/// World position of the transform target, saved by SetOldPos and put back by
	/// SetOldPosToCurrent; ResetOldPos sets it to zero.
	/// </summary>
	public Vector3 oldpos = Vector3.zero;
	public void ResetOldPos() {
		oldpos = Vector3.zero;
	}
	public void SetOldPos() {
		oldpos = GameObject.transform.position;
	}
	public void SetOldPosToCurrent() {
		GameObject.transform.position = oldpos;
	}
	IEnumerator WaitToShow() {
		yield return new WaitForEndOfFrame ();
		Show (false);
	}
	/// <summary>
	/// Shows the character on the first call only, because of the latch.
	/// </summary>
	public void UpdateShowState() {
		if (!mIsNeedWaitForAnimation) {
			mIsNeedWaitForAnimation = true;
			Show (true);
		}
	}
	/// <summary>
	/// After loading, a character with an avatar is ready only when the avatar, effect player and
	/// animation player all report ready; without an avatar, loading is enough. It logs each time
	/// it is called before loading completes.
	/// </summary>
	public bool isReady() {
		if (mIsReady) {
			if (mAvatar != null) {
				return mAvatar.isReady () && mEffectPlayer.isReady && mAnimatinPlayer.isReady;
			} else {
				return true;
			}
		}
		Log.E (characterId+":"+mAnimationCategory+":"+mIsReady);
		return false;
	}

	public void Destory () {

	}

	/// <summary>
	/// Sets the category to 0, the value PlayIdleAnimation compares against ANIM_MULIT.
	/// </summary>
	public void SetIdleId () {
		mAnimationCategory = 0;
	}
	public int getAnimationType () {
		return mAnimationCategory;
	}
	/// <summary>
	/// Length in frames, truncated: a 2.5 s clip at 30 fps gives 75. It returns 0 when hidden or
	/// when no clip is set.
	/// </summary>
	public int getAnimationLength () {
		if (this.IsVisible) {
			Animation animation=( mAnimatinPlayer.GetComponent<Animation>());
			if(animation.clip!=null){
				return (int)(animation.clip.length*animation.clip.frameRate);
			}else{
				return 0;
			}
		}else{
			return 0;
		}
	}
	/// <summary>
	/// Image returns 0. Video returns the movie play position while playing, else 0. Animations
	/// return the fraction of the current loop, e.g. normalizedTime 2.25 gives 0.25. If the root
	/// Animation has no clips, the first state of the first child Animation that has clips is used,
	/// whatever its name. Otherwise the state named after the passive or active id is used.
	/// </summary>
	public float getAnimationCurrentTime(){
		if (mAnimationCategory.Equals ((int)ANIMATION_TYPE.ANIM_IMAGE))
			return 0;
		if (mAnimationCategory.Equals ((int)ANIMATION_TYPE.ANIM_VIDEO)) {
			if (movieTexture.IsPlaying) {
				return (float)movieTexture.PlayPosition;
			} 
		} else {
			Animation animation = (mAnimatinPlayer.GetComponent<Animation>());
			Log.E("animation count = "+animation.GetClipCount());
			string name = isPassive?mPassiveAnimationId:mAnimationId;
			if(animation.GetClipCount() == 0){
				Animation[] animations = mAnimatinPlayer.GetComponentsInChildren<Animation>(true);
				for(int i=0;i<animations.Length;i++){
					if(animations[i].GetClipCount() != 0){
						foreach (AnimationState _state in animations [i]) {
							float normalizedTime = _state.normalizedTime;
							float integer = (float)Math.Floor (normalizedTime);
							return normalizedTime - integer;
						}
					}
				}
			}else{
				foreach (AnimationState _state in animation) {
					if (_state.name.Equals (name)) {
						float normalizedTime = _state.normalizedTime;
						float integer = (float)Math.Floor (normalizedTime);
						return normalizedTime - integer;
					}
				}
			}
			Log.E ("no animation state found:" + name);
		}
		return 0.0f;
	}
	/// <summary>
	/// Returns JSON with "pos" (local position) and "rot" (world euler angles), each as "x,y,z".
	/// </summary>
	public string toInfo () {
		Vector3 pos = GameObject.transform.localPosition;
		Vector3 euler = GameObject.transform.eulerAngles;
		string positionText = string.Empty + pos.x + "," + pos.y + "," + pos.z;
		string rotationText = string.Empty + euler.x + "," + euler.y + "," + euler.z;
		IDictionary<string, string> _dataSource = new Dictionary<string, string>();
		
		_dataSource.Add("pos", positionText);
		_dataSource.Add("rot", rotationText);
		return JsonWriter.Serialize(_dataSource);
	}

	public static int getAnimationType (ref Character character) {
		return character.mAnimationCategory;
	}

	public override string ToString () {
		return string.Format(
			   "userId:{0} isVisible:{1} animationId:{2} layer:{3} pos={4} rot={5} scale={6}"
			   ,stickerId
			   ,IsVisible
			   ,mAnimationId
			   ,LayerMask.LayerToName(mGameObject.layer)
				,mGameObject.transform.localPosition.x + "," + mGameObject.transform.localPosition.y + "," + mGameObject.transform.localPosition.z
			   ,mGameObject.transform.localEulerAngles.x + "," + mGameObject.transform.localEulerAngles.y + "," + mGameObject.transform.localEulerAngles.z 
				,mGameObject.transform.localScale.x + "," + mGameObject.transform.localScale.y + "," + mGameObject.transform.localScale.z );
	}
	/// <summary>
	/// Defaults to add mode, where scaleRatio is a delta on the current mScaleRatio.
	/// </summary>
	public void setScaleRatio(float scaleRatio) {
		setScaleRatio(scaleRatio,true);
	}

	/// <summary>
	/// Keeps the sign of each axis so mirroring survives. In VR the ratio is clamped to the VR
	/// limits, times mDefaultScale, with z fixed at 1; e.g. ratio 1.0 plus 0.2 gives 1.2 ×
	/// mDefaultScale. Outside VR, ANIM_OTHER clamps the absolute scale to the range for scaleType.
	/// Other categories clamp the ratio. The new scale is undone when checkPosition fails.
	/// </summary>
	public void setScaleRatio(float scaleRatio,bool isAdd) {

		if(FrameworkManager.Instance.mVideoFramework.mIsVr) {
			Vector3 localScale = GameObject.transform.localScale;
			float scale = 0;
			float newSclaeRatio = scaleRatio;
			if(isAdd)
				newSclaeRatio = mScaleRatio + scaleRatio;

			if(newSclaeRatio<ErrorHandle.mVRScaleMinRatio)
				newSclaeRatio = ErrorHandle.mVRScaleMinRatio;
			if(newSclaeRatio>ErrorHandle.mVrScaleMaxRatio)
				newSclaeRatio = ErrorHandle.mVrScaleMaxRatio;

			if(mAnimationCategory == (int)ANIMATION_TYPE.ANIM_OTHER)
			{
				scale = newSclaeRatio * ErrorHandle.mDefaultScale;
			}
			else
			{
				scale = ErrorHandle.mDefaultScale * newSclaeRatio;
			}
			Log.E("scale = "+scale+","+newSclaeRatio);
			GameObject.transform.localScale = new Vector3(localScale.x>0?scale:-scale, localScale.y>0?scale:-scale, 1);

		} else {

			Vector3 localScale = GameObject.transform.localScale;
			float scale = 0;
			if (mAnimationCategory == (int)ANIMATION_TYPE.ANIM_OTHER) {
				if (isAdd) {
					scale = (scaleRatio + mScaleRatio) * ErrorHandle.mOragonScale;
				} else {
					scale = scaleRatio * ErrorHandle.mOragonScale;
				}

				// The limits come from the bucket chosen by setScalType in
				// resetDefaultPosRotScale.
				if (scale >= ErrorHandle.mOtherMaxScale [scaleType]) {
					scale = ErrorHandle.mOtherMaxScale [scaleType];
				} else if (scale <= ErrorHandle.mOtherMinScale [scaleType]) {
					scale = ErrorHandle.mOtherMinScale [scaleType];
				}
			} else {
				float newRatio = scaleRatio;
				if(isAdd)
					newRatio = mScaleRatio + scaleRatio;
				if(newRatio<ErrorHandle.mScaleMinRatio)
					newRatio = ErrorHandle.mScaleMinRatio;
				else if(newRatio>ErrorHandle.mScaleMaxRatio)
					newRatio = ErrorHandle.mScaleMaxRatio;
				scale = ErrorHandle.mDefaultScale * newRatio;

			}

			GameObject.transform.localScale = new Vector3 (localScale.x > 0 ? scale : -scale, localScale.y > 0 ? scale : -scale, localScale.z > 0 ? scale : -scale);

			// Only the non-VR path rolls back; it restores the previous scale when no checked
			// transform remains on screen.
			if (!checkPosition ())
				GameObject.transform.localScale = localScale;

		}
	}

	/// <summary>
	/// ANIM_OTHER goes back to the stored position and scale. Other categories are moved to the
	/// front plane only when their z differs from it: Utility.getFarPos maps x and y to the new
	/// depth, and the scale is multiplied by mFarScaleMulStep.
	/// </summary>
	public void setNearPosition() {

		if(mAnimationCategory == (int)ANIMATION_TYPE.ANIM_OTHER) {
			GameObject.transform.localPosition = new Vector3(ErrorHandle.mStorePos.x,ErrorHandle.mStorePos.y,ErrorHandle.mStorePos.z);
			GameObject.transform.localScale = new Vector3(ErrorHandle.mOragonScale,ErrorHandle.mOragonScale,ErrorHandle.mOragonScale);
			GameObject.transform.localEulerAngles = Vector3.zero;
		}
		else {
			if(GameObject.transform.localPosition.z!=ErrorHandle.mFrontRightBottomPos.z){
				Log.E(stickerId+":setNearPosition = "+GameObject.transform.localPosition.z+":"+ErrorHandle.mFrontRightBottomPos.z);

				float newXPos = Utility.getFarPos(GameObject.transform.localPosition.z,GameObject.transform.localPosition.x,ErrorHandle.mFrontLeftTopPos.z);
				float newYPos = Utility.getFarPos(GameObject.transform.localPosition.z,GameObject.transform.localPosition.y,ErrorHandle.mFrontLeftTopPos.z);

				GameObject.transform.localPosition = new Vector3(newXPos,newYPos,ErrorHandle.mFrontLeftTopPos.z);
				GameObject.transform.localScale = GameObject.transform.localScale*ErrorHandle.mFarScaleMulStep;
			}
		}
	}

	/// <summary>
	/// ANIM_OTHER also resets the wrapper's scale and then picks the scale bucket from the world z
	/// of the first collider. The first index i where min[i] ≤ z ≤ max[i] wins, and scaleType is
	/// left unchanged if none matches; at least one collider must exist. Env and filter categories
	/// get the identity transform; others get the left or right defaults.
	/// </summary>
	public void resetDefaultPosRotScale() {
		if (mAnimationCategory == (int)ANIMATION_TYPE.ANIM_OTHER) {
			GameObject.transform.parent.localScale = Vector3.one;
			GameObject.transform.localPosition = new Vector3(ErrorHandle.mStorePos.x,ErrorHandle.mStorePos.y,ErrorHandle.mStorePos.z);
			GameObject.transform.localScale = new Vector3(ErrorHandle.mOragonScale,ErrorHandle.mOragonScale,ErrorHandle.mOragonScale);
			GameObject.transform.localEulerAngles = Vector3.zero;
			Collider[] colliders = GameObject.GetComponentsInChildren<Collider>();
			Vector3 position = colliders[0].transform.position;
			Log.E(colliders[0].name+" position = "+Utility.Vector3ToString(position));
			for(int i=0;i<ErrorHandle.mOtherMaxDistance.Length;i++) {
				if(ErrorHandle.mOtherMaxDistance[i]>=position.z&&position.z>=ErrorHandle.mOtherMinDistance[i]) {
					setScalType(i);
					break;
				}
			}
		} else if (mAnimationCategory == (int)ANIMATION_TYPE.ANIM_ENV || mAnimationCategory == (int)ANIMATION_TYPE.ANIM_TRANS) {
			GameObject.transform.localPosition = Vector3.zero;
			GameObject.transform.localEulerAngles = Vector3.zero;
			GameObject.transform.localScale = Vector3.one;
		} else {
			if (mPosition == Position.LEFT) {
				GameObject.transform.localEulerAngles = ErrorHandle.mLeftDefaultRot;
				GameObject.transform.localPosition = ErrorHandle.mLeftDefaultPos;
				GameObject.transform.localScale = ErrorHandle.mLeftDefaultScale;
			} else {
				GameObject.transform.localEulerAngles = ErrorHandle.mRightDefaultRot;
				GameObject.transform.localPosition = ErrorHandle.mRightDefaultPos;
				GameObject.transform.localScale = ErrorHandle.mRightDefaultScale;
			}
		}
	}

	/// <summary>
	/// Booleans are written as "1"/"0", and "position" is "1" for LEFT, which ParserPosition reads
	/// back. The key spellings ("needAvata", "scal") must match the readers. Accessories and face
	/// path are written only with needExportAvatar, and the flag itself is stored so readers know
	/// whether to expect them.
	/// </summary>
	public IDictionary<string, object> toJson (bool needExportAvatar) {
		IDictionary<string, object> data = new Dictionary<string, object>();
		data.Add ("animationId", mAnimationId);
		data.Add ("animationPkgId", mAnimationPkgId);
		data.Add ("animationCategory", mAnimationCategory);
		data.Add ("frame", getAnimationCurrentTime ());
		data.Add ("stickerid", stickerId);
		data.Add ("needFace", needFace?"1":"0");
		data.Add ("needAvata", needAvatar?"1":"0");
		data.Add ("position", mPosition.Equals(Position.LEFT)?"1":"0");
		data.Add ("pos", Utility.Vector3ToString (GameObject.transform.localPosition));
		data.Add ("scal", Utility.Vector3ToString (GameObject.transform.localScale));
		data.Add ("rot", Utility.Vector3ToString (GameObject.transform.localEulerAngles));
		data.Add ("passive", mIsPassive?"1":"0");
		if(needAvatar && needExportAvatar) {
			string ids;
			string pkgids;
			Avatar.GetEquipItems (out ids, out pkgids);
			data.Add("accessoryids",ids);
			data.Add("accessorypkgids",pkgids);
		}
		if (needFace && needExportAvatar) {
			data.Add ("facepath", mFacePath);
			if(mFaceMd5.Length>0)
				data.Add("facemd5",mFaceMd5);
		}
		data.Add("needExportAvatar",needExportAvatar?"1":"0");
		return data;
	}

	/// <summary>
	/// Resets the defaults first so keys missing from the avatar branch still leave a full
	/// transform. If the saved face file is gone, the same file name is tried in the auto-save
	/// folder, e.g. ".../old/face.png" becomes autoSave + "face.png".
	/// </summary>
	public void SetInit(IDictionary<string, object> data) {
		resetDefaultPosRotScale();
		GameObject.transform.localEulerAngles = Utility.ParserToVector3(data["rot"].ToString());
		GameObject.transform.localScale = Utility.ParserToVector3(data["scal"].ToString());
		GameObject.transform.localPosition = Utility.ParserToVector3(data["pos"].ToString());
		Log.E("postiotn = "+GameObject.transform.localPosition.x+","+GameObject.transform.localPosition.y+","+GameObject.transform.localPosition.z);
		bool hasExportedAvatar = data["needExportAvatar"].ToString().Equals("1");
		if (needAvatar && hasExportedAvatar) {
			string ids = data["accessoryids"].ToString();
			string pkgids = data["accessorypkgids"].ToString();
			EquiptWithPKGIds(ids,pkgids,false);
		}
		if(needFace && hasExportedAvatar) {
			string facepath = data["facepath"].ToString();
			if(!File.Exists(facepath)) {
				facepath = (FrameworkManager.Instance.mResourceManager.getAutoSaveFolder()+Path.GetFileName(facepath)).Replace("//","/");
			}
			FrameworkManager.Instance.mResourceManager.mFaceTextureControl.LoadTexture (FaceType.FILE_PATH, facepath, delegate(bool isSuccess, Texture texture) {
				if(isSuccess) {
					Log.E("character path = "+facepath);
					changeFace(texture);
				}
			});
		}
	}

	/// <summary>
	/// For ANIM_MULIT, rows[0] exists because the query in PlayAnimation always returns at least
	/// one row. A passive character loads the passive clip from the active animation's folder and
	/// clears effects. An active character plays the effects from the rows. An empty id skips
	/// playback, and the character is shown if it was hidden.
	/// </summary>
	public void OnAnimationDataFound (string animationId, string animationPkgId, int type, List<IDictionary<string, string>> rows) {
		mAnimationId = animationId;
		mAnimationPkgId = animationPkgId;
		isInAction = type == (int)ANIMATION_TYPE.ANIM_MULIT;
		if (isInAction) {
			mPassiveAnimationId = rows [0] ["passive_animation"].ToString();
		}
		string assetName;
		if (mIsPassive) {
			assetName = animationPkgId + "/" + mAnimationId + "/" + mPassiveAnimationId + ".assetbundle";
			mEffectPlayer.ClearEffect ();
		} else {
			assetName = animationPkgId + "/" + mAnimationId + "/" + mAnimationId + ".assetbundle";
			PlayEffectWithRow (rows);
		}
		if (mAnimationId.Length > 0) {
			mAnimatinPlayer.PlayAnimation (animationId, type, null, false, assetName, false);
		}
		//合并模式下角色是不显示的要显示一下
		if (!this.IsVisible) {
			Show (true);
		}
	}
	/// <summary>
	/// 播放动画 
	/// </summary>
	/// <param name="animationId">Animation identifier.</param>
	/// <param name="animationPkgId">Animation package identifier.</param>
	/// <param name="type">Type.</param>
	/// <param name="isPassive">If set to <c>true</c> is passive.</param>
	public void PlayAnimation (String animationId, String animationPkgId, int type, bool isPassive) {
		if (animationId.Length + animationPkgId.Length == 0) {
			mAnimatinPlayer.isReady = true;
			return ;
		}
		if (mAnimatinPlayer != null) {
			mIsPassive = isPassive;
			String animationSql = string.Format (@"select '{0}' as id, animation_effect.attach_to_bone, animation_effect.obj_name, animation_effect.is_mirror, animation_passive.passive_animation 
				from (select 1) as a1 left join animation_effect on animation_effect.id = '{0}' 
				left join animation_passive on animation_passive.id = '{0}' ", animationId.Replace("'", "''"));
			List<IDictionary<string, string>> rows = FrameworkManager.Instance.mResourceManager.QueryMaterial (animationSql, true);
			mAnimationCategory = type;
			OnAnimationDataFound (animationId, animationPkgId, type, rows);

		} else {
			Log.E ("mAnimatinPlayer == null");
		}
	}

	public void PlayEffectWithRow (List<IDictionary<string, string>> rows) {
		mEffectPlayer.PlayEffect (rows, mAnimationPkgId, mAnimationId);
	}
	public static Position ParserPosition(IDictionary<string, object> data) {
		return ParserPosition (data["position"].ToString());
	}
	/// <summary>
	/// "1" is LEFT; any other value, empty included, is RIGHT.
	/// </summary>
	public static Position ParserPosition(string position) {
		return position.Equals("1") ? Position.LEFT : Position.RIGHT;
	}

	/// <summary>
	/// Requires an avatar; the call throws on characters created without needAvatar.
	/// </summary>
	public void EquiptWithPKGId (string id, string pkgid, bool isRealEquipt) {
		this.Avatar.EquiptItemWithPKGId (id, pkgid, isRealEquipt, false,true);
	}

	public void EquiptWithPKGIds (string ids, string pkgids, bool isRealEquipt) {
		this.Avatar.EquiptItemsWithPKGIds (ids, pkgids, isRealEquipt, false);
	}

	/// <summary>
	/// Re-applies face offsets, then unequips and re-equips every accessory after clearing its
	/// delete flag, so items are fitted again to the avatar's object.
	/// </summary>
	public void resetAvatar () {
		setFaceCurrentOffset ();
		if (this.Avatar != null) {
			for(int i=0;i<this.Avatar.mItems.Count;i++) {
				this.Avatar.mItems[i].UnEquip(this.Avatar.GetGameObject());
				this.Avatar.mItems[i].mIsDelete = false;
				this.Avatar.mItems[i].Equip(this.Avatar.GetGameObject());
			}
		}
	}

	public void resetEffect () {
		if (mEffectPlayer != null) {
			mEffectPlayer.checkMirror ();
		}
	}

	public List<Transform> mCheck = new List<Transform>();
	/// <summary>
	/// VR uses the VR editor camera and screen size; otherwise the second camera and a fixed
	/// 640×640 area. It passes when any checked transform lands more than 20 px inside every edge
	/// and in front of the camera: x=15 fails, x=25 passes on the left edge. An empty list always
	/// passes.
	/// </summary>
	public bool checkPosition() {
		Camera _camera;
		Vector3 resolution ;
		if (FrameworkManager.Instance.mVideoFramework.mIsVr){
			StateOfVrEditor state = (StateOfVrEditor)FrameworkManager.Instance.mStateMachine.getState(StateMachine.StateName.VR_EDITOR_MODE);
			_camera = state.vrEditCamera;
			resolution = new Vector3(Screen.width,Screen.height);
		}
		else{
			_camera = FrameworkManager.Instance.mSceneManager.mSecondCamera;
			resolution = new Vector3(640f,640f,0);
		}
		for(int i=0;i<mCheck.Count;i++)
		{
			Vector3 bonePosition = mCheck[i].position;

			Vector3 screenPos = _camera.WorldToScreenPoint(bonePosition);
			if(screenPos.x-20.0f>0&&screenPos.x+20.0f<resolution.x
			   &&screenPos.y-20.0f>0&&screenPos.y+20.0f<resolution.y&&screenPos.z>0)
				return true;
		}
		if(mCheck.Count == 0)return true;
		return false;
	}
	/// <summary>
	/// Index into ErrorHandle.mOtherMaxScale and mOtherMinScale, used by setScaleRatio for
	/// ANIM_OTHER.
	/// </summary>
	public int scaleType = 0;
	public void setScalType(int type) {
		scaleType = type;
		Log.E("scale range = "+ErrorHandle.mOtherMaxScale[scaleType]+" - "+ErrorHandle.mOtherMinScale[scaleType]);
	}
	/// <summary>
	/// Returns false when the saved animation ids or passive flag differ, or when avatar presence
	/// disagrees with "needAvata"; the caller must then rebuild. On a match it first seeks to the
	/// saved frame (video only while playing). It then re-equips the saved accessories, or resumes
	/// the stored ones. Finally it restores the face, through SetInit, which also reapplies the
	/// transform.
	/// </summary>
	public bool checkJsonData (IDictionary<string, object> jsonstring) {
		if (mAnimationId.Equals (jsonstring["animationId"].ToString ())
		    && mAnimationPkgId.Equals (jsonstring["animationPkgId"].ToString ()) 
		    && (mIsPassive == jsonstring["passive"].ToString().Equals("1"))){
		
			if (mAnimationCategory.Equals ((int)ANIMATION_TYPE.ANIM_VIDEO)) {

				if (movieTexture.IsPlaying) {
					movieTexture.PlayPosition = double.Parse (jsonstring ["frame"].ToString ());
				}
			}else {
				AnimationControl.setBeginFrame (this, float.Parse (jsonstring ["frame"].ToString ()));
			}
		} else {
			return false;
		}
		if (jsonstring ["needAvata"].ToString ().Equals ("1")) {
			if (Avatar == null) {
				return false;
			}
			if (jsonstring.ContainsKey ("accessoryids")) {
				string ids = jsonstring ["accessoryids"].ToString ();
				string pkgids = jsonstring ["accessorypkgids"].ToString ();
				Avatar.Clear();
				Avatar.EquiptItemsWithPKGIds(ids,pkgids,false,false);
			} else {
				ResumeItems ();
			}
		} else {
			if (Avatar != null) {
				return false;
			}
		}
		if (jsonstring ["needFace"].ToString ().Equals ("1")) {
			if (!jsonstring.ContainsKey ("facepath")) {
				ResetFaceTexture();
			} else {
				SetInit (jsonstring);
			}
		}
		return true;
	}
	/// <summary>
	/// The face path is relative to the recording's resource folder; the texture is fetched only
	/// when the path differs from mFacePath. Without a face path, the local face is reloaded.
	/// </summary>
	public void setCharacterPositionFromJson (IDictionary<string, object> jsonstring) {
		GameObject.transform.localPosition = Utility.ParserToVector3(jsonstring["pos"].ToString());
		GameObject.transform.localScale = Utility.ParserToVector3(jsonstring["scal"].ToString());
		GameObject.transform.localEulerAngles = Utility.ParserToVector3(jsonstring["rot"].ToString());

		if (jsonstring.ContainsKey("facepath")) {
			string path = jsonstring["facepath"].ToString();
			if (!mFacePath.Equals(path)) {
				string resourceFolder =  FrameworkManager.Instance.mVideoFramework.mRecordDataList.mResource.mResourceFolder;
				FrameworkManager.Instance.mResourceManager.mFaceTextureControl.GetTexture(Character.FaceType.FILE_PATH,resourceFolder+"/"+path,OnLoadFaceTextureSucceed);
			}
		} else {
			ResetFaceTexture();
		}
	}
	public string mFaceMd5 = string.Empty;
	/// <summary>
	/// Runs on the thread started by changeFace; it reads the whole face file at mFacePath and
	/// stores its MD5 text.
	/// </summary>
	public void makeFaceMd5() {
		byte[] bytes = File.ReadAllBytes (mFacePath);
		mFaceMd5 = Utility.Md5Sum (bytes);
	}

	/// <summary>
	/// Inverse of toJson: it reads the same keys, so a missing key or a non-numeric
	/// "animationCategory" or "frame" throws here.
	/// </summary>
	public static AddCharacterInfo createInfoFromJson (IDictionary<string, object> jsondata) {
		return new AddCharacterInfo (ParserPosition (jsondata),
			jsondata["animationId"].ToString (),
			jsondata["animationPkgId"].ToString (),
			int.Parse (jsondata["animationCategory"].ToString ()),
			Utility.ParserToVector3 (jsondata["pos"].ToString ()),
			Utility.ParserToVector3 (jsondata["rot"].ToString ()),
			Utility.ParserToVector3 (jsondata["scal"].ToString ()),
			float.Parse (jsondata["frame"].ToString ()),
			jsondata["stickerid"].ToString (),
			jsondata["needFace"].ToString ().Equals ("1"),
			jsondata["needAvata"].ToString ().Equals ("1"),
			jsondata["passive"].ToString ().Equals ("1"));
	}
}
