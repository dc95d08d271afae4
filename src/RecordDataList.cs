/*
 * Keeps an ordered list of recorded clips with frame ranges, together with a nested resource
 * ledger that copies referenced files into a project folder and keeps reference counts for
 * backgrounds, face types, collections, screens, animations and avatar items. Editing calls such
 * as Delete and Move end in MakeOrder, which recomputes every clip's index and begin and end
 * frames. Export hands this list and the ledger by ref to each clip's ToJson, then writes the
 * clips, the ledger and the media info to "frs43.data" through the native bridge, and Import
 * rebuilds the clips from that file. ToString builds the clip summary JSON that is pushed to the
 * native side after changes. Clear resets all state and deletes cached files, except the ones
 * named by the current scene settings.
 */
using System;
using System.Collections.Generic;
using JsonFx.Json;
using System.IO;


public class RecordDataList
{
    #region Property
    /// <summary>
    /// Wraps misSingleClip. Export writes it as "si" with the value "1" or "0", and Import reads it
    /// back from that key.
    /// </summary>
    public bool mIsSingleClip
    {
        get
        {
            return misSingleClip;
        }
        set
        {
            misSingleClip = value;
        }
    }
    //쌓는 전체 정보
    public RecordDataListResource mResource = new RecordDataListResource();
    /// <summary>
    /// Clips in playback order. MakeOrder ties each clip's mIndex and frame range to its position
    /// in this list.
    /// </summary>
    public List<RecordData> mRecordDatas = new List<RecordData>();
    /// <summary>
    /// Set by Export. Import reads its current value to decide whether to move the first clip's
    /// capture file, and ExportMediaInfo reads it to skip the sound merge.
    /// </summary>
    public bool mIsDraft = false;
    /// <summary>
    /// True after Import has loaded a file. It is set to false when no file is found and by
    /// ClearWithoutDeleteFile.
    /// </summary>
    public bool mIsRead = false;
    public bool misSingleClip = false;
    public string current_VideoPath = string.Empty;
    public string current_MusicPath = string.Empty;
    public string current_SoundPath = string.Empty;
    /// <summary>
    /// Set by MakeOrder to the end frame of the last clip, and by Import from "tf". GetTotalFrames
    /// computes its own sum of the clip lengths and does not read this field.
    /// </summary>
    public int totalFrame = 0;
    public int mTotalFrame
    {
        get
        {
            return totalFrame;
        }
        set
        {
            totalFrame = value;
        }
    }
    private static Dictionary<string, int> dg;
    public string mCatchSoundFile = string.Empty;
    public string CatchSoundFile
    {
        get
        {
            return mCatchSoundFile;
        }
        set
        {
            mCatchSoundFile = value;
        }
    }
    public string mCatchVideoFile = string.Empty;
    public string CatchVideoFile
    {
        get
        {
            return mCatchVideoFile;
        }
        set
        {
            mCatchVideoFile = value;
        }
    }
    #endregion
    #region RecordData Controll

    /// <summary>
    /// 새로운 리코딩 데이터를 생성합니다.
    /// </summary>
    /// <param name="nFrame">클립 길이(프레임)</param>
    public RecordData CreateRecordData(int nFrame)
    {
        // The current clip count is passed to the constructor and is also used as mIndex before
        // the clip is appended, so both match the clip's final position. For example, with 3 clips
        // the new clip gets 3 and lands at index 3.
        RecordData data = new RecordData(Count, nFrame, true);
        data.mIndex = mRecordDatas.Count;
        mRecordDatas.Add(data);
        return data;
    }

    /// <summary>
    /// Resets the list, the counters and the playback state but leaves every file on disk; Clear
    /// calls this first and then deletes files.
    /// </summary>
    public void ClearWithoutDeleteFile()
    {
        //각각 데이터 삭제
        for (int i = 0; i < mRecordDatas.Count; i++)
        {
            // Each clip is destroyed while the list and the ledger are still filled, because both
            // are cleared only after this loop.
            mRecordDatas[i].Destory(this, false);
        }
        
        mRecordDatas.Clear();
        mResource.Clear();
        mIsRead = false;
        mIsSingleClip = false;
        mIsDraft = false;
        // Resets the video framework's frame and animation count along with the list, since they
        // describe the same recording.
        FrameworkManager.Instance.mVideoFramework.mFrame = 0;
        FrameworkManager.Instance.mVideoFramework.mAnimationCount = 0;
        current_MusicPath = string.Empty;
        current_SoundPath = string.Empty;
        
        mTotalFrame = 0;
    }

