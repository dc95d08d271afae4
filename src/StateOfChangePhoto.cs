/*
 * Runs the photo state: it shows only the right-hand sticker character on the "photo" layer, then
 * restores the camera and text settings when the state ends. OnEnter saves text visibility and
 * starts onInit as a coroutine on FrameworkManager. onInit loads a scene and creates the right
 * sticker if it is missing, waiting until its character is ready. It then resets the character's
 * look and pose and reports its equipped items and the state to the native side through
 * XcodeToUnity. cameraMask and rightCharacter are set in onInit and read later by OnExit and
 * onReset.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using JsonFx.Json;
public class StateOfChangePhoto : State
{
	private float leftCharacterTime;
	private float rightCharacterTime;

	public StateOfChangePhoto() :base(StateMachine.StateName.CHANGE_PHOTO)
	{
		
	}
    

	private bool mTextShow;
	private bool mIsEnvShow;
	private bool mIsFilterShow;
	public bool isInit = false;
	public string mFocusCharacterId = string.Empty;
	
	
	private Character rightCharacter;
	private Texture mFaceTexture;

	int cameraMask;
	/// <summary>
	/// The first end-of-frame wait means the scene change and character setup run one frame after
	/// OnEnter returns.
	/// </summary>
	public IEnumerator onInit(){
		Time.timeScale = 1.0f;
		yield return new WaitForEndOfFrame ();
		string scenePath = ErrorHandle.getErrorScenePath (ErrorHandle.mAnimationPic);
		FrameworkManager.Instance.mVideoFramework.mScenePath = scenePath;
		FrameworkManager.Instance.mSceneManager.ChangeScene (scenePath);
		StickerManager stickManager = FrameworkManager.Instance.mStickerFramework;
		rightCharacter = stickManager.GetRightCharacter ();
        if (rightCharacter == null) {
            FrameworkManager.Instance.mStickerFramework.AddRightSticker();
            // Polls once per frame until the "right" sticker exists, has a focus character and
            // that character reports isReady.
            while(stickManager.stickers.ContainsKey("right") == false || stickManager.stickers["right"].focusCharacter == null || stickManager.stickers["right"].focusCharacter.isReady() == false){
                yield return new WaitForEndOfFrame();
            }
            yield return new WaitForEndOfFrame();
        }
        // Fetched again because the earlier call returned null when the sticker had to be created.
        rightCharacter = FrameworkManager.Instance.mStickerFramework.GetRightCharacter ();
		// After unparenting, transform.root is the character's own transform, so the next line
		// rotates only the character.
		rightCharacter.mGameObject.transform.parent = null;
		rightCharacter.GameObject.transform.root.localEulerAngles = new Vector3(0, 180, 0);
		Utility.SetGameObjectLayer (rightCharacter.mGameObject, LayerMask.NameToLayer ("photo"));
		// The original mask is saved before it is replaced so OnExit can restore it; 1 << layer
		// renders only that one layer, e.g. layer 8 gives mask 256.
		cameraMask = FrameworkManager.Instance.mSceneManager.mSecondCamera.cullingMask;
		FrameworkManager.Instance.mSceneManager.mSecondCamera.cullingMask = 1 << LayerMask.NameToLayer ("photo");
		rightCharacter.mShowLayer = LayerMask.NameToLayer ("photo");
		Log.E ("charactername = "+rightCharacter.GameObject.transform.root.name);

		// The scene object is moved onto the same layer, or the restricted second camera would not
		// draw it.
		Utility.SetGameObjectLayer (FrameworkManager.Instance.mSceneManager.mSceneObject, LayerMask.NameToLayer ("photo"));
		rightCharacter.resetDefaultPosRotScale ();
		rightCharacter.Show (true);
		rightCharacter.Avatar.Clear ();
		rightCharacter.Avatar.onCheckDefaultItem ();
		string facedata = XcodeToUnity.OnInitFaceData (rightCharacter.characterId);
		rightCharacter.changeFace (Character.FaceType.LocalFace, facedata);
		rightCharacter.ResumeItems ();
		rightCharacter.PlayIdleAnimation ();
		rightCharacter.GameObject.transform.localScale = new Vector3 (17, 17, 17);
		rightCharacter.setNearPosition ();
		// The rotation is assigned twice; the (0, 180, 0) below is the value that remains.
		rightCharacter.GameObject.transform.localEulerAngles = ErrorHandle.mDefaultMultiRot;
		rightCharacter.GameObject.transform.position = ErrorHandle.mDefaultMultiCenterPos;
		rightCharacter.GameObject.transform.localEulerAngles = new Vector3 (0, 180, 0);
		string itemids, pkgIds;
		// Outputs come back as items then packages, but RefreshAccessoryStatus takes packages
		// first.
		rightCharacter.Avatar.GetEquipItems (out itemids, out pkgIds);
		XcodeToUnity.RefreshAccessoryStatus (true, pkgIds ,itemids, rightCharacter.characterId);
	
		XcodeToUnity.OnState ((int)StateMachine.StateName.CHANGE_PHOTO);
        XcodeToUnity.OnUnity3dReady();
	}
	public override void OnEnter (State previousState)
	{
		mTextShow = FrameworkManager.Instance.mVideoFramework.mTextProperty.isTextVisible;
		FrameworkManager.Instance.StartCoroutine(onInit ());
	}

	public override void OnExit (State nextState)
	{
		rightCharacter.Show (false);
		FrameworkManager.Instance.mVideoFramework.mTextProperty.isTextVisible = mTextShow;
		FrameworkManager.Instance.mSceneManager.mSecondCamera.cullingMask = cameraMask;
		// Going to UIMERGE_MODE keeps the scene visible and moves it back to the Default layer.
		// Every other next state hides the scene.
		if(nextState.STATE_NAME.Equals(StateMachine.StateName.UIMERGE_MODE))
			Utility.SetGameObjectLayer(FrameworkManager.Instance.mSceneManager.mSceneObject , LayerMask.NameToLayer ("Default"));
		else
			FrameworkManager.Instance.mSceneManager.Show(false);
	}
	public override void AddCharacter (bool isLocalUser, string userId, int characterId, Character.CharacterCreatedCallback onCreatedCallback, Character.CharacterCreatedCallback animationCallback, bool quickEnter)
	{
		
	}


	/// <summary>
	/// Does nothing until onInit has assigned rightCharacter. Otherwise it clears the avatar cache,
	/// reloads items and reports them again.
	/// </summary>
	public override void onReset ()
	{
		if (rightCharacter != null) {
            rightCharacter.Avatar.UnloadCache();
            rightCharacter.ResumeItems();
			string outPkgIds, outItemids;
			rightCharacter.Avatar.GetEquipItems (out outItemids, out outPkgIds);
			XcodeToUnity.RefreshAccessoryStatus (true, outPkgIds, outItemids, rightCharacter.characterId);
		}
	}
}
