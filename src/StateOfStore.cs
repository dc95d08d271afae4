/*
 * Runs the store state. OnEnter caps the frame rate at 30, limits the second camera to the "photo"
 * layer and registers OnInit as a per-frame update. OnInit retries until the scene and both store
 * stickers ("storeEnv" and "storeFilter") have ready characters, then moves them to the photo
 * layer, hides them and notifies XcodeToUnity. PlayAnimation toggles the environment or filter
 * character, or adds a separate store sticker that OnWaitCharacterReady polls. SetBackGround
 * defers its work to the next update, and OnExit undoes the camera, layer, sticker and frame-rate
 * changes.
 */
using System;
using UnityEngine;

public class StateOfStore : State
{
    /// <summary>
    /// Set only once OnInit gets past its ready check, and cleared in OnExit. PlayAnimation and
    /// OnSetBackGround use these without null checks, so they depend on OnInit having finished.
    /// </summary>
    Character envCharacter;
    Character filterCharacter;
    /// <summary>
    /// Taken from the default focus sticker id in OnEnter and sent to XcodeToUnity.OnFocusCharacter
    /// when OnInit completes.
    /// </summary>
    string focusId;
    public GameObject multiPlayerPivot;
    private VideoFramework mVideoFramework;
    /// <summary>
    /// Id returned by AddStoreSticker. OnWaitCharacterReady polls it, and OnSetBackGround removes
    /// that sticker and resets this to empty.
    /// </summary>
    private string storeStickerId;

    /// <summary>
    /// Latest path given to SetBackGround, read by the parameterless OnSetBackGround on a later
    /// update.
    /// </summary>
    public string storeBackGround = string.Empty;
    /// <summary>
    /// targetFrameRate saved in OnEnter and restored in OnExit.
    /// </summary>
    private int frameRate;

    public StateOfStore()
        : base(StateMachine.StateName.STORE)
    {

    }

    /// <summary>
    /// Called every frame while registered. Each early return leaves it registered, so it retries
    /// on the next frame until everything is ready.
    /// </summary>
    public void OnInit()
    {
        Time.timeScale = 1.0f;
        // The second camera stays off while waiting and is turned back on only after setup, so it
        // renders nothing until then.
        FrameworkManager.Instance.mSceneManager.mSecondCamera.enabled = false;
        if (!FrameworkManager.Instance.mSceneManager.isInit)
        {
            Log.E("wait for init:" + mVideoFramework.mIsPlay + ":" + FrameworkManager.Instance.mSceneManager.isInit);
            return;
        }
        envCharacter = FrameworkManager.Instance.mStickerFramework.GetStoreEnvCharacter();
        filterCharacter = FrameworkManager.Instance.mStickerFramework.GetStoreFilterCharacter();
        // A sticker is added only when the getter returns null, so a retry does not add a sticker
        // the getter can already find.
        if (envCharacter == null)
        {
            FrameworkManager.Instance.mStickerFramework.AddStoreEnvironmentSticker();
        }
        if (filterCharacter == null)
        {
            FrameworkManager.Instance.mStickerFramework.AddStoreFilterSticker();
        }
        // The ContainsKey tests come first so the indexer is reached only for keys that exist. The
        // short-circuit order also checks each focusCharacter for null before isReady is called.
        if (!FrameworkManager.Instance.mStickerFramework.stickers.ContainsKey("storeEnv")
            || !FrameworkManager.Instance.mStickerFramework.stickers.ContainsKey("storeFilter")
            || FrameworkManager.Instance.mStickerFramework.stickers["storeEnv"].focusCharacter == null
            || FrameworkManager.Instance.mStickerFramework.stickers["storeFilter"].focusCharacter == null
            || FrameworkManager.Instance.mStickerFramework.stickers["storeEnv"].focusCharacter.isReady() == false
            || FrameworkManager.Instance.mStickerFramework.stickers["storeFilter"].focusCharacter.isReady() == false)
        {
            Log.E("wait for character ready!!");
            return;
        }
        // Unregistering here makes the rest of the method run once.
        FrameworkManager.Instance.UnRegisterUpdate(OnInit);
        Utility.SetGameObjectLayer(FrameworkManager.Instance.mSceneManager.mSceneObject, LayerMask.NameToLayer("photo"));
        // Fetched again because the first fetch could have been null before the stickers were
        // added.
        envCharacter = FrameworkManager.Instance.mStickerFramework.GetStoreEnvCharacter();
        filterCharacter = FrameworkManager.Instance.mStickerFramework.GetStoreFilterCharacter();

        Utility.SetGameObjectLayer(envCharacter.mGameObject, LayerMask.NameToLayer("photo"));
        Utility.SetGameObjectLayer(filterCharacter.mGameObject, LayerMask.NameToLayer("photo"));
        envCharacter.mShowLayer = LayerMask.NameToLayer("photo");
        filterCharacter.mShowLayer = LayerMask.NameToLayer("photo");

        filterCharacter.GameObject.transform.localPosition = Vector3.zero;
        // An x scale of -1 mirrors the filter character horizontally.
        filterCharacter.GameObject.transform.localScale = new Vector3(-1f, 1f, 1f);
        filterCharacter.GameObject.transform.localEulerAngles = Vector3.zero;

        envCharacter.ClearEffect();
        envCharacter.Show(false);
        filterCharacter.ClearEffect();
        filterCharacter.Show(false);

        this.mVideoFramework.mTextProperty.isTextVisible = false;
        FrameworkManager.Instance.mSceneManager.mSecondCamera.enabled = true;


        XcodeToUnity.OnLoadResourceReady(string.Empty);
        XcodeToUnity.OnUnity3dReady();
        XcodeToUnity.OnFocusCharacter(this.focusId);
        XcodeToUnity.OnState((int)StateMachine.StateName.STORE);
        Log.E("===store end====");
    }