    /// <summary>
    /// Only file names are taken from the scene settings, because they are matched as substrings
    /// against the full paths returned by Directory.GetFiles.
    /// </summary>
    public void Clear()
    {
        ClearWithoutDeleteFile();

        string custombackground = Path.GetFileName(FrameworkManager.Instance.mResourceManager.mStateData.mCustomBackGroundPath);
        string path = Path.GetFileName(FrameworkManager.Instance.mVideoFramework.BackGroundPath);
        string mask = Path.GetFileName(FrameworkManager.Instance.mVideoFramework.mSceneMaskPath);
        string vrlistpath = Path.GetFileName(FrameworkManager.Instance.mVideoFramework.VRScenePath);
        string vrbgpath = Path.GetFileName(FrameworkManager.Instance.mVideoFramework.VRSceneBackgroundPath);
        string vrmask = Path.GetFileName(FrameworkManager.Instance.mVideoFramework.VRSceneMask);
        StateData vrstate = FrameworkManager.Instance.mResourceManager.mVRStateData;
        string vrcustombackground = Path.GetFileName(vrstate.mCustomBackGroundPath);
        string vrstatebgpath = Path.GetFileName(vrstate.mVRBackgroundPath);


        //자동저장폴더 비우기
        if (Directory.Exists(FrameworkManager.Instance.mResourceManager.getAutoSaveFolder()))
        {
            // Every file in the auto-save folder is deleted unless the mask name is non-empty and
            // appears in its path. A mask "m.png" keeps ".../m.png", and an empty mask deletes
            // them all, because the length test is checked first.
            string[] files = Directory.GetFiles(FrameworkManager.Instance.mResourceManager.getAutoSaveFolder());
            for (int i = 0; i < files.Length; i++)
            {
                if (mask.Length == 0 || !files[i].Contains(mask))
                {
                    File.Delete(files[i]);
                }
            }
        }

        if (Directory.Exists(FrameworkManager.CUSTOM_SCENE))
        {
            //샘플리스트 제외하고 다 삭제
            string [] cachefiles = Directory.GetFiles(FrameworkManager.CUSTOM_SCENE);
            // A cached file survives if its path contains any of these names: the default
            // pictures, or the current background, mask and VR file names from both state data
            // sets.
            string[] keptNames = { ErrorHandle.mMainDefaultPic, ErrorHandle.mAnimationPic, ErrorHandle.mStorePic, ErrorHandle.mVrDefaultPic,
                custombackground, path, mask, vrlistpath, vrbgpath, vrmask, vrcustombackground, vrstatebgpath };
            Log.E("mPicFile = " + ErrorHandle.mMainDefaultPic);
            Log.E("mPicFile = " + ErrorHandle.mAnimationPic);
            Log.E("mPicFile = " + FrameworkManager.Instance.mVideoFramework.BackGroundPath);
            for (int i = 0; i < cachefiles.Length; i++)
            {
                // Contains with an empty string is true for every file, so empty names are
                // skipped and keep nothing.
                if (Array.Exists(keptNames, name => name.Length > 0 && cachefiles[i].Contains(name)))
                {
                    continue;
                }
                Log.E("delete file = " + cachefiles[i]);
                File.Delete(cachefiles[i]);
            }
        }
        Log.E("clip clear");
    }

    public RecordData GetByIndex(int index)
    {
        // No bounds check here; List throws ArgumentOutOfRangeException for an index outside 0 to
        // Count-1.
        return mRecordDatas[index];
    }

    public RecordData GetById(string id)
    {
        // Linear search that returns the first clip with an equal id, or null when none matches.
        for (int i = 0; i < mRecordDatas.Count; i++)
        {
            if (mRecordDatas[i].mRecordDataId.Equals(id))
            {
                return mRecordDatas[i];
            }
        }
        return null;
    }

    //데이터 제거.
    public void Delete(string id)
    {
        // MakeOrder and the native refresh run even when no clip has this id. A removed clip is no
        // longer in the list, so MakeOrder does not renumber it before its end frame is read
        // below.
        RecordData data = GetById(id);
        if (data != null)
        {
            mRecordDatas.Remove(data);
            
        }
        MakeOrder();
        if (data != null)
        {
            FrameworkManager.Instance.mVideoFramework.mFrame = data.mEndframe;
        }
        // The native side gets the updated summary from ToString, and the subtitle is cleared once
        // the last clip is gone.
        XcodeToUnity.OnGetVideoClipInfo(ToString());
        if (mRecordDatas.Count == 0)
        {
            XcodeToUnity.OnSetSubTitle(string.Empty);
        }
    }
    /// <summary>
    /// 순서 번호 재기입
    /// </summary>
    public void MakeOrder()
    {
        // Each clip begins where the previous one ends. Lengths 30, 45 and 15 give the ranges
        // 0-30, 30-75 and 75-90, indexes 0 to 2 and a total of 90. An empty list gives 0. The
        // running sum is then overwritten by the final frame, which has the same value.
        int frame = 0;
        mTotalFrame = 0;
        for (int i = 0; i < mRecordDatas.Count; i++)
        {
            mRecordDatas[i].BeginFrame = frame;
            mRecordDatas[i].mEndFrame = frame + mRecordDatas[i].mLength;
            mRecordDatas[i].mIndex = i;
            frame = mRecordDatas[i].mEndFrame;
            mTotalFrame += mRecordDatas[i].mLength;
        }
        mTotalFrame = frame;
    }


