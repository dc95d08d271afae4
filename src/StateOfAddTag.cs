/*
 * Runs the tag-editing mode of a VR scene: it picks, drags, deletes and creates tags from touch
 * input, pans the scene when no tag is grabbed, and runs two frame-stepping playback coroutines.
 * OnEnter must run first, because it finds the cameras, the trash button and "vrScene", installs
 * the touch delegates and registers onUpdate. Touch-down records mFocusPos, mSceneAngle,
 * mFocusEulAngle and mFocusGameObject, and the move and up handlers measure every drag against
 * those values. Playback works off flags on the shared VideoFramework (mIsPlay, mIsLeavePlay,
 * mResetFrame, mIsFramePause), so OnExit and playRecodeData can stop or rewind a coroutine that is
 * already running. Results go out through XcodeToUnity calls.
 */
using System;
using JsonFx.Json;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class StateOfAddTag : State
{
    public bool mIsImport = false;
    public delegate void OnPlayVideo();
    /// <summary>
    /// One-shot callback for waitForFrameByPlay, which copies it, clears the field, invokes the
    /// copy and then restarts playback from frame 0.
    /// </summary>
    public OnPlayVideo mOnPlayVideo = null;
    public GameObject vrSphere = null;

    private float backGroundAngle = 0;

    /// <summary>
    /// Changed only when the state is entered from VR_EDITOR_MODE or UIMERGE_MODE; entering from
    /// any other state keeps the earlier value.
    /// </summary>
    public StateMachine.StateName mPrevStateName;

    /// <summary>
    /// Created in the constructor, so it exists before OnEnter, which calls Init on it before
    /// showing tags.
    /// </summary>
    public TagManager mTagManager;
    public Camera mVrEditCamera;
    public Camera mMainCamera;
    public GameObject mVrScene;

    /// <summary>
    /// The tag grabbed at touch-down, or null when the touch began on empty space; move and up use
    /// this choice to decide between dragging a tag and panning or creating a pre-tag.
    /// </summary>
    public GameObject mFocusGameObject;

    /// <summary>
    /// Local z of the trash button, read in OnEnter after the button has been found.
    /// </summary>
    private float trash_can_pos;
    private GameObject trash_button;
    private ScreenOrientation mKeep;

    public bool lastLockLeft;
    public bool lastLockRight;

	public string mResourceFolder = string.Empty;

	public bool isEnableClick = true;	

    /// <summary>
    /// Registers this state under ADD_TAG with the base class; the tag manager is built here but is
    /// initialised only on enter.
    /// </summary>
    public StateOfAddTag() : base(StateMachine.StateName.ADD_TAG)
    {
        mTagManager = new TagManager();
    }

    //===============================
    //播放剪輯檔
    private IEnumerator PlayClipProcess(RecordData begin, RecordData end, bool isLoop)
    {
        //關閉聲音
        XcodeToUnity.OnSetVideoVolume(0);
        //等待Frame結束擷取畫面
        yield return new WaitForEndOfFrame();
        //等待擷取完畫面
        while (FrameworkManager.Instance.mVideoFramework.mIsCapture)
        {
            // Polls once per rendered frame until the video framework reports that no capture is
            // in progress, so playback cannot start while a frame is being grabbed.
            yield return new WaitForEndOfFrame();
        }
        // The clip runs from begin.mBeginFrame to end.mEndframe inclusive, stepping one frame per
        // rendered frame. Key-frame properties are collected from every record between
        // begin.mIndex and end.mIndex.
        VideoFramework videoFrameWork = FrameworkManager.Instance.mVideoFramework;
        //開始執行
        videoFrameWork.mIsPlay = true;
        //取得開始的草稿畫面
        int nowFrame = begin.mBeginFrame;
        //取得結束的草稿畫面
        int endFrame = end.mEndframe;
        //繼續播放
        videoFrameWork.FrameResume();
        // propertys maps a frame number to the properties that fire on it, and frames lists those
        // frame numbers in the order SetFrameDataProperty adds them. The play loop only moves to
        // the next entry when nowFrame equals frames[frameIndex], so each later key frame waits on
        // the one before it.
        Dictionary<int, List<FrameDataProperty>> propertys = new Dictionary<int, List<FrameDataProperty>>();
        List<int> frames = new List<int>();
        int index = begin.mIndex;
        int endIndex = end.mIndex;
        //取草稿畫面
        for (; index <= endIndex; index++)
        {
            RecordData record = videoFrameWork.mRecordDataList.GetByIndex(index);
            record.SetFrameDataProperty(ref propertys, ref frames);
        }

        int fadeoutFrame = 0;
        // Fade-out starts mDefaultFadeout frames before the end; with endFrame 300 and a fade-out
        // of 30, OnFadeOut is sent when nowFrame reaches 270.
        fadeoutFrame = endFrame - ErrorHandle.mDefaultFadeout;

        // After each pass of the frame loop the coroutine either leaves to UIMERGE_MODE, stops
        // after one pass when isLoop is false, or reports the end, locks the scene angle and goes
        // round again.
        while (true)
        {
            int frameIndex = 0;
            videoFrameWork.mIsPlay = true;
            yield return new WaitForEndOfFrame();
            //每一偵更新
            while (nowFrame <= endFrame && videoFrameWork.mIsPlay)
            {
                //如果到下一張草稿畫面
                if (frameIndex < frames.Count && nowFrame == frames[frameIndex])
                {
                    List<FrameDataProperty> framedatapropertys = propertys[nowFrame];
                    int i = 0;
                    int size = framedatapropertys.Count;
                    for (; i < size; i++)
                    {
                        // A "dft" property mutes the video before it runs. Its callback clears
                        // itself, so it acts once, and turns the volume back up only when the
                        // property is a VBG one.
                        if (framedatapropertys[i].mKey.Equals("dft"))
                        {
                            FrameDataProperty.DefaultProperty defaultProperty = (FrameDataProperty.DefaultProperty)framedatapropertys[i];
                            defaultProperty.mCallBack = delegate()
                            {
                                defaultProperty.mCallBack = null;
                                if (defaultProperty.isVBG)
                                {
                                    XcodeToUnity.OnSetVideoVolume(1);
                                }
                            };
                            XcodeToUnity.OnSetVideoVolume(0);
                        }
                        framedatapropertys[i].Execute();
                    }
                    frameIndex++;
                }
                //目前草稿畫面++
                nowFrame++;
                //更新
                FrameworkManager.Instance.mStickerFramework.updateByFrame(nowFrame);
                FrameworkManager.Instance.mVideoFramework.mTextProperty.updateByFrame(nowFrame);
                //開始淡出
                if (nowFrame == fadeoutFrame)
                {
                    XcodeToUnity.OnFadeOut();
                }
                //離開播放時
                if (videoFrameWork.mIsLeavePlay)
                {
                    videoFrameWork.mIsPlay = false;
                }
                yield return new WaitForEndOfFrame();
            }
            XcodeToUnity.OnSetVideoVolume(0);
            if (videoFrameWork.mIsLeavePlay)
            {
                FrameworkManager.Instance.mStateMachine.ChangeState(StateMachine.StateName.UIMERGE_MODE);
                break;
            }
            if (!isLoop)
            {
                // A non-looping clip ends with time frozen and the first property of frame 0 run
                // again. This needs a key frame at 0 that has at least one property.
                Time.timeScale = 0.0f;
                propertys[0][0].Execute();
                XcodeToUnity.OnPlayVideoEnd(FrameworkManager.Instance.mVideoFramework.mRecordDataList.mResource.mResourceFolder);
                break;
            }
            else
            {
                XcodeToUnity.OnPlayVideoEnd(FrameworkManager.Instance.mVideoFramework.mRecordDataList.mResource.mResourceFolder);
                videoFrameWork.lockVrSceneAngle(true);
            }
        }

        // Clean-up after the loop: the scene angle is unlocked and both play flags are cleared, so
        // a new playback can be started.
        videoFrameWork.lockVrSceneAngle(false);
        //播放設定為false
        videoFrameWork.mIsLeavePlay = false;
        videoFrameWork.mIsPlay = false;
    }

    /// <summary>
    /// Plays the whole recording. The total length is the sum of every record's mLength, e.g.
    /// records of 90 and 120 frames give endFrame 210. The coroutine keeps looping through that
    /// range until playback is left.
    /// </summary>
    private IEnumerator waitForFrameByPlay()
    {
        XcodeToUnity.OnSetVideoVolume(0);
        VideoFramework videoFrameWork = FrameworkManager.Instance.mVideoFramework;
        videoFrameWork.mIsLeavePlay = false;
		
        float endFrame = 0;
        for (int i = 0; i < videoFrameWork.mRecordDataList.Count; i++)
        {
            endFrame += videoFrameWork.mrecordDataList.mRecordDatas[i].mLength;
        }
		Log.E("total frame = "+endFrame);
        // The loop advances one frame per rendered frame, so the 30 fps target sets the playback
        // speed.
        Application.targetFrameRate = 30;
        videoFrameWork.mExecuteIndex = 0;
        videoFrameWork.mCurrentFrame = 0;

        int fadeoutFrame = 0;
        fadeoutFrame = (int)endFrame - ErrorHandle.mDefaultFadeout;

        Time.timeScale = 1.0f;
        videoFrameWork.mCurrentFrame = 0;
        videoFrameWork.mIsFramePause = false;
        videoFrameWork.mIsPlay = true;
        int frame = 0;

        // Called before the loop, which reads mIndexFrames and mKeyFrames to find what fires on
        // each frame.
        FrameworkManager.Instance.mVideoFramework.generaltKeyFrameProperty();

        if (FrameworkManager.Instance.mSceneManager.mVbgControl != null)
        {
            FrameworkManager.Instance.mSceneManager.mVbgControl.isPause = false;
        }

        // Each pass handles at most one frame. It stops once mIsLeavePlay is set by OnExit, by
        // playRecodeData's caller, or by the state check after the yield.
        while (!videoFrameWork.mIsLeavePlay)
        {
            // A pending mOnPlayVideo takes priority over frame stepping. The field is cleared
            // before the call, so a callback that stores a new one leaves it for the next pass;
            // playback then restarts at frame 0.
            if (mOnPlayVideo != null)
            {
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
                // A key frame fires when the next entry of mIndexFrames equals the current frame
                // and playback is not paused; its properties are looked up in mKeyFrames by that
                // frame number.
                if (videoFrameWork.mExecuteIndex < videoFrameWork.mIndexFrames.Count && videoFrameWork.mIndexFrames[videoFrameWork.mExecuteIndex] == frame && !videoFrameWork.mIsFramePause)
                {
                    List<FrameDataProperty> propertes = videoFrameWork.mKeyFrames[frame];
                    int i = 0;
                    int size = propertes.Count;
                    for (; i < size; i++)
                    {
                        if (propertes[i].mKey.Equals("dft"))
                        {
                            FrameDataProperty.DefaultProperty defaultProperty = (FrameDataProperty.DefaultProperty)propertes[i];
                            defaultProperty.mCallBack = delegate()
                            {
                                defaultProperty.mCallBack = null;
                                if (defaultProperty.isVBG)
                                {
                                    XcodeToUnity.OnSetVideoVolume(1);
                                }
                            };
                            XcodeToUnity.OnSetVideoVolume(0);
                        }
                        propertes[i].Execute();
                    }
                    videoFrameWork.mExecuteIndex++;
                }
                // While mIsFramePause is set the frame does not advance and no progress is sent to
                // the native side.
                if (!videoFrameWork.mIsFramePause)
                {
                    XcodeToUnity.OnUpdatePlayVideoFrame(frame, (int)endFrame);
                    frame++;
                    FrameworkManager.Instance.mStickerFramework.updateByFrame(frame);
                    FrameworkManager.Instance.mVideoFramework.mTextProperty.updateByFrame(frame);
                }

                if (frame == fadeoutFrame)
                {
                    XcodeToUnity.OnFadeOut();
                }
                //重製播放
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
                    // The end check uses "greater than", so frame endFrame is still shown. With
                    // endFrame 210, the end is reported once frame reaches 211, and playback wraps
                    // to 0.
                    if (frame > endFrame)
                    {
                        XcodeToUnity.OnPlayVideoEnd(FrameworkManager.Instance.mVideoFramework.mRecordDataList.mResource.mResourceFolder);
                        videoFrameWork.mExecuteIndex = 0;
                        frame = 0;
                        videoFrameWork.lockVrSceneAngle(true);
                    }
                    yield return new WaitForEndOfFrame();
                    // Playback continues only while the state machine's current state is
                    // PLAY_VIDEO; any other state ends the loop on the next check.
                    if (!FrameworkManager.Instance.mStateMachine.CurrentState.STATE_NAME.Equals(StateMachine.StateName.PLAY_VIDEO)) 
                    {
                        videoFrameWork.mIsLeavePlay = true;
                    }
                }
            }
			Log.E ("AddTag Exit WaitForFrameByPlay");
        }
        
        // After leaving, the flags are reset, the scene angle is unlocked and frames resume;
        // changeCurrentState is skipped while a video is being made.
        if (!FrameworkManager.Instance.mVideoFramework.mIsMakeVideo)
        {
            changeCurrentState();
        }
        videoFrameWork.mIsLeavePlay = false;
        videoFrameWork.mIsPlay = false;
        videoFrameWork.lockVrSceneAngle(false);
        videoFrameWork.FrameResume();
    }
    //==============================

	public void changeCurrentState ()
	{
	}
    #region JAVA

    public void OnInitOk ()
    {

	}

	/// <summary>
	/// Clears any pending leave request, then either starts full playback or, if it is already
	/// playing, asks the running coroutine to rewind through mResetFrame instead of starting a
	/// second one.
	/// </summary>
	public void playRecodeData ()
    {
        Log.E("playRecodeData");
		FrameworkManager.Instance.mVideoFramework.mIsLeavePlay = false;
		if (!FrameworkManager.Instance.mVideoFramework.mIsPlay)
		{
			FrameworkManager.Instance.StartCoroutine (waitForFrameByPlay ());
		}
		else
		{
			FrameworkManager.Instance.mVideoFramework.mResetFrame = true;
		}
    }
    public void playRecodeProcess()
    {
        // Plays from the first record to the last without looping; the list needs at least one
        // record for both indices to be valid.
        FrameworkManager.Instance.StartCoroutine(PlayClipProcess(FrameworkManager.Instance.mVideoFramework.mRecordDataList.GetByIndex(0), FrameworkManager.Instance.mVideoFramework.mRecordDataList.GetByIndex(FrameworkManager.Instance.mVideoFramework.mRecordDataList.Count-1), false));
    }
    #endregion

    #region State

    //VR Touch Down Event
    public bool mbMultiTouchDown = false;
    /// <summary>
    /// mIsHit and mbMultiTouchDown are not written in this class; mbTouchDown is set on touch-down
    /// and cleared on touch-up, and it gates onVrTouchMove.
    /// </summary>
    public bool mIsHit = false;
    public bool mbTouchDown = false;
    /// <summary>
    /// Local euler angles of vrScene at touch-down; panning adds the drag angle to this base, not
    /// to the current angle.
    /// </summary>
    public Vector3 mSceneAngle;
    /// <summary>
    /// Touch-down point in edit-camera screen coordinates; moves measure from it, and up compares
    /// against it with a 13-pixel tap threshold.
    /// </summary>
    public Vector3 mFocusPos;
    /// <summary>
    /// Start rotation of the grabbed tag, or, with no tag, an angle derived from the camera and
    /// scene used as the base for a new pre-tag.
    /// </summary>
    public Vector3 mFocusEulAngle;

    /// <summary>
    /// Handlers installed in OnEnter; until then they are null, and the OnEventTouch overrides do
    /// nothing except return true on touch-down.
    /// </summary>
    public delegate bool onTouchEvent(Vector3 pos);
    public onTouchEvent mTouchDown = null;
    public onTouchEvent mTouchUp = null;
    public onTouchEvent mTouchMove = null;

    public override void OnEnter(State previousState)
    {
        // Only the VR editor and UI merge modes are remembered as the previous state.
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
        VideoFramework videoFrameWork = FrameworkManager.Instance.mVideoFramework;
        videoFrameWork.mIsLeavePlay = false;
        videoFrameWork.mExecuteIndex = 0;
        FrameworkManager.Instance.mVideoFramework.mCheckRotationEvent.setUVS(ScreenOrientation.LandscapeRight);
        // These lookups depend on the exact hierarchy paths under "CardboardMain(Clone)". If a
        // path is not found, Find returns null and the next call throws.
        mMainCamera = (UnityEngine.GameObject.Find("CardboardMain(Clone)/Head/Main Camera")).GetComponent<Camera>();
        mVrEditCamera = (UnityEngine.GameObject.Find("CardboardMain(Clone)/Head/EditCamera")).GetComponent<Camera>();
        trash_button = GameObject.Find("CardboardMain(Clone)/Head/EditCamera/trash_button");
        // The trash button starts hidden by zero scale on the "vr" layer; the OnShow and OnHide
        // messages later toggle it.
        trash_button.transform.localScale = Vector3.zero;
        Utility.SetGameObjectLayer(trash_button, LayerMask.NameToLayer("vr"));

        //編輯Tag模組初始化
        mTagManager.Init();

        mTagManager.showTags();
        mTagManager.hidePreTag();

        trash_can_pos = trash_button.transform.localPosition.z;
        mVrScene = GameObject.Find("vrScene");

        // The touch delegates are rebuilt on each entry and point at this instance's handlers.
        mTouchDown = new onTouchEvent(onVrTouchDown);
        mTouchUp = new onTouchEvent(onVrTouchUp);
        mTouchMove = new onTouchEvent(onVrTouchMove);

        // Head events of the VR editor state are turned on here and off again in OnExit.
        StateOfVrEditor state = (StateOfVrEditor)FrameworkManager.Instance.mStateMachine.getState(StateMachine.StateName.VR_EDITOR_MODE);
        state.addHeadEvent();

        // Unregistering before registering keeps a single onUpdate registration when the state is
        // entered again.
        FrameworkManager.Instance.UnRegisterUpdate(onUpdate);
        FrameworkManager.Instance.RegisterUpdate(onUpdate);

		XcodeToUnity.OnState ((int)StateMachine.StateName.ADD_TAG);
    }


    /// <summary>
    /// Setting mIsLeavePlay makes any running playback coroutine end on its next check. The edit
    /// camera is put back to mVRZ90, the same angle onUpdate keeps applying.
    /// </summary>
    public override void OnExit(State nextState)
    {
        //離開Tag模式
        FrameworkManager.Instance.UnRegisterUpdate(onUpdate);
        mTagManager.hideTags();
		 Log.E ("Add Tag exit");

        VideoFramework videoFrameWork = FrameworkManager.Instance.mVideoFramework;
        
        videoFrameWork.mIsPlay = false;
        videoFrameWork.mIsFramePause = false;
        videoFrameWork.FrameResume();
        videoFrameWork.mIsLeavePlay = true;
       
        videoFrameWork.mTextProperty.ShowCaption(false);
        StateOfVrEditor state = (StateOfVrEditor)FrameworkManager.Instance.mStateMachine.getState(StateMachine.StateName.VR_EDITOR_MODE);
        state.removeHeadEvent();
        mVrEditCamera.transform.localEulerAngles = ErrorHandle.mVRZ90;
    }
    /// <summary>
    /// Each frame, places the trash button 4.5 units along a ray through a point near the top-left
    /// of the edit camera's screen. The offsets are 44 and 60 pixels per 640 of the longer side. At
    /// 1280x720, posX = 88 and posY = 67.5, so the ray goes through (88, 652.5).
    /// </summary>
    public void onUpdate()
    {
        Vector3 max = mVrEditCamera.ViewportToScreenPoint(Vector3.one);
        //取比較大的值做寬
        float posX;
        float posY;
        //筆記電腦模擬直向大小
        if (max.x > max.y)
        {
            posX = max.x / 640 * 44;
            posY = max.y / 640 * 60;
        }
        else
        {//筆記電腦模擬橫向
            posX = max.y / 640 * 44;
            posY = max.x / 640 * 60;
        }

        Ray ray = mVrEditCamera.ScreenPointToRay(new Vector3(posX, max.y - posY));
        Vector3 moveOut = ray.GetPoint(4.5f);
        trash_button.transform.position = moveOut;

        // Each listed orientation applies the same mVRZ90 angle; any other orientation leaves the
        // camera as it is.
        switch (FrameworkManager.Instance.mVideoFramework.mUIOrientation)
        {
            case ScreenOrientation.LandscapeLeft:

                mVrEditCamera.transform.localEulerAngles = ErrorHandle.mVRZ90;
                break;
            case ScreenOrientation.LandscapeRight:

                mVrEditCamera.transform.localEulerAngles = ErrorHandle.mVRZ90;
                break;
            case ScreenOrientation.Portrait:
                mVrEditCamera.transform.localEulerAngles = ErrorHandle.mVRZ90;
                break;
            case ScreenOrientation.PortraitUpsideDown:
                mVrEditCamera.transform.localEulerAngles = ErrorHandle.mVRZ90;
                break;
        }
    }
    #region IOS

    /// <summary>
    /// Character, bubble and background requests are accepted and ignored in this state.
    /// </summary>
    public override void AddCharacter(bool isLocalUser, string userId, int characterId, Character.CharacterCreatedCallback onCreatedCallback, Character.CharacterCreatedCallback animationCallback, bool quickEnter)
    {
    }

    public override void AddBubble(string userId, int bubbleId, string textPath, string helfPath)
    {
    }

    public override void SetBackGround(string imagePath, VR_BGMODEL model, int width, int height)
    {

    }

    #endregion
    /// <summary>
    /// Casts a ray through a viewport point of the edit camera. RaycastAll returns hits in no
    /// guaranteed order, so callers take the first match in array order, not the nearest.
    /// </summary>
    public RaycastHit[] hitAllObject(Vector3 viewPos)
    {
        Ray ray = mVrEditCamera.ViewportPointToRay(viewPos);
        RaycastHit[] hitObjects = Physics.RaycastAll(ray);
        return hitObjects;
    }
    /// <summary>
    /// Only hits under the "vrScene" root count, and objects on the "Hide" layer are skipped. Post
    /// and web buttons stop the search so touch-up can handle them. Otherwise the nearest ancestor
    /// tagged "tag" becomes the grabbed object; a hit with no such ancestor lets the search
    /// continue.
    /// </summary>
    public bool onVrTouchDown(Vector3 pos)
    {
        Log.E("onVrTouchDwon = " + pos);
        mFocusGameObject = null;
        // The touch is read as a viewport point of the main camera in portrait, then stored in
        // edit-camera pixels so later distances use one space.
        Vector3 viewPos = Utility.getViewPos(Camera.main, pos, ScreenOrientation.Portrait);
        mFocusPos = mVrEditCamera.ViewportToScreenPoint(viewPos);
        mSceneAngle = mVrScene.transform.localEulerAngles;
        RaycastHit[] hitObjects = hitAllObject(viewPos);
        for (int i = 0; i < hitObjects.Length; i++)
        {
            if (hitObjects[i].transform.root.name.Equals("vrScene"))
            {
                Transform trans = hitObjects[i].transform;

                if (trans.gameObject.layer == LayerMask.NameToLayer("Hide"))
                {
                    continue;
                }
                Debug.LogError("Layer :" + trans.gameObject.layer);

                Log.E("hit object up = " + trans.parent.name);
                if (trans.name.Equals("post_right") || trans.name.Equals("post_left"))
                {
                    break;
                }
                if (trans.name.Equals("web_right") || trans.name.Equals("web_left"))
                {
                    break;
                }
                // Walks up the parents until one has the tag "tag"; trans ends as null when no
                // ancestor has it.
                for (; trans != null && !trans.tag.Equals("tag"); trans = trans.parent)
                {
                }
                if (trans != null)
                {
                    mFocusGameObject = trans.gameObject;
                    mFocusEulAngle = mFocusGameObject.transform.localEulerAngles;
                    break;
                }
            }
        }
        mbTouchDown = true;
        // When a tag was grabbed, it animates and the trash button shows. When none was, the base
        // angle is -cameraX - sceneX and cameraY + 180 - sceneY. A camera at (10, 30, 0) with the
        // scene at (0, 90, 0) gives (-10, 120, 0).
        if (mFocusGameObject != null)
        {
            mTagManager.animationEnable(mFocusGameObject);
            trash_button.SendMessage("OnShow");
        }
        else
        {
            trash_button.SendMessage("OnHide");
            GameObject vrScene = UnityEngine.GameObject.Find("vrScene");
            Vector3 cameraAngle = mMainCamera.transform.eulerAngles;
            Vector3 sceneAngle = vrScene.transform.localEulerAngles;
            mFocusEulAngle = new Vector3(-cameraAngle.x - sceneAngle.x, cameraAngle.y + 180 - sceneAngle.y, 0);
        }
        Log.E("OnEventTouchDown:" + pos + ":" + mFocusPos + ":" + Camera.main.gameObject.name);
        return true;
    }
    /// <summary>
    /// Releasing a grabbed tag over an object whose name contains "_button" deletes it. Releasing
    /// "pre_tag" just lets go. A release within 13 pixels is reported as a click, and a longer drag
    /// sends the tag's new rotation and position.
    /// </summary>
    public bool onVrTouchUp(Vector3 pos)
    {
        if (mFocusGameObject != null)
        {
            // This ray uses the raw touch position, while touch-down converted the point through
            // the viewport first.
            Ray ray = mVrEditCamera.ScreenPointToRay(pos);
            RaycastHit[] hitObjects = Physics.RaycastAll(ray);
            for (int i = 0; i < hitObjects.Length; i++)
            {
                if (hitObjects[i].transform.name.Contains("_button"))
                {
                    mTagManager.removeTag(mFocusGameObject.name);
                    trash_button.SendMessage("OnHide");
                    mFocusGameObject = null;
                    return true;
                }
            }
            if (mFocusGameObject.name.Equals("pre_tag"))
            {
                mFocusGameObject = null;
                trash_button.SendMessage("OnHide");
                mbTouchDown = false;
                return true;
            }
            // Distance from the touch-down point; e.g. 5 pixels counts as a tap and 40 pixels as a
            // move.
            float distance = Mathf.Abs(Vector3.Distance(mFocusPos, pos));
            if (distance < 13)
            {
                XcodeToUnity.OnAddedTagClick(mFocusGameObject.name);
            }
            else
            {
                // Sent as JSON with keys tagId, rot and pos. Each vector is three comma-separated
                // numbers, e.g. a rotation of (12.345, 180, 0) becomes "12.35,180,0".
                IDictionary<string, object> tagUpdate = new Dictionary<string, object>();
                tagUpdate.Add("tagId", mFocusGameObject.name);
                // Each component is formatted with "{0:0.##}" in the invariant culture: at most two
                // decimals and no group separator, so 1234.567 becomes "1234.57".
                tagUpdate.Add("rot", string.Empty + string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0:0.##}", mFocusGameObject.transform.localEulerAngles.x) + "," + string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0:0.##}", mFocusGameObject.transform.localEulerAngles.y) + "," + string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0:0.##}", mFocusGameObject.transform.localEulerAngles.z));
                tagUpdate.Add("pos", string.Empty + string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0:0.##}", mFocusGameObject.transform.localPosition.x) + "," + string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0:0.##}", mFocusGameObject.transform.localPosition.y) + "," + string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0:0.##}", mFocusGameObject.transform.localPosition.z));
                XcodeToUnity.OnUpdateTagPosition(JsonWriter.Serialize(tagUpdate));
            }
            mFocusGameObject = null;
        }
        else
        {
            // No tag grabbed: a tap on a post or web button of the pre-tag runs that action. Any
            // other tap places a pre-tag offset from mFocusEulAngle by the tap's distance from the
            // screen centre.
            Vector3 viewpos = Camera.main.ScreenToViewportPoint(pos);
            Vector3 posv = mVrEditCamera.ViewportToScreenPoint(viewpos);
            Vector3 max = mVrEditCamera.ViewportToScreenPoint(Vector3.one);
            // Offsets from the screen centre with y flipped so up is positive; at 1280x720 a point
            // at (800, 200) gives vpx 160 and vpy 160.
            float vpx = posv.x - Screen.width * 0.5f;
            float vpy = -(posv.y - Screen.height * 0.5f);
            // Tells addPreTag whether the tap was in the right half of the screen.
            bool isMoveRight = posv.x > Screen.width * 0.5f;
            float distance = Mathf.Abs(Vector3.Distance(mFocusPos, pos));

            if (distance < 13)
            {
                RaycastHit[] hitObjects = hitAllObject(viewpos);
                for (int i = 0; i < hitObjects.Length; i++)
                {
                    if (hitObjects[i].transform.root.name.Equals("vrScene"))
                    {
                        Transform trans = hitObjects[i].transform;

                        if (trans.gameObject.layer == LayerMask.NameToLayer("Hide"))
                        {
                            continue;
                        }
                        Log.E("hit object = " + trans.name);
                        if (trans.name.Equals("post_right") || trans.name.Equals("post_left"))
                        {
                            mTagManager.onPreTagPost();
                            trash_button.SendMessage("OnHide");
                            mbTouchDown = false;
                            return true;
                        }
                        if (trans.name.Equals("web_right") || trans.name.Equals("web_left"))
                        {
                            mTagManager.onPreTagWeb();
                            trash_button.SendMessage("OnHide");
                            mbTouchDown = false;
                            return true;
                        }
                    }
                }
                Vector3 angle = Vector3.zero;

                Pose3D headPose = Cardboard.SDK.HeadPose;
                angle = headPose.Orientation.eulerAngles;

                // With the head pitched to at least 89.99 degrees and zero roll, the roll rotation
                // leaves vpx and vpy unchanged. Here the X offset is scaled by vertical degrees
                // per pixel: with fov 60 and height 720 that is 60 / 720 ≈ 0.083, so vpx 160 gives
                // about 13.3 degrees.
                if (angle.x >= 89.99 && angle.z == 0)
                {
                    float rotZValue = angle.z * Mathf.Deg2Rad;
                    float rotZAlpha = Mathf.Cos(rotZValue);
                    float rotZBeta = Mathf.Sin(rotZValue);
                    float mVrScreenPxX = vpx * rotZAlpha + vpy * rotZBeta;
                    float mVrScreenPxY = vpy * rotZAlpha - vpx * rotZBeta;


                    float mVideoFov = mVrEditCamera.fieldOfView;
                    float mVerideoWidth = (float)Screen.width / (float)Screen.height * mVideoFov;
                    float mAngleSweptPx = mVideoFov / max.y;
                    float mAngleSETAPx = mVerideoWidth / max.x;
                    float offsetX = mAngleSweptPx * mVrScreenPxX;
                    float offsetY = mAngleSETAPx * mVrScreenPxY;

                    // The pre-tag is placed only when the resulting pitch stays in a band around
                    // the horizon: above 334 or below 20 for a cylinder scene, above 300 or below
                    // 50 otherwise.
                    if (FrameworkManager.Instance.mVideoFramework.mModel == VR_BGMODEL.VR_CYLINDER)
                    {
                        if (mFocusEulAngle.x + offsetX > 334 || mFocusEulAngle.x + offsetX < 20)
                        {
                            // In this cylinder case the tag's x is moved by -offsetY and y by
                            // offsetX, although the band test uses x + offsetX.
                            Vector3 rot = new Vector3(mFocusEulAngle.x - offsetY, mFocusEulAngle.y + offsetX, mFocusEulAngle.z);
                           
                            mTagManager.addPreTag(rot,isMoveRight);
                        }
                    }
                    else
                        if (mFocusEulAngle.x + offsetX > 300 || mFocusEulAngle.x + offsetX < 50)
                        {
                            Vector3 rot = new Vector3(mFocusEulAngle.x + offsetX, mFocusEulAngle.y + offsetY, mFocusEulAngle.z);
                            mTagManager.addPreTag(rot, isMoveRight);
                        }
                }
                else
                {
                    // The screen offset is rotated by the head's roll so it follows the tilted
                    // view. At a roll of 90 degrees, cos is 0 and sin is 1, so X becomes vpy and Y
                    // becomes -vpx. X is then scaled by horizontal degrees per pixel and Y by
                    // vertical.
                    float rotZValue = angle.z * Mathf.Deg2Rad;
                    float rotZAlpha = Mathf.Cos(rotZValue);
                    float rotZBeta = Mathf.Sin(rotZValue);

                    float mVrScreenPxX = vpx * rotZAlpha + vpy * rotZBeta;
                    float mVrScreenPxY = vpy * rotZAlpha - vpx * rotZBeta;

                    float mVideoFov = mVrEditCamera.fieldOfView;
                    float mVerideoWidth = (float)Screen.width / (float)Screen.height * mVideoFov;
                    float mAngleSweptPx = mVerideoWidth / max.x;
                    float mAngleSETAPx = mVideoFov / max.y;
                    float offsetX = mAngleSweptPx * mVrScreenPxX;
                    float offsetY = mAngleSETAPx * mVrScreenPxY;

                    // In the two landscape device orientations the axes are swapped with opposite
                    // signs: LandscapeLeft uses -Y for x and X for y, and LandscapeRight uses Y
                    // for x and -X for y.
                    if (Input.deviceOrientation == DeviceOrientation.LandscapeLeft)
                    {
                        offsetX = -mAngleSweptPx * mVrScreenPxY;
                        offsetY = mAngleSETAPx * mVrScreenPxX;
                    }
                    else if (Input.deviceOrientation == DeviceOrientation.LandscapeRight)
                    {
                        offsetX = mAngleSweptPx * mVrScreenPxY;
                        offsetY = -mAngleSETAPx * mVrScreenPxX;
                    }
                    if (FrameworkManager.Instance.mVideoFramework.mModel == VR_BGMODEL.VR_CYLINDER)
                    {
                        if (mFocusEulAngle.x + offsetX > 334 || mFocusEulAngle.x + offsetX < 20)
                        {
                            Vector3 rot = new Vector3(mFocusEulAngle.x + offsetX, mFocusEulAngle.y + offsetY, mFocusEulAngle.z);
                            mTagManager.addPreTag(rot,isMoveRight);
                        }
                    }
                    else if (mFocusEulAngle.x + offsetX > 300 || mFocusEulAngle.x + offsetX < 50)
                    {
                        Vector3 rot = new Vector3(mFocusEulAngle.x + offsetX, mFocusEulAngle.y + offsetY, mFocusEulAngle.z);
                        mTagManager.addPreTag(rot,isMoveRight);
                    }
                }
            }
        }
        trash_button.SendMessage("OnHide");
        mbTouchDown = false;
        return true;
    }
    /// <summary>
    /// Runs only while a touch is held. Offsets are measured from the touch-down point, not the
    /// screen centre, so each move gives the total drag so far.
    /// </summary>
    public bool onVrTouchMove(Vector3 pos)
    {
        if (mbTouchDown)
        {
            Vector3 viewpos = Camera.main.ScreenToViewportPoint(pos);
            Vector3 posv = mVrEditCamera.ViewportToScreenPoint(viewpos);
            Vector3 max = mVrEditCamera.ViewportToScreenPoint(Vector3.one);
            float vpx = posv.x - mFocusPos.x;
            float vpy = -(posv.y - mFocusPos.y);

            Ray ray = mVrEditCamera.ScreenPointToRay(pos);
            RaycastHit[] hitObjects = Physics.RaycastAll(ray);
            bool notOver = true;
            // While a tag is dragged, hovering any "_button" object sends it onTouchOver; hovering
            // none sends onTouchLeave to the trash button.
            if (mFocusGameObject != null)
            {
                for (int i = 0; i < hitObjects.Length; i++)
                {
                    if (hitObjects[i].transform.name.Contains("_button"))
                    {
                        hitObjects[i].transform.SendMessage("onTouchOver");
                        notOver = false;
                        break;
                    }
                }
                if (notOver && trash_button != null)
                {
                    trash_button.SendMessage("onTouchLeave");
                }
            }

            Vector3 angle = Vector3.zero;

            Pose3D headPose = Cardboard.SDK.HeadPose;
            angle = headPose.Orientation.eulerAngles;



            if (mFocusGameObject != null)
            {
                // Moves whose edit-camera coordinates are negative, i.e. left of or below the
                // screen, leave the tag where it is.
                if (posv.y < 0 || posv.x < 0)
                {
                    return true;
                }
                float rotZValue = angle.z * Mathf.Deg2Rad;
                float rotZAlpha = Mathf.Cos(rotZValue);
                float rotZBeta = Mathf.Sin(rotZValue);

                float mVrScreenPxX = vpx * rotZAlpha + vpy * rotZBeta;
                float mVrScreenPxY = vpy * rotZAlpha - vpx * rotZBeta;

                float mVideoFov = mVrEditCamera.fieldOfView;
                float mVerideoWidth = (float)Screen.width / (float)Screen.height * mVideoFov;
                float mAngleSweptPx = mVerideoWidth / max.x;
                float mAngleSETAPx = mVideoFov / max.y;

                float offsetX = mAngleSweptPx * mVrScreenPxX;
                float offsetY = mAngleSETAPx * mVrScreenPxY;

                //欠當是IOS 或是GP得時候
                if (Input.deviceOrientation == DeviceOrientation.LandscapeLeft)
                {
                    offsetX = -mAngleSweptPx * mVrScreenPxY;
                    offsetY = mAngleSETAPx * mVrScreenPxX;
                }
                else if (Input.deviceOrientation == DeviceOrientation.LandscapeRight)
                {
                    offsetX = mAngleSweptPx * mVrScreenPxY;
                    offsetY = -mAngleSETAPx * mVrScreenPxX;
                }
                if (FrameworkManager.Instance.mVideoFramework.mModel == VR_BGMODEL.VR_CYLINDER)
                {
                    if (mFocusEulAngle.x + offsetX > 334 || mFocusEulAngle.x + offsetX < 20)
                    {
                        // The new rotation is the start rotation plus the total offset, so
                        // repeated move events set the angle rather than adding to it.
                        mFocusGameObject.transform.localEulerAngles = new Vector3(mFocusEulAngle.x + offsetX, mFocusEulAngle.y + offsetY, mFocusEulAngle.z);
                    }
                }
                else if (mFocusEulAngle.x + offsetX > 300 || mFocusEulAngle.x + offsetX < 50)
                {
                    mFocusGameObject.transform.localEulerAngles = new Vector3(mFocusEulAngle.x + offsetX, mFocusEulAngle.y + offsetY, mFocusEulAngle.z);
                }
            }
            else
            {
                // Panning uses only the horizontal drag, rotated by the edit camera's roll and
                // scaled by vertical degrees per pixel. With fov 60 and height 720, a 144-pixel
                // drag pans 12 degrees.
                angle = mVrEditCamera.transform.eulerAngles;

                float rotZValue = angle.z * Mathf.Deg2Rad;
                Log.E("vrEdit angle = " + angle);

                float rotZAlpha = Mathf.Cos(rotZValue);
                float rotZBeta = Mathf.Sin(rotZValue);
                float viewDirectionX = vpx * rotZAlpha + vpy * rotZBeta;

                float mVideoFov = mVrEditCamera.fieldOfView;
                float mVerideoHeight = mVideoFov / max.y;
                float mPanningAngleX = mVerideoHeight * viewDirectionX;

                // Pitch used to gate panning: the scene only turns while this lies above 330 or
                // below 80 degrees.
                float viewRotX = mSceneAngle.x + mPanningAngleX + angle.x;

                // For a cylinder covering less than a full turn but more than the field of view,
                // the pan is blocked when an edge of the scene arc would come into view. Blocking
                // moves mFocusPos and mSceneAngle.y to the current values, so the next move starts
                // from here.
                if (FrameworkManager.Instance.mVideoFramework.mModel == VR_BGMODEL.VR_CYLINDER
                    && FrameworkManager.Instance.mVideoFramework.vrSceneAngle != 0
                    && FrameworkManager.Instance.mVideoFramework.vrSceneAngle<360
                    && FrameworkManager.Instance.mVideoFramework.vrSceneAngle > mVrEditCamera.fieldOfView)
                {

                    float vrCameraAngle = FrameworkManager.Instance.mVideoFramework.vrCameraAngle;

                    // With the gyroscope on, the head's yaw is added to the stored camera angle,
                    // and a single subtraction of 360 brings it back into range.
                    vrCameraAngle = vrCameraAngle + (ErrorHandle.mGyroscope ? Cardboard.SDK.HeadPose.Orientation.eulerAngles.y : 0);
                    if (vrCameraAngle > 360)
                    {
                        vrCameraAngle = vrCameraAngle - 360;
                    }

                    float vrSceneAngle = FrameworkManager.Instance.mVideoFramework.vrSceneAngle;

                    if (vrSceneAngle < mVrEditCamera.fieldOfView)
                    {
                        return true;
                    }

                    float vrCanvasAngle = mVrScene.transform.localEulerAngles.y;

                    // Edges are the canvas yaw plus or minus half the scene arc, shifted by the
                    // pan, and the camera yaw plus or minus half the fov. Each is brought into 0
                    // to 360 by one add or subtract of 360.
                    float vrSceneAngleToright = vrCanvasAngle + vrSceneAngle * 0.5f + mPanningAngleX;
                    float vrCamerAngleToright = vrCameraAngle + mVrEditCamera.fieldOfView * 0.5f;
                    float vrSceneAngleToleft = vrCanvasAngle - vrSceneAngle * 0.5f + mPanningAngleX;
                    float vrCamerAngleToleft = vrCameraAngle - mVrEditCamera.fieldOfView * 0.5f;
                    if (vrCamerAngleToright > 360)
                    {
                        vrCamerAngleToright = vrCamerAngleToright - 360;
                    }
                    if (vrCamerAngleToright < 0)
                    {
                        vrCamerAngleToright += 360;
                    }
                    if (vrCamerAngleToleft < 0)
                    {
                        vrCamerAngleToleft += 360;
                    }
                    if (vrCamerAngleToleft > 360)
                    {
                        vrCamerAngleToleft -= 360;
                    }
                    if (vrSceneAngleToright > 360)
                    {
                        vrSceneAngleToright -= 360;
                    }
                    if (vrSceneAngleToright < 0)
                    {
                        vrSceneAngleToright += 360;
                    }
                    if (vrSceneAngleToleft > 360)
                    {
                        vrSceneAngleToleft -= 360;
                    }
                    if (vrSceneAngleToleft < 0)
                    {
                        vrSceneAngleToleft = 360 + vrSceneAngleToleft;
                    }

                    if (Mathf.Abs(vrCamerAngleToright - vrSceneAngleToright) > 10)
                    {
                        Log.E("more thean 10");
                    }

                    //Test Outof screen,when FloatView in Camera
                    if (vrCamerAngleToright > vrCamerAngleToleft)
                    {
                        if (vrCamerAngleToleft <= vrSceneAngleToleft && vrSceneAngleToleft <= vrCamerAngleToright)
                        {
                            mFocusPos = posv;
                            mSceneAngle.y = vrCanvasAngle;
                            return true;
                        }
                        else if (vrCamerAngleToleft <= vrSceneAngleToright && vrSceneAngleToright <= vrCamerAngleToright)
                        {
                            mFocusPos = posv;
                            mSceneAngle.y = vrCanvasAngle;
                            return true;
                        }
                    }
                    else if ((vrSceneAngleToright > vrCamerAngleToleft && vrSceneAngleToright < 360)
                        || (vrSceneAngleToleft > vrCamerAngleToleft && vrSceneAngleToleft < 360)
                        || (vrSceneAngleToright < vrCamerAngleToright && vrSceneAngleToright >= 0.0f)
                        || (vrSceneAngleToleft < vrCamerAngleToright && vrSceneAngleToleft >= 0.0f))
                    {
                        mFocusPos = posv;
                        mSceneAngle.y = vrCanvasAngle;
                        return true;
                    }
                    if (viewRotX > 330 || viewRotX < 80)
                    {
                        mVrScene.transform.localEulerAngles = new Vector3(mSceneAngle.x, mSceneAngle.y + mPanningAngleX, mSceneAngle.z);
                    }
                }
                // The scene turns from the touch-down angle by the total pan, so a drag sets the
                // yaw rather than adding to it on each move.
                if (viewRotX > 330 || viewRotX < 80)
                {
                    mVrScene.transform.localEulerAngles = new Vector3(mSceneAngle.x, mSceneAngle.y + mPanningAngleX, mSceneAngle.z);
                    Log.E("set vrScene = " + mVrScene.transform.localEulerAngles);
                }
            }
        }
        return true;
    }





    /// <summary>
    /// Touch input is forwarded to the delegates set in OnEnter; before that, touch-down still
    /// reports true.
    /// </summary>
    public override bool OnEventTouchDown(Vector3 pos)
    {
        if (mTouchDown != null)
        {
            return mTouchDown(pos);
        }
        return true;
    }
    public override void OnEventTouchMov(Vector3 pos)
    {
        if (mTouchMove != null)
        {
            mTouchMove(pos);
        }
    }
    public override void OnEventTouchUp(Vector3 pos)
    {
        if (mTouchUp != null)
        {
            mTouchUp(pos);
        }
    }

    #endregion
    /// <summary>
    /// Waits for the end of the current frame before adding the tag; OnAddTag runs this coroutine
    /// on FrameworkManager.Instance.
    /// </summary>
    private IEnumerator AddTag (string tagId)
    {
        yield return new WaitForEndOfFrame();
        Debug.LogError("Add tag:" + tagId);
        mTagManager.addTag(tagId);
    }
    public override void OnAddTag(string tagId)
    {
        FrameworkManager.Instance.StartCoroutine(AddTag(tagId));
    }

    /// <summary>
    /// After one end-of-frame wait, a null dictionary clears every tag and a non-null one is handed
    /// to the tag manager as the new set.
    /// </summary>
    private IEnumerator setTags(string postid, IDictionary<string, object> tags)
    {
        yield return new WaitForEndOfFrame();
        if (tags == null)
        {
            mTagManager.clear();
        }
        else
        {
            mTagManager.setTags(tags);
        }
    }
    public override void OnSetTags(string postid, IDictionary<string, object> tags)
    {
        FrameworkManager.Instance.StartCoroutine(setTags(postid, tags));
    }

    /// <summary>
    /// Unlike adding and setting tags, removal is passed on right away, without a frame wait.
    /// </summary>
    public override void OnRemoveTag(string tagId)
    {
        mTagManager.removeTagFromUI(tagId);
    }
}
