/*
 * Defines the abstract State base that each editor mode extends, and StateMachine, which holds one
 * State per StateName and switches between them. State gives default handling for UI commands such
 * as background changes, accessory equips, animation playback and focus selection. It does so
 * mostly by calling FrameworkManager's sticker, video, scene and resource managers and branching
 * on its own STATE_NAME. Where it saves, it uses mVRStateData in VR_EDITOR_MODE and mStateData
 * otherwise. StateMachine.Init must run before ChangeState; transitions call OnExit on the old
 * state before OnEnter on the new one.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;

using UnityEngine;
using JsonFx.Json;

public abstract class State
{
    /// <summary>
    /// Maps user id to character id. AddCharacter fills it, and a repeated user id overwrites the
    /// earlier entry.
    /// </summary>
    protected Dictionary<string, int> mRealCharacterIds;

    /// <summary>
    /// Being private, it cannot be chained to by subclasses, so every state is built through the
    /// StateName constructor.
    /// </summary>
    private State()
    {

    }

    public State(StateMachine.StateName name)
    {
        STATE_NAME = name;
        mRealCharacterIds = new Dictionary<string, int>();
    }

    /// <summary>
    /// Set once at construction. StateMachine uses it as the dictionary key, so two states with the
    /// same name make AddState throw.
    /// </summary>
    public StateMachine.StateName STATE_NAME
    {
        get;
        private set;
    }

    public delegate void OnEnterFinish(State state);
    public OnEnterFinish callback;
    public OnEnterFinish mFinsihCallBack
    {
        set
        {
            this.callback = value;
        }
        get
        {
            return this.callback;
        }
    }
    public bool mIsReady = false;
    public abstract void OnEnter(State previousState);

    public abstract void OnExit(State nextState);

    /// <summary>
    /// The base version only records the user-to-character mapping; it calls neither callback.
    /// Subclasses that create characters override it.
    /// </summary>
    public virtual void AddCharacter(bool isLocalUser, string userId, int characterId, Character.CharacterCreatedCallback onCreatedCallback,Character.CharacterCreatedCallback animationCallback,bool quickEnter)
    {
        mRealCharacterIds[userId] = characterId;
        onCreatedCallback += (isSuccess) => {
        };
    }

    /// <summary>
    /// The target is the right-hand character when the machine's current state is CHANGE_PHOTO, and
    /// the character looked up by id otherwise. The avatar is cleared and its default items
    /// restored before the new set is equipped.
    /// </summary>
    public virtual void EquipAccessorySet(string characterId, string ids, string pkgids)
    {
        StickerManager stickerManager = FrameworkManager.Instance.mStickerFramework;
        Character character = null;
        if (FrameworkManager.Instance.mStateMachine.CurrentState.STATE_NAME == StateMachine.StateName.CHANGE_PHOTO)
        {
            character = stickerManager.GetRightCharacter();
        }
        else
        {
            character = stickerManager.GetCharacterFromCharacterId(characterId);
        }
        if (character != null)
        {
            character.Avatar.Clear();
            character.Avatar.onCheckDefaultItem();
            // The lists are paired by index; for example, ids "a,b" with pkgids "p1,p2" equips a
            // from p1 and b from p2. pkgids must have at least as many entries as ids.
            string[] ids_List = ids.Split(',');
            string[] pkgIds_List = pkgids.Split(',');
            for (int i = 0; i < ids_List.Length; i++)
            {
                character.EquiptWithPKGId(ids_List[i], pkgIds_List[i], STATE_NAME.Equals(StateMachine.StateName.UIMERGE_MODE) || STATE_NAME.Equals(StateMachine.StateName.CHANGE_PHOTO) || STATE_NAME.Equals(StateMachine.StateName.VR_EDITOR_MODE));
            }
        }
    }

    public virtual void AddBubble(string userId, int bubbleId, string textPath, string helfPath)
    {
        Log.M("current state = " + STATE_NAME);
    }

    public virtual void AddSticker(string userId, string stickPath)
    {
    }

    public virtual bool getWait()
    {
        return false;
    }
    
    /// <summary>
    /// This five-argument overload does nothing in the base class; only the four-argument overload
    /// below has default behaviour.
    /// </summary>
    public virtual void SetBackGround(string imagePath,string background, VR_BGMODEL model,int width, int height)
    {
        
    }


    /// <summary>
    /// In UIMERGE_MODE and VR_EDITOR_MODE it saves the path to the matching StateData and resets
    /// the scene's video-background timing. In every state it passes the path to the video
    /// framework.
    /// </summary>
    public virtual void SetBackGround(string imagePath, VR_BGMODEL model, int width, int height)
    {
        if (STATE_NAME.Equals(StateMachine.StateName.UIMERGE_MODE))
        {
            StateData data = FrameworkManager.Instance.mResourceManager.mStateData;
            data.mCustomBackGroundPath = imagePath;
            data.Save();
            SceneManager sceneManager = FrameworkManager.Instance.mSceneManager;
            // Start and current frame go to 0 and end to -1, for both the time and the send
            // fields. This matches StateData's defaults for a new background.
            sceneManager.mVBGStartTime = 0;
            sceneManager.mVBGEndTime = -1;
            sceneManager.mVBGFrame = 0;
            sceneManager.sendBeginFrame = 0;
            sceneManager.sendEndFrame = -1;
            sceneManager.sendCurrentFrame = 0;
            if (FrameworkManager.Instance.mVideoFramework.mRecordDataList.mIsSingleClip)
            {
                FrameworkManager.Instance.mVideoFramework.mRecordDataList.Clear();
            }
            if (FrameworkManager.Instance.mSceneManager.mVbgControl != null)
            {
                FrameworkManager.Instance.mSceneManager.mVbgControl.isPause = false;
            }
        }
        else if (STATE_NAME.Equals(StateMachine.StateName.VR_EDITOR_MODE))
        {
            StateData data = FrameworkManager.Instance.mResourceManager.mVRStateData;
            data.mCustomBackGroundPath = imagePath;
            data.Save();
            SceneManager sceneManager = FrameworkManager.Instance.mSceneManager;
            sceneManager.mVBGStartTime = 0;
            sceneManager.mVBGEndTime = -1;
            sceneManager.mVBGFrame = 0;
            sceneManager.sendBeginFrame = 0;
            sceneManager.sendEndFrame = -1;
            sceneManager.sendCurrentFrame = 0;
            if (FrameworkManager.Instance.mVideoFramework.mRecordDataList.mIsSingleClip)
            {
                FrameworkManager.Instance.mVideoFramework.mRecordDataList.Clear();
            }
            if (FrameworkManager.Instance.mSceneManager.mVbgControl != null)
            {
                FrameworkManager.Instance.mSceneManager.mVbgControl.isPause = false;
            }
        }

        FrameworkManager.Instance.mVideoFramework.BackGroundPath = imagePath;
    }

    public virtual void setBGMask(string filepath)
    {
        FrameworkManager.Instance.mVideoFramework.SetBackGroundMask(filepath);
    }

    public virtual void setWorkFolder(string folder, bool isDraft, bool isVr)
    {
        FrameworkManager.Instance.mVideoFramework.SetResourceFolder(isDraft, folder, isVr);
    }

    /// <summary>
    /// userId must have the form "&lt;stickerId&gt;_&lt;position&gt;". For example, "abc_x" calls
    /// SetFocus("abc", Character.ParserPosition("x")). An id with no underscore throws on arr[1].
    /// </summary>
    public virtual void SetFocusObject(string userId)
    {
        string[] arr = userId.Split('_');
        FrameworkManager.Instance.mStickerFramework.SetFocus(arr[0], Character.ParserPosition(arr[1]));
    }

    public virtual void OnClickCharacter(string userId)
    {
        string[] arr = userId.Split('_');
        FrameworkManager.Instance.mStickerFramework.SetFocus(arr[0], Character.ParserPosition(arr[1]));
    }

    public virtual void OnCharacterMove(Character focusCharacter)
    {

    }

    public virtual void KeeepLastParameterState()
    {

    }
    /// <summary>
    /// Rebuilds the export choice from nothing: both LEFT and RIGHT characters for a
    /// multi-character sticker, otherwise the focus character, plus the env and filter characters
    /// according to their visibility. The env and filter characters must exist.
    /// </summary>
    public void OutAnimationChoiceExport(Sticker sticker)
    {
        VideoFramework videoFramework = FrameworkManager.Instance.mVideoFramework;

        videoFramework.clearChoice();
        StickerManager stickerManager = FrameworkManager.Instance.mStickerFramework;


        Character focusCharacter = sticker.focusCharacter;
        if (sticker.animationCategory == (int)ANIMATION_TYPE.ANIM_MULIT)
        {
            videoFramework.setChoice(sticker.characters[Character.Position.LEFT], true);
            videoFramework.setChoice(sticker.characters[Character.Position.RIGHT], true);
        }
        else if (sticker.animationCategory == (int)ANIMATION_TYPE.ANIM_SINGLE)
        {
            videoFramework.setChoice(focusCharacter, true);
        }
        else
        {
            videoFramework.setChoice(focusCharacter, true);
        }

        Character envCharacter = stickerManager.GetEnvCharacter();
        Character filterCharacter = stickerManager.GetFilterCharacter();

        videoFramework.setChoice(envCharacter, envCharacter.IsVisible);
        videoFramework.setChoice(filterCharacter, filterCharacter.IsVisible);

        videoFramework.choiceExport();
    }

    /// <summary>
    /// isSave is true only in UIMERGE_MODE and VR_EDITOR_MODE, and it decides whether sticker
    /// changes are saved. In STORE the call is forwarded to the machine's current state.
    /// </summary>
    public virtual void PlayAnimation(string characterId, string animationid, string animationpkgid, int type)
    {
        bool isSave = STATE_NAME.Equals(StateMachine.StateName.UIMERGE_MODE) || STATE_NAME.Equals(StateMachine.StateName.VR_EDITOR_MODE);
        StickerManager stickerManager = FrameworkManager.Instance.mStickerFramework;
        if (STATE_NAME.Equals(StateMachine.StateName.STORE))
        {
            FrameworkManager.Instance.mStateMachine.CurrentState.PlayAnimation(characterId, animationid, animationpkgid, type);
        }
        else
        {
            if (type == (int)ANIMATION_TYPE.ANIM_ENV)
            {
                Character envCharacter = stickerManager.GetEnvCharacter();
                StateData data = FrameworkManager.Instance.mResourceManager.mStateData;
                if (STATE_NAME.Equals(StateMachine.StateName.VR_EDITOR_MODE))
                {
                    data = FrameworkManager.Instance.mResourceManager.mVRStateData;
                }
                // Asking for the animation that is already loaded hides the env character instead.
                // That branch changes neither mEnvVisible nor the saved file.
                if (envCharacter.mAnimationId.Equals(animationid) && envCharacter.mAnimationPkgId.Equals(animationpkgid))
                {
                    envCharacter.Show(false);
                }
                else
                {
                    stickerManager.GetEnvCharacter().PlayAnimation(animationid, animationpkgid, type, false);
                    data.mEnvAnimationId = animationid;
                    data.mEnvAnimationPkgId = animationpkgid;
                    data.mEnvVisible = true;
                    stickerManager.GetEnvCharacter().Show(true);
                    data.Save();
                }
                OutAnimationChoiceExport(stickerManager.GetSicker("env"));
            }
            else if (type == (int)ANIMATION_TYPE.ANIM_TRANS)
            {
                Character filterCharacter = stickerManager.GetFilterCharacter();
                StateData data = FrameworkManager.Instance.mResourceManager.mStateData;
                if (STATE_NAME.Equals(StateMachine.StateName.VR_EDITOR_MODE))
                {
                    data = FrameworkManager.Instance.mResourceManager.mVRStateData;
                }
                // The filter works the same way: asking for the loaded animation again hides it
                // without saving.
                if (filterCharacter.mAnimationId.Equals(animationid) && filterCharacter.mAnimationPkgId.Equals(animationpkgid))
                {
                    filterCharacter.Show(false);
                }
                else
                {
                    stickerManager.GetFilterCharacter().PlayAnimation(animationid, animationpkgid, type, false);
                    stickerManager.GetFilterCharacter().Show(true);
                    data.mFilterAnimationId = animationid;
                    data.mFilterAnimationPkgId = animationpkgid;
                    // The filter is shown and mFilterVisible is saved as true, as in the env branch
                    // above.
                    data.mFilterVisible = true;
                    data.Save();
                }
                OutAnimationChoiceExport(stickerManager.GetSicker("filter"));
            }
            else
            {
                // The sticker id is the part of characterId before "_". An existing sticker of the
                // same category, other than ANIM_OTHER, replays in place and returns early.
                // Otherwise it is removed and recreated under the same id. An empty characterId
                // gets a new GUID.
                string stickId = string.Empty;
                if (characterId.Length > 0)
                {
                    stickId = characterId.Split('_')[0];
                    Sticker existingSticker = stickerManager.GetSicker(stickId);
                    if (existingSticker != null)
                    {

                        if (type != (int)ANIMATION_TYPE.ANIM_OTHER && existingSticker.animationCategory.Equals(type))
                        {
                            existingSticker.PlayAnimation(characterId, animationid, animationpkgid, type);
                            OutAnimationChoiceExport(existingSticker);
                            Log.E("isSave = " + isSave);
                            if (isSave)
                            {
                                if (STATE_NAME.Equals(StateMachine.StateName.VR_EDITOR_MODE))
                                {
                                    FrameworkManager.Instance.mResourceManager.mVRStateData.UpdateCharacterData();
                                }
                                else
                                {
                                    FrameworkManager.Instance.mResourceManager.mStateData.UpdateCharacterData();
                                }
                            }
                            return;
                        }
                        stickerManager.RemoveSticker(existingSticker.stickerId);
                    }
                }
                else
                {
                    stickId = Guid.NewGuid().ToString();
                }
                // Runs after the sticker is created. It refreshes the export choice and, in the
                // saving states, signals a sticker change and saves sticker data to the mode's
                // StateData.
                stickerManager.AddSticker(stickId, animationid, animationpkgid, type, (sticker) =>
                {
                    OutAnimationChoiceExport(sticker);
                    Log.E("STATE = " + FrameworkManager.Instance.mStateMachine.CurrentState.STATE_NAME.ToString() + ":" + isSave);
                    if (isSave)
                    {
                        FrameworkManager.Instance.mStickerFramework.onStickerChange();
                        if (STATE_NAME.Equals(StateMachine.StateName.VR_EDITOR_MODE))
                        {
                            FrameworkManager.Instance.mResourceManager.mVRStateData.UpdateCharacterData();
                        }
                        else
                        {
                            FrameworkManager.Instance.mResourceManager.mStateData.UpdateCharacterData();
                        }
                    }
                });
            }
        }
    }

    /// <summary>
    /// Acts only in CHANGE_PHOTO. The item goes on the right-hand preview character first, and that
    /// character's full equip lists are read back. The same item is then equipped on the character
    /// with characterId if it exists, and the preview's lists are reported through XcodeToUnity.
    /// Inside this branch the flag expressions evaluate to true.
    /// </summary>
    public virtual void EquipAccessory(string characterId, string id, string pkgid)
    {
        if (STATE_NAME.Equals(StateMachine.StateName.CHANGE_PHOTO))
        {
            StickerManager stickerManager = FrameworkManager.Instance.mStickerFramework;
            Character character = stickerManager.GetRightCharacter();
            character.EquiptWithPKGId(id, pkgid, false);
            string ids;
            string pkgids;
            character.Avatar.GetEquipItems(out ids, out pkgids);
            character = FrameworkManager.Instance.mStickerFramework.GetCharacterFromCharacterId(characterId);
            if (character != null)
            {
                character.EquiptWithPKGId(id, pkgid, STATE_NAME.Equals(StateMachine.StateName.UIMERGE_MODE) || STATE_NAME.Equals(StateMachine.StateName.CHANGE_PHOTO));
            }
            XcodeToUnity.RefreshAccessoryStatus(STATE_NAME.Equals(StateMachine.StateName.UIMERGE_MODE) || STATE_NAME.Equals(StateMachine.StateName.CHANGE_PHOTO), pkgids, ids, characterId);
        }
	}

    /// <summary>
    /// Mirrors EquipAccessory. The item is removed from the preview, and the preview's remaining
    /// lists are passed to the target character with EquiptWithPKGIds before the status is
    /// reported.
    /// </summary>
    public virtual void UnEquipAccessory(string characterId, string id, string pkgid)
    {
        if (STATE_NAME.Equals(StateMachine.StateName.CHANGE_PHOTO))
        {
            StickerManager stickerManager = FrameworkManager.Instance.mStickerFramework;
            Character character = stickerManager.GetRightCharacter();
            character.UnEquip(id, pkgid, false);
            string ids;
            string pkgids;
            character.Avatar.GetEquipItems(out ids, out pkgids);
            character = FrameworkManager.Instance.mStickerFramework.GetCharacterFromCharacterId(characterId);
            if (character != null)
            {
                character.EquiptWithPKGIds(ids, pkgids, STATE_NAME.Equals(StateMachine.StateName.UIMERGE_MODE) || STATE_NAME.Equals(StateMachine.StateName.CHANGE_PHOTO));
            }
            XcodeToUnity.RefreshAccessoryStatus(STATE_NAME.Equals(StateMachine.StateName.UIMERGE_MODE) || STATE_NAME.Equals(StateMachine.StateName.CHANGE_PHOTO), pkgids, ids, characterId);
        }
	}

    /// <summary>
    /// Base no-op hooks; subclasses override the ones they need.
    /// </summary>
    public virtual void onError()
    {

    }

    public virtual void onReset()
    {

    }

    public virtual void OnPause()
    {

    }

    public virtual void OnResume()
    {

    }

    /// <summary>
    /// States report themselves as not initialised and ignore touch-down unless they override
    /// these.
    /// </summary>
    public virtual bool isInit()
    {
        return false;
    }
    public virtual bool OnEventTouchDown(Vector3 pos)
    {
        return false;
    }
    public virtual void OnEventTouchUp(Vector3 pos)
    {
    }
    public virtual void OnEventTouchMov(Vector3 pos)
    {
    }
    public virtual void OnEventMultiTouchMov(float diff, Vector3 pos1, Vector3 pos2)
    {
    }
    public virtual void OnSetTags(string posid, IDictionary<string, object> tags)
    {

    }
    public virtual void OnAddTag(string tagid)
    {

    }
    public virtual void OnRemoveTag(string tagid)
    {

    }
}




/// <summary>
/// 状态机
/// </summary>
public class StateMachine : Framework
{
    /// <summary>
    /// CHANGE_PHOTO is fixed at 6, so 5 is unused and each later name counts up from there, ending
    /// with ADD_TAG at 18. Inserting or reordering names shifts those numbers.
    /// </summary>
    public enum StateName
    {
        NONE,
        SINGLE_CHAT,
        MULTI_CHAT,
        STORE,
        SETTING,
        CHANGE_PHOTO = 6, // 换头
        UFO,
        SINGLE_VIDEO,
        MULTI_VIDEO,
        RECORD_VIDEO,
        PLAY_VIDEO,
        RECORD_EDITOR,
        UIMERGE_MODE,
        ANIMATION_CHOSE_MODE,
        VRPLAY_MODE,
        VRHOMEPLAY_MODE,
        VR_EDITOR_MODE,
        ADD_TAG,
    }




    /// <summary>
    /// One State per name, filled by Init.
    /// </summary>
    private Dictionary<StateName, State> mStates;
    /// <summary>
    /// Set by ChangeState to the state being left, and cleared by BackToPreviousState, so only one
    /// step back is kept.
    /// </summary>
    public State mPreviousState;
    private State mCurrentState;



    public StateMachine()
    {

    }

    public State CurrentState
    {
        get { return mCurrentState; }
    }

    /// <summary>
    /// Builds the dictionary and registers eleven states. ChangeState to any name without a
    /// registered state logs a failure and keeps the current state.
    /// </summary>
    public override void Init()
    {
        mStates = new Dictionary<StateName, State>();




        AddState(new StateOfNone());
        AddState(new StateOfStore());
        AddState(new StateOfChangePhoto());
        AddState(new StateOfRecordVideo());
        AddState(new StateOfPlayVideo());
        AddState(new StateOfRecordEditor());
        AddState(new StateOfMergeMode());
        AddState(new StateOfVrPlayMode());
        AddState(new StateOfVrEditor());
        AddState(new StateOfAddTag());
        AddState(new StateOfUfo());
    }

    /// <summary>
    /// Uses the indexer, so asking for an unregistered name throws KeyNotFoundException.
    /// </summary>
    public State getState(StateName state)
    {
        return mStates[state];
    }

    private void AddState(State state)
    {
        mStates.Add(state.STATE_NAME, state);
    }

    /// <summary>
    /// Drops the current state without calling OnExit and empties the dictionary; mPreviousState is
    /// kept.
    /// </summary>
    public override void Destroy()
    {
        if (mCurrentState != null)
        {
            mCurrentState = null;
        }
        mStates.Clear();
    }

    /// <summary>
    /// Does nothing when the target is already current. The fields are updated before OnExit, so
    /// during the old state's OnExit, CurrentState already returns the new state. For example,
    /// moving from the store state to the merge state calls Store.OnExit(merge) and then
    /// Merge.OnEnter(store). On the first change mPreviousState is null, so no OnExit runs.
    /// </summary>
    public void ChangeState(StateName stateName)
    {
        Log.E("state change = " + stateName + "\ncall stack:\n" + System.Environment.StackTrace);
        State state = null;
        if (mCurrentState == null || mCurrentState.STATE_NAME != stateName)
        {
            if (mStates.TryGetValue(stateName, out state))
            {
                mPreviousState = mCurrentState;
                mCurrentState = state;


                if (null != mPreviousState)
                {
                    mPreviousState.OnExit(state);
                }
                mCurrentState.OnEnter(mPreviousState);
            }
            else
            {
                Log.E("[ Unity ] Change state failed: " + stateName);
            }
        }
    }

    /// <summary>
    /// Returns to mPreviousState, calling OnExit on the state being left. The restored state gets
    /// OnEnter(null) rather than the state it came from. mPreviousState is then cleared, so a
    /// second call does nothing until the next ChangeState.
    /// </summary>
    public void BackToPreviousState()
    {
        if (null != mPreviousState)
        {
            if (null != mCurrentState)
            {
                State oldState = mCurrentState;
                mCurrentState = mPreviousState;
                oldState.OnExit(mPreviousState);
            }
            // Repeats the assignment so the restore also happens when there was no current state
            // and the block above was skipped.
            mCurrentState = mPreviousState;
            mCurrentState.OnEnter(null);
            mPreviousState = null;
        }
    }
}