    //위치교체.
    public void Move(string id, int index)
    {
        // The target index is a position in the list after the removal. For example, [A,B,C] with
        // Move(A,2) gives [B,C,A], and the frames are then rebuilt by MakeOrder.
        Log.E("size = " + mRecordDatas.Count);
        RecordData data = GetById(id);
        mRecordDatas.Remove(data);
        mRecordDatas.Insert(index, data);
        MakeOrder();
    }

    public void Swap(int sIndex, int eIndex)
    {
        // Exchanges only the BeginFrame values of the two clips; their order in the list and their
        // end frames stay as they are.
        RecordData src = mRecordDatas[sIndex];
        RecordData target = mRecordDatas[eIndex];

        int temp = src.BeginFrame;
        src.BeginFrame = target.BeginFrame;
        target.BeginFrame = temp;

    }

    public int Count
    {
        get
        {
            return mRecordDatas.Count;
        }
    }
    public int GetTotalFrames()
    {
        // Sums the clip lengths directly, so the result does not depend on mTotalFrame being
        // current. An empty list gives 0.
        if (mRecordDatas.Count > 0)
        {
            int total = 0;
            for (int i = 0; i < mRecordDatas.Count; i++)
            {
                total += mRecordDatas[i].mLength;
            }
            return total;
        }
        return 0;
    }

    public float getTotalTime()
    {
        int totalFrame = GetTotalFrames();
        // Divides the summed frames by 30, so 90 frames give 3.0.
        return totalFrame / 30f;
    }


    public delegate void OnCheckFileReady(string sourcefile, string targetfile);
    #endregion

    #region Json IO

    /// <summary>
    /// 현재 상태를 Json 형태로 변환합니다.
    /// </summary>
    public override string ToString()
    {
        // Counts and frames are written as strings. "scene_angle" is a number and is non-zero only
        // in the VR_CYLINDER model.
        Dictionary<string, object> data = new Dictionary<string, object>();
        int vbgcount = 0;
        data.Add("TotalClipSize", string.Empty + mRecordDatas.Count);
        data.Add("TotalFrame", string.Empty + GetTotalFrames());
        data.Add("scene_angle", FrameworkManager.Instance.mVideoFramework.mModel == VR_BGMODEL.VR_CYLINDER? FrameworkManager.Instance.mVideoFramework.vrSceneAngle : 0f);
        List<Dictionary<string, object>> clipInfos = new List<Dictionary<string, object>>();
        if (mRecordDatas.Count > 0)
        {
            for (int i = 0; i < mRecordDatas.Count; i++)
            {
                Dictionary<string, object> clipinfo = new Dictionary<string, object>();
                clipinfo.Add("index", i.ToString());
                // The empty string is written back into the clip itself, so later readers of the
                // capture path and the caption also see non-null values.
                if (mRecordDatas[i].mCaptureFilePath == null)
                {
                    mRecordDatas[i].mCaptureFilePath = string.Empty;
                }
                clipinfo.Add("capture_filepath", mRecordDatas[i].mCaptureFilePath);
                clipinfo.Add("length", mRecordDatas[i].mLength.ToString());
                clipinfo.Add("id", mRecordDatas[i].mRecordDataId);
                clipinfo.Add("begin", mRecordDatas[i].mBeginFrame.ToString());
                clipinfo.Add("end", mRecordDatas[i].mEndFrame.ToString());
                if (mRecordDatas[i].mCatpion == null)
                {
                    mRecordDatas[i].mCatpion = string.Empty;
                }
                clipinfo.Add("caption", mRecordDatas[i].mCatpion);
                clipInfos.Add(clipinfo);
                // Counts the clips flagged mIsVbg; if none is flagged, the scene manager's current
                // isVbg decides between 1 and 0.
                if (mRecordDatas[i].mIsVbg)
                {
                    vbgcount++;
                }
                
            }
        }
        //vbg가 단 한개도 없다면? 얻어와야한다.
        if (vbgcount == 0)
        {
            vbgcount = FrameworkManager.Instance.mSceneManager.isVbg? 1 : 0;
        }
        data.Add("vbgcount", vbgcount);

        data.Add("array", clipInfos);
        return JsonWriter.Serialize(data);
    }


