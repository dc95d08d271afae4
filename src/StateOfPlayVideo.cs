/*
 * Runs recorded clips as the PLAY_VIDEO state. OnEnter sets screen orientation and touch handlers
 * according to the last UI-merge or VR-editor state, and seeds one blank record of maximum length
 * when nothing is animated or recorded. playRecodeData starts waitForFrameByPlay, which advances a
 * frame counter once per rendered frame, executes each key frame's properties when the counter
 * reaches it, and wraps to frame 0 at the end until mIsLeavePlay is set. playRecodeProcess plays
 * every record once through PlayClipProcess instead. Both loops share VideoFramework's mIsPlay,
 * mIsLeavePlay, mIsFramePause and mResetFrame flags with OnExit, and in VR mode dragging rotates
 * the vrScene object around its y axis.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using JsonFx.Json;

public class StateOfPlayVideo : State
{
    /// <summary>
    /// Hook that waitForFrameByPlay invokes at the start of a loop pass, after which playback
    /// restarts from frame 0.
    /// </summary>
    public delegate void OnPlayVideo();
    /// <summary>
    /// Cleared by waitForFrameByPlay before it is invoked, so each assignment runs once and the
    /// callback may assign a new one for a later pass.
    /// </summary>
    public OnPlayVideo mOnPlayVideo;

    public bool mIsImport;
    public string mResourceFolder = string.Empty;

    /// <summary>
    /// Plays frames begin.mBeginFrame to end.mEndframe, executing key-frame properties gathered
    /// from records begin.mIndex through end.mIndex inclusive, once when isLoop is false or
    /// repeatedly until a leave request.
    /// </summary>
    private IEnumerator PlayClipProcess(RecordData begin, RecordData end, bool isLoop)
    {
        // -1 is Unity's platform default; the rate is pinned to 30 only when the frame loop
        // starts.
        Application.targetFrameRate = -1;
        // Sound stays muted until a "dft" property's callback turns it back on.
        XcodeToUnity.OnSetVideoVolume(0);

        yield return new WaitForEndOfFrame();
        // Polls once per frame until any running capture has finished.
        while (FrameworkManager.Instance.mVideoFramework.mIsCapture)
        {
            Log.E("wait for capture end!!");
            yield return new WaitForEndOfFrame();
        }

        Log.E("PlayClipProcess.....");
        VideoFramework videoFrameWork = FrameworkManager.Instance.mVideoFramework;

        videoFrameWork.mIsPlay = true;
        int nowFrame = begin.mBeginFrame;
        int endFrame = end.mEndframe;

        
        videoFrameWork.FrameResume();
        // propertys maps a frame number to its properties and frames lists the key frame numbers;
        // the loop below only ever compares against frames[frameIndex] and steps forward, so
        // frames must be in ascending order.
        Dictionary<int, List<FrameDataProperty>> propertys = new Dictionary<int, List<FrameDataProperty>>();
        List<int> frames = new List<int>();
        
        int index = begin.mIndex;
        int endIndex = end.mIndex;
        while (index <= endIndex)
        {
            // Each record appends its key frames into the shared collections through the ref
            // arguments.
            videoFrameWork.mRecordDataList.GetByIndex(index).SetFrameDataProperty(ref propertys, ref frames);
            ++index;
        }

#region FADEOUT_TIME
        int fadeoutFrame = 0;
        // Fade-out fires mDefaultFadeout frames before the end; e.g. endFrame 300 with a fade-out
        // of 30 gives frame 270. If that frame lies at or before the start, the equality test
        // never matches and no fade-out happens.
        fadeoutFrame = endFrame - ErrorHandle.mDefaultFadeout;
#endregion
        
        // Declared outside the loops, so every callback created below reads and clears whichever
        // DefaultProperty was assigned to this variable last.
        FrameDataProperty.DefaultProperty property;
        // Each pass plays the range once; only a leave request or isLoop false breaks out.
        while (true)
        {
            // Restarting frameIndex each pass replays key frames from the first one.
            int frameIndex = 0;

            // Re-armed each pass because a leave request sets it false inside the frame loop.
            videoFrameWork.mIsPlay = true;
            yield return new WaitForEndOfFrame();

            Application.targetFrameRate = 30;
            while (nowFrame <= endFrame && videoFrameWork.mIsPlay)
            {
                // frames[frameIndex] is the next key frame; e.g. with frames [0, 45] the
                // properties for frame 0 run first, then nothing runs until nowFrame reaches 45.
                if (frameIndex < frames.Count && nowFrame == frames[frameIndex])
                {
                    List<FrameDataProperty> framedatapropertys = propertys[nowFrame];
                    for (int ni = 0, nsize = framedatapropertys.Count; ni < nsize; ++ni)
                    {
                        // "dft" entries are default properties: sound is muted now, and their
                        // callback unmutes only when isVBG is set.
                        if (framedatapropertys[ni].mKey.Equals("dft"))
                        {
                            property = (FrameDataProperty.DefaultProperty)framedatapropertys[ni];
                            property.mCallBack = () =>
                                {
                                    // The callback removes itself before acting so the property
                                    // keeps no stale callback.
                                    property.mCallBack = null;
                                    if (property.isVBG)
                                    {
                                        XcodeToUnity.OnSetVideoVolume(1);
                                    }
                                };
                            XcodeToUnity.OnSetVideoVolume(0);
                        }
                        framedatapropertys[ni].Execute();
                    }
                    ++frameIndex;
                }
                ++nowFrame;
                // Sticker and text layers are updated with the already incremented frame number.
                FrameworkManager.Instance.mStickerFramework.updateByFrame(nowFrame);
                FrameworkManager.Instance.mVideoFramework.mTextProperty.updateByFrame(nowFrame);

                // nowFrame grows by exactly one per step, so this fires once per pass when
                // fadeoutFrame is inside the range.
                if (nowFrame == fadeoutFrame)
                {
                    XcodeToUnity.OnFadeOut();
                }

                // Turning a leave request into mIsPlay false ends the frame loop at its next
                // condition check.
                if (videoFrameWork.mIsLeavePlay)
                {
                    videoFrameWork.mIsPlay = false;                    
                }
                yield return new WaitForEndOfFrame();
            }

            XcodeToUnity.OnSetVideoVolume(0);

            // Leaving always switches to UIMERGE_MODE, whichever state playback was entered from.
            if (videoFrameWork.mIsLeavePlay)
            {
                FrameworkManager.Instance.mStateMachine.ChangeState(StateMachine.StateName.UIMERGE_MODE);
                break;
            }

            // 非循環状態は終了確定
            if (!isLoop)
            {
                // Time is frozen and the first key frame's first property is executed again before
                // reporting the end; frames must hold at least one entry here, since frames[0] on
                // an empty list throws.
                Time.timeScale = 0.0f;
                propertys[frames[0]][0].Execute();
                XcodeToUnity.OnPlayVideoEnd(FrameworkManager.Instance.mVideoFramework.mRecordDataList.mResource.mResourceFolder);
                break;
            }

            // In loop mode the end is reported and the VR scene angle locked before the next pass
            // starts.
            XcodeToUnity.OnPlayVideoEnd(FrameworkManager.Instance.mVideoFramework.mRecordDataList.mResource.mResourceFolder);
            videoFrameWork.lockVrSceneAngle(true);
        }

        // Resets the shared flags so a later playback starts from a clean state.
        videoFrameWork.lockVrSceneAngle(false);
        videoFrameWork.mIsLeavePlay = false;
        videoFrameWork.mIsPlay = false;
    }

    /// <summary>
    /// Main PLAY_VIDEO loop: steps a frame counter each rendered frame, executes key frames from
    /// mIndexFrames and mKeyFrames, reports progress to the native side, and runs until
    /// mIsLeavePlay is set.
    /// </summary>
    private IEnumerator waitForFrameByPlay()
    {
        XcodeToUnity.OnSetVideoVolume(0);
        VideoFramework videoFrameWork = FrameworkManager.Instance.mVideoFramework;
        videoFrameWork.mIsLeavePlay = false;
        float endFrame = 0;

        for (int ni = 0; ni < videoFrameWork.mRecordDataList.Count; ++ni)
        {
            // endFrame is the sum of record lengths; e.g. records of 90, 120 and 60 frames give
            // 270.
            endFrame += videoFrameWork.mrecordDataList.mRecordDatas[ni].mLength;
        }

        Log.E("total frame = " + endFrame);

        Application.targetFrameRate = 30;

		// mExecuteIndex is the position of the next key frame in mIndexFrames.
		videoFrameWork.mExecuteIndex = 0;
		videoFrameWork.mCurrentFrame = 0;

        #region FADEOUT_TIME
        int fadeoutFrame = 0;
        // Same fade-out rule as in PlayClipProcess, measured from the summed length.
        fadeoutFrame = (int)endFrame - ErrorHandle.mDefaultFadeout;
#endregion

        // Undoes the timeScale of 0 set when OnEnter seeds a blank clip, so animations advance.
        Time.timeScale = 1;
		videoFrameWork.mCurrentFrame = 0;
		videoFrameWork.mIsFramePause = false;
        videoFrameWork.mIsPlay = true;
		int frame = 0;
        FrameworkManager.Instance.mVideoFramework.generaltKeyFrameProperty();
        // If the state already changed before this coroutine ran, the loop is skipped and only the
        // cleanup at the end runs.
        if (!FrameworkManager.Instance.mStateMachine.CurrentState.STATE_NAME.Equals(StateMachine.StateName.PLAY_VIDEO))
        {
            videoFrameWork.mIsLeavePlay = true;
        }
        else
        {
            XcodeToUnity.OnGetVideoClipInfo(FrameworkManager.Instance.mVideoFramework.mRecordDataList.ToString());
        }

        // The VBG control is optional; when present it is unpaused for playback.
        if (FrameworkManager.Instance.mSceneManager.mVbgControl != null)
        {
            FrameworkManager.Instance.mSceneManager.mVbgControl.isPause = false;
        }

		FrameDataProperty.DefaultProperty property;
		
        // Each pass either runs the injected mOnPlayVideo callback or advances one frame.
        while (!videoFrameWork.mIsLeavePlay)
		{
            if (mOnPlayVideo != null)
            {
                // Copied and cleared before the call so the callback can safely assign a new one.
                OnPlayVideo videoFunction = mOnPlayVideo;
                mOnPlayVideo = null;
                videoFunction();
                videoFrameWork.mExecuteIndex = 0;
                frame = 0;
                videoFrameWork.mSetWorkFolder = false;
                yield return new WaitForEndOfFrame();
            }
            else
            {
                // Key frames run only while not paused; mIndexFrames must be ascending because
                // only the entry at mExecuteIndex is compared with the current frame.
                if (videoFrameWork.mExecuteIndex < videoFrameWork.mIndexFrames.Count && videoFrameWork.mIndexFrames[videoFrameWork.mExecuteIndex] == frame && !videoFrameWork.mIsFramePause)
                {
                    List<FrameDataProperty> propertes = videoFrameWork.mKeyFrames[frame];
                    for (int ni = 0, nsize = propertes.Count; ni < nsize; ++ni)
                    {
                        
                        if (propertes[ni].mKey.Equals("dft"))
                        {
                            property = (FrameDataProperty.DefaultProperty)propertes[ni];
                            property.mCallBack = () =>
                                {
                                    property.mCallBack = null;
                                    if (property.isVBG)
                                    {
                                        XcodeToUnity.OnSetVideoVolume(1);
                                    }
                                };
                            XcodeToUnity.OnSetVideoVolume(0);
                        }
						propertes[ni].Execute();
                    }

                    ++videoFrameWork.mExecuteIndex;
                }

                // While paused the frame counter and overlays hold still, but the loop keeps
                // yielding each frame.
                if (!videoFrameWork.mIsFramePause)
                {
                    // Reports the frame before incrementing; e.g. the first step sends (0, 270).
                    XcodeToUnity.OnUpdatePlayVideoFrame(frame, (int)endFrame);
                    ++frame;
                    FrameworkManager.Instance.mStickerFramework.updateByFrame(frame);
                    FrameworkManager.Instance.mVideoFramework.mTextProperty.updateByFrame(frame);
                }

                if (frame == fadeoutFrame)
                {
                    XcodeToUnity.OnFadeOut();
                }

                // A reset request (set by playRecodeData or the record editor) rewinds to frame 0
                // and skips the yield, so frame 0 is processed on the very next pass.
                if (videoFrameWork.mResetFrame)
                {
                    videoFrameWork.mIsFramePause = true;
                    videoFrameWork.mResetFrame = false;
                    videoFrameWork.mExecuteIndex = 0;
                    frame = 0;
                    videoFrameWork.lockVrSceneAngle(true);
                    videoFrameWork.mIsFramePause = false;
                }
                else
                {
                    // Wraps only once frame exceeds endFrame; with endFrame 270, frames 0 to 270
                    // are reported and the wrap happens when frame becomes 271.
                    if (frame > endFrame)
                    {
                        XcodeToUnity.OnPlayVideoEnd(FrameworkManager.Instance.mVideoFramework.mRecordDataList.mResource.mResourceFolder);
                        videoFrameWork.mExecuteIndex = 0;
                        frame = 0;
                        videoFrameWork.lockVrSceneAngle(true);
                    }

                    yield return new WaitForEndOfFrame();

                    // The state is checked after the yield, so a state change ends the loop on the
                    // following pass.
                    if (!FrameworkManager.Instance.mStateMachine.CurrentState.STATE_NAME.Equals(StateMachine.StateName.PLAY_VIDEO))
                    {
                        videoFrameWork.mIsLeavePlay = true;
                    }
                }
            }
		}

		// changeCurrentState is skipped while a video is being made.
		if (!FrameworkManager.Instance.mVideoFramework.mIsMakeVideo)
		{
			changeCurrentState();
		}
		// Clears the shared flags and resumes frames so a later playback or state starts fresh.
		videoFrameWork.mIsLeavePlay = false;
        videoFrameWork.mIsPlay = false;
        videoFrameWork.lockVrSceneAngle(false);
        videoFrameWork.FrameResume();
    }

    public void changeCurrentState()
    {
    }

    public void OnInitOk()
    {
    }

    public StateOfPlayVideo() : base(StateMachine.StateName.PLAY_VIDEO)
    {
    }

    /// <summary>
    /// Starts the playback coroutine, or, when one is already running (mIsPlay), requests a restart
    /// through mResetFrame instead of starting a second loop.
    /// </summary>
    public void playRecodeData()
    {
        Log.E("playRecodeData");
        // OnEnter(null) keeps the stored mPrevStateName, so seeding happens only if that mode was
        // UI merge or VR editor and nothing is animated.
        if (FrameworkManager.Instance.mVideoFramework.mRecordDataList.Count == 0)
        {
            // init 一個空白的record
            OnEnter(null);
        }

        if (!FrameworkManager.Instance.mVideoFramework.mIsPlay)
        {
            FrameworkManager.Instance.StartCoroutine(waitForFrameByPlay());
        }
        else
        {
            FrameworkManager.Instance.mVideoFramework.mResetFrame = true;
        }
    }

    /// <summary>
    /// Plays every record once, from the first record's begin frame to the last record's end frame,
    /// without looping.
    /// </summary>
    public void playRecodeProcess()
    {
        RecordDataList recordDataList = FrameworkManager.Instance.mVideoFramework.mRecordDataList;
        FrameworkManager.Instance.StartCoroutine(PlayClipProcess(recordDataList.GetByIndex(0), recordDataList.GetByIndex(recordDataList.Count - 1), false));
    }

    /// <summary>
    /// Updated only when the previous state is VR_EDITOR_MODE or UIMERGE_MODE; any other previous
    /// state, or null, leaves the earlier value, so OnEnter and OnExit reuse that mode's setup.
    /// </summary>
    public StateMachine.StateName mPrevStateName;
    public override void OnEnter(State previousState)
    {
        if (previousState != null)
        {
            Log.E("previousState = " + previousState.STATE_NAME);
            if (previousState.STATE_NAME.Equals(StateMachine.StateName.VR_EDITOR_MODE) || previousState.STATE_NAME.Equals(StateMachine.StateName.UIMERGE_MODE))
            {
                mPrevStateName = previousState.STATE_NAME;
            }
        }
        else
        {
            Log.E("previousState == null");
        }
        
        VideoFramework videoFramework = FrameworkManager.Instance.mVideoFramework;
        videoFramework.mIsLeavePlay = false;
        videoFramework.mExecuteIndex = 0;

        // UI-merge mode: portrait orientation and no touch handlers.
        if (mPrevStateName.Equals(StateMachine.StateName.UIMERGE_MODE))
        {
            // init 設定
            mTouchDown = null;
            mTouchUp = null;
            mTouchMove = null;
            FrameworkManager.Instance.mVideoFramework.mCheckRotationEvent.setUVS(ScreenOrientation.Portrait);

            // Only with no animations and no records: every character is reset to frame 0, time is
            // frozen, and one blank clip of maximum length is seeded.
            if (FrameworkManager.Instance.mVideoFramework.mAnimationCount == 0 &&
                FrameworkManager.Instance.mVideoFramework.mRecordDataList.Count == 0)
            {
                StickerManager stickerManager = FrameworkManager.Instance.mStickerFramework;
                Sticker sticker;
                // Null stickers are skipped; the left character is reset only for multi-character
                // stickers.
                for (int ni = 0; ni < stickerManager.sortedStickers.Count; ++ni )
                {
                    sticker = stickerManager.GetSicker(stickerManager.sortedStickers[ni]);
                    if (sticker != null)
                    {
                        AnimationControl.setBeginFrame(sticker.characters[Character.Position.RIGHT], 0);
                        if (sticker.isMultiCharacter)
                        {
                            AnimationControl.setBeginFrame(sticker.characters[Character.Position.LEFT], 0);
                        }
                    }
                }
                AnimationControl.setBeginFrame(stickerManager.GetEnvCharacter(), 0);
                AnimationControl.setBeginFrame(stickerManager.GetFilterCharacter(), 0);
                // Stays frozen until waitForFrameByPlay sets timeScale back to 1.
                Time.timeScale = 0.0f;

                // init 一個空白的record
                RecordData data = null;
                if (videoFramework.mRecordDataList.Count == 0)
                {
                    data = new RecordData(0, 0, false);
                    // The first property of a new record is cast to DefaultProperty; its scene
                    // path becomes the record's last background.
                    FrameDataProperty.DefaultProperty defaultProperty = (FrameDataProperty.DefaultProperty)data.mPropertys[0];
                    videoFramework.mRecordDataList.add(data);
                    data.mLastBackGround = defaultProperty.mScenePath;
                }
                
                // A nonzero mDefaultMaxFrame overrides the per-mode limit for both the record's
                // end and the list total; when it is 0, mSingleClipMaxFrame is used.
                videoFramework.mRecordDataList.GetByIndex(0).mEndFrame = ErrorHandle.mDefaultMaxFrame != 0 ? ErrorHandle.mDefaultMaxFrame : ErrorHandle.mSingleClipMaxFrame;
                videoFramework.mRecordDataList.mTotalFrame = ErrorHandle.mDefaultMaxFrame != 0 ? ErrorHandle.mDefaultMaxFrame : ErrorHandle.mSingleClipMaxFrame;

                // Marks the seeded clip so OnExit clears it when leaving for most states.
                videoFramework.mRecordDataList.mIsSingleClip = true;
            }
            else
            {
                // With existing records, the clip information is sent to the native side instead
                // of seeding.
                XcodeToUnity.OnGetVideoClipInfo(videoFramework.mRecordDataList.ToString());
            }
        }
        else if (mPrevStateName.Equals(StateMachine.StateName.VR_EDITOR_MODE))
        {
            // VR-editor mode: landscape orientation, the edit camera and vrScene are looked up by
            // name, and the VR touch handlers are installed.
            FrameworkManager.Instance.mVideoFramework.mCheckRotationEvent.setUVS(ScreenOrientation.LandscapeRight);

            // GameObject.Find returns null when the path is missing, so GetComponent then throws.
            mVrEditCamera = GameObject.Find("CardboardMain(Clone)/Head/EditCamera").GetComponent<Camera>();
            mVrScene = GameObject.Find("vrScene");

            mTouchDown = onVrTouchDown;
            mTouchUp = onVrTouchUp;
            mTouchMove = onVrTouchMove;

            if (FrameworkManager.Instance.mVideoFramework.mAnimationCount == 0 &&
                FrameworkManager.Instance.mVideoFramework.mRecordDataList.Count == 0)
            {
                StickerManager stickerManager = FrameworkManager.Instance.mStickerFramework;
                Sticker sticker;
                for (int ni = 0; ni < stickerManager.sortedStickers.Count; ++ni)
                {
                    sticker = stickerManager.GetSicker(stickerManager.sortedStickers[ni]);
                    if (sticker != null)
                    {
                        AnimationControl.setBeginFrame(sticker.characters[Character.Position.RIGHT], 0);
                        if (sticker.isMultiCharacter)
                        {
                            AnimationControl.setBeginFrame(sticker.characters[Character.Position.LEFT], 0);
                        }
                    }
                }
                AnimationControl.setBeginFrame(stickerManager.GetEnvCharacter(), 0);
                AnimationControl.setBeginFrame(stickerManager.GetFilterCharacter(), 0);
                Time.timeScale = 0.0f;

                // init 一個空白的record
                RecordData data = null;
                if (videoFramework.mRecordDataList.Count == 0)
                {
                    data = new RecordData(0, 0, false, true);
                    FrameDataProperty.DefaultProperty defaultProperty = (FrameDataProperty.DefaultProperty)data.mPropertys[0];
                    videoFramework.mRecordDataList.add(data);
                    data.mLastBackGround = defaultProperty.mScenePath;
                }
                

                // Same limit rule as the UI-merge path, falling back to mVrClipMaxFrame.
                videoFramework.mRecordDataList.GetByIndex(0).mEndFrame = ErrorHandle.mDefaultMaxFrame != 0 ? ErrorHandle.mDefaultMaxFrame : ErrorHandle.mVrClipMaxFrame;
                videoFramework.mRecordDataList.mTotalFrame = ErrorHandle.mDefaultMaxFrame != 0 ? ErrorHandle.mDefaultMaxFrame : ErrorHandle.mVrClipMaxFrame;

                videoFramework.mRecordDataList.mIsSingleClip = true;
            }
            else
            {
                XcodeToUnity.OnGetVideoClipInfo(videoFramework.mRecordDataList.ToString());
            }


            // Head events are added on entry and removed in OnExit under the same mPrevStateName
            // test.
            StateOfVrEditor stateOfVrEditor = (StateOfVrEditor)FrameworkManager.Instance.mStateMachine.getState(StateMachine.StateName.VR_EDITOR_MODE);
            stateOfVrEditor.addHeadEvent();
        }
        // The native side is told the state on every entry.
        XcodeToUnity.OnState((int)StateMachine.StateName.PLAY_VIDEO);
    }

    /// <summary>
    /// Clears playback flags; setting mIsLeavePlay makes any running playback loop exit at its next
    /// check. nextState must not be null because its STATE_NAME is read.
    /// </summary>
    public override void OnExit(State nextState)
    {
        // init 設定
        VideoFramework videoFramework = FrameworkManager.Instance.mVideoFramework;
        videoFramework.mIsPlay = false;
        videoFramework.mIsFramePause = false;
        videoFramework.FrameResume();
        videoFramework.mIsLeavePlay = true;
        videoFramework.mTextProperty.ShowCaption(false);
        
        if (mPrevStateName.Equals(StateMachine.StateName.VR_EDITOR_MODE))
        {
            StateOfVrEditor stateOfVrEditor = (StateOfVrEditor)FrameworkManager.Instance.mStateMachine.getState(StateMachine.StateName.VR_EDITOR_MODE);
            stateOfVrEditor.removeHeadEvent();
        }

        // A single blank clip is cleared on exit except when going to NONE or to ADD_TAG.
        if ((nextState.STATE_NAME != StateMachine.StateName.NONE) && 
            (nextState.STATE_NAME != StateMachine.StateName.ADD_TAG) && 
            (FrameworkManager.Instance.mVideoFramework.mrecordDataList.mIsSingleClip) )
        {
            // record模式下不要也罷
            videoFramework.VideoRecordClear(mPrevStateName.Equals(StateMachine.StateName.UIMERGE_MODE));
        }
    }

    public override void AddCharacter(bool isLocalUser, string userId, int characterId, Character.CharacterCreatedCallback onCreatedCallback, Character.CharacterCreatedCallback animationCallback, bool quickEnter)
    {
    }

    public override void AddBubble(string userId, int bubbleId, string textPath, string helfPath)
    {
    }

    public override void SetBackGround(string imagePath, VR_BGMODEL model, int width, int height)
    {
    }

    /// <summary>
    /// The bool result is passed back from OnEventTouchDown.
    /// </summary>
    public delegate bool onTouchEvent(Vector3 pos);

    public bool mIsHit;
    public bool mbTouchDown;
    public bool mbMultiTouchDown;
    /// <summary>
    /// Null in UI-merge mode and the onVr handlers in VR-editor mode; the OnEventTouch methods
    /// forward to them.
    /// </summary>
    public onTouchEvent mTouchDown;
    public onTouchEvent mTouchUp;
    public onTouchEvent mTouchMove;

    public GameObject mFocusGameObject;
    public Vector3 mSceneAngle;
    public Vector3 mFocusPos;
    public Camera mVrEditCamera = null;
    public GameObject mVrScene;
    public Vector3 mFocusEulAngle;

    public bool isEnableClick = true;

    /// <summary>
    /// Stores the drag anchor in edit-camera pixels and the scene's current angles; onVrTouchMove
    /// measures all motion from these.
    /// </summary>
    public bool onVrTouchDown (Vector3 pos)
    {
        Log.E("onVrTouchDwon = " + pos);
        // Screen position to main-camera viewport in portrait, then to edit-camera pixels, so drag
        // offsets are in edit-camera pixels.
        Vector3 newPos = Utility.getViewPos(Camera.main, 
                                            pos, 
                                            ScreenOrientation.Portrait);
        mFocusPos = mVrEditCamera.ViewportToScreenPoint(newPos);
        mSceneAngle = mVrScene.transform.localEulerAngles;

        // Arms onVrTouchMove, which ignores moves until this is set.
        mbTouchDown = true;

        Log.E("OnEventTouchDown:" + pos + ":" + mFocusPos + ":" + Camera.main.gameObject.name);
        return true;
    }
    

    public bool onVrTouchUp (Vector3 pos)
    {
        return true;
    }

    /// <summary>
    /// Turns the drag offset since touch-down into a y rotation of vrScene, refusing the drag for a
    /// limited cylinder background whose edge would enter the view.
    /// </summary>
    public bool onVrTouchMove (Vector3 pos)
    {
        if (mbTouchDown)
        {
            Vector3 view = Camera.main.ScreenToViewportPoint(pos);
            Vector3 curpos = mVrEditCamera.ViewportToScreenPoint(view);
            // Viewport (1,1) maps to the edit camera's pixel width and height, used to convert
            // pixels to degrees.
            Vector3 campos = mVrEditCamera.ViewportToScreenPoint(Vector3.one);

            float fOffsetX = curpos.x - mFocusPos.x;
            float fOffsetY = -(curpos.y - mFocusPos.y);

            // 从camera-space到VR-space的坐标
            // x = 纬度方向上，
            // y = 经度方向上
            Pose3D head = Cardboard.SDK.HeadPose;
            Vector3 camere = mVrEditCamera.transform.eulerAngles;
            float cameraRoll = Mathf.Deg2Rad * camere.z;
            float z1 = Mathf.Cos(cameraRoll);
            float z2 = Mathf.Sin(cameraRoll);
            // Rotates the offset by the camera roll; with roll 0, wz1 equals fOffsetX and wz2
            // equals fOffsetY.
            float wz1 = fOffsetX * z1 + fOffsetY * z2;
            float wz2 = fOffsetY * z1 - fOffsetX * z2; 
            float fovY = mVrEditCamera.fieldOfView;
            // Degrees per pixel; e.g. field of view 60 over 1080 pixels gives about 0.0556, so a
            // 180-pixel horizontal drag yields valY of 10 degrees.
            float multiY = fovY / campos.y;
            float multiX = fovY / campos.x;

            // multix越大 横向移动越大
            float valY = multiY * wz1;
            float valX = multiX * wz2;


            float rotY = mSceneAngle.y + valX;
            float rotY2 = rotY * Mathf.Deg2Rad;
            float rot1 = Mathf.Cos(rotY);
            float rot2 = Mathf.Sin(rotY);

            float rw1 = fOffsetY * rot2;
            float rx1 = fOffsetY * rot1;

            float procVal = multiX * rw1;
            float procVal2 = multiX * rx1;

            // calAngle combines the scene's x angle, valY and the camera pitch; rotation is
            // applied only while it is above 330 or below 80.
            float calAngle = mSceneAngle.x + valY + camere.x;
            // 转换为0-360

            if (FrameworkManager.Instance.mVideoFramework.mModel == VR_BGMODEL.VR_CYLINDER &&
                FrameworkManager.Instance.mVideoFramework.vrSceneAngle != 0 &&
                FrameworkManager.Instance.mVideoFramework.vrSceneAngle < 360 &&
                FrameworkManager.Instance.mVideoFramework.vrSceneAngle > mVrEditCamera.fieldOfView)
            {
                // Start of the view: camera angle plus head yaw when the gyroscope is enabled,
                // wrapped once past 360.
                float beginAngle = FrameworkManager.Instance.mVideoFramework.vrCameraAngle;
                beginAngle += ErrorHandle.mGyroscope ? Cardboard.SDK.HeadPose.Orientation.eulerAngles.y : 0;
                if (beginAngle > 360)
                {
                    beginAngle -= 360;
                }
                float detalAngle = FrameworkManager.Instance.mVideoFramework.vrSceneAngle;

                if (detalAngle < mVrEditCamera.fieldOfView)
                {
                    return true;
                }

                float rotateAngle = mVrScene.transform.localEulerAngles.y;
                float beginAngle2 = 0;
                // Scene edges after the drag versus view edges; e.g. rotateAngle 0, span 180 and
                // valY 5 give 95 and -85, which wraps to 275.
                float maxAngle = rotateAngle + detalAngle * 0.5f + valY;
                float maxAngle2 = beginAngle + mVrEditCamera.fieldOfView * 0.5f;
                float minAngle = rotateAngle - detalAngle * 0.5f + valY;
                float minAngle2 = beginAngle - mVrEditCamera.fieldOfView * 0.5f;

                // Each wrap is a single step, valid for values within one turn of the 0 to 360
                // range.
                if (maxAngle2 > 360)
                {
                    maxAngle2 -= 360;
                }
                if (maxAngle2 < 0)
                {
                    maxAngle2 += 360;
                }

                if (minAngle2 < 0)
                {
                    minAngle2 += 360;
                }

                if (minAngle2 > 360)
                {
                    minAngle2 -= 360;
                }

                if (maxAngle > 360)
                {
                    maxAngle -= 360;
                }

                if (maxAngle < 0)
                {
                    maxAngle += 360;
                }

                if (minAngle > 360)
                {
                    minAngle -= 360;
                }

                if (minAngle < 0)
                {
                    minAngle = 360 + minAngle;
                }
                


                // maxAngle2 > minAngle2 means the view window does not cross 0; otherwise it wraps
                // and the test checks both sides of 0.
                if (maxAngle2 > minAngle2)
                {
                    if ((minAngle2 <= minAngle && minAngle <= maxAngle2) ||
                        (minAngle2 <= maxAngle && maxAngle <= maxAngle2))
                    {
                        // A scene edge inside the view refuses the drag: the current point becomes
                        // the new anchor and the scene angle is kept.
                        mFocusPos = curpos;
                        mSceneAngle.y = rotateAngle;
                        return true;
                    }
                }
                else
                {
                    if ((minAngle > minAngle2 && minAngle < 360) ||
                        (maxAngle > minAngle2 && maxAngle < 360) ||
                        (minAngle < maxAngle2 && minAngle >= 0) ||
                        (maxAngle < maxAngle2 && maxAngle >= 0))
                    {
                        mFocusPos = curpos;
                        mSceneAngle.y = rotateAngle;
                        return true;
                    }
                }

                if (calAngle > 330 || calAngle < 80)
                {
                    mVrScene.transform.localEulerAngles = new Vector3(mSceneAngle.x,
                                                                      mSceneAngle.y + valY,
                                                                      mSceneAngle.z);
                }
                
            }

            // The new y is the touch-down angle plus valY, so the rotation is measured from the
            // drag start rather than accumulated per move.
            if (calAngle > 330 || calAngle < 80)
            {
                mVrScene.transform.localEulerAngles = new Vector3(mSceneAngle.x,
                                                                  mSceneAngle.y + valY,
                                                                  mSceneAngle.z);
                Log.E("set vrScene = " + mVrScene.transform.localEulerAngles);
            }
        }
        return true;
    }

    /// <summary>
    /// With no handler installed the touch is reported as handled.
    /// </summary>
    public override bool OnEventTouchDown (Vector3 pos)
    {
        if (mTouchDown != null)
        {
            return mTouchDown(pos);
        }
        return true;        
    }

    /// <summary>
    /// Forwarded only when a move handler is installed.
    /// </summary>
    public override void OnEventTouchMov (Vector3 pos)
    {
        if (mTouchMove != null)
        {
            mTouchMove(pos);
        }
    }

    /// <summary>
    /// Forwarded only when an up handler is installed.
    /// </summary>
    public override void OnEventTouchUp (Vector3 pos)
    {
        if (mTouchUp != null)
        {
            mTouchUp(pos);
        }
    }

    public bool lastLockLeft = false;
    public bool lastLockRight = false;
}
