/*
 * Holds the saved scene state for the editor: background paths, environment and filter animation
 * picks, pause frames, the video-background frame range, text position, and sticker and text JSON.
 * It writes all of it as one JSON object to a file under the document path. Save builds a
 * dictionary from the fields, serializes it with JsonFx, and writes only when the text differs
 * from the last text it wrote. Load() reads the file and passes it to Load(string), which copies
 * keys back into fields, moves stored background paths under FrameworkManager.CUSTOM_SCENE, and
 * upgrades version 1 data to version 2 by saving. The isSave flag gates Save,
 * UpdateCharacterLastState and the characterData setter.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using JsonFx.Json;
public class StateData
{
	/// <summary>
	/// Picks the file name by mode, so a VR instance and a non-VR instance read and write separate
	/// files. vrMode must be assigned before resetScene runs, because resetScene picks the default
	/// picture from it.
	/// </summary>
	public StateData (bool vrmode)
	{
		vrMode = vrmode;
		if (vrmode) {
            StateDataFileName = "//vrstateInfo.asset";
        } else {
            StateDataFileName = "//stateInfo43.asset";
        }
        resetScene();
	}

    /// <summary>
    /// Key names shared by Save and Load for the environment and filter entries. Changing one
    /// changes the stored JSON key, and files written with the old key would no longer match in
    /// Load.
    /// </summary>
    public static string FILTER_ID = "filterid";
    public static string FILTER_PKGID = "filterpkgid";
    public static string FILTER_DIR = "filterdir";
    public static string ENV_ID = "evnid";
    public static string ENV_PKGID = "envpkgid";
    public static string ENV_DIR = "envdir";
    public string customBackGroundPath = string.Empty;
    public string mCustomBackGroundPath {
        get {
            return this.customBackGroundPath;
        }
        set {
            this.customBackGroundPath = value;
        }
    }

    public bool vrMode = false;
    /// <summary>
    /// Load() sets this to true when no state file exists yet. It is stored as "1" or "0" under
    /// "isFirstTimeInit", and Load reads that key without checking that it is present.
    /// </summary>
    public bool isfirsttime = false;
    public bool isFirstTimeInit
    {
        get
        {
            return isfirsttime;
        }
        set
        {
            isfirsttime = value;
        }
    }

    public bool isInit = false;

    public string menvAnimationId = string.Empty;
    public string mEnvAnimationId {
        get {
            return this.menvAnimationId;
        }
        set {
            this.menvAnimationId = value;
        }
    }
    public string mEnvAnimationPkgId = string.Empty;
    /// <summary>
    /// Direction vectors are stored as text by Utility.Vector3ToString. When an id entry is loaded
    /// without its direction entry, Load sets the direction to Vector3.one rather than keeping
    /// zero.
    /// </summary>
    public Vector3 mEnvAnimationDir = Vector3.zero;

    public bool mEnvVisible = false;

    public string mFilterAnimationId = string.Empty;
    public string mFilterAnimationPkgId = string.Empty;
    public Vector3 mFilterAnimationDir = Vector3.zero;

    public bool mFilterVisible = false;

    /// <summary>
    /// Save always writes both frames, but Load restores them only when the stored "isPause" is
    /// "1"; otherwise they keep their current values.
    /// </summary>
    public float envFrame = 0;
    public float filterFrame = 0;
    public bool ispause = false;
    public bool isPause
    {
        get
        {
            return this.ispause;
        }
        set {
            this.ispause = value;
        }
    }

    public int vbgFrame = 0;
    public bool isVBG = false;
    public int mvbgbeginframe = 0;
    public int mVBGBeginFrame {
        get {
            return this.mvbgbeginframe;
        }
        set {
            this.mvbgbeginframe = value;
        }
    }

    /// <summary>
    /// Defaults to -1, the same value State.SetBackGround writes into the scene manager's end-frame
    /// fields when a background is replaced.
    /// </summary>
    public int mvbgendframe = -1;
    public int mVBGEndFrame {
        get {
            return this.mvbgendframe;
        }
        set {
            this.mvbgendframe = value;
        }
    }
    /// <summary>
    /// If a loaded file has no "vbgrecordframe" entry, this falls back to mVBGBeginFrame as it
    /// stands after the "vbgFrame" block.
    /// </summary>
    public int mVBGRecordFrame = 0;
    public bool isvbgpause = false;
    public bool isVBGPause {
        get {
            return this.isvbgpause;
        }
        set {
            this.isvbgpause = value;
        }
    }
    /// <summary>
    /// VR background size. Unlike most entries, Save stores these as numbers rather than strings;
    /// Load parses them back with int.Parse.
    /// </summary>
    public int mVRBGWidth = 2048;
    public int mVRBGHeight = 1024;

    public Vector3 mTextPos = ErrorHandle.mDefaultTextPos;
    public string mDefaultFocusStickId = "2";
    public bool isBoot = true;
    public bool isSave = true;
    /// <summary>
    /// Starts with "//" and is appended directly to GetPathOfDocument() in Save, Load and
    /// deleteAsset.
    /// </summary>
    public string StateDataFileName;
    public IDictionary<string, object> mTextJson;

    

    public string mVRBackgroundPath = string.Empty;
    public IDictionary<string, object> mCharacterData;
    public IDictionary<string, object> characterData
    {
        get
        {
            return this.mCharacterData;
        }
        set
        {
            // Writes are dropped while saving is disabled. This affects Load's "stickdatas"
            // assignment and UpdateCharacterData alike, so the old sticker data stays in place.
            if (this.isSave)
            {
                this.mCharacterData = value;
            }
        }
    }
    public VR_BGMODEL mModel;
    public float mvrSceneRotation;

    /// <summary>
    /// A fresh file is written at version 1. Load(string) turns version 1 into 2 by forcing focus
    /// id "1" and saving.
    /// </summary>
    public int mVersion = 1;

    public string mBackGroundMask = string.Empty;

    /// <summary>
    /// Last JSON text that Save wrote. It starts empty, and serialized content is never empty, so
    /// the first Save always writes.
    /// </summary>
    public string mKeepJsonData = string.Empty;

    public VideoInfo mVideoInfo;

    /// <summary>
    /// Points the custom background at the default error-scene picture for the current mode. It is
    /// used at construction and when a loaded ScenePath is empty.
    /// </summary>
    public void resetScene()
    {
        if (vrMode)
        {
            this.mCustomBackGroundPath = ErrorHandle.getErrorScenePath(ErrorHandle.mVrDefaultPic);
        } else {
            this.mCustomBackGroundPath = ErrorHandle.getErrorScenePath(ErrorHandle.mMainDefaultPic);
        }
        
    }

    /// <summary>
    /// Does nothing while isSave is false. Otherwise it snapshots every persisted field into one
    /// JSON object.
    /// </summary>
    public void Save()
    {
        if (!this.isSave)
        {
            return;
        }
        long time = DateTime.Now.Ticks;
        // Booleans become "1" or "0", and most numbers become strings through string.Empty
        // concatenation; for example, envFrame 12.5 becomes "12.5". Load must parse each one back
        // with the matching int.Parse or float.Parse.
        string content = JsonWriter.Serialize(new Dictionary<string, object>()
        {
            { "focus_id", string.Empty + mDefaultFocusStickId },
            { "textpos", Utility.Vector3ToString(mTextPos) },
            { "isFirstTimeInit", isFirstTimeInit?"1":"0"},
            { "ScenePath", mCustomBackGroundPath },
            { "SceneBackgroundPath", this.mVRBackgroundPath },
            { ENV_ID, mEnvAnimationId },
            { ENV_PKGID, mEnvAnimationPkgId },
            { ENV_DIR, Utility.Vector3ToString(mEnvAnimationDir) },
            { "envVisible", mEnvVisible?"1":"0"},
            { FILTER_ID, mFilterAnimationId },
            { FILTER_PKGID, mFilterAnimationPkgId },
            { FILTER_DIR, Utility.Vector3ToString(mFilterAnimationDir) },
            { "filterVisible", mFilterVisible?"1":"0"},
            {"envFrame",string.Empty+envFrame},
            {"filterFrame",string.Empty+filterFrame},
            {"isPause",isPause?"1":"0"},
            {"vbgBeginFrame",string.Empty+mVBGBeginFrame},
            {"vbgEndFrame",string.Empty+mVBGEndFrame},
            {"vbgFrame",string.Empty+vbgFrame},
            {"vbgpause",isVBGPause?"1":"0"},
            {"vbgrecordframe",string.Empty+mVBGRecordFrame},
            {"backgroundmask",this.mBackGroundMask},
            {"version",string.Empty+this.mVersion},
            {"stickdatas",this.characterData},
            {"vrbgtype",Utility.getVRModelId(mModel).ToString()},
            {"textdatas",mTextJson},
            {"vrbgwidth",mVRBGWidth},
            {"vrbghieght",mVRBGHeight},
            {"vrsceneangle",mvrSceneRotation},
        });
        // Skips the write when nothing changed, so repeated Save calls with the same fields touch
        // the file once. The cache is updated only after a write.
        if (!mKeepJsonData.Equals(content))
        {
            XcodeToUnity.OnWriteTextFile(FrameworkManager.Instance.GetPathOfDocument() + StateDataFileName, content);
            mKeepJsonData = content;
        }
    }

	/// <summary>
	/// An empty string counts as missing data: it writes version 2 defaults and reloads from the
	/// file. A non-empty string is deserialized and applied key by key.
	/// </summary>
	public void Load(string jsonString)
	{
		if (jsonString.Length>0)
		{
			System.Collections.IDictionary json = (System.Collections.IDictionary)JsonReader.Deserialize (jsonString);
			{
				// "focus_id" and "isFirstTimeInit" are read without a Contains check, so a
				// non-empty object must carry both. The other keys are optional, except where a
				// block requires its companion keys.
				if (((System.Collections.ICollection)json).Count > 0)
				{
					this.mDefaultFocusStickId = json["focus_id"].ToString();
                    this.isFirstTimeInit = json["isFirstTimeInit"].ToString().Equals("1");
                    if (json.Contains("textpos"))
                    {
                        mTextPos = Utility.ParserToVector3(json["textpos"].ToString());
                    }
                    if (json.Contains("ScenePath"))
                    {
                        this.mCustomBackGroundPath = json["ScenePath"].ToString();
                        Log.E("bg = " + mCustomBackGroundPath);
                        if (mCustomBackGroundPath.Length > 0)
                        {
                            // Keeps only the file name and moves it under CUSTOM_SCENE. For
                            // example, "/a//b/pic.png" becomes "/a/b/pic.png", the last "/" is at
                            // 4, Remove(0,4) leaves "/pic.png", and the result is CUSTOM_SCENE
                            // plus "/pic.png". A path whose last slash is at 0, or which has no
                            // slash, is kept as it is.
                            mCustomBackGroundPath = mCustomBackGroundPath.Replace("//", "/");
                            int index = mCustomBackGroundPath.LastIndexOf("/", mCustomBackGroundPath.Length-1);
                            if(index > 0)
                            {
                                mCustomBackGroundPath = (FrameworkManager.CUSTOM_SCENE + "/" + mCustomBackGroundPath.Remove(0, index)).Replace("//","/");
                            }
                        }else{                    
                            // An empty stored ScenePath restores the default picture for the mode.
                            resetScene();
                        }
                    }

                    // The VR background path is moved the same way, but an empty value stays empty
                    // instead of being reset.
                    if (json.Contains("SceneBackgroundPath"))
                    {
                        this.mVRBackgroundPath = json["SceneBackgroundPath"].ToString();
                        if (mVRBackgroundPath.Length > 0)
                        {
                            mVRBackgroundPath = mVRBackgroundPath.Replace("//", "/");
                            int index = mVRBackgroundPath.LastIndexOf("/", mVRBackgroundPath.Length - 1);
                            if (index > 0)
                            {
                                mVRBackgroundPath = (FrameworkManager.CUSTOM_SCENE + "/" + mVRBackgroundPath.Remove(0, index)).Replace("//", "/");
                            }
                        }
                    }

                    // When ENV_ID is present, ENV_PKGID and "envVisible" must be present too,
                    // since they are read without checks.
                    if (json.Contains(ENV_ID))
                    {
                        mEnvAnimationId = json[ENV_ID].ToString();
                        mEnvAnimationPkgId = json[ENV_PKGID].ToString();
                        this.mEnvVisible = json["envVisible"].ToString().Equals("1");
                        if (json.Contains("envdir"))
                        {
                            mEnvAnimationDir = Utility.ParserToVector3(json["envdir"].ToString());
                        }
                        else
                        {
                            mEnvAnimationDir = Vector3.one;
                        }

                    }

                    if (json.Contains(FILTER_ID))
                    {
                        mFilterAnimationId = json[FILTER_ID].ToString();
                        mFilterAnimationPkgId = json[FILTER_PKGID].ToString();
                        mFilterVisible = json["filterVisible"].ToString().Equals("1");
                        if (json.Contains("filterdir"))
                        {
                            mFilterAnimationDir = Utility.ParserToVector3(json["filterdir"].ToString());
                        }else{
                            mFilterAnimationDir = Vector3.one;
                        }
                    }

                    // Frame positions are restored only for a paused scene.
                    if(json.Contains("isPause"))
                    {
                        this.isPause = json["isPause"].ToString().Equals("1");
                        if(this.isPause)
                        {
                            envFrame = float.Parse(json["envFrame"].ToString());
                            filterFrame = float.Parse(json["filterFrame"].ToString());
                        }
                    }

                    // "vbgFrame" marks the whole video-background group: the begin frame, end
                    // frame and pause entries are read without checks.
                    if (json.Contains("vbgFrame"))
                    {
                        vbgFrame = int.Parse(json["vbgFrame"].ToString());
                        mVBGBeginFrame = int.Parse(json["vbgBeginFrame"].ToString());
                        mVBGEndFrame = int.Parse(json["vbgEndFrame"].ToString());
                        isVBGPause = json["vbgpause"].ToString().Equals("1");
                    }

                    if (json.Contains("vbgrecordframe"))
                    {
                        mVBGRecordFrame = int.Parse(json["vbgrecordframe"].ToString());
                    } else {
                        mVBGRecordFrame = mVBGBeginFrame;
                    }

                    if (json.Contains("backgroundmask")) {
                        mBackGroundMask = json["backgroundmask"].ToString();
                    }

                    if (json.Contains("version")) {
                        mVersion = int.Parse(json["version"].ToString());
                    }

                    // Goes through the characterData setter, so it is ignored while isSave is
                    // false.
                    if (json.Contains("stickdatas")) {
                        this.characterData = (IDictionary<string,object>)json["stickdatas"];
                    }

                    if (json.Contains("vrbgtype")) {
                        this.mModel = Utility.getVRModelById(int.Parse(json["vrbgtype"].ToString()));    
                    }

                    if (json.Contains("vrbgwidth")) {
                        this.mVRBGWidth = int.Parse(json["vrbgwidth"].ToString());
                    }

                    if (json.Contains("vrbghieght")) {
                        this.mVRBGHeight = int.Parse(json["vrbghieght"].ToString());
                    }

                    if (json.Contains("vrsceneangle"))
                    {
                        this.mvrSceneRotation = float.Parse(json["vrsceneangle"].ToString());
                    }

                    XcodeToUnity.OnLog("version = " + mVersion);
                    // Version 1 is upgraded by forcing focus id "1", setting version 2 and saving.
                    // The next load then takes case 2. Any other version is left as it is.
                    switch (mVersion) {
                    case 1:
                        mDefaultFocusStickId = "1";
                        mVersion = 2;
                        this.Save();
                        break;
                    case 2:
                        break;
                    }
				}
				// Runs for every non-empty input, even when the object has no entries, so
				// mTextJson is replaced on each such load.
				this.mTextJson = (IDictionary<string,object>)json["textdatas"];
			} 
		} else {
            mDefaultFocusStickId = "1";
            mVersion = 2;
            Save();
            Load();
        }
	}

    /// <summary>
    /// Deletes the state file. mKeepJsonData is not cleared, so a later Save with unchanged fields
    /// will not recreate the file.
    /// </summary>
    public void deleteAsset()
    {
        Log.E("delete file:" + FrameworkManager.Instance.GetPathOfDocument() + StateDataFileName);
        System.IO.File.Delete(FrameworkManager.Instance.GetPathOfDocument() + StateDataFileName);
    }

    public void enableSave()
    {
        this.isSave = true;
    }

    public void disableSave()
    {
        this.isSave = false;
    }

	/// <summary>
	/// Reads the whole file and parses it. If the file is missing, it writes a first-run version 1
	/// state and loads it, which triggers the version 2 upgrade. If saving is disabled, nothing is
	/// written, the file check fails and no reload happens.
	/// </summary>
	public void Load()
	{
		if (System.IO.File.Exists (FrameworkManager.Instance.GetPathOfDocument()+StateDataFileName)) {

            string file = FrameworkManager.Instance.GetPathOfDocument() + StateDataFileName;
            StreamReader sr = new StreamReader(file);
            string jsonString = sr.ReadToEnd();
            sr.Close();
            Load (jsonString);

		} else {
            mDefaultFocusStickId = "1";
            mVersion = 1;
            isFirstTimeInit = true;
            this.Save();//upgrade ver 1 to ver 2
            if (System.IO.File.Exists(FrameworkManager.Instance.GetPathOfDocument() + StateDataFileName))
            {
                Load();
            }
		}
	}

    /// <summary>
    /// Changes the stored vector's components in place, then saves.
    /// </summary>
    public void SaveTextPos(Vector3 pos)
    {
        this.mTextPos.Set(pos.x,pos.y,pos.z);
        this.Save();
    }

    /// <summary>
    /// Records whether the game is paused from Time.timeScale being 0. Video-background frames and
    /// pause state are copied only when a video-background control exists; then everything is
    /// saved.
    /// </summary>
    public void UpdateCharacterLastState()
    {
        if (!isSave)
        {
            return;
        }
        this.isPause = Time.timeScale == 0;
        if(FrameworkManager.Instance.mSceneManager.mVbgControl != null)
        {
            this.isVBGPause = FrameworkManager.Instance.mSceneManager.mVbgControl.isPause;
            this.vbgFrame = FrameworkManager.Instance.mSceneManager.mVbgControl.getFrameCount();
            this.mVBGBeginFrame = FrameworkManager.Instance.mSceneManager.mVbgControl.mBeginFrame;
            this.mVBGEndFrame = FrameworkManager.Instance.mSceneManager.mVbgControl.mEndFrame;
            this.mVBGRecordFrame = FrameworkManager.Instance.mSceneManager.mVbgControl.mRecordFrame;
        }
        this.Save();
    }

    /// <summary>
    /// Runs as a per-frame callback while waiting. It returns each frame until the sticker
    /// framework is ready, then unregisters itself and saves the sticker JSON once.
    /// </summary>
    public void onSaveCharacterData()
    {
        if (!FrameworkManager.Instance.mStickerFramework.isReady())
        {
            return;
        }
        FrameworkManager.Instance.UnRegisterUpdate(onSaveCharacterData);
        this.characterData = FrameworkManager.Instance.mStickerFramework.ToJson(false);
        Save();
    }

    /// <summary>
    /// When the sticker framework is not ready, onSaveCharacterData is unregistered and registered
    /// again, and this returns; the registered handler finishes the save later. When it is ready,
    /// the sticker JSON is stored and saved at once.
    /// </summary>
    public void UpdateCharacterData()
    {
        if (!FrameworkManager.Instance.mStickerFramework.isReady())
        {
            FrameworkManager.Instance.UnRegisterUpdate(onSaveCharacterData);
            FrameworkManager.Instance.RegisterUpdate(onSaveCharacterData);
            return;
        }
        this.characterData = FrameworkManager.Instance.mStickerFramework.ToJson(false);
        Save();
    }
    
}