    public override void OnEnter(State previousState)
    {
        this.frameRate = Application.targetFrameRate;
        Application.targetFrameRate = 30;
        // 1 << layer gives a mask with a single bit. If "photo" were layer 8, the mask would be
        // 256 and the camera would draw only that layer.
        FrameworkManager.Instance.mSceneManager.mSecondCamera.cullingMask = 1 <<  LayerMask.NameToLayer("photo");
        if (mVideoFramework == null)
        {
            mVideoFramework = FrameworkManager.Instance.mVideoFramework;
        }
        focusId = FrameworkManager.Instance.mResourceManager.mStateData.mDefaultFocusStickId;

        // mIsLeavePlay is raised only when the state machine still reports PLAY_VIDEO at this
        // point.
        if (FrameworkManager.Instance.mStateMachine.CurrentState.STATE_NAME == StateMachine.StateName.PLAY_VIDEO)
        {
            mVideoFramework.mIsLeavePlay = true;
        }
        mVideoFramework.mSetWorkFolder = true;
        // Setup is deferred to OnInit because the scene and stickers may not be ready on entry.
        FrameworkManager.Instance.RegisterUpdate(OnInit);
    }

    public override void OnExit(State nextState)
    {
        // Unregistering all three polls keeps them from touching characters that are cleared
        // below.
        FrameworkManager.Instance.UnRegisterUpdate(OnInit);
        FrameworkManager.Instance.UnRegisterUpdate(OnWaitCharacterReady);
        FrameworkManager.Instance.UnRegisterUpdate(OnSetBackGround);
        Log.E("scene layer = " + LayerMask.LayerToName(FrameworkManager.Instance.mSceneManager.mSceneObject.layer));
        Log.E("camera layer = " + FrameworkManager.Instance.mSceneManager.mSecondCamera.cullingMask);
        // The Default layer is 0, so this mask is 1 | (1 << Second), covering both layers.
        FrameworkManager.Instance.mSceneManager.mSecondCamera.cullingMask = 1 << LayerMask.NameToLayer("Default") | 1 << LayerMask.NameToLayer("Second");
        // envCharacter and filterCharacter are assigned only once OnInit gets past its ready
        // check, so leaving before then can find them unset.
        if (envCharacter != null)
        {
            envCharacter.Show(false);
        }
        if (filterCharacter != null)
        {
            filterCharacter.Show(false);
        }
        Utility.SetGameObjectLayer(FrameworkManager.Instance.mSceneManager.mSceneObject, LayerMask.NameToLayer("Default"));
        FrameworkManager.Instance.mStickerFramework.RemoveStoreSticker();
        envCharacter = null;
        filterCharacter = null;
        mVideoFramework.mSetWorkFolder = false;
        mVideoFramework.misPlay = false;
        mVideoFramework.mIsReply = false;
        Application.targetFrameRate = this.frameRate;
    }

