/*
 * Records timestamped scene edits and replays them: background, subtitle, character items, pose,
 * face, sticker flip and removal, and a full scene snapshot. Each entry takes the video
 * framework's current frame when created live, serialises through ToJson (base key and beginFrame
 * first, then its own fields) and is rebuilt through a json constructor that calls ReadJson.
 * createFrameDataProperty chooses the subclass from the saved "key". isReady reports or advances
 * asset loading such as textures, and Execute pushes the stored state into the FrameworkManager
 * singletons. Scene and snapshot entries count their background files in the record's resource
 * table, incrementing when a path is taken on and decrementing in Destory.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Base of every recorded entry. createFrameDataProperty also creates it directly as a ready
/// placeholder when a saved key is not recognised, so its virtual members double as the
/// placeholder's behaviour.
/// </summary>
public class FrameDataProperty
{
    /// <summary>
    /// Completion hook type stored in mcallback; DefaultProperty's restore coroutines invoke it
    /// after the snapshot has been applied and settled.
    /// </summary>
    public delegate void OnExecuteFinish();

    /// <summary>
    /// Frame this entry belongs to. Live constructors take the video framework's current frame;
    /// json constructors replace it with the saved beginFrame in ReadJson.
    /// </summary>
    public int mFrame;
    /// <summary>
    /// Readiness flag behind the base isReady. Entries without assets set it in their constructors;
    /// texture-backed ones set it once loading completes, and DefaultProperty.Execute resets it to
    /// false until its coroutine finishes.
    /// </summary>
    public bool mIsReady;
    /// <summary>
    /// Completion delegate; the mCallBack property below reads and writes this same field.
    /// </summary>
    public OnExecuteFinish mcallback;
    /// <summary>
    /// Set by Destory after any overrides have released their resource references.
    /// </summary>
    public bool mIsDistory;
    /// <summary>
    /// Type tag saved as "key"; createFrameDataProperty switches on it when loading, so each
    /// subclass's tag must match its case there.
    /// </summary>
    public string mKey = string.Empty;

    public FrameDataProperty(string key)
    {
        mKey = key;
        // Reads the current frame from the FrameworkManager singleton, so the video framework must
        // exist before any entry is built, including json-loaded ones whose frame is overwritten
        // afterwards.
        mFrame = FrameworkManager.Instance.mVideoFramework.mFrame;
    }

    /// <summary>
    /// Property and field name the same delegate; waitPlayVideoFrame reads through the property but
    /// clears the field directly.
    /// </summary>
    public OnExecuteFinish mCallBack
    {
        get
        {
            return mcallback;
        }
        set
        {
            mcallback = value;
        }
    }

    /// <summary>
    /// Fallback for entries with nothing to apply, such as the not-found placeholder: it only logs
    /// ToString.
    /// </summary>
    public virtual void Execute()
    {
        Log.E("class = " + ToString());
    }

    public virtual void PreInit()
    {
    }

    /// <summary>
    /// Base readiness just reports the flag. TextDataProperty and DefaultProperty override it so
    /// each poll also advances or checks their asset loading.
    /// </summary>
    public virtual bool isReady()
    {
        return mIsReady;
    }

    /// <summary>
    /// Builds a fresh image path beside filename, named by DateTime.Now ticks. For "a/b/pic.png"
    /// the last slash is at index 3, the folder is "a/b" and the result is "a/b/&lt;ticks&gt;.png".
    /// </summary>
    public string GetFileName(string filename)
    {
        int index = filename.LastIndexOf("/");
        // Backslashes are used only when there is no forward slash; "a\\pic.jpg" gives index 1 and
        // "a/<ticks>.jpg", always joined with "/". With neither separator index stays -1 and
        // String.Remove throws ArgumentOutOfRangeException.
        if (index == -1)
        {
            index = filename.LastIndexOf('\\');
        }
        // Contains, not EndsWith: ".png" anywhere in the name selects png, and everything else,
        // including other formats, gets ".jpg".
        string extension = filename.Contains(".png") ? ".png" : ".jpg";
        // Drops the separator and file name, keeping only the folder.
        string folder = filename.Remove(index, filename.Length - index);
        string result = folder + string.Format("/{0}{1}", System.DateTime.Now.Ticks, extension);
        return result;
    }

    /// <summary>
    /// Copies rows into new Dictionary objects, so adding, removing or replacing entries in the
    /// copy leaves the source rows untouched; keys and values are immutable strings, so sharing
    /// them is harmless. An empty source gives an empty list, and a null source throws when
    /// enumerated.
    /// </summary>
    public List<IDictionary<string, string>> CopyDataRow(ref List<IDictionary<string, string>> source)
    {
        List<IDictionary<string, string>> rows = new List<IDictionary<string, string>>();
        Dictionary<string, string> row;
        foreach (IDictionary<string, string> sourceRow in source)
        {
            row = new Dictionary<string, string>();
            foreach (KeyValuePair<string, string> kvp in sourceRow)
            {
                row.Add(kvp.Key, kvp.Value);
            }
            rows.Add(row);
        }
        return rows;
    }

    /// <summary>
    /// Writes the two fields common to every entry. With the Dictionary that ToJson creates, Add
    /// throws ArgumentException if either key is already present, so subclasses must not reuse
    /// "key" or "beginFrame".
    /// </summary>
    public void WriteJson(ref IDictionary<string, object> rootobject, ref RecordDataList.RecordDataListResource resource)
    {
        rootobject.Add("key", mKey);
        rootobject.Add("beginFrame", mFrame);
    }

    /// <summary>
    /// Base serialisation into a new dictionary; overrides call this first and then Add their own
    /// fields.
    /// </summary>
    public virtual IDictionary<string, object> ToJson(ref RecordDataList recordDataList, ref RecordDataList.RecordDataListResource resource, RecordData data)
    {
        IDictionary<string, object> json = new Dictionary<string, object>();
        WriteJson(ref json, ref resource);
        return json;
    }

    /// <summary>
    /// Restores the key and frame. A missing "key" or "beginFrame" throws from the Dictionary
    /// indexer, and a non-integer beginFrame makes int.Parse throw FormatException; subclass
    /// overrides call this before reading their own fields.
    /// </summary>
    public virtual void ReadJson(ref IDictionary<string, object> rootobject, RecordDataList list, RecordData data)
    {
        Log.E("key = " + rootobject["key"].ToString() + ":" + rootobject["beginFrame"].ToString());
        mKey = rootobject["key"].ToString();
        mFrame = int.Parse(rootobject["beginFrame"].ToString());
        Log.E("mFrame = " + mFrame);
    }

    /// <summary>
    /// Marks the entry destroyed; overrides first release the background references they took.
    /// </summary>
    public virtual void Destory(RecordDataList list, RecordData data)
    {
        mIsDistory = true;
    }

    public virtual bool OnCheckPropertyFileOk()
    {
        return true;
    }

    /// <summary>
    /// Check used while making a video; defaults to the interactive check and is overridden where
    /// video rendering needs more, such as captions drawn as textures.
    /// </summary>
    public virtual bool OnCheckVideoPropertyFileOk()
    {
        return OnCheckPropertyFileOk();
    }

    /// <summary>
    /// Moves per-frame data from oldFrame to newFrame; only DefaultProperty has any.
    /// </summary>
    public virtual void updatePropertyFrame(int oldFrame, int newFrame)
    {
    }

    /// <summary>
    /// Loading factory: dispatches on the saved "key" to the matching json constructor, which reads
    /// all fields at once. A missing "key" entry throws. Keys absent from the switch, including
    /// "ta" and "vbg" used by TextAnimationProperty and VBGProperty, fall to the placeholder.
    /// </summary>
    public static FrameDataProperty createFrameDataProperty(IDictionary<string, object> json, RecordDataList list, RecordData data)
    {
        switch (json["key"].ToString())
        {
            case "bg":
                return new SceneDataProperty(json, list, data);
            case "st":
                return new TextDataProperty(json, list, data);
            case "et":
                return new CharacterEquiptItemProperty(json, list, data);
            case "ets":
                return new CharacterEquiptItemSetProperty(json, list, data);
            case "uet":
                return new CharacterUnEquiptItemProperty(json, list, data);
            case "pos":
                return new CharacterPosProperty(json, list, data);
            case "face":
                return new CharacterFaceProperty(json, list, data);
            case "dft":
                return new DefaultProperty(json, list, data);
            case "tm":
                return new TextMovProperty(json, list, data);
            case "tv":
                return new TextVisibleProperty(json, list, data);
            case "rsp":
                return new RemoveStickerProperty(json, list, data);
            case "fsp":
                return new FlipStickerProperty(json, list, data);
            default:
                // Placeholder tagged "not found" and already ready; its frame is the current video
                // frame because ReadJson is not run on it.
                return new FrameDataProperty("not found") { mIsReady = true };
        }
    }

    /// <summary>
    /// Background change. mSceneId 0 means a custom image at mScenePath, reference-counted in the
    /// record's resources; any other id selects a row from the scenes table.
    /// </summary>
    public class SceneDataProperty : FrameDataProperty
    {
        /// <summary>
        /// Optional mask image; empty means none, and ToJson then leaves out resmaskid.
        /// </summary>
        public string mSceneMaskPath = string.Empty;
        public string mScenePath;
        public int mSceneId;
        public Texture mTexture;
        public string mKeepFile;
        public List<IDictionary<string, string>> mDataList;
        /// <summary>
        /// Loading path: ReadJson fills the fields, takes a background reference for custom images
        /// and runs Init, which alone decides mIsReady here.
        /// </summary>
        public SceneDataProperty(IDictionary<string, object> json, RecordDataList list, RecordData data) :
            base("bg")
        {
            ReadJson(ref json, list, data);
        }

        //自定义背景
        public SceneDataProperty(string path, RecordDataList list, RecordData data) :
            base("bg")
        {
            // Custom-image entry: the mask comes from the video framework's current mask, and the
            // reference taken below is released in Destory.
            Log.E("SceneDataProperty scenepath = " + path);
            mScenePath = path;
            mSceneMaskPath = FrameworkManager.Instance.mVideoFramework.mSceneMaskPath;
            mSceneId = 0;
            list.mResource.IncCustomBackGround(mScenePath);
            Init();
            // Set even when Init fell back to the error texture for a missing file.
            mIsReady = true;
        }

        /// <summary>
        /// Built-in scene by id with an empty path; passing 0 therefore makes Init look for an
        /// empty path and load the error texture.
        /// </summary>
        public SceneDataProperty(int sceneId) :
            base("bg")
        {
            Log.E("SceneDataProperty sceneId = " + sceneId);
            mScenePath = string.Empty;
            mSceneId = sceneId;
            Init();
            // Stores this background as the last one in the framework's current data; the path
            // stored is the empty string.
            FrameworkManager.Instance.mVideoFramework.mCurrentData.mLastBackGround = mScenePath;
            FrameworkManager.Instance.mVideoFramework.mCurrentData.mLastSceneId = mSceneId;
        }

        /// <summary>
        /// Loads what Execute needs. Id 0: a 1024x1024 ARGB32 texture from mScenePath when the file
        /// exists. Other ids: the scene's database rows in mDataList, while mTexture stays null.
        /// </summary>
        public void Init()
        {
            if (mSceneId == 0)
            {
                if (System.IO.File.Exists(mScenePath))
                {
                    mTexture = FrameworkManager.Instance.mResourceManager.LoadTexture(mScenePath, 1024, 1024, TextureFormat.ARGB32);
                    mIsReady = true;
                }
                else
                {
                    // Missing file: the error placeholder texture is shown but mIsReady is not
                    // set, so a json-loaded entry reports not ready through the base isReady.
                    mSceneId = 0;
                    mTexture = FrameworkManager.Instance.mResourceManager.LoadTexture(ErrorHandle.getErrorScenePath(ErrorHandle.mMainDefaultPic), 1024, 1024, TextureFormat.ARGB32);
                }
            }
            else
            {
                mDataList = FrameworkManager.Instance.mResourceManager.Query("SELECT * FROM scenes where id = " + mSceneId);
                mIsReady = true;
            }
        }

        /// <summary>
        /// Coroutine that checks the scene manager once per frame end and clears the video
        /// framework's frame pause as soon as the scene reports ready.
        /// </summary>
        public IEnumerator waitForSceneReady()
        {
            while (!FrameworkManager.Instance.mSceneManager.isReady)
            {
                yield return new WaitForEndOfFrame();
            }
            FrameworkManager.Instance.mVideoFramework.mIsFramePause = false;
        }

        /// <summary>
        /// Applies background, mask and path to the live scene and sets video volume 0; in video
        /// mode the frame pause is raised first and lifted by waitForSceneReady.
        /// </summary>
        public override void Execute()
        {
            if (FrameworkManager.Instance.mVideoFramework.mIsMakeVideo)
            {
                FrameworkManager.Instance.mVideoFramework.mIsFramePause = true;
                FrameworkManager.Instance.StartCoroutine(waitForSceneReady());
            }
            FrameworkManager.Instance.mSceneManager.ChangeCustomBackground(mTexture, mScenePath);
            FrameworkManager.Instance.mVideoFramework.mScenePath = mScenePath;
            FrameworkManager.Instance.mSceneManager.SetBackGroundMask(mSceneMaskPath);
            XcodeToUnity.OnSetVideoVolume(0);
        }

        /// <summary>
        /// Custom backgrounds store resource-table ids for image and optional mask; built-in scenes
        /// increment the table's count for their scene id instead. "sid" is written in both cases
        /// because ReadJson uses it to choose which fields to read.
        /// </summary>
        public override IDictionary<string, object> ToJson(ref RecordDataList recordDataList, ref RecordDataList.RecordDataListResource resource,RecordData data)
        {
            IDictionary<string, object> json = base.ToJson(ref recordDataList, ref resource,data);
            if (mSceneId == 0)
            {
                json.Add("resid", resource.GetResourceFileName(mScenePath));
                if (mSceneMaskPath.Length > 0)
                {
                    json.Add("resmaskid", resource.GetResourceFileName(mSceneMaskPath));
                }
            }
            else
            {
                resource.IncScreen(mSceneId);
            }
            json.Add("sid", mSceneId);
            return json;
        }

        /// <summary>
        /// Inverse of ToJson. For sid 0, resid and the optional resmaskid are resource ids mapped
        /// back to file paths through list.mResource; other ids need no extra fields.
        /// </summary>
        public override void ReadJson(ref IDictionary<string, object> jsonobject, RecordDataList list, RecordData data)
        {
            base.ReadJson(ref jsonobject, list, data);
            mSceneId = int.Parse(jsonobject["sid"].ToString());
            if (mSceneId == 0)
            {
                int resId = int.Parse(jsonobject["resid"].ToString());
                mScenePath = list.mResource.GetFileNameById(resId);

                if (jsonobject.ContainsKey("resmaskid"))
                {
                    int resmaskId = int.Parse(jsonobject["resmaskid"].ToString());
                    mSceneMaskPath = list.mResource.GetFileNameById(resmaskId);
                }
                // Paired with DecCustomBackGround in Destory, as in the constructor.
                list.mResource.IncCustomBackGround(mScenePath);
            }
            Init();
        }

        /// <summary>
        /// Releases the reference taken by the custom-path constructor or ReadJson; built-in scenes
        /// skip it.
        /// </summary>
        public override void Destory(RecordDataList list, RecordData data)
        {
            if (mSceneId == 0)
            {
                list.mResource.DecCustomBackGround(mScenePath);
            }
            base.Destory(list, data);
        }
    }
    /// <summary>
    /// Subtitle change. With attributes, the text is rendered into a texture by the text-texture
    /// manager; without, it is a plain caption shown through XcodeToUnity or, when making a video,
    /// drawn from a texture; empty text hides the subtitle.
    /// </summary>
    public class TextDataProperty : FrameDataProperty
    {
        public string mSubTitle;
        public string mSubTitleAttrib = string.Empty;
        public Texture mSubTitleTexture;
        public string mFilePath = string.Empty;
        /// <summary>
        /// Texture-creation state, advanced one step per call by the two OnCheck methods.
        /// </summary>
        public TextProperty.TextPropertyState mState;
		/// <summary>
		/// Loading path: readiness comes later from polling isReady, because Init leaves non-empty
		/// text at OnBeginCreate.
		/// </summary>
		public TextDataProperty(IDictionary<string, object> json, RecordDataList list, RecordData data) : base("st") {
			ReadJson(ref json, list, data);
		}
        public TextDataProperty(string subtitle) : base("st")
        {
            Log.E("TextDataProperty:" + subtitle);
            // Caption-only entry with empty attributes. Init sets OnBeginCreate for non-empty text
            // and OnFinish with the transparent texture for empty text.
            mSubTitle = string.Copy(subtitle);
            mSubTitleAttrib = string.Empty;
            Init();
            FrameworkManager.Instance.mVideoFramework.mCurrentData.mLastSubTitle = mSubTitle;
        }

        /// <summary>
        /// Wraps a texture that already exists: empty caption uses the shared transparent
        /// background, otherwise the texture currently held by the live text property. State starts
        /// at OnFinish, so the first isReady call returns true without creating anything.
        /// </summary>
        public TextDataProperty(string filepath, string caption, string subtitleAttrib) : base("st")
        {
            mSubTitle = string.Copy(caption);
            mSubTitleAttrib = string.Copy(subtitleAttrib);
            mFilePath = string.Copy(filepath);
            if (mSubTitle.Length == 0)
            {
                mSubTitleTexture = TextProperty.mTransparentBackground;
            }
            else
            {
                mSubTitleTexture = FrameworkManager.Instance.mVideoFramework.mTextProperty.mTexture;
            }

            FrameworkManager.Instance.mVideoFramework.mCurrentData.mLastSubTitle = mSubTitle;
            mState = TextProperty.TextPropertyState.OnFinish;
        }

        /// <summary>
        /// Sets the starting state. Both non-empty branches pick OnBeginCreate; only the attributed
        /// branch fills mFilePath early, and CreateText recomputes it anyway.
        /// </summary>
        public void Init()
        {
            if (mSubTitle.Length > 0)
            {
                if (mSubTitleAttrib.Length > 0)
                {
                    if (mFilePath.Length == 0)
                    {
                        mFilePath = TextProperty.GetFileName(mSubTitle, mSubTitleAttrib);
                    }
                    mState = TextProperty.TextPropertyState.OnBeginCreate;//text
                }
                else
                {
                    mState = TextProperty.TextPropertyState.OnBeginCreate;//caption
                }
            }
            else
            {
                // Empty text needs nothing created: transparent texture and OnFinish immediately.
                mSubTitleTexture = TextProperty.mTransparentBackground;
                mState = TextProperty.TextPropertyState.OnFinish;
            }
        }
        /// <summary>
        /// Requests a texture for this text and attributes at the path from
        /// TextProperty.GetFileName; the OnCheck methods then poll the manager for that path until
        /// it answers.
        /// </summary>
        public void CreateText()
        {
            mFilePath = TextProperty.GetFileName(mSubTitle, mSubTitleAttrib);
            FrameworkManager.Instance.mResourceManager.mTextTextureManager.CreateText(mSubTitle, mSubTitleAttrib, mFilePath);
            mState = TextProperty.TextPropertyState.OnCreating;
        }

        /// <summary>
        /// Asks XcodeToUnity to create the caption at a computed path; mState is left unchanged.
        /// </summary>
        public void CreateCaption()
        {
            mFilePath = TextProperty.GetFileName(mSubTitle, mSubTitleAttrib);
            XcodeToUnity.OnCreateSubTitle(mSubTitle, mFilePath);
        }

        /// <summary>
        /// Applies the subtitle in three cases. Empty text clears the XcodeToUnity subtitle, hides
        /// the caption and parks the text object at the origin on the Hide layer. Attributed text
        /// puts its texture on the text object. Plain text hides the text object and goes to the
        /// caption object when making a video, or to XcodeToUnity otherwise.
        /// </summary>
        public override void Execute()
        {
            TextProperty textProperty = FrameworkManager.Instance.mVideoFramework.mTextProperty;
            if (mSubTitle.Length == 0)
            {
                XcodeToUnity.OnSetSubTitle(string.Empty);
                textProperty.ShowCaption(false);
                FrameworkManager.Instance.mVideoFramework.mTextProperty.SetPos(new Vector3(0, 0, 0));
                Utility.SetGameObjectLayer(textProperty.mTextObject,
                    LayerMask.NameToLayer("Hide"));
                return;
            }
            if (mSubTitleAttrib.Length > 0)
            {
                XcodeToUnity.OnSetSubTitle(string.Empty);
                // The texture is null when this runs before creation reached OnFinish; then only
                // an error is logged and the previous texture stays.
                if (mSubTitleTexture != null)
                {
                    textProperty.ChangeTexture(textProperty.mTextObject, mSubTitleTexture);
                    Utility.SetGameObjectLayer(textProperty.mTextObject,
                        LayerMask.NameToLayer("Default"));
                    textProperty.ShowCaption(false);

                }
                else
                {
                    Log.E("mTexture = empty!!! " + mSubTitleAttrib);
                }
            }
            else
            {
                Utility.SetGameObjectLayer(textProperty.mTextObject,
                    LayerMask.NameToLayer("Hide"));
                // In video mode the caption is drawn from mSubTitleTexture, which
                // OnCheckVideoPropertyFileOk creates even for plain captions.
                if (FrameworkManager.Instance.mVideoFramework.mIsMakeVideo)
                {
                    textProperty.ShowCaption(true);
                    textProperty.ChangeTexture(textProperty.mCaption, mSubTitleTexture);
                }
                else
                {
                    textProperty.ShowCaption(false);
                    XcodeToUnity.OnSetSubTitle(mSubTitle);
                }
            }
        }

        /// <summary>
        /// Only text and attributes are saved; path, texture and state are rebuilt by Init on load.
        /// </summary>
        public override IDictionary<string, object> ToJson(ref RecordDataList recordDataList, ref RecordDataList.RecordDataListResource resource, RecordData data)
        {
            IDictionary<string, object> json = base.ToJson(ref recordDataList, ref resource, data);
            json.Add("t", mSubTitle);
            json.Add("ta", mSubTitleAttrib);
            return json;
        }

        /// <summary>
        /// Init afterwards puts non-empty text back at OnBeginCreate, so a loaded subtitle
        /// recreates its texture when polled.
        /// </summary>
        public override void ReadJson(ref IDictionary<string, object> jsonobject, RecordDataList list, RecordData data)
        {
            base.ReadJson(ref jsonobject, list, data);
            mSubTitle = jsonobject["t"].ToString();
            mSubTitleAttrib = jsonobject["ta"].ToString();
            Init();
        }

        /// <summary>
        /// Interactive readiness. Attributed text moves one step per call: OnBeginCreate starts
        /// creation, OnCreating polls the manager until it returns an attribute, OnFinish reports
        /// ready. Starting from OnBeginCreate that takes at least three calls. Plain captions need
        /// no texture here and are ready at once.
        /// </summary>
        public override bool OnCheckPropertyFileOk()
        {
            bool isok = false;
            if (mSubTitleAttrib.Length > 0)//text
            {
                switch (mState)
                {
                    case TextProperty.TextPropertyState.OnBeginCreate:
                        CreateText();
                        mState = TextProperty.TextPropertyState.OnCreating;
                        break;
                    case TextProperty.TextPropertyState.OnCreating:
                        TextTexureManager.TextureAttrib createdAttrib = FrameworkManager.Instance.mResourceManager.mTextTextureManager.GetTextureAttrib(mFilePath);
                        if (createdAttrib != null)
                        {
                            mSubTitleTexture = createdAttrib.mTexture2d;
                            mState = TextProperty.TextPropertyState.OnFinish;
                        }
                        break;
                    // OnBeginLoad polls exactly like OnCreating; OnLoading just waits.
                    case TextProperty.TextPropertyState.OnBeginLoad:
                        TextTexureManager.TextureAttrib loadedAttrib = FrameworkManager.Instance.mResourceManager.mTextTextureManager.GetTextureAttrib(mFilePath);
                        if (loadedAttrib != null)
                        {
                            mSubTitleTexture = loadedAttrib.mTexture2d;
                            mState = TextProperty.TextPropertyState.OnFinish;
                        }
                        break;
                    case TextProperty.TextPropertyState.OnLoading:
                        break;
                    // Only this state sets mIsReady and returns true.
                    case TextProperty.TextPropertyState.OnFinish:
                        mIsReady = true;
                        isok = true;
                        break;
                }
            }
            else//caption
            {
                isok = true;
            }
            return isok;
        }

        /// <summary>
        /// Video readiness: same state machine, but plain captions also need a texture because
        /// Execute draws them from mSubTitleTexture in video mode. Only empty text is ready without
        /// one.
        /// </summary>
        public override bool OnCheckVideoPropertyFileOk()
        {
            if (mSubTitle.Length == 0)
            {
                return true;
            }
            switch (mState)
            {
                case TextProperty.TextPropertyState.OnBeginCreate:
                    CreateText();
                    mState = TextProperty.TextPropertyState.OnCreating;
                    break;
                case TextProperty.TextPropertyState.OnCreating:
                    TextTexureManager.TextureAttrib createdAttrib = FrameworkManager.Instance.mResourceManager.mTextTextureManager.GetTextureAttrib(mFilePath);
                    if (createdAttrib != null)
                    {
                        mSubTitleTexture = createdAttrib.mTexture2d;
                        mState = TextProperty.TextPropertyState.OnFinish;
                    }
                    break;
                case TextProperty.TextPropertyState.OnBeginLoad:
                    TextTexureManager.TextureAttrib loadedAttrib = FrameworkManager.Instance.mResourceManager.mTextTextureManager.GetTextureAttrib(mFilePath);
                    if (loadedAttrib != null)
                    {
                        mSubTitleTexture = loadedAttrib.mTexture2d;
                        mState = TextProperty.TextPropertyState.OnFinish;
                    }
                    break;
                case TextProperty.TextPropertyState.OnLoading:
                    break;
                case TextProperty.TextPropertyState.OnFinish:
                    mIsReady = true;
                    return true;
            }
            return false;
        }
        /// <summary>
        /// Picks the check by mode and mirrors the result into mIsReady so anything reading the
        /// flag sees the latest poll.
        /// </summary>
        public override bool isReady()
        {
            bool isOk;
            if (FrameworkManager.Instance.mVideoFramework.mIsMakeVideo)
            {
                isOk = OnCheckVideoPropertyFileOk();
            }
            else
            {
                isOk = OnCheckPropertyFileOk();
            }
            mIsReady = isOk;
            return isOk;
        }

        public override string ToString()
        {
            // Summary of state, text and attributes for logs.
            return "[TextDataProperty] :" + "mState = " + mState + " text = " + mSubTitle + " attrib = " + mSubTitleAttrib;
        }
    }

    /// <summary>
    /// Equips one item on a character held by reference; json loading resolves that character from
    /// its saved characterId.
    /// </summary>
    public class CharacterEquiptItemProperty : FrameDataProperty
    {
        public string id = string.Empty;
        public string pkgid = string.Empty;
        public Character character;
        /// <summary>
        /// Loading path; no assets to wait for, so ready at once.
        /// </summary>
        public CharacterEquiptItemProperty(IDictionary<string, object> json, RecordDataList list, RecordData data) :
            base("et")
        {
            ReadJson(ref json, list, data);
            mIsReady = true;
        }

        public CharacterEquiptItemProperty(string userId, string id, string pkgid) :
            base("et")
        {
            // Target is the character focused by the focused sticker at the moment of recording.
            character = FrameworkManager.Instance.mStickerFramework.GetFocusSticker().focusCharacter;
            this.id = id;
            this.pkgid = pkgid;
            mIsReady = true;
        }

        public override void Execute()
        {
            character.EquiptWithPKGId(id, pkgid, false);
        }

        public override IDictionary<string, object> ToJson(ref RecordDataList recordDataList, ref RecordDataList.RecordDataListResource resource ,RecordData data)
        {
            IDictionary<string, object> json = base.ToJson(ref recordDataList, ref resource,data);
            // Saves characterId, as the set variant does. ReadJson resolves both through
            // GetCharacterFromCharacterId.
            json.Add("uid", character.characterId);
            json.Add("id", id);
            json.Add("pkgid", pkgid);
            return json;
        }

        /// <summary>
        /// The character is resolved once here, so it has to exist in the sticker framework when
        /// the record is loaded, not just when it replays.
        /// </summary>
        public override void ReadJson(ref IDictionary<string, object> jsonobject, RecordDataList list, RecordData data)
        {
            base.ReadJson(ref jsonobject, list, data);
            id = jsonobject["id"].ToString();
            pkgid = jsonobject["pkgid"].ToString();
            character = FrameworkManager.Instance.mStickerFramework.GetCharacterFromCharacterId(jsonobject["uid"].ToString());
        }
    }

    /// <summary>
    /// Equips several items at once; ids and pkgids are opaque strings handed as they are to
    /// EquiptWithPKGIds.
    /// </summary>
    public class CharacterEquiptItemSetProperty : FrameDataProperty
    {
        public string ids;
        public string pkgids;
        public Character character;
        public CharacterEquiptItemSetProperty(IDictionary<string, object> json, RecordDataList list, RecordData data) :
            base("ets")
        {
            ReadJson(ref json, list, data);
            mIsReady = true;
        }

        public CharacterEquiptItemSetProperty(Character character, string ids, string pkgids) :
            base("ets")
        {
            this.character = character;
            this.ids = ids;
            this.pkgids = pkgids;
            mIsReady = true;
        }

        public override void Execute()
        {
            Log.E("equipt CharacterEquiptItemSetProperty");
            character.EquiptWithPKGIds(ids, pkgids, false);
        }

        public override IDictionary<string, object> ToJson(ref RecordDataList recordDataList, ref RecordDataList.RecordDataListResource resource, RecordData data)
        {
            IDictionary<string, object> json = base.ToJson(ref recordDataList, ref resource,data);
            json.Add("ids", ids);
            json.Add("pkgids", pkgids);
            json.Add("uid", character.characterId);
            return json;
        }

        /// <summary>
        /// Same key names as the single-item entry except ids and pkgids; the character is likewise
        /// resolved at load time.
        /// </summary>
        public override void ReadJson(ref IDictionary<string, object> jsonobject, RecordDataList list, RecordData data)
        {
            base.ReadJson(ref jsonobject, list, data);
            ids = jsonobject["ids"].ToString();
            pkgids = jsonobject["pkgids"].ToString();
            character = FrameworkManager.Instance.mStickerFramework.GetCharacterFromCharacterId(jsonobject["uid"].ToString());
        }
    }

    /// <summary>
    /// Removes an item. Unlike the equip entries it stores only the characterId and resolves the
    /// character when Execute runs, so the character need not exist while loading.
    /// </summary>
    public class CharacterUnEquiptItemProperty : FrameDataProperty
    {
        public string id;
        public string pkgid;
        public string uid;
        public CharacterUnEquiptItemProperty(IDictionary<string, object> json, RecordDataList list, RecordData data) :
            base("uet")
        {
            ReadJson(ref json, list, data);
            mIsReady = true;
        }

        public CharacterUnEquiptItemProperty(Character character, string id, string pkgid) :
            base("uet")
        {
            this.id = id;
            this.pkgid = pkgid;
            this.uid = character.characterId;
            mIsReady = true;
        }

        /// <summary>
        /// Looks the character up at replay time, then unequips by id and package id.
        /// </summary>
        public override void Execute()
        {
            Character character = FrameworkManager.Instance.mStickerFramework.GetCharacterFromCharacterId(uid);
            character.UnEquip(id, pkgid, false);
        }

        public override IDictionary<string, object> ToJson(ref RecordDataList recordDataList, ref RecordDataList.RecordDataListResource resource, RecordData data)
        {
            IDictionary<string, object> json = base.ToJson(ref recordDataList, ref resource,data);
            json.Add("id", id);
            json.Add("pkgid", pkgid);
            json.Add("uid", uid);
            return json;
        }

        public override void ReadJson(ref IDictionary<string, object> jsonobject, RecordDataList list, RecordData data)
        {
            base.ReadJson(ref jsonobject, list, data);
            id = jsonobject["id"].ToString();
            pkgid = jsonobject["pkgid"].ToString();
            uid = jsonobject["uid"].ToString();
        }
    }

    /// <summary>
    /// Saves a character's local transform. For multi-character stickers the sticker's shared
    /// multiPlayerPivot is saved and restored instead of the character's own object.
    /// </summary>
    public class CharacterPosProperty : FrameDataProperty
    {
        public Character mCharacter;
        public Vector3 mPos;
        public Vector3 mRot;
        public bool mIsLinkMultiPivot;
        /// <summary>
        /// Unit scale default for records without "scale".
        /// </summary>
        public Vector3 mScale = Vector3.one;
        public string stickid = string.Empty;
        public CharacterPosProperty(IDictionary<string, object> json, RecordDataList list, RecordData data) :
            base("pos")
        {
            ReadJson(ref json, list, data);
            mIsReady = true;
        }

        /// <summary>
        /// Captures position, Euler rotation and scale from whichever transform applies; Vector3 is
        /// a struct, so the stored values do not follow later moves.
        /// </summary>
        public CharacterPosProperty(Character character) :
            base("pos")
        {
            mCharacter = character;
            stickid = character.stickerId;
            Sticker sticker = FrameworkManager.Instance.mStickerFramework.GetSicker(stickid);
            mIsLinkMultiPivot = sticker.isMultiCharacter;
            Transform sourceTransform=null;
            if (mIsLinkMultiPivot)
            {
                sourceTransform = sticker.multiPlayerPivot.transform;
            }
            else
            {
                sourceTransform = character.GameObject.transform;
            }
            mPos = new Vector3(sourceTransform.localPosition.x, sourceTransform.localPosition.y, sourceTransform.localPosition.z);
            mRot = new Vector3(sourceTransform.localEulerAngles.x, sourceTransform.localEulerAngles.y, sourceTransform.localEulerAngles.z);
            mScale = new Vector3(sourceTransform.localScale.x, sourceTransform.localScale.y, sourceTransform.localScale.z);
            mIsReady = true;
        }

        /// <summary>
        /// Looks the sticker up by stickid instead of using mCharacter, which json loading does not
        /// set; the non-pivot case moves the sticker's current focusCharacter.
        /// </summary>
        public override void Execute()
        {
            Sticker sticker = FrameworkManager.Instance.mStickerFramework.GetSicker(stickid);
            if (mIsLinkMultiPivot)
            {
                sticker.multiPlayerPivot.transform.localPosition = mPos;
                sticker.multiPlayerPivot.transform.localEulerAngles = mRot;
                sticker.multiPlayerPivot.transform.localScale = mScale;
            }
            else
            {
                Log.E("stickid = " + stickid);
                sticker.focusCharacter.GameObject.transform.localPosition = mPos;
                sticker.focusCharacter.GameObject.transform.localEulerAngles = mRot;
                sticker.focusCharacter.GameObject.transform.localScale = mScale;
            }
        }

        /// <summary>
        /// Vectors are comma-joined floats, e.g. position (1.5, 0, -2) becomes "1.5,0,-2"; "uid"
        /// holds the sticker id and "ismut" is "1" or "0".
        /// </summary>
        public override IDictionary<string, object> ToJson(ref RecordDataList recordDataList, ref RecordDataList.RecordDataListResource resource, RecordData data)
        {
            IDictionary<string, object> json = base.ToJson(ref recordDataList, ref resource,data);
            json.Add("uid", stickid);
            json.Add("pos", string.Empty + mPos.x + "," + mPos.y + "," + mPos.z);
            json.Add("rot", string.Empty + mRot.x + "," + mRot.y + "," + mRot.z);
            json.Add("scale", string.Empty + mScale.x + "," + mScale.y + "," + mScale.z);
            json.Add("ismut", mIsLinkMultiPivot ? "1" : "0");
            return json;
        }

        /// <summary>
        /// Splits each vector on commas and parses three floats; fewer than three parts makes the
        /// index throw.
        /// </summary>
        public override void ReadJson(ref IDictionary<string, object> jsonobject, RecordDataList list, RecordData data)
        {
            base.ReadJson(ref jsonobject, list, data);
            string[] poss = jsonobject["pos"].ToString().Split(new char[] { ',' });
            mPos.Set(float.Parse(poss[0]), float.Parse(poss[1]), float.Parse(poss[2]));
            string[] rots = jsonobject["rot"].ToString().Split(new char[] { ',' });
            mRot.Set(float.Parse(rots[0]), float.Parse(rots[1]), float.Parse(rots[2]));
            // Scale is optional; when absent mScale keeps its unit default.
            if (jsonobject.ContainsKey("scale"))
            {
                string[] scales = jsonobject["scale"].ToString().Split(new char[] { ',' });
                mScale.Set(float.Parse(scales[0]), float.Parse(scales[1]), float.Parse(scales[2]));
            }
            mIsLinkMultiPivot = jsonobject["ismut"].ToString().Equals("1");
            stickid = jsonobject["uid"].ToString();
        }
    }

    /// <summary>
    /// Changes a character's face. Face type plus face data identify the image, and mTexture caches
    /// the texture fetched on load.
    /// </summary>
    public class CharacterFaceProperty : FrameDataProperty
    {
        public string mCharacterId;
        public string mFaceData;
        public Texture mTexture;
        public string mFacePath = string.Empty;
        public Character.FaceType mFacetype;
        public CharacterFaceProperty(IDictionary<string, object> json, RecordDataList list, RecordData data) :
            base("face")
        {
            ReadJson(ref json, list, data);
            mIsReady = true;
        }

        /// <summary>
        /// Live path stores the file path as both face data and face path; the texture is left
        /// null, so Execute fetches it.
        /// </summary>
        public CharacterFaceProperty(Character character, Character.FaceType facetype, string filepath) :
            base("face")
        {
            mCharacterId = character.characterId;
            mFaceData = filepath;
            mFacetype = facetype;
            mFacePath = filepath;
            mIsReady = true;
        }

        /// <summary>
        /// Uses the texture cached by ReadJson when there is one; otherwise fetches path and
        /// texture from the face texture control directly. An unknown character id makes this do
        /// nothing.
        /// </summary>
        public override void Execute()
        {
            Character characterbody = FrameworkManager.Instance.mStickerFramework.GetCharacterFromCharacterId(mCharacterId);
            if (characterbody != null)
            {
                if (mTexture != null)
                {
                    characterbody.mFacePath = mFacePath;
                    characterbody.changeFace(mTexture);
                }
                else
                {
                    characterbody.mFacePath = FrameworkManager.Instance.mResourceManager.mFaceTextureControl.GetPath(mFacetype, mFaceData);
                    characterbody.changeFace(FrameworkManager.Instance.mResourceManager.mFaceTextureControl.GetTexture(mFacetype, mFaceData));
                }
            }
        }

        /// <summary>
        /// Three encodings: drafts keep the real type and data; the one specially handled face type
        /// keeps them too and is counted in the resource table; every other type is saved as
        /// FILE_PATH with fd holding, as a string, the resource id of the resolved image path.
        /// </summary>
        public override IDictionary<string, object> ToJson(ref RecordDataList recordDataList, ref RecordDataList.RecordDataListResource resource , RecordData data)
        {
            IDictionary<string, object> json = base.ToJson(ref recordDataList, ref resource, data);
            json.Add("uid", mCharacterId);
            if (FrameworkManager.Instance.mVideoFramework.mRecordDataList.mIsDraft)
            {
                json.Add("ftp", (int)mFacetype);
                json.Add("fd", mFaceData);
            }
            else if (mFacetype == Character.FaceType.FramyStar)
            {

                json.Add("ftp", (int)mFacetype);
                json.Add("fd", mFaceData);
                resource.IncFaceType((int)mFacetype, mFaceData);
            }
            else
            {
                json.Add("ftp", (int)Character.FaceType.FILE_PATH);//userimage
                int id = resource.GetResourceFileName(FrameworkManager.Instance.mResourceManager.mFaceTextureControl.GetPath(mFacetype, mFaceData));
                json.Add("fd", string.Empty + id);
            }
            return json;
        }

        public override void ReadJson(ref IDictionary<string, object> jsonobject, RecordDataList list, RecordData data)
        {
            base.ReadJson(ref jsonobject, list, data);
            mCharacterId = jsonobject["uid"].ToString();
            // ftp is saved as an int; Enum.Parse accepts the numeric string as well as a member
            // name.
            mFacetype = (Character.FaceType)System.Enum.Parse(typeof(Character.FaceType), jsonobject["ftp"].ToString());

            // FILE_PATH faces carry a resource id in fd, mapped back to a file name, which then
            // serves as both data and path.
            if (mFacetype == Character.FaceType.FILE_PATH)
            {
                mFaceData = list.mResource.GetFileNameById(int.Parse(jsonobject["fd"].ToString()));
                mFacePath = mFaceData;
                // Requests the texture with a callback; on failure mTexture stays null and Execute
                // fetches the texture itself.
                FrameworkManager.Instance.mResourceManager.mFaceTextureControl.GetTexture(mFacetype, mFaceData,
                    delegate(bool isSuccess, Texture texture)
                    {
                        if (isSuccess)
                        {
                            mTexture = texture;
                        }
                        // Ready whether or not the load succeeded; the json constructor also sets
                        // mIsReady right after ReadJson returns.
                        mIsReady = true;
                    }
                    );
            }
            else
            {
                // Other types keep fd as raw face data and derive the path through the face
                // texture control.
                mFaceData = jsonobject["fd"].ToString();
                mFacePath = FrameworkManager.Instance.mResourceManager.mFaceTextureControl.GetPath(mFacetype, mFaceData);
                FrameworkManager.Instance.mResourceManager.mFaceTextureControl.GetTexture(mFacetype, mFaceData,
                    delegate(bool isSuccess, Texture texture)
                    {
                        if (isSuccess)
                        {
                            mTexture = texture;
                        }

                        mIsReady = true;
                    }
                 );
            }
        }
    }

    //解决动态贴纸层级调序导致的显错问题
    public class FlipStickerProperty : FrameDataProperty
    {
        string stickerId;
        /// <summary>
        /// The call binds to this class's own ReadJson, which also sets mIsReady.
        /// </summary>
        public FlipStickerProperty(IDictionary<string, object> json, RecordDataList list, RecordData data) :
            base("fsp")
        {
            ReadJson(ref json, list, data);
        }

        public FlipStickerProperty(string stickerId) : base("fsp") {
            this.stickerId = stickerId;
            mIsReady = true;
        }

        /// <summary>
        /// Flips the sticker if it still exists; a missing id is ignored.
        /// </summary>
        public override void Execute()
        {
            Sticker sticker = FrameworkManager.Instance.mStickerFramework.GetSicker(stickerId);
            if (sticker != null)
            {
                sticker.flip();
            }
        }

        /// <summary>
        /// Reads the saved frame and "sid".
        /// </summary>
        public void ReadJson(ref IDictionary<string, object> json, RecordDataList list, RecordData data)
        {
            // Declared without override, so it hides the base method: calls made inside this class
            // bind here, while a call through a FrameDataProperty reference runs only the base
            // version and leaves stickerId unset.
            base.ReadJson(ref json, list, data);
            stickerId = json["sid"].ToString();
            mIsReady = true;
        }

        public override IDictionary<string, object> ToJson(ref RecordDataList recordDataList, ref RecordDataList.RecordDataListResource resource, RecordData data)
        {
            IDictionary<string, object> json = base.ToJson(ref recordDataList, ref resource, data);
            // "sid" is the name ReadJson reads back.
            json.Add("sid", stickerId);
            return json;
        }
    }

    //解决动态贴纸层级调序导致的显错问题
    public class RemoveStickerProperty : FrameDataProperty
    {
        string stickerId;
        public RemoveStickerProperty(IDictionary<string, object> json, RecordDataList list, RecordData data) :
            base("rsp")
        {
            ReadJson(ref json, list, data);
            mIsReady = true;
        }

        public RemoveStickerProperty(string stickerId) : base("rsp")
        {
            this.stickerId = stickerId;
            mIsReady = true;
        }

        /// <summary>
        /// Removes the sticker by id through the sticker framework when the entry replays.
        /// </summary>
        public override void Execute()
        {
            FrameworkManager.Instance.mStickerFramework.RemoveSticker(stickerId);
        }

        /// <summary>
        /// Reads the saved frame and "sid".
        /// </summary>
        public void ReadJson(ref IDictionary<string, object> json, RecordDataList list, RecordData data)
        {
            // Also hides the base ReadJson instead of overriding it; the json constructor sets
            // mIsReady after this call.
            base.ReadJson(ref json, list, data);
            stickerId = json["sid"].ToString();
        }

        public override IDictionary<string, object> ToJson(ref RecordDataList recordDataList, ref RecordDataList.RecordDataListResource resource, RecordData data)
        {
            IDictionary<string, object> json = base.ToJson(ref recordDataList, ref resource, data);
            json.Add("sid", stickerId);
            return json;
        }
    }

    /// <summary>
    /// Full scene snapshot: each sticker's JSON in sorted order, environment and filter animations
    /// with playback times, an image, video or VR background, and a TextProperty. Execute rebuilds
    /// the live scene from it and starts a coroutine that marks the entry ready and fires mCallBack
    /// once the scene has settled.
    /// </summary>
    public class DefaultProperty : FrameDataProperty
    {
        /// <summary>
        /// Tag passed to the timing log helper in Execute and the restore coroutines.
        /// </summary>
        public static string TAG = "defaultProperty";
        public bool isWaitFirstFrame;//是否等待第一帧
        /// <summary>
        /// Background texture captured from the scene manager or loaded by Init; VR and video
        /// backgrounds leave it null.
        /// </summary>
        private Texture mBackgroundTexture;
        public TextProperty mTextProperty;
        public Texture mTexture;
        public string mScenePath = string.Empty;
        /// <summary>
        /// Sticker JSON dictionaries in stacking order; updateFrameAddress adds a "frameaddress"
        /// map to entries whose stickers recorded per-frame data.
        /// </summary>
        public List<IDictionary<string, object>> mStricks = new List<IDictionary<string, object>>();
        public bool isInitPlay = false;
        public bool isEnd = false;
        //vbg
        public bool isVBG;
        /// <summary>
        /// Video background clip bounds and the position it had reached, replayed through
        /// SeekVideoTime, SetVideoBackGround and Seek.
        /// </summary>
        public int mVBGStartTime;
        public int mVBGEndTime;
        public int mVBGFrame;
        /// <summary>
        /// Raw video path kept for drafts, which save it as vbgpath instead of a resource id.
        /// </summary>
        public string mVBGPath = string.Empty;
        //env
        public string mEnvPkgid = string.Empty;
        public string mEnvid = string.Empty;
        /// <summary>
        /// Environment animation time from AnimationControl.getAnimationTime, restored with
        /// setBeginFrame.
        /// </summary>
        public float mEnvFrame;
        //transform
        public string mFilterPkgid = string.Empty;
        public string mFilterid = string.Empty;
        public float mFilterFrame;
        //visible
        public bool mEnvVisible = false;
        public bool mFilterVisible = false;
        //vr
        public bool mIsVr = false;
        /// <summary>
        /// VR background model; ToJson stores it as 0, 1 or 2 for plane, sphere and cylinder.
        /// </summary>
        public VR_BGMODEL mVRBGModel;
        private int timeCount = 0;
        public string mSceneBackgroundPath=string.Empty;
        public string mSceneMaskPath = string.Empty;
        public float mSceneAngle=0f;
        public int mWidth;
        public int mHeight;
        public IDictionary<string, object> mEnvCharacter;
        public IDictionary<string, object> mFilterCharacter;
        /// <summary>
        /// Loading path; mIsReady stays false until isReady or an Execute coroutine sets it.
        /// </summary>
        public DefaultProperty(IDictionary<string, object> json, RecordDataList list, RecordData data) :
            base("dft")
        {
            ReadJson(ref json, list, data);
        }

        /// <summary>
        /// Live snapshot of the current scene. It also writes into data: mIsVbg when a video
        /// background is active, and mCatpion from the text.
        /// </summary>
        public DefaultProperty(RecordDataList list, RecordData data, bool isVr) :
            base("dft")
        {
            UnityEngine.Debug.LogError("DefaultProperty isVr:" + isVr);
            mIsVr = isVr;
            StickerManager stickerManager = FrameworkManager.Instance.mStickerFramework;
            Log.E("stick count = " + stickerManager.sortedStickers.Count);
            // Walks sortedStickers so the saved list keeps stacking order; each element is the
            // ToJson(true) dictionary of the sticker with that id.
            for (int i = 0; i < stickerManager.sortedStickers.Count; ++i)
            {
                mStricks.Add(stickerManager.stickers[stickerManager.sortedStickers[i]].ToJson(true));
            }
            Character envcharacter = stickerManager.GetEnvCharacter();
            // Ids and time are captured only while visible; hidden ones keep empty strings and
            // Execute simply hides them.
            mEnvVisible = envcharacter.IsVisible;
            if (mEnvVisible)
            {
                mEnvPkgid = envcharacter.mAnimationPkgId;
                mEnvid = envcharacter.mAnimationId;
                mEnvFrame = AnimationControl.getAnimationTime(envcharacter);
            }

            Character filtercharacter = stickerManager.GetFilterCharacter();
            mFilterVisible = filtercharacter.IsVisible;
            if (mFilterVisible)
            {
                mFilterid = filtercharacter.mAnimationId;
                mFilterPkgid = filtercharacter.mAnimationPkgId;
                mFilterFrame = AnimationControl.getAnimationTime(filtercharacter);
            }
            // VR snapshots take scene, background, mask, model, size and angle from the video
            // framework and capture no texture; others capture the live background texture, path
            // and mask.
            if (mIsVr)
            {
                mScenePath = FrameworkManager.Instance.mVideoFramework.VRScenePath;
                mSceneBackgroundPath = FrameworkManager.Instance.mVideoFramework.VRSceneBackgroundPath;
                Log.E("DefaultProperty Scene Path" + mScenePath);
                mSceneMaskPath = FrameworkManager.Instance.mVideoFramework.vrScneMask;
                mVRBGModel = FrameworkManager.Instance.mVideoFramework.mModel;
                mWidth = FrameworkManager.Instance.mVideoFramework.mWidth;
                mHeight = FrameworkManager.Instance.mVideoFramework.mHeight;
                mSceneAngle = FrameworkManager.Instance.mVideoFramework.vrSceneAngle;
            }
            else
            {
                mBackgroundTexture = FrameworkManager.Instance.mSceneManager.GetTexture();
                mScenePath = FrameworkManager.Instance.mVideoFramework.BackGroundPath;
                mSceneMaskPath = FrameworkManager.Instance.mVideoFramework.mSceneMaskPath;
            }

            isVBG = FrameworkManager.Instance.mSceneManager.isVbg;
            if (isVBG)
            {
                mVBGStartTime = FrameworkManager.Instance.mSceneManager.mVBGStartTime;
                mVBGEndTime = FrameworkManager.Instance.mSceneManager.mVBGEndTime;
                Log.E("vbgFrame = " + FrameworkManager.Instance.mSceneManager.mVbgControl.mRecordFrame);
                // Current video position, which Seek restores after a replay.
                mVBGFrame = FrameworkManager.Instance.mSceneManager.mVbgControl.mRecordFrame;
                mVBGPath = FrameworkManager.Instance.mSceneManager.mVbgPath;
                data.mIsVbg = true;
            }


            // Separate TextProperty built from the live one; its mText becomes the record's
            // caption.
            mTextProperty = new TextProperty(FrameworkManager.Instance.mVideoFramework.mTextProperty);
            data.mCatpion = mTextProperty.mText;
            // Paired with DecCustomBackGround in Destory; taken for VR and video paths as well as
            // images.
            list.mResource.IncCustomBackGround(mScenePath);
            // Loads the background texture only when none was captured above.
            Init();
        }

        /// <summary>
        /// Video-making restore. Runs the game clock while stickers load, waits four further
        /// frames, then stops the clock, clears the frame pause, marks ready, seeks the video
        /// background, waits one more frame, fires the callback and re-enables the second camera.
        /// </summary>
        public IEnumerator waitFrame()
        {
            Time.timeScale = 1f;
            FrameworkManager.Instance.mVideoFramework.mTextProperty.SetPos(mTextProperty.mPos);
            StickerManager stickerManager = FrameworkManager.Instance.mStickerFramework;
            while (!stickerManager.isReady())
            {
                yield return new WaitForEndOfFrame();
            }
            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();
            // The clock is stopped before mIsFramePause is cleared and mIsReady set.
            Time.timeScale = 0f;
            FrameworkManager.Instance.mVideoFramework.mIsFramePause = false;
            mIsReady = true;
            if (isVBG)
            {
                FrameworkManager.Instance.mSceneManager.mVbgControl.Seek(mVBGFrame);
            }
            yield return new WaitForEndOfFrame();
            if (mCallBack != null)
            {
                mCallBack();
            }
            FrameworkManager.Instance.mSceneManager.mSecondCamera.enabled = true;
        }

        /// <summary>
        /// Interactive restore. Runs the clock at 1 temporarily, waits for the video background,
        /// resets sticker frames, then restores the previous time scale and fires a one-shot
        /// callback.
        /// </summary>
        public IEnumerator waitPlayVideoFrame()
        {
            float timeScale = Time.timeScale;
            Time.timeScale = 1f;
            // With no stickers and the record editor active, XcodeToUnity is told characters are
            // ready after two frames; one more frame is waited in both cases.
            if (mStricks.Count == 0)
            {
                if (FrameworkManager.Instance.mStateMachine.CurrentState.STATE_NAME.Equals(StateMachine.StateName.RECORD_EDITOR))
                {
                    yield return new WaitForEndOfFrame();
                    yield return new WaitForEndOfFrame();
                    XcodeToUnity.OnEditorCharacterReady();
                }
                yield return new WaitForEndOfFrame();
            }

            // Waits only while a video background is active and XcodeToUnity reports it not ready;
            // otherwise the loop exits at once.
            while (!XcodeToUnity.OnCheckVideoBackGroundReady() && FrameworkManager.Instance.mSceneManager.isVbg)
            {
                yield return new WaitForEndOfFrame();
            }

            mIsReady = true;
            // The callback moves into a local and the field is cleared before it runs, so it fires
            // once and a callback that registers a new mCallBack keeps it.
            OnExecuteFinish call = null;
            if (mCallBack != null)
            {
                call = mcallback;
            }
            mcallback = null;
            if (isVBG)
            {
                FrameworkManager.Instance.mSceneManager.mVbgControl.Seek(mVBGFrame);
            }
            Utility.getCheckTimeWait().outLog(TAG, "reset waitTime begin load");
            FrameworkManager.Instance.mStickerFramework.resetFrame();
            Utility.getCheckTimeWait().outLog(TAG, "reset waitTime end load");
            Time.timeScale = timeScale;
            // Pause flag follows the restored clock: 0 means paused, anything else running.
            FrameworkManager.Instance.mVideoFramework.mIsFramePause = timeScale == 0 ? true : false;
            Utility.getCheckTimeWait().outLog(TAG, "oncall waitTime begin load");
            FrameworkManager.Instance.mSceneManager.mSecondCamera.enabled = true;
            if (call != null)
            {
                call();
            }
            Utility.getCheckTimeWait().outLog(TAG, "oncall waitTime end load");
        }

        /// <summary>
        /// Rebuilds the live scene. The second camera goes off and mIsReady false first; then
        /// stickers are played or cleared, environment and filter animations restarted only when
        /// different and seeked, the background set, the text restored, and a coroutine for the
        /// current mode finishes the job and turns the camera back on.
        /// </summary>
        public override void Execute()
        {
            Utility.getCheckTimeWait().addCheckTime(TAG);
            FrameworkManager.Instance.mSceneManager.mSecondCamera.enabled = false;
            mIsReady = false;
            if (mStricks.Count > 0)
            {
                FrameworkManager.Instance.mStickerFramework.PlayStickers(mStricks);
            }
            else
            {
                Log.E(TAG + ":clear sticker!!!");
                FrameworkManager.Instance.mStickerFramework.clear(false);
            }
            if (mEnvVisible)
            {
                Character envcharacter = FrameworkManager.Instance.mStickerFramework.GetEnvCharacter();
                // Restarts the animation only when id or package differs, but always seeks to the
                // saved time.
                if (!(envcharacter.mAnimationId.Equals(mEnvid) && envcharacter.mAnimationPkgId.Equals(mEnvPkgid)))
                {
                    envcharacter.PlayAnimation(mEnvid, mEnvPkgid, 2, false);
                }
                Utility.getCheckTimeWait().outLog(TAG, "env begin load");
                AnimationControl.setBeginFrame(envcharacter, mEnvFrame);
                Utility.getCheckTimeWait().outLog(TAG, "env end load");
            }
            // Visibility is applied even when hidden, so a hidden saved state hides a live
            // environment.
            FrameworkManager.Instance.mStickerFramework.GetEnvCharacter().Show(mEnvVisible);
            if (mFilterVisible)
            {
                Character filtercharacter = FrameworkManager.Instance.mStickerFramework.GetFilterCharacter();
                if (!(filtercharacter.mAnimationId.Equals(mFilterid) && filtercharacter.mAnimationPkgId.Equals(mFilterPkgid)))
                {
                    filtercharacter.PlayAnimation(mFilterid, mFilterPkgid, 3, true);
                }
                Utility.getCheckTimeWait().outLog(TAG, "filter begin load");
                AnimationControl.setBeginFrame(filtercharacter, mFilterFrame);
                Utility.getCheckTimeWait().outLog(TAG, "filter end load");
            }
            FrameworkManager.Instance.mStickerFramework.GetFilterCharacter().Show(mFilterVisible);
            // Video background is seeked to the saved clip range before the scene is set.
            if (isVBG)
            {
                FrameworkManager.Instance.mSceneManager.SeekVideoTime(mVBGStartTime, mVBGEndTime, false);
            }
            if (mIsVr)
            {
                // Cylinder scenes need the separate background path; other VR models use only the
                // scene path. The normal scene is then hidden.
                if (mVRBGModel == VR_BGMODEL.VR_CYLINDER)
                {
                    FrameworkManager.Instance.mVideoFramework.setVrCylinderScene(mScenePath, mSceneBackgroundPath,mWidth,mHeight);
                }
                else
                {
                    FrameworkManager.Instance.mVideoFramework.setVrScene(mScenePath, mVRBGModel,mWidth,mHeight);
                }
                FrameworkManager.Instance.mSceneManager.Show(false);
            }
            else
            {
                FrameworkManager.Instance.mVideoFramework.mScenePath = mScenePath;
                FrameworkManager.Instance.mSceneManager.mFilePath = mScenePath;
                if (isVBG)
                {
                    // One-shot scene callback that just clears itself when first called.
                    FrameworkManager.Instance.mSceneManager.mCallBack = delegate(SceneManager sceneManager)
                    {
                        sceneManager.mCallBack = null;
                    };
                    FrameworkManager.Instance.mSceneManager.mVBGInfo = 0;
                    FrameworkManager.Instance.mSceneManager.SetVideoBackGround(mScenePath, mVBGStartTime, mVBGEndTime, mVBGFrame);
                }
                else
                {
                    Utility.getCheckTimeWait().outLog(TAG, "scene mask begin load");
                    FrameworkManager.Instance.mSceneManager.ChangeCustomBackground(mBackgroundTexture, mScenePath);
                    FrameworkManager.Instance.mSceneManager.SetBackGroundMask(mSceneMaskPath);
                    Utility.getCheckTimeWait().outLog(TAG, "scene mask end load");
                }
                FrameworkManager.Instance.mSceneManager.Show(true);
            }

            GameObject textGameObject = FrameworkManager.Instance.mVideoFramework.mTextProperty.mTextObject;
            Log.E("TextObject=" + (mTextProperty.mText.Length) + ":" + (mTextProperty.mTextAttrib.Length));
            // Making a video: attributed non-empty text gets its texture and is marked visible;
            // otherwise the text object is parked at the origin with the transparent texture. The
            // frame pause set here is cleared by waitFrame.
            if (FrameworkManager.Instance.mVideoFramework.mIsMakeVideo)
            {
                FrameworkManager.Instance.mVideoFramework.mIsFramePause = true;
                if (mTextProperty.mTextAttrib.Length > 0 && mTextProperty.mText.Length > 0)
                {
                    FrameworkManager.Instance.mVideoFramework.mTextProperty.ChangeTexture(textGameObject, mTextProperty.mTexture);
                    FrameworkManager.Instance.mVideoFramework.mTextProperty.mText = mTextProperty.mText;
                    FrameworkManager.Instance.mVideoFramework.mTextProperty.isTextVisible = true;
                }
                else
                {
                    FrameworkManager.Instance.mVideoFramework.mTextProperty.SetPos(Vector3.zero);
                    FrameworkManager.Instance.mVideoFramework.mTextProperty.ChangeTexture(textGameObject, TextProperty.mTransparentBackground);
                    FrameworkManager.Instance.mVideoFramework.mTextProperty.isTextVisible = false;
                }

                // The live text's frame addresses are replaced by the snapshot's before the
                // coroutine starts.
                FrameworkManager.Instance.mVideoFramework.mTextProperty.clearFrameAddress();
                FrameworkManager.Instance.mVideoFramework.mTextProperty.copyFrameAddress(mTextProperty);
                FrameworkManager.Instance.StartCoroutine(waitFrame());
            }
            else
            {
                // Interactive text: empty hides it, attributed shows the texture on the text
                // object, plain text goes to XcodeToUnity's subtitle.
                if (mTextProperty.mText.Length == 0)
                {
                    FrameworkManager.Instance.mVideoFramework.mTextProperty.SetPos(Vector3.zero);
                    Utility.SetGameObjectLayer(textGameObject, LayerMask.NameToLayer("Hide"));
                    XcodeToUnity.OnSetSubTitle(string.Empty);
                }
                else if (mTextProperty.mTextAttrib.Length > 0)
                {
                    mTextProperty.ChangeTexture(textGameObject, mTextProperty.mTexture);
                    Utility.SetGameObjectLayer(textGameObject, LayerMask.NameToLayer("Default"));
                    XcodeToUnity.OnSetSubTitle(string.Empty);
                }
                else if (mTextProperty.mText.Length > 0)
                {
                    Utility.SetGameObjectLayer(textGameObject, LayerMask.NameToLayer("Hide"));
                    XcodeToUnity.OnSetSubTitle(mTextProperty.mText);
                }
                FrameworkManager.Instance.mVideoFramework.mTextProperty.clearFrameAddress();
                FrameworkManager.Instance.mVideoFramework.mTextProperty.copyFrameAddress(mTextProperty);
                FrameworkManager.Instance.StartCoroutine(waitPlayVideoFrame());
            }
            // Puts the live text object at the snapshot position in both modes; waitFrame sets it
            // again through SetPos.
            FrameworkManager.Instance.mVideoFramework.mTextProperty.mTextObject.transform.localPosition = mTextProperty.mPos;
        }

        /// <summary>
        /// Uses the video-mode text check regardless of mode; on success the text property's
        /// texture is cached in mTexture.
        /// </summary>
        public override bool isReady()
        {
            bool ok = OnCheckVideoPropertyFileOk();
            if (ok)
            {
                mTexture = mTextProperty.mTexture;
            }
            mIsReady = ok;
            return ok;
        }

        public void resetCharacterAnimation()
        {
        }

        /// <summary>
        /// Loads a 1024x1024 RGB24 texture only for plain image backgrounds that have none yet.
        /// </summary>
        public void Init()
        {
            ResourceManager resourceManager = FrameworkManager.Instance.mResourceManager;
            if (mBackgroundTexture == null && !isVBG && !mIsVr)
            {
                mBackgroundTexture = resourceManager.LoadTexture(mScenePath, 1024, 1024, TextureFormat.RGB24);
            }
        }

        /// <summary>
        /// Hands recorded per-frame data from live stickers to the snapshot: each sticker with
        /// entries gives its map and gets a new empty one, so its next recording starts empty. The
        /// text property follows the same pattern through copyFrameAddress and clearFrameAddress.
        /// </summary>
        public void updateFrameAddress()
        {
            Sticker sticker;
            for (int i = 0; i < mStricks.Count;++i)
            {
                // An entry whose sticker was removed during the recording has no addresses to take.
                sticker = FrameworkManager.Instance.mStickerFramework.GetSicker(mStricks[i]["stickerId"].ToString());
                if (sticker != null && sticker.mFrameAddress.Count > 0)
                {
                    mStricks[i].Add("frameaddress", sticker.mFrameAddress);
                    sticker.mFrameAddress = new Dictionary<int, List<float>>();
                }
            }
            mTextProperty.copyFrameAddress(FrameworkManager.Instance.mVideoFramework.mTextProperty);
            FrameworkManager.Instance.mVideoFramework.mTextProperty.clearFrameAddress();
        }

        /// <summary>
        /// Re-keys every frame-address map by newFrame - oldFrame when the snapshot moves; oldFrame
        /// 100 and newFrame 250 turn key 120 into 270. A uniform shift keeps keys distinct, so no
        /// Add meets a duplicate.
        /// </summary>
        public override void updatePropertyFrame(int oldFrame,int newFrame)
        {
            Log.E("updatePropertyFrame :" + oldFrame + ":" + newFrame);
            for (int i = 0; i < mStricks.Count; ++i)
            {
                if (mStricks[i].ContainsKey("frameaddress"))
                {
                    Log.E("type = " + mStricks[i]["frameaddress"].GetType().ToString());
                    // Three shapes can appear: int-keyed object maps, string-keyed maps as parsed
                    // from JSON, and the live int-to-float-list maps from updateFrameAddress. Each
                    // rewrite stores a Dictionary<int, object> or Dictionary<int, List<float>>,
                    // and generic dictionaries are invariant, so once one cast matches, the
                    // rewritten value matches none of the later casts.
                    IDictionary<int, object> objectAddress = mStricks[i]["frameaddress"] as IDictionary<int,object>;
                    if(objectAddress!=null)
                    {
                        IDictionary<int, object> shiftedObjectAddress = new Dictionary<int, object>();
                        foreach (KeyValuePair<int, object> kvp in objectAddress)
                        {
                            shiftedObjectAddress.Add(kvp.Key - oldFrame + newFrame, kvp.Value);
                        }
                        mStricks[i]["frameaddress"] = shiftedObjectAddress;
                    }
                    IDictionary<string, object> jsonAddress = mStricks[i]["frameaddress"] as IDictionary<string,object>;
                    if(jsonAddress!=null)
                    {
              
                        IDictionary<int, object> shiftedJsonAddress = new Dictionary<int, object>();
                        foreach (KeyValuePair<string,object> kvp in jsonAddress)
                        {
                            // JSON keys are strings: "120" is parsed to 120 before shifting.
                            shiftedJsonAddress.Add(int.Parse(kvp.Key) - oldFrame + newFrame, kvp.Value);
                        }
                        mStricks[i]["frameaddress"] = shiftedJsonAddress;

                    }

                    IDictionary<int, List<float> > liveAddress = mStricks[i]["frameaddress"] as IDictionary<int,List<float>>;
                    if(liveAddress!=null)
                    {
                        IDictionary<int, List<float>> shiftedLiveAddress = new Dictionary<int, List<float>>();
                        List<float> copiedValues;
                        foreach (KeyValuePair<int, List<float>> kvp in liveAddress)
                        {
                            // Lists are copied element by element, so the shifted map shares no
                            // List with the old one.
                            copiedValues = new List<float>();
                            for(int j=0;j<kvp.Value.Count;++j)
                            {
                                copiedValues.Add(kvp.Value[j]);
                            }
                            shiftedLiveAddress.Add(int.Parse(kvp.Key.ToString()) - oldFrame + newFrame, copiedValues);
                        }
                        mStricks[i]["frameaddress"] = shiftedLiveAddress;
                    }
                    Log.E("type = " + mStricks[i]["frameaddress"].GetType().ToString());
                }
            }
            // Text addresses are shifted the same way but keep their original lists.
            Dictionary<int, List<float>> shiftedTextAddress = new Dictionary<int, List<float>>();
            foreach (KeyValuePair<int, List<float>> kvp in mTextProperty.mFrameAddress)
            {
                shiftedTextAddress.Add(kvp.Key- oldFrame+newFrame, kvp.Value);
            }

            mTextProperty.mFrameAddress = shiftedTextAddress;
            FrameworkManager.Instance.mVideoFramework.mTextProperty.clearFrameAddress();
        }

        /// <summary>
        /// Serialises the snapshot. First each character face image is brought into the resource
        /// folder under a content-derived name and facepath is reduced to a bare file name, so the
        /// saved record names files only inside that folder.
        /// </summary>
        public override IDictionary<string, object> ToJson(ref RecordDataList recordDataList, ref RecordDataList.RecordDataListResource resource , RecordData data)
        {
            Log.E("to json!!!");
            IDictionary<string, object> json = base.ToJson(ref recordDataList, ref resource, data);
            for (int i = 0; i < mStricks.Count; ++i)
            {
                // Every sticker JSON must hold "characterDatas" as an array of dictionaries; other
                // types make the cast throw InvalidCastException.
                IDictionary<string, object>[] characterDatas = (IDictionary<string, object>[])mStricks[i]["characterDatas"];
                for (int j = 0; j < characterDatas.Length; ++j)
                {
                    Log.E("nCharacterIndex:" + j);
                    if (characterDatas[j].ContainsKey("facepath"))
                    {
                        string oldpath = characterDatas[j]["facepath"].ToString();
                        Log.E("defaultProperty:" + oldpath);
                        // Faces already in the resource folder are only reduced to a file name
                        // below; others are copied in first.
                        if (!System.IO.File.Exists((resource.mResourceFolder + "/" + oldpath)))
                        {
                            // Relative paths are resolved against the resource table's
                            // mLastFolder.
                            string source = System.IO.Path.IsPathRooted(oldpath) ? oldpath : resource.mLastFolder + "/" + oldpath;
                            string md5;
                            // A stored facemd5 saves reading the file; otherwise the hash comes
                            // from its bytes.
                            if (characterDatas[j].ContainsKey("facemd5"))
                            {
                                md5 = characterDatas[j]["facemd5"].ToString();
                            }
                            else
                            {
                                byte[] faceBytes = System.IO.File.ReadAllBytes(source);
                                md5 = Utility.Md5Sum(faceBytes);
                            }

                            // Name is old-path hash, underscore, content hash, then "." plus the
                            // extension. Path.GetExtension already includes a dot, so "face.png"
                            // first yields "<pathhash>_<md5>..png" and the next line collapses it
                            // to ".png".
                            string filename = Utility.Md5Sum(oldpath) + "_" + md5 + "." + System.IO.Path.GetExtension(oldpath);
                            filename = filename.Replace("..", ".");
                            string newpath = resource.mResourceFolder + "/" + filename;
                            // Skipped when a file of that name exists, so the same path with the
                            // same content is copied once.
                            if (!System.IO.File.Exists(newpath))
                            {
                                Log.E("copy path to " + newpath);
                                XcodeToUnity.OnCopy(source, newpath);
                            }
                            oldpath = filename;
                        }
                        characterDatas[j]["facepath"] = System.IO.Path.GetFileName(oldpath);
                    }
                }
            }

            json.Add("isVr", mIsVr ? "1" : "0");
			int vrModelIndex;

			// Model stored as a small index; ReadJson maps it back through an array in the same
			// order, and any other model saves as 0.
			switch (mVRBGModel) {
			case VR_BGMODEL.VR_PLANE:
				vrModelIndex = 0;
				break;
			case VR_BGMODEL.VR_SPHERE:
				vrModelIndex = 1;
				break;
			case VR_BGMODEL.VR_CYLINDER:
				vrModelIndex = 2;
				break;
			default:
				vrModelIndex = 0;
				break;
			}

			json.Add("vrmodel", vrModelIndex);
            json.Add("width", mWidth);
            json.Add("height", mHeight);
            json.Add("vrsceneangle", mSceneAngle);
            // Count is written as a string; ReadJson skips reading "sticks" when it is "0".
            json.Add("stickcount", mStricks.Count.ToString());
            json.Add("sticks", mStricks);

            json.Add("envid", mEnvid);
            json.Add("envpkgid", mEnvPkgid);
            json.Add("envframe", mEnvFrame.ToString());
            json.Add("env", (mEnvVisible ? "1" : "0"));

            json.Add("transid", mFilterid);
            json.Add("transpkgid", mFilterPkgid);
            json.Add("trans", (mFilterVisible ? "1" : "0"));
            json.Add("transframe", mFilterFrame.ToString());

            // Nested text dictionary; ReadJson builds a TextProperty from it.
            json.Add("text", mTextProperty.ToJson());

            json.Add("VBG", isVBG ? "1" : "0");
            
            if (isVBG)
            {
                json.Add("vbgStart", string.Empty + mVBGStartTime);
                json.Add("vbgEnd", string.Empty + mVBGEndTime);
                json.Add("vbgframe", string.Empty + mVBGFrame);
                Log.E("vbg range =  " + mVBGStartTime + "," + mVBGEndTime);
                // Non-drafts crop the clip to mVBGStartTime..mVBGEndTime into the auto-save folder
                // and store the cropped file's resource id; drafts keep the raw path under
                // vbgpath.
                if (!recordDataList.mIsDraft)
                {
                    string path = resource.getTempResourceFileNameByFileName(mScenePath);
                    Log.E("corp video begin!!");
                    path = FrameworkManager.Instance.mResourceManager.getAutoSaveFolder() + path;
                    XcodeToUnity.OnCropVideoFile(mScenePath, path, mVBGStartTime, mVBGEndTime);
                    Log.E("current Path = " + path);
                    int resid = resource.GetResourceFileName(path);
                    json.Add("resid", resid);
                }
                else//草稿箱视频的情况
                {
                    json.Add("vbgpath", mVBGPath);
                }
            }
            else
            {
                // Image backgrounds store resource ids for the scene, the optional mask and, when
                // set, the VR background image.
                int resid = resource.GetResourceFileName(mScenePath);
                json.Add("resid", resid);

                if(mSceneMaskPath!=null && mSceneMaskPath.Length>0)
                {
                    int resmaskid = resource.GetResourceFileName(mSceneMaskPath);
                    json.Add("resmaskid", resmaskid);
                }
                if(mSceneBackgroundPath.Length>0)
                {
                    int resbgid = resource.GetResourceFileName(mSceneBackgroundPath);
                    json.Add("bgresid", resbgid);
                }
                
            }
            return json;
        }

        /// <summary>
        /// Inverse of ToJson. Optional keys keep their defaults when absent; with no "VBG" key,
        /// "resid" is required.
        /// </summary>
        public override void ReadJson(ref IDictionary<string, object> jsonObject, RecordDataList list, RecordData data)
        {
            base.ReadJson(ref jsonObject, list, data);
            // Absent stickcount is treated as 1, so "sticks" is still read; the count is not
            // compared with the array length.
            int stickCount = 1;
            if (jsonObject.ContainsKey("stickcount"))
            {
                stickCount = int.Parse(jsonObject["stickcount"].ToString());
            }
            // Cleared first, so reading twice does not duplicate stickers.
            mStricks.Clear();
            if (stickCount != 0)
            {
                // "sticks" must be an array of dictionaries; entries are added by reference.
                IDictionary<string, object>[] jsonsticks = (IDictionary<string, object>[])jsonObject["sticks"];
                for (int i = 0; i < jsonsticks.Length; ++i)
                {
                    mStricks.Add(jsonsticks[i]);
                }
            }
            // env and trans flags are read only when "envid" exists, and ids and times only for
            // the visible ones.
            if (jsonObject.ContainsKey("envid"))
            {
                mEnvVisible = jsonObject["env"].ToString().Equals("1");
                mFilterVisible = jsonObject["trans"].ToString().Equals("1");
                if (mEnvVisible)
                {
                    mEnvid = jsonObject["envid"].ToString();
                    mEnvPkgid = jsonObject["envpkgid"].ToString();
                    mEnvFrame = float.Parse(jsonObject["envframe"].ToString());
                }
                if (mFilterVisible)
                {
                    mFilterid = jsonObject["transid"].ToString();
                    mFilterPkgid = jsonObject["transpkgid"].ToString();
                    mFilterFrame = float.Parse(jsonObject["transframe"].ToString());
                }
            }

            if (jsonObject.ContainsKey("isVr"))
            {
                mIsVr = jsonObject["isVr"].ToString().Equals("1");
            }

			if (jsonObject.ContainsKey("vrmodel"))
			{
				VR_BGMODEL[] vrBgModels = {VR_BGMODEL.VR_PLANE, VR_BGMODEL.VR_SPHERE, VR_BGMODEL.VR_CYLINDER};
				// Index 0, 1, 2 selects plane, sphere, cylinder; any other index throws
				// IndexOutOfRangeException.
				mVRBGModel= vrBgModels[int.Parse(jsonObject["vrmodel"].ToString())];
			}
            if(jsonObject.ContainsKey("width"))
            {
                mWidth = int.Parse(jsonObject["width"].ToString());
            }
            if(jsonObject.ContainsKey("height"))
            {
                mHeight = int.Parse(jsonObject["height"].ToString());
            }
            if(jsonObject.ContainsKey("vrsceneangle"))
            {
                mSceneAngle=float.Parse(jsonObject["vrsceneangle"].ToString());
            }



            if (jsonObject.ContainsKey("bgresid"))
            {
                int resid = int.Parse(jsonObject["bgresid"].ToString());
                mSceneBackgroundPath = list.mResource.GetFileNameById(resid);
            }

            // With a "VBG" key this branch runs even for "0", reading resid or vbgpath if present;
            // start and end are read only for "1".
            if (jsonObject.ContainsKey("VBG"))
            {
                isVBG = jsonObject["VBG"].ToString().Equals("1");
                if (isVBG)
                {
                    mVBGStartTime = int.Parse(jsonObject["vbgStart"].ToString());
                    mVBGEndTime = int.Parse(jsonObject["vbgEnd"].ToString());
                    data.mIsVbg = isVBG;
                }
                // Without a saved vbgframe, playback resumes at the clip start.
                if (jsonObject.ContainsKey("vbgframe"))
                {
                    mVBGFrame = int.Parse(jsonObject["vbgframe"].ToString());
                }
                else
                {
                    mVBGFrame = mVBGStartTime;
                }
                
                if (jsonObject.ContainsKey("resid"))
                {
                    int resid = int.Parse(jsonObject["resid"].ToString());
                    mScenePath = list.mResource.GetFileNameById(resid);
                    if (jsonObject.ContainsKey("resmaskid"))
                    {
                        int resmaskid = int.Parse(jsonObject["resmaskid"].ToString());
                        mSceneMaskPath = list.mResource.GetFileNameById(resmaskid);
                        Log.E("msceneMaskPath = " + mSceneMaskPath);
                    }
                }
                else if (jsonObject.ContainsKey("vbgpath"))
                {
                    mScenePath = jsonObject["vbgpath"].ToString();
                    // A raw draft path that no longer exists is rebuilt under
                    // FrameworkManager.CUSTOM_SCENE from its last segment: "/old/dir/clip.mp4"
                    // becomes CUSTOM_SCENE + "clip.mp4".
                    if (!System.IO.File.Exists(mScenePath))
                    {
                        string[] pathParts = mScenePath.Split(new char[] { '/' });
                        string path = FrameworkManager.CUSTOM_SCENE + pathParts[pathParts.Length - 1];
                        mScenePath = path;
                        Log.E("current Scene Path = " + path);
                    }
                    mVBGPath = mScenePath;
                }
                Log.E("vbg range =  " + mVBGStartTime + "," + mVBGEndTime + ":" + mVBGFrame);

            }
            else
            {
                // No "VBG" key: image background, so "resid" must exist.
                int resid = int.Parse(jsonObject["resid"].ToString());
                mScenePath = list.mResource.GetFileNameById(resid);
                if (jsonObject.ContainsKey("resmaskid"))
                {
                    int resmaskid = int.Parse(jsonObject["resmaskid"].ToString());
                    mSceneMaskPath = list.mResource.GetFileNameById(resmaskid);
                    Log.E("msceneMaskPath = " + mSceneMaskPath);
                }
            }
            // Reference released again by Destory.
            list.mResource.IncCustomBackGround(mScenePath);
            // "text" must be a dictionary; its caption is mirrored into data.mCatpion as the live
            // constructor does.
            mTextProperty = new TextProperty((IDictionary<string, object>)jsonObject["text"], list);
            data.mCatpion = mTextProperty.mText;
            Init();
            // Binds the snapshot's text property to the live text object that Execute and
            // ChangeTexture work on.
            mTextProperty.mTextObject = FrameworkManager.Instance.mVideoFramework.mTextProperty.mTextObject;
        }

        public override void Destory(RecordDataList list, RecordData data)
        {
            // Releases the reference taken by either constructor.
            list.mResource.DecCustomBackGround(mScenePath);
            base.Destory(list, data);
        }

        /// <summary>
        /// Interactive check delegated to the text property, result stored in mIsReady.
        /// </summary>
        public override bool OnCheckPropertyFileOk()
        {
            mIsReady = mTextProperty.OnCheckFileReady();
            return mIsReady;
        }

        /// <summary>
        /// Video check delegated to the text property; unlike isReady this leaves mIsReady alone.
        /// </summary>
        public override bool OnCheckVideoPropertyFileOk()
        {
            return mTextProperty.OnCheckVideoReady();
        }
    }

    /// <summary>
    /// Moves the text object to a saved local position.
    /// </summary>
    public class TextMovProperty : FrameDataProperty
    {
        private Vector3 mPos;
        private Vector3 mScalePos;
        public TextMovProperty(IDictionary<string, object> json, RecordDataList list, RecordData data) :
            base("tm")
        {
            ReadJson(ref json, list, data);
            mIsReady = true;
        }

        public TextMovProperty(Vector3 pos) :
            base("tm")
        {
            mPos = pos;
            mIsReady = true;
        }

        public override void Execute()
        {
            FrameworkManager.Instance.mVideoFramework.mTextProperty.mTextObject.transform.localPosition = mPos;
        }

        public override IDictionary<string, object> ToJson(ref RecordDataList recordDataList, ref RecordDataList.RecordDataListResource resource, RecordData data)
        {
            IDictionary<string, object> json = base.ToJson(ref recordDataList, ref resource,data);
            json.Add("pos", string.Empty + mPos.x + "," + mPos.y + "," + mPos.z);
            // Also records the position converted by Utility.PosToScalePos against the second
            // camera, using the inline y offset and depth; ReadJson reads back only "pos".
            Vector3 scalePos = Utility.PosToScalePos(FrameworkManager.Instance.mSceneManager.mSecondCamera, new Vector3(mPos.x, mPos.y+0.028f, -3.413f));
            json.Add("spos", string.Empty + scalePos.x + "," + scalePos.y + "," + scalePos.z);
            return json;
        }

        public override void ReadJson(ref IDictionary<string, object> jsonobject, RecordDataList list, RecordData data)
        {
            base.ReadJson(ref jsonobject, list, data);
            string[] poss;
            poss = jsonobject["pos"].ToString().Split(new char[] { ',' });
            mPos.Set(float.Parse(poss[0]), float.Parse(poss[1]), float.Parse(poss[2]));
        }



        public override bool OnCheckPropertyFileOk()
        {
            return true;
        }

        public override bool OnCheckVideoPropertyFileOk()
        {
            return true;
        }
    }

    /// <summary>
    /// Records a text visibility change and, when hiding, the text that was showing. Execute is
    /// empty, so replaying this entry changes nothing in the scene.
    /// </summary>
    public class TextVisibleProperty : FrameDataProperty
    {
        private bool mVisible;
        private string mText = string.Empty;
        public TextVisibleProperty(IDictionary<string, object> json, RecordDataList list, RecordData data) :
            base("tv")
        {
            ReadJson(ref json, list, data);
            mIsReady = true;
        }

        public TextVisibleProperty(bool bVisible) :
            base("tv")
        {
            mVisible = bVisible;
            if (!mVisible)
            {
                mText = FrameworkManager.Instance.mVideoFramework.mTextProperty.mText;
            }
            mIsReady = true;
        }

        public override void Execute()
        {

        }

        public override IDictionary<string, object> ToJson(ref RecordDataList recordDataList, ref RecordDataList.RecordDataListResource resource, RecordData data)
        {
            IDictionary<string, object> json = base.ToJson(ref recordDataList, ref resource, data);
            json.Add("vis", mVisible ? "1" : "0");
            json.Add("st", mText);
            return json;
        }

        public override void ReadJson(ref IDictionary<string, object> jsonobject, RecordDataList list, RecordData data)
        {
            base.ReadJson(ref jsonobject, list, data);
            mVisible = jsonobject["vis"].ToString().Equals("1");
            mText = jsonobject["st"].ToString();
        }
    }

    /// <summary>
    /// Text animation chosen by database id; Init joins text_animation with resources on file name
    /// and Execute hands the rows to the live text property.
    /// </summary>
    public class TextAnimationProperty : FrameDataProperty
    {
        private int mTextAnimationId;
        private List<IDictionary<string, string>> mRowData;
        public TextAnimationProperty(IDictionary<string, object> json, RecordDataList list, RecordData data) :
            base("ta")
        {
            ReadJson(ref json, list, data);
        }

        public TextAnimationProperty(int animationId) :
            base("ta")
        {
            mTextAnimationId = animationId;
            Init();
        }

        public override IDictionary<string, object> ToJson(ref RecordDataList recordDataList, ref RecordDataList.RecordDataListResource resource, RecordData data)
        {
            IDictionary<string, object> json = base.ToJson(ref recordDataList, ref resource,data);
            json.Add("id", mTextAnimationId);
            return json;
        }

        public override void ReadJson(ref IDictionary<string, object> jsonobject, RecordDataList list, RecordData data)
        {
            base.ReadJson(ref jsonobject, list, data);
            mTextAnimationId = int.Parse(jsonobject["id"].ToString());
            Init();
        }

        public void Init()
        {
            string sql = "SELECT * FROM text_animation, resources WHERE text_animation.id = " + mTextAnimationId + " AND text_animation.animation_name = resources.file_name;";
            mRowData = FrameworkManager.Instance.mResourceManager.Query(sql);
            mIsReady = true;
        }

        public override void Execute()
        {
            FrameworkManager.Instance.mVideoFramework.mTextProperty.SetAnimation(mRowData);
        }
    }

    /// <summary>
    /// Video background entry: ToJson saves the file's resource id with begin, end and seek;
    /// ReadJson restores the file name only, and Execute plays it through SetVideoBackGround with
    /// the fixed arguments 0, -1, 0.
    /// </summary>
    public class VBGProperty : FrameDataProperty
    {
        private string mVideoFileName;
        private int mSeekTime;
        private int mBeginFrame;
        private int mEndFrame;
        public VBGProperty(IDictionary<string, object> json, RecordDataList list, RecordData data) :
        base("vbg")
        {
            ReadJson(ref json, list, data);
        }

        public VBGProperty(string filename, int beginFrame, int endFrame, int seekTime) :
            base("vbg")
        {
            mVideoFileName = filename;
            mBeginFrame = beginFrame;
            mEndFrame = endFrame;
            mSeekTime = seekTime;
            Init();
        }

        public override IDictionary<string, object> ToJson(ref RecordDataList recordDataList, ref RecordDataList.RecordDataListResource resource , RecordData data)
        {
            IDictionary<string, object> json = base.ToJson(ref recordDataList, ref resource,data);
            json.Add("id", resource.GetResourceFileName(mVideoFileName));
            json.Add("begin", mBeginFrame);
            json.Add("end", mEndFrame);
            json.Add("seek", mSeekTime);
            return json;
        }

        public override void ReadJson(ref IDictionary<string, object> jsonobject, RecordDataList list, RecordData data)
        {
            base.ReadJson(ref jsonobject, list, data);
            mVideoFileName = list.mResource.GetFileNameById(int.Parse(jsonobject["id"].ToString()));
            Init();
        }

        public void Init()
        {
            mIsReady = true;
        }

        public override void Execute()
        {
            FrameworkManager.Instance.mSceneManager.SetVideoBackGround(mVideoFileName,0,-1,0);
        }
    }
}
