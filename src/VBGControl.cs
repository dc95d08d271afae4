using UnityEngine;
using System;

/// <summary>
/// Frame counter of the video background, on the second camera. SceneManager.SetVideoBackGround
/// puts it in WAIT_INIT; it then asks the host to open the video (OnPlayVideo), waits until the host
/// reports the video ready, starts it (OnStartPlayVideo) and from then on, once per frame while
/// isCounting is set and isPause is not, moves mRecordFrame on by one and has the host draw that
/// frame into the video texture (OnUpdateVideoTexture). Past the end of the range it goes back to
/// its begin. A seek is sent with OnSeekVideo and waited for with OnCheckSeekReady.
/// </summary>
public class VBGControl : MonoBehaviour
{
    public enum VBGControlState
    {
        NONE,
        WAIT_INIT,
        WAIT_READY,
        WAIT_SEEK,
        PLAYING,
    }

    public VBGControlState mState = VBGControlState.NONE;
    public bool isPause = false;
    public bool isCounting = false;
    public int mBeginFrame = 0;
    // -1 plays to the end of the video, whose length the host gives once the video is ready.
    public int mEndFrame = -1;
    public int mRecordFrame = 0;

    private int mMaxFrame = 0;
    private int mSeekFrame = -1;
    private int mFrameCount = 0;

    /// <summary>
    /// The frame that the host last drew into the video texture.
    /// </summary>
    public int getFrameCount()
    {
        return mFrameCount;
    }

    /// <summary>
    /// Before the video is open, the frame is kept and the video starts or seeks there once it is
    /// ready. Without a video background only the frame is taken. mRecordFrame follows when the
    /// host reports the seek done.
    /// </summary>
    public void Seek(int frame)
    {
        SceneManager sceneManager = FrameworkManager.Instance.mSceneManager;
        if (mState == VBGControlState.WAIT_INIT || mState == VBGControlState.WAIT_READY)
        {
            mSeekFrame = frame;
        }
        else if (!sceneManager.isVbg)
        {
            mRecordFrame = frame;
            mFrameCount = frame;
        }
        else
        {
            mSeekFrame = frame;
            XcodeToUnity.OnSeekVideo(frame, mEndFrame);
            mState = VBGControlState.WAIT_SEEK;
        }
    }

    /// <summary>
    /// Takes the range that the scene manager holds and goes back to its begin.
    /// </summary>
    public void Reset()
    {
        SceneManager sceneManager = FrameworkManager.Instance.mSceneManager;
        mBeginFrame = sceneManager.mVBGStartTime;
        mEndFrame = sceneManager.mVBGEndTime;
        mRecordFrame = mBeginFrame;
        Seek(mBeginFrame);
    }

    void Update()
    {
        SceneManager sceneManager = FrameworkManager.Instance.mSceneManager;
        VideoFramework videoFramework = FrameworkManager.Instance.mVideoFramework;
        switch (mState)
        {
            case VBGControlState.WAIT_INIT:
                mBeginFrame = sceneManager.sendBeginFrame;
                mEndFrame = sceneManager.sendEndFrame;
                int current = sceneManager.sendCurrentFrame;
                if (mSeekFrame >= 0)
                {
                    current = mSeekFrame;
                    mSeekFrame = -1;
                }
                mRecordFrame = current;
                mFrameCount = current;
                sceneManager.isVbg = true;
                sceneManager.isWaitForVideoReadyRunnineg = true;
                // needSend: the host has to go to currentFrame before it starts.
                XcodeToUnity.OnPlayVideo(sceneManager.mVbgPath, mBeginFrame, mEndFrame, current, current != mBeginFrame, videoFramework.mIsMakeVideo);
                mState = VBGControlState.WAIT_READY;
                return;
            case VBGControlState.NONE:
                return;
        }
        // An image background took the place of the video.
        if (!sceneManager.isVbg)
        {
            sceneManager.isWaitForVideoReadyRunnineg = false;
            mSeekFrame = -1;
            mState = VBGControlState.NONE;
            return;
        }
        mBeginFrame = sceneManager.mVBGStartTime;
        mEndFrame = sceneManager.mVBGEndTime;
        switch (mState)
        {
            case VBGControlState.WAIT_READY:
                if (!XcodeToUnity.OnCheckVideoBackGroundReady())
                {
                    return;
                }
                mMaxFrame = XcodeToUnity.OnGetVideoMaxFrame();
                sceneManager.mVBGMaxFrame = mMaxFrame;
                sceneManager.isWaitForVideoReadyRunnineg = false;
                Log.E("vbg ready after " + (Environment.TickCount - sceneManager.mVBGTime) + " ms, max frame = " + mMaxFrame);
                XcodeToUnity.OnStartPlayVideo();
                isCounting = true;
                if (mSeekFrame >= 0)
                {
                    XcodeToUnity.OnSeekVideo(mSeekFrame, mEndFrame);
                    mState = VBGControlState.WAIT_SEEK;
                }
                else
                {
                    mState = VBGControlState.PLAYING;
                }
                SceneManager.OnSetVideoReadyDelegate call = sceneManager.mCallBack;
                if (call != null)
                {
                    call(sceneManager);
                }
                break;
            case VBGControlState.WAIT_SEEK:
                if (!XcodeToUnity.OnCheckSeekReady())
                {
                    return;
                }
                // The host shows the frame it went to.
                mRecordFrame = mSeekFrame;
                mFrameCount = mSeekFrame;
                mSeekFrame = -1;
                mState = VBGControlState.PLAYING;
                break;
            case VBGControlState.PLAYING:
                if (!isCounting || isPause)
                {
                    return;
                }
                int end = mEndFrame < 0 ? mMaxFrame : mEndFrame;
                if (end > 0 && mRecordFrame + 1 >= end)
                {
                    Seek(mBeginFrame);
                    return;
                }
                mRecordFrame++;
                mFrameCount = XcodeToUnity.OnUpdateVideoTexture(mRecordFrame, videoFramework.mIsRecord, isPause, videoFramework.mIsMakeVideo);
                break;
        }
    }
}
