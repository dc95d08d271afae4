/*
 * Runs the RECORD_EDITOR state. OnEnter hides the flip and trash buttons, resumes frames and
 * starts waitForInit, which waits one frame and then until the record list reports ready, focuses
 * the first record and executes its default property with a one-time callback that pauses playback
 * and reports clip info, then requests a frame reset. OnExit reads mVideoFramework, which is first
 * assigned inside waitForInit. CreateScreenShot renders each record's default property in turn and
 * saves one PNG per record.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using JsonFx.Json;
using UnityEngine.UI;

public class StateOfRecordEditor : State
{
    private VideoFramework mVideoFramework;
    public bool mIsStateOfRecordEditor = true;
    float character1Frame = 0;
    float character2Frame = 0;
    float filterFrame = 0;
    float envFrame = 0;

    /// <summary>
    /// Writes one 640x640 PNG per record to its capture path, sends the paths to the native side as
    /// a JSON array, then selects the first clip.
    /// </summary>
    private IEnumerator CreateScreenShot()
    {
        RecordDataList list = FrameworkManager.Instance.mVideoFramework.mRecordDataList;
        int beginIndex = 0;
        List<FrameDataProperty.DefaultProperty> propertylist = new List<FrameDataProperty.DefaultProperty>(); ;
        for (int ni = 0; ni < list.Count; ++ni)
        {
            propertylist.Add((FrameDataProperty.DefaultProperty)list.GetByIndex(ni).mPropertys[0]);
            propertylist[propertylist.Count - 1].OnCheckVideoPropertyFileOk();
            // Any old capture file is deleted so the file written later belongs to this run.
            if (File.Exists(list.GetByIndex(ni).mCaptureFilePath))
            {
                File.Delete(list.GetByIndex(ni).mCaptureFilePath);
            }
        }

        bool allReady = false;
        // Polls every record each frame; with &=, a single false keeps waiting.
        while (!allReady)
        {
            allReady = true;
            for (int ni = 0; ni < propertylist.Count; ++ni)
            {
                allReady &= propertylist[ni].OnCheckVideoPropertyFileOk();
            }
            yield return new WaitForEndOfFrame();
        }
        List<string> capturePaths = new List<string>();
        SceneManager sceneManager = FrameworkManager.Instance.mSceneManager;
        while (beginIndex < propertylist.Count)
        {
            // mIsRecord is true only while the property executes.
            FrameworkManager.Instance.mVideoFramework.mIsRecord = true;
            propertylist[beginIndex].Execute();
            FrameworkManager.Instance.mVideoFramework.mIsRecord = false;
            // Four frames pass after executing the property before pixels are read.
            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();


            // The second camera's render texture is made active for ReadPixels and the previous
            // active texture restored afterwards; the fixed 640x640 rectangle at the origin needs
            // a target at least that large.
            RenderTexture previousActive = RenderTexture.active;
            RenderTexture.active = sceneManager.mSecondCamera.targetTexture;
            sceneManager.mDrawCanvas.ReadPixels(new Rect(0, 0, 640, 640), 0, 0);
            sceneManager.mDrawCanvas.Apply();
            RenderTexture.active = previousActive;

            File.WriteAllBytes(list.GetByIndex(beginIndex).mCaptureFilePath, sceneManager.mDrawCanvas.EncodeToPNG());
            capturePaths.Add(list.GetByIndex(beginIndex).mCaptureFilePath);
            ++beginIndex;
        }

        XcodeToUnity.OnCreateScreenShotReady(JsonWriter.Serialize(capturePaths));

        // Needs at least one record, since index 0 is read.
        mVideoFramework.SetClip(mVideoFramework.mRecordDataList.GetByIndex(0).mRecordDataId);
    }

    private IEnumerator waitForInit()
    {
        yield return new WaitForEndOfFrame();
        XcodeToUnity.OnSetVideoVolume(0);
        mIsStateOfRecordEditor = true;
        mVideoFramework = FrameworkManager.Instance.mVideoFramework;
        mVideoFramework.mIsPlay = true;

        RecordData data = null;
        // Polls once per frame until the record list is ready.
        while (!FrameworkManager.Instance.mVideoFramework.mRecordDataList.checkReady())
        {
            Log.E("wait for RecordDataList ready!!");
            yield return new WaitForEndOfFrame();
        }
        
        data = FrameworkManager.Instance.mVideoFramework.mRecordDataList.GetByIndex(0);
        FrameworkManager.Instance.mVideoFramework.mEditorFocusData = data;
        
        if (data != null)
        {
            XcodeToUnity.Instance.FrameResume(string.Empty);
            FrameDataProperty.DefaultProperty property = (FrameDataProperty.DefaultProperty)data.mPropertys[0];
            // Pauses only if still in RECORD_EDITOR when the callback fires, then reports clip
            // info, unpauses the framework flag and removes itself.
            property.mCallBack = () =>
                {
                    if (FrameworkManager.Instance.mStateMachine.CurrentState.STATE_NAME.Equals(StateMachine.StateName.RECORD_EDITOR))
                    {
                        XcodeToUnity.Instance.FramePause(string.Empty);    
                    }
                    property.isWaitFirstFrame = false;
                    XcodeToUnity.OnGetVideoClipInfo(FrameworkManager.Instance.mVideoFramework.mRecordDataList.ToString());
                    mVideoFramework.mIsFramePause = false;
                    property.mCallBack = null;
                };
            data.mPropertys[0].Execute();
            // A running waitForFrameByPlay loop picks this up and rewinds to frame 0.
            FrameworkManager.Instance.mVideoFramework.mResetFrame = true;
        }


        XcodeToUnity.OnState((int)StateMachine.StateName.RECORD_EDITOR);
    }

    public override void OnEnter(State previousState)
    {
        GameObject flipCharactersBtn = (GameObject)FrameworkManager.Instance.mResourceManager.GetValue(ResourceManager.FLIP_BUTTON);
        Utility.SetGameObjectLayer(flipCharactersBtn, LayerMask.NameToLayer("Hide"));

        GameObject trashCanBtn = (GameObject)FrameworkManager.Instance.mResourceManager.GetValue(ResourceManager.TRASH_BUTTON);
        Utility.SetGameObjectLayer(trashCanBtn, LayerMask.NameToLayer("Hide"));

        FrameworkManager.Instance.mVideoFramework.FrameResume();
        FrameworkManager.Instance.StartCoroutine(waitForInit());
    }

    public override void OnExit(State nextState)
    {
        mIsStateOfRecordEditor = false;
        mVideoFramework.mIsFramePause = false;
        mVideoFramework.mIsPlay = false;
    }

    public StateOfRecordEditor() : base(StateMachine.StateName.RECORD_EDITOR)
    {
    }
    public override void AddCharacter(bool isLocalUser, string userId, int characterId, Character.CharacterCreatedCallback onCreatedCallback, Character.CharacterCreatedCallback animationCallback, bool quickEnter)
    {
    }

    public override void EquipAccessorySet(string userId, string ids, string pkgids)
    {
    }
}