    public RecordDataList clone()
    {
        // The clips are re-added through addAndInit, so the copy's own ledger counts their
        // backgrounds. After the loop, the copy's ledger is replaced by this list's ledger object,
        // so both lists share one ledger and the same RecordData objects.
        RecordDataList copy = new RecordDataList();
        //복제
        for (int i = 0; i < mRecordDatas.Count; i++)
        {
            copy.addAndInit(mRecordDatas[i]);
        }
        //자원 경오
        copy.mResource = mResource;
        copy.current_MusicPath = current_MusicPath;
        copy.current_SoundPath = current_SoundPath;
        copy.current_VideoPath = current_VideoPath;        
        return copy;
        
    }
    public void addAndInit(RecordData data)
    {
        // Appends without setting mIndex or frames. Each "bg" or "dft" property adds one count for
        // its scene path, and other keys are ignored. A property with one of these keys that is
        // not of the matching type throws InvalidCastException.
        mRecordDatas.Add(data);
        for (int i = 0; i < data.mPropertys.Count; i++)
        {
            switch (data.mPropertys[i].mKey)
            {
                case "bg":
                    FrameDataProperty.SceneDataProperty sceneinfo = (FrameDataProperty.SceneDataProperty)data.mPropertys[i];
                    mResource.IncCustomBackGround(sceneinfo.mScenePath);
                    break;
                case "dft":
                    FrameDataProperty.DefaultProperty defaultinfo = (FrameDataProperty.DefaultProperty)data.mPropertys[i];
                    mResource.IncCustomBackGround(defaultinfo.mScenePath);
                    break;
            }
        }
    }
    public void add(RecordData data)
    {
        // Appends without any ledger counting, unlike addAndInit.
        mRecordDatas.Add(data);
    }
    public List<string> getIds()
    {
        List<string> ids = new List<string>();
        for (int i = 0; i < mRecordDatas.Count; i++)
        {
            ids.Add(mRecordDatas[i].mRecordDataId);
        }
        return ids;
    }

    public void SetResourceFolder(string path)
    {
        // The folder is normalized first and Import then loads from it. Import appends to the
        // existing clips without clearing them.
        mResource.SetReourceFolder(path);
        Import();
    }

    public void Export(bool isDraft, string path)
    {
        // CreateDirectory does nothing if the folder already exists.
        Directory.CreateDirectory(path);

        IDictionary<string, object> rootjson = new Dictionary<string, object>();
        mIsDraft = isDraft;
        // Another folder gets its own copy of every resource file: the clips fill the slots again.
        if (!mResource.mResourceFolder.Equals(path.Replace("\\", "/").Replace("//", "/")))
        {
            mResource.mResourceImage.Clear();
            mResource.mSourceFile.Clear();
        }
        // mLastFolder keeps the previous folder before the ledger switches to the new path.
        mResource.mLastFolder = mResource.mResourceFolder;
        mResource.SetReourceFolder(path);
        
        // Keys: "tf" total frames, "anic" animation count, "si" single-clip flag, "rs" clip list,
        // "da" ledger. Import reads the same keys.
        rootjson.Add("tf", mTotalFrame);
        rootjson.Add("anic", FrameworkManager.Instance.mVideoFramework.mAnimationCount);
        rootjson.Add("si", mIsSingleClip ? "1" : "0");
        List<IDictionary<string, object>> recordjson = new List<IDictionary<string, object>>();        
        RecordDataList dataList = this;
        // Each clip gets this list and the ledger by ref and can register files in the ledger
        // while it serializes.
        for (int i = 0; i < mRecordDatas.Count; i++)
        {            
            recordjson.Add(mRecordDatas[i].ToJson(ref dataList, ref mResource));
        }        
        rootjson.Add("rs", recordjson);
        // The ledger is serialized after all clips, so its "ris" list includes the slots the clips
        // registered. This call also runs ExportMediaInfo.
        rootjson.Add("da", mResource.ToJson());
        string json = JsonWriter.Serialize(rootjson);
        
        XcodeToUnity.OnWriteTextFile(mResource.mResourceFolder + "/frs43.data", json);
    }

    public void ExportMovie()
    {
        // Resets the counters and slots, then lets every clip register its resources again with
        // copying turned off. The clip JSON list is thrown away, and only the ExportInfo summary
        // is sent to the native side.
        mResource.Clear();
        List<IDictionary<string, object>> recordjson = new List<IDictionary<string, object>>();
        RecordDataList dataList = this;
        mResource.isNeedCopy = false;
        for (int i = 0; i < mRecordDatas.Count; i++)
        {
            recordjson.Add(mRecordDatas[i].ToJson(ref dataList, ref mResource));
        }
        // Restored only after the loop; if a clip's ToJson throws, isNeedCopy stays false.
        mResource.isNeedCopy = true;
        XcodeToUnity.OnMovieClipInfo(mResource.ExportInfo());
    }