    public override void PlayAnimation(string characterId, string animationid, string animationpkgid, int type)
    {

        // Every branch leaves at most one store character showing, and it clears the ids of any
        // character it hides. As a result, a later request with the same ids plays the animation
        // again rather than toggling it off.
        switch ((ANIMATION_TYPE)type)
        {
            case ANIMATION_TYPE.ANIM_SINGLE:
            case ANIMATION_TYPE.ANIM_OTHER:
                storeStickerId = FrameworkManager.Instance.mStickerFramework.AddStoreSticker(animationid, animationpkgid, type);
                // Unregistering before registering keeps exactly one poll active when this is
                // called repeatedly.
                FrameworkManager.Instance.UnRegisterUpdate(OnWaitCharacterReady);
                FrameworkManager.Instance.RegisterUpdate(OnWaitCharacterReady);
                envCharacter.mAnimationId = string.Empty;
                envCharacter.mAnimationPkgId = string.Empty;
                envCharacter.Show(false);
                filterCharacter.mAnimationId = string.Empty;
                filterCharacter.mAnimationPkgId = string.Empty;
                filterCharacter.Show(false);
                break;
            case ANIMATION_TYPE.ANIM_ENV:
                // Repeating the request that is already playing turns it off. For example, a
                // second call with the same pkg id and animation id hides the environment
                // character.
                if (envCharacter.mAnimationPkgId.Equals(animationpkgid) && envCharacter.mAnimationId.Equals(animationid))
                {
                    envCharacter.mAnimationId = string.Empty;
                    envCharacter.mAnimationPkgId = string.Empty;
                    envCharacter.Show(false);
                }
                else
                {
                    envCharacter.PlayAnimation(animationid, animationpkgid, type, false);
                    envCharacter.Show(true);
                }
                filterCharacter.mAnimationId = string.Empty;
                filterCharacter.mAnimationPkgId = string.Empty;
                filterCharacter.Show(false);
                break;
            case ANIMATION_TYPE.ANIM_TRANS:
                if (filterCharacter.mAnimationPkgId.Equals(animationpkgid) && filterCharacter.mAnimationId.Equals(animationid))
                {
                    filterCharacter.mAnimationId = string.Empty;
                    filterCharacter.mAnimationPkgId = string.Empty;
                    filterCharacter.Show(false);
                }
                else
                {
                    filterCharacter.PlayAnimation(animationid, animationpkgid, type, false);
                    filterCharacter.Show(true);
                }
                envCharacter.mAnimationId = string.Empty;
                envCharacter.mAnimationPkgId = string.Empty;
                envCharacter.Show(false);
                break;
            default:
                break;
        }
        // This runs for every type, including unknown ones, so the choice list is reset to this
        // single entry and exported.
        VideoFramework videoFramework = FrameworkManager.Instance.mVideoFramework;
        videoFramework.clearChoice();
        videoFramework.setChoice(characterId, animationid, animationpkgid, true);
        videoFramework.choiceExport();
    }

    private void OnWaitCharacterReady()
    {
        // Polls every frame until the added sticker's character is ready. It then puts that
        // character on the photo layer so the second camera draws it, and stops polling.
        if (FrameworkManager.Instance.mStickerFramework.stickers.ContainsKey(storeStickerId)
            && FrameworkManager.Instance.mStickerFramework.stickers[storeStickerId].focusCharacter != null
            && FrameworkManager.Instance.mStickerFramework.stickers[storeStickerId].focusCharacter.isReady())
        {
            FrameworkManager.Instance.UnRegisterUpdate(OnWaitCharacterReady);
            Utility.SetGameObjectLayer(FrameworkManager.Instance.mStickerFramework.stickers[storeStickerId].focusCharacter.mGameObject, LayerMask.NameToLayer("photo"));
        }
    }

    public override void AddCharacter(bool isLocalUser, string userId, int characterId, Character.CharacterCreatedCallback onCreatedCallback, Character.CharacterCreatedCallback animationCallback, bool quickEnter)
    {
    }

    public override void setWorkFolder(string folder, bool isDraft, bool isVr)
    {
    }
    public override void SetFocusObject(string characterId)
    {

    }

    public override void OnClickCharacter(string userId)
    {

    }

    /// <summary>
    /// Called through the parameterless overload one update after SetBackGround. It discards any
    /// extra store sticker and hides both store characters.
    /// </summary>
    public void OnSetBackGround(string imagePath)
    {
        FrameworkManager.Instance.mVideoFramework.BackGroundPath = imagePath;
        // Resetting the id to empty makes later calls skip the removal.
        if (storeStickerId != null && storeStickerId.Length > 0)
        {
            FrameworkManager.Instance.mStickerFramework.RemoveSticker(storeStickerId);
            this.storeStickerId = string.Empty;
        }
        
        // Sets the mask back to photo only, the same mask OnEnter applies.
        FrameworkManager.Instance.mSceneManager.mSecondCamera.cullingMask = 1 << LayerMask.NameToLayer("photo");
        envCharacter.mAnimationId = string.Empty;
        envCharacter.mAnimationPkgId = string.Empty;
        envCharacter.Show(false);
        filterCharacter.mAnimationId = string.Empty;
        filterCharacter.mAnimationPkgId = string.Empty;
        filterCharacter.Show(false);
    }

    public void OnSetBackGround()
    {
        // Proceeds as soon as either object is non-null, then unregisters itself so the background
        // is applied only once.
        if (FrameworkManager.Instance.mVideoFramework != null || FrameworkManager.Instance.mSceneManager.mSceneObject != null)
        {
            FrameworkManager.Instance.UnRegisterUpdate(OnSetBackGround);
            Log.E("set background.......begin");
            OnSetBackGround(storeBackGround);
            Log.E("set background.......end");
        }
    }

    /// <summary>
    /// Only the path is stored. If this is called twice before the next update, only the latest
    /// path is applied.
    /// </summary>
    public override void SetBackGround(string imagePath, VR_BGMODEL model, int width, int height)
    {
        storeBackGround = imagePath;
        Log.E("screen = " + Screen.width + "," + Screen.height);
        // Unregistering before registering keeps a single pending background update.
        FrameworkManager.Instance.UnRegisterUpdate(OnSetBackGround);
        FrameworkManager.Instance.RegisterUpdate(OnSetBackGround);
    }
}