    /// <summary>
    /// 파일에서 불러옵니다.
    /// </summary>
    public void Import()
    {
        //파일에서 불러옵니다.
        Log.E("Import " + mResource.mResourceFolder + "/frs.data");
        // Uses the same file name as Export. One pass replaces "//" with "/".
        string filepath = (mResource.mResourceFolder + "/frs43.data").Replace("//", "/");
        if (File.Exists(filepath))
        {
            string json = XcodeToUnity.OnLoadTextFile(filepath);
            Log.E("json = " + json);
            IDictionary<string, object> rootjson = (JsonReader.Deserialize(json) as IDictionary<string, object>);
            // The loaded total becomes both the video framework's current frame and its end frame.
            mTotalFrame = int.Parse(rootjson["tf"].ToString());
            FrameworkManager.Instance.mVideoFramework.mFrame = mTotalFrame;
            FrameworkManager.Instance.mVideoFramework.mEndFrame = mTotalFrame;
            FrameworkManager.Instance.mVideoFramework.mAnimationCount = int.Parse(rootjson["anic"].ToString());
            mIsSingleClip = rootjson["si"].ToString().Equals("1");
            //data management
            IDictionary<string, object> manage = (rootjson["da"] as IDictionary<string, object>);
            // The ledger is loaded before the clips are built, so its slot lists are already
            // filled when each RecordData constructor receives this list.
            mResource.Load(manage);
            //recorddata
            object[] records = (object[])rootjson["rs"];
            Log.E("rs count = " + records.Length);
            for (int i = 0; i < records.Length; i++)
            {
                Log.E("rs load index = " + i + ":" + records[i].GetType());
                IDictionary<string, object> recordjson = (records[i] as IDictionary<string, object>);
                // Clip indexes follow their order in "rs".
                RecordData data = new RecordData(recordjson, this);
                data.mIndex = i;
                mRecordDatas.Add(data);
            }
            mIsRead = true;
            if (mIsDraft && mRecordDatas[0].mCaptureFilePath != null && mRecordDatas[0].mCaptureFilePath.Length > 0)
            {
                Log.E("filename = " + mRecordDatas[0].mCaptureFilePath);
                // The text from the last "/" onward is kept, so "/a/b/c.mp4" gives "/c.mp4", which
                // is appended to the auto-save folder. A path without "/" makes LastIndexOf return
                // -1 and Remove throw.
                string renamestr = mRecordDatas[0].mCaptureFilePath.Remove(0, mRecordDatas[0].mCaptureFilePath.LastIndexOf("/"));

                string autoSaveFile = FrameworkManager.Instance.mResourceManager.getAutoSaveFolder();
                autoSaveFile += renamestr;

                // File.Move throws if the target already exists. The clip's path is updated only
                // after the move succeeds.
                File.Move(mRecordDatas[0].mCaptureFilePath, autoSaveFile);
                Log.E("mov = " + mRecordDatas[0].mCaptureFilePath + " -> " + autoSaveFile);
                mRecordDatas[0].mCaptureFilePath = autoSaveFile;
            }
           
            // The native side gets the clip summary only while the video framework's state is
            // "load".
            if (FrameworkManager.Instance.mVideoFramework.mState.Equals("load"))
            {
                XcodeToUnity.OnGetVideoClipInfo(this.ToString());
            }            
        }
        else
        {
            // When no file exists, nothing else changes, including the clips already in the list.
            mIsRead = false;
        }
    }


    public string getVbgInfo()
    {

        // Describes each clip whose first property is a VBG default property. ExportMediaInfo
        // passes this JSON to the sound merge.
        List<Dictionary<string, string>> vbg = new List<Dictionary<string, string>>();

        for (int i = 0; i < mRecordDatas.Count; i++)
        {
            RecordData data = mRecordDatas[i];
            //VBG동영상 요소가 있다면 정보 기입/
            if (data.mPropertys.Count > 0)
            {
                // The first property of every clip that has properties must be a DefaultProperty;
                // any other type throws InvalidCastException.
                FrameDataProperty.DefaultProperty def = (FrameDataProperty.DefaultProperty)data.mPropertys[0];
                if (def.isVBG)
                {
                    Dictionary<string, string> vbgmodel = new Dictionary<string, string>();
                    vbgmodel.Add("file", def.mVBGPath);
                    vbgmodel.Add("vbg_range_beginframe", string.Empty + def.mVBGStartTime);
                    vbgmodel.Add("vbg_range_endframe", string.Empty + def.mVBGEndTime);
                    vbgmodel.Add("clip_start_frame", string.Empty + data.BeginFrame);
                    vbgmodel.Add("vbg_start_frame", string.Empty + def.mVBGFrame);
                    // The VBG range ends at the clip's end unless a later "bg" property exists.
                    // For example, a clip from 30 to 90 with a "bg" property at frame 60 gets
                    // clip_end_frame 60.
                    int vbgendframe = data.mEndframe;
                    for (int j = 1; j < data.mPropertys.Count; j++)
                    {
                        //다음 프로퍼티가 나오면. 바로 그때 끊어주어야한다.
                        if (data.mPropertys[j].mKey.Equals("bg"))
                        {
                            vbgendframe = data.mPropertys[j].mFrame;
                            Log.E("clip_range = " + data.BeginFrame + "," + data.mPropertys[j].mFrame);
                            break;
                        }
                    }
                    vbgmodel.Add("clip_end_frame", string.Empty + vbgendframe);
                    vbg.Add(vbgmodel);
                }                
            }
        }
        return JsonWriter.Serialize(vbg);
    }

    public void updateLastClip()
    {
        // An empty list leaves the scene unchanged; otherwise the scene changes to the last clip's
        // mLastBackGround.
        if (mRecordDatas.Count > 0)
        {
            RecordData last = mRecordDatas[mRecordDatas.Count - 1];
            FrameworkManager.Instance.mSceneManager.ChangeScene(last.mLastBackGround);
        }
    }

    public bool checkReady()
    {
        // Stops at the first clip that is not ready. An empty list counts as ready.
        for (int i = 0; i < mRecordDatas.Count; i++)
        {
            if (!mRecordDatas[i].checkReady())
            {
                return false;
            }
        }
        return true;
    }

    public bool checkVideoReady()
    {
        bool ready = true;
        for (int i = 0; i < mRecordDatas.Count; i++)
        {
            // The &= operator does not short-circuit, so checkVideoReady runs on every clip even
            // after one has returned false.
            ready &= mRecordDatas[i].checkVideoReady();
        }
        return ready;
    }

    public class ResourceImage
    {
        public string mResourceFilename;
        public int mId;
        public ResourceImage(int id, string filename)
        {
            mId = id;
            mResourceFilename = filename;
        }
    }
    /// <summary>
    /// Slot i pairs mSourceFile[i], the original path, with mResourceImage[i], the file name inside
    /// mResourceFolder. The number i is the resource id that GetResourceFileName returns and
    /// GetFileNameById resolves. The dictionaries count how many uses each key has.
    /// </summary>
    public class RecordDataListResource
    {
        public List<string> mResourceImage = new List<string>();
        public List<string> mSourceFile = new List<string>();
        public string music;
        public string music_path;
        public string sound;
        public string musId;
        public bool mute;
        public string music_title;

        /// <summary>
        /// Each Inc method adds one use to a key. The Dec methods remove the key when its count
        /// reaches 1, so a key present in a dictionary always has at least one use.
        /// </summary>
        public Dictionary<string, int> mAvatarItems = new Dictionary<string, int>();
        public Dictionary<int, int> mAnimations = new Dictionary<int, int>();
        public Dictionary<int, int> mScreen = new Dictionary<int, int>();
        public Dictionary<int, int> mFaceType = new Dictionary<int, int>();
        public Dictionary<string, int> mCollections = new Dictionary<string, int>();
        public string mresourcefolder = string.Empty;
        // The folder of the last save or load, where the face names kept without a folder are.
        public string mLastFolder = string.Empty;
        public Dictionary<string, int> mCustomBackground = new Dictionary<string, int>();

        /// <summary>
        /// 복제시 기존이미 복제되어 있다면? 네이티브 함수를 호출하지 않는다. 
        /// </summary>
        public bool isNeedCopy = true;
        /// <summary>
        /// Backed by mresourcefolder. SetReourceFolder stores a normalized path here.
        /// </summary>
        public string mResourceFolder
        {
            get
            {
                return mresourcefolder;
            }
            set
            {
                mresourcefolder = value;
            }
        }
        public RecordDataListResource()
        {

        }

        public void AddAnimationId(int animationId)
        {
            // Id 0 is never counted.
            if (animationId == 0)
            {
                return;
            }
            if (mAnimations.ContainsKey(animationId))
            {
                mAnimations[animationId]++;
            }
            else
            {
                mAnimations[animationId] = 1;
            }
        }
        /// <summary>
        /// Same counting as AddAnimationId, but any id is counted, including an empty string.
        /// </summary>
        public void AddAvatarItemString(string avatarItemId)
        {
            Log.E("avatar itemid = " + avatarItemId);
            if (mAvatarItems.ContainsKey(avatarItemId))
            {
                mAvatarItems[avatarItemId]++;
            }
            else
            {
                mAvatarItems[avatarItemId] = 1;
            }
        }

        /// <summary>
        /// The name is built from the current ticks, a dash, the current slot count and the
        /// original extension, for example "&lt;ticks&gt;-2.png" for "photo.png" with two slots.
        /// The count keeps two names in the same tick distinct once a slot has been added between
        /// them.
        /// </summary>
        public string getTempResourceFileNameByFileName(string resourceName)
        {
            //날짜로 통일
            string ext = Path.GetExtension(resourceName);
            string filename = System.DateTime.Now.Ticks + "-" + mResourceImage.Count + ext;
            return filename;
        }
        /// <summary>
        /// Returns a slot index. It first looks for an equal source path, then for a stored slot
        /// name contained in the file name (for example "/proj/637-0.png" reuses slot 0 for
        /// "637-0.png"), and only then adds a new slot.
        /// </summary>
        public int GetResourceFileName(string resourceName)
        {            
            // Normalized the same way as the stored paths, so that the comparison below can match
            // them.
            resourceName = resourceName.Replace("//", "/");
            string basefilename = Path.GetFileName(resourceName);
            //파일경로를 통한치환
            for (int i = 0; i < mSourceFile.Count; i++)
            {
                if (mSourceFile[i].Equals(resourceName))
                {
                    return i;
                }
            }

            //이미 있는지 체크한다음
            for (int i = 0; i < mResourceImage.Count; i++)
            {
                if (basefilename.Contains(mResourceImage[i]))
                {
                    return i;
                }
            }
            //정보 기입
            int slotIndex = mResourceImage.Count;
            string filename = getTempResourceFileNameByFileName(resourceName);

            mResourceImage.Add(filename);
            mSourceFile.Add(resourceName);
            filename = (mResourceFolder + "/" + filename).Replace("//", "/").Replace("//", "/");
            // With isNeedCopy false, the slot is registered without a native copy.
            if (isNeedCopy)
            {
                XcodeToUnity.encodeToFile(resourceName, 512);
                XcodeToUnity.OnCopy(resourceName, filename);
                XcodeToUnity.encodeToFile(resourceName, 512);
                XcodeToUnity.encodeToFile(filename, 512);

            }
            // A missing target is only logged; the slot index is returned anyway. The check also
            // runs when the copy was skipped.
            if (!File.Exists(filename))
            {
                Log.E("copy error:" + resourceName + ":" + filename);
            }
            return slotIndex;
        }


        public string GetFileNameById(int resourceId)
        {
            // An id past the end gives an empty string. A negative id passes this test and throws
            // on the index.
            if (mResourceImage.Count > resourceId)
            {
                return (mResourceFolder + "/" + mResourceImage[resourceId]).Replace("//", "/");
            }
            return string.Empty;
        }

        public override string ToString()
        {
            // Not side-effect free: ToJson runs ExportMediaInfo, with its native merge or copy,
            // and sends ExportInfo to the native side.
            return JsonWriter.Serialize(ToJson());
        }
        public void Load(IDictionary<string, object> data)
        {
            object[] ris = (object[])data["ris"];
            for (int i = 0; i < ris.Length; i++)
            {
                // The source path is the folder string directly followed by the stored name, and
                // the name itself becomes the slot.
                mSourceFile.Add(mResourceFolder + ris[i].ToString());
                mResourceImage.Add(ris[i].ToString());
            }
            //음악정보
            if (data.ContainsKey("me"))
            {
                music = data["ms"].ToString();
                sound = data["sn"].ToString();
                musId = data["mid"].ToString();
                mute = data["me"].ToString().Equals("1");
                music_title = data["mt"].ToString();
            }
        }

        public void Clear()
        {
            // The slot lists and all counters are cleared. The folder, the music fields,
            // mLastFolder and isNeedCopy are kept. Unused assets are unloaded on every call.
            mSourceFile.Clear();
            mFaceType.Clear();
            mCollections.Clear();
            mAvatarItems.Clear();
            mAnimations.Clear();
            mResourceImage.Clear();
            mCustomBackground.Clear();
            mScreen.Clear();            
            FrameworkManager.Instance.UnloadUnusedAssets();
        }
        //folder 셋팅
        public void SetReourceFolder(string path)
        {
            // Backslashes become slashes, then one pass replaces "//" with "/", so "C:\\p\\q"
            // becomes "C:/p/q".
            mResourceFolder = path.Replace("\\", "/").Replace("//", "/");
        }

        //음악정보를 추가함.
        public void ExportMediaInfo(ref IDictionary<string, object> json)
        {
            Log.E("ExportMediaInfo !!!");
            // The total frames and the draft flag come from the list held by the video framework,
            // not from a reference to an owning list. An empty reply adds no keys to json.
            string info = XcodeToUnity.OnExportMedia(FrameworkManager.Instance.mVideoFramework.mRecordDataList.mTotalFrame, FrameworkManager.Instance.mVideoFramework.mRecordDataList.mIsDraft, mResourceFolder);

            Log.E("jsonstring = " + info);
            if (info.Length > 0)
            {
                IDictionary<string, object> jsonparsing = (JsonReader.Deserialize(info) as IDictionary<string, object>);
                musId = jsonparsing["mid"].ToString();
                mute = jsonparsing["me"].ToString().Equals("1");
                music_title = jsonparsing["mt"].ToString();
                sound = jsonparsing["sn"].ToString();
                if (jsonparsing.ContainsKey("mpath"))
                {
                    music_path = jsonparsing["mpath"].ToString();
                }
                // The new file name contains only ticks. The json gets the bare name, not the
                // path, because Load later rebuilds paths from the folder.
                string filename = System.DateTime.Now.Ticks + ".aac";
                string targetfilename = (mResourceFolder + "/" + filename).Replace("//", "/");
                // Without a music id, the music and sound are merged with the VBG timing into the
                // new .aac file, unless this is a draft, which writes empty names. With a music
                // id, "ms" stays empty and only the sound is copied.
                if (musId.Length == 0)
                {
                    music = jsonparsing["ms"].ToString();
                    string vbginfo = FrameworkManager.Instance.mVideoFramework.mRecordDataList.getVbgInfo();
                    
                    if (!FrameworkManager.Instance.mVideoFramework.mRecordDataList.mIsDraft)
                    {
                        XcodeToUnity.SoundMerge(music, sound, vbginfo, targetfilename);
                        XcodeToUnity.encodeToFile(targetfilename, 512);
                        json.Add("ms", filename);                    
                        json.Add("sn", string.Empty);
                    }
                    else
                    {
                        json.Add("ms", string.Empty);
                        json.Add("sn", string.Empty);
                    }
                }
                else
                {
                    json.Add("ms", string.Empty);
                    if (sound.Length > 0)
                    {
                        XcodeToUnity.OnCopy(sound, targetfilename);
                        XcodeToUnity.encodeToFile(targetfilename, 512);
                        json.Add("sn", filename);
                    }
                    else
                    {
                        json.Add("sn", string.Empty);
                    }
                }
                
                // These keys are written in every branch once the native reply is non-empty,
                // matching what Load reads.
                json.Add("mid", musId);

                json.Add("me", mute ? "1" : "0");
                json.Add("mt", music_title);
            }
            Log.E("ExportMediaInfo !!! end");
        }

        public string ExportInfo()
        {
            IDictionary<string, object> rootjson = new Dictionary<string, object>();

            // "bgs" is the number of distinct custom backgrounds, not the total of their uses. The
            // arrays hold only the keys of the counters.
            rootjson.Add("bgs", mCustomBackground.Values.Count);
            rootjson.Add("ftp", new List<int>(mFaceType.Keys).ToArray());
            rootjson.Add("colid", new List<string>(mCollections.Keys).ToArray());
            rootjson.Add("scs", new List<int>(mScreen.Keys).ToArray());
            rootjson.Add("single", FrameworkManager.Instance.mVideoFramework.mRecordDataList.mIsSingleClip ? "1" : "0");
            return JsonWriter.Serialize(rootjson);
        }

        public IDictionary<string, object> ToJson()
        {
            IDictionary<string, object> rootjson = new Dictionary<string, object>();

            // "ris" holds the slot names in id order, so Load rebuilds the same ids.
            rootjson.Add("ris", mResourceImage);
            rootjson.Add("bgs", mCustomBackground.Values.Count);
            rootjson.Add("ftp", new List<int>(mFaceType.Keys).ToArray());
            rootjson.Add("colid", new List<string>(mCollections.Keys).ToArray());
            rootjson.Add("scs", new List<int>(mScreen.Keys).ToArray());
            // Runs the media export on every call, which may merge or copy audio into the folder.
            ExportMediaInfo(ref rootjson);
            XcodeToUnity.OnMovieClipInfo(ExportInfo());
            return rootjson;
        }

        public void IncCustomBackGround(string background)
        {
            // A null or empty name is ignored. The native side is told the count and names only
            // when a new distinct background appears. Adding "a" twice gives a count of 2 but
            // notifies once.
            if (background != null && background.Length > 0)
            {
                if (mCustomBackground.ContainsKey(background))
                {
                    mCustomBackground[background]++;
                }
                else
                {
                    mCustomBackground.Add(background, 1);
                    List<string> backgroundNames = new List<string>(mCustomBackground.Keys);

                    XcodeToUnity.OnCustomerBgSize(mCustomBackground.Values.Count, JsonWriter.Serialize(backgroundNames));
                }
            }
        }
        public void DecCustomBackGround(string background)
        {
            // An unknown name is ignored. A null name makes ContainsKey throw
            // ArgumentNullException. The native side is notified only when a background's last use
            // is removed.
            if (mCustomBackground.ContainsKey(background))
            {
                if (mCustomBackground[background] == 1)
                {
                    mCustomBackground.Remove(background);
                    List<string> backgroundNames = new List<string>(mCustomBackground.Keys);
                    XcodeToUnity.OnCustomerBgSize(mCustomBackground.Values.Count, JsonWriter.Serialize(backgroundNames));
                }
                else
                {
                    mCustomBackground[background]--;
                }
            }
        }

        public void IncFaceType(int facetype, string facedata)
        {
            if (mFaceType.ContainsKey(facetype))
            {
                mFaceType[facetype]++;
            }
            else
            {
                mFaceType.Add(facetype, 1);
            }
            // A FramyStar face also counts its face data as a collection entry.
            if (facetype == (int)Character.FaceType.FramyStar)
            {
                if (mCollections.ContainsKey(facedata))
                {
                    mCollections[facedata]++;
                }
                else
                {
                    mCollections.Add(facedata, 1);
                }
            }
        }
        public void DecFaceType(int facetype, string facedata)
        {
            // The collection count for facedata is decreased whatever the face type is, while
            // IncFaceType adds one only for FramyStar.
            if (mFaceType.ContainsKey(facetype))
            {
                if (mFaceType[facetype] == 1)
                {
                    mFaceType.Remove(facetype);
                }
                else
                {
                    mFaceType[facetype]--;
                }
            }
            if (mCollections.ContainsKey(facedata))
            {
                if (mCollections[facedata] == 1)
                {
                    mCollections.Remove(facedata);
                }
                else
                {
                    mCollections[facedata]--;
                }
            }
        }


        public void IncScreen(int screenId)
        {
            if (mScreen.ContainsKey(screenId))
            {
                mScreen[screenId]++;
            }
            else
            {
                mScreen.Add(screenId, 1);
            }
        }

        public void DecScreen(int screenId)
        {
            // There is no ContainsKey check, so an id that is not counted throws
            // KeyNotFoundException.
            if (mScreen[screenId] == 1)
            {
                mScreen.Remove(screenId);
            }
            else
            {
                mScreen[screenId]--;
            }
        }
    }
    #endregion
}
