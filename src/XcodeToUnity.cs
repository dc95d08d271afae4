/*
 * Connects a native host app to the Unity scene on Android. JSON strings arrive at the public
 * void(string) handlers, which parse them with JsonFx and drive the shared framework objects: the
 * state machine, video framework, sticker manager and resource manager. Static methods report back
 * to a Java class through one shared AndroidJavaClass handle, and a few call entry points of a
 * native library. Awake must run first to set the singleton and build the command table that
 * ExecuteList uses; InitResourceManager must run before any Java callback because it creates the
 * Java handle. Several coroutines wait for one or more end-of-frame points so the scene can settle
 * before the next step, and a small XOR transform reads and writes files whose paths are marked
 * with '!'.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using JsonFx.Json;
using System.IO;
using System.Security;
using System.Text;
using System.Runtime.InteropServices;

[AddComponentMenu("UTW/XcodeToUnity")]
public class XcodeToUnity: MonoBehaviour {

    private const int IOS_DEFAULT_HEIGHT = 640;
    private const int IOS_BUTTOM_HEIGHT = 436;
    public const float RATIO = 0.31875002f;

    /// <summary>
    /// Java class handle shared by every static callback below. It stays null until
    /// InitResourceManager creates it, so any callback made earlier throws NullReferenceException.
    /// </summary>
    private static AndroidJavaClass mCls;

    /// <summary>
    /// Set in Awake to the instance that woke most recently and read through Instance; coroutines
    /// such as InitSceneManager call handlers through it.
    /// </summary>
    private static XcodeToUnity _Instance;

    /// <summary>
    /// Entry points of the native library "Image", bound by name. This class reaches them only
    /// through thin static wrappers (OnWriteTextFile, encodeToFile, OnInitCaptureTexture,
    /// stopRecordVideo, videoReset, OnGetRecordState, VideoMerge). Calling one where the library
    /// cannot be loaded throws DllNotFoundException.
    /// </summary>
    [DllImport("Image", EntryPoint = "writeText")]
    private static extern void writeText(string filepath, string text);

    [DllImport("Image", EntryPoint = "initCaptureTexture")]
    private static extern void initCaptureTexture(int textureId);

    [DllImport("Image", EntryPoint = "start")]
    private static extern bool start(string filename, string soundfile, int maxFrames);

    [DllImport("Image", EntryPoint = "addFramePoint")]
    public static extern bool addFramePoint(byte[] array, int width, int height);

    [DllImport("Image", EntryPoint = "addGlFrame")]
    public static extern bool addGlFrame();

    [DllImport("Image", EntryPoint = "stop")]
    public static extern bool stop();

    [DllImport("Image", EntryPoint = "checkExportMovieFinish")]
    private static extern bool checkExportMovieFinish();

    [DllImport("Image", EntryPoint = "mergeSound")]
    private static extern bool mergeSound(string inMusic, string inSound, int inMaxFrame, string outSound);

    [DllImport("Image", EntryPoint = "videoMerge")]
    private static extern bool videoMerge(string inSound, string inVideo, int maxFrame, string outFile);

    [DllImport("Image", EntryPoint = "getRecordState")]
    private static extern int getRecordState();

    [DllImport("Image", EntryPoint = "reset")]
    private static extern void reset();

    [DllImport("Image", EntryPoint = "encodeFile")]
    private static extern void encodeFile(string filename, string key, int length);

    [DllImport("Image", EntryPoint = "releaseAllocMemory")]
    public static extern void releaseAllocMemory();
    /// <summary>
    /// Command table filled once in Awake: the name of each public instance void(string) method,
    /// mapped to a delegate bound to this instance. ExecuteList looks commands up here, so renaming
    /// a handler changes the command name the host must send.
    /// </summary>
    private Dictionary<string, cmd> mFuncMap = new Dictionary<string, cmd>();

    /// <summary>
    /// Counts PlayAnimation and ChangeCharacterFace calls. Once it passes mCheckCount it wraps to
    /// 0, so from 0 it runs 1,2,3,4,5 and then 0 on the sixth call.
    /// </summary>
    private int mClearCount = 0;
    private int mCheckCount = 5;

    /// <summary>
    /// Set on the first InitResourceManager call, so the resource, folder and Java-handle setup
    /// runs only once even if the host sends the init message again.
    /// </summary>
    public bool isInitResource = false;
    /// <summary>
    /// Stays true while a waitForClear coroutine is pending. ClearVideoClip drops any request that
    /// arrives while it is true, so two clears never overlap.
    /// </summary>
    private bool isClear = false;

    /// <summary>
    /// True only while SetTextWithFilename parses the caption and applies click bounds; other code
    /// can read it to tell that a text update is in progress.
    /// </summary>
    public static bool isSetText = false;

    /// <summary>
    /// Default Java class name. InitResourceManager replaces it when the init JSON has a "class"
    /// key, before mCls is created from it.
    /// </summary>
    private static string ANDROID_CLASS_NAME = "com.bravenix.moment.framework.unity.UnityToAndroid";

    /// <summary>
    /// Last filename, attribute string and caption received by SetTextWithFilename. They stay
    /// static so other code can read the current text after the call.
    /// </summary>
    public static string mTextFilename = string.Empty;
    public static string mFileAttrib = string.Empty;
    public static string mCaption = string.Empty;
    /// <summary>
    /// Parses each caption passed to SetTextWithFilename before the text is applied.
    /// </summary>
    private DevelopConsole mConsole = new DevelopConsole();

    /// <summary>
    /// Returns a text file's contents. If the second-to-last character of the path is '!', all
    /// bytes are XOR-transformed with the file name as the key and then decoded as UTF-8; otherwise
    /// the file is read as plain text. For example, "dir/notes!a" uses the key "notes!a", while
    /// "dir/notes.txt" is read directly.
    /// </summary>
    public static string OnLoadEncodeTextFile(string filepath)
    {
        string[] folders = filepath.Split('/');

        // Assumes the path has at least two characters; a shorter path throws
        // IndexOutOfRangeException here.
        if (filepath[filepath.Length - 2] == '!')
        {
            byte[] bytes = File.ReadAllBytes(filepath);
            string key = folders[folders.Length - 1];
            // The key is the last path segment and the whole file length is transformed, so
            // transform starts at key index length % key length.
            transform(ref bytes, key, bytes.Length);
            
            return Encoding.UTF8.GetString(bytes);
        }
        return File.ReadAllText(filepath);
    }

    /// <summary>
    /// Throws if no instance has run Awake yet, so static callers fail loudly instead of getting a
    /// null reference.
    /// </summary>
    public static XcodeToUnity Instance
    {
        get
        {
            if (_Instance == null)
            {
                throw new Exception("GameObject of XcodeToUnity is missing");
            }
            
            return _Instance;
        }
    }

    /// <summary>
    /// Registers this component as the singleton and builds the command table. Both must happen
    /// before the host sends any message or command list.
    /// </summary>
    void Awake()
    {
        _Instance = this;
        // ExecuteList runs the commands that take one JSON string by name.
        foreach (System.Reflection.MethodInfo m in GetType().GetMethods(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.DeclaredOnly))
        {
            // Only public void methods that are declared on this class, are non-static and take
            // exactly one string are registered. Static methods such as SetAnimationChoice and
            // no-argument methods such as BackToPreviousState or ClearVREditorSticker cannot be
            // sent through ExecuteList.
            if (m.ReturnType == typeof(void) && m.GetParameters().Length == 1 && m.GetParameters()[0].ParameterType == typeof(string))
            {
                // The delegate is bound to this instance, so commands always act on the component
                // that ran Awake. The key is the plain method name, and a later method with the
                // same name would overwrite an earlier one.
                mFuncMap[m.Name] = (cmd)Delegate.CreateDelegate(typeof(cmd), this, m);
            }
        }
        // ErrorHandle is initialised here, before any handler runs, because handlers read its
        // defaults (max frame, animation types, capture size).
        ErrorHandle.init();
        Screen.fullScreen = false;
        Log.E("XcodeToUnity awak!!");
    }

    /// <summary>
    /// Returns the parsed JSON object as an IDictionary, or null for an empty string. The as-cast
    /// also yields null when the JSON top level is not an object.
    /// </summary>
    private System.Collections.IDictionary getDictionaryFromJson(string jsonString)
    {
        if (jsonString.Length > 0)
        {
            return JsonFx.Json.JsonReader.Deserialize(jsonString) as System.Collections.IDictionary;
        }
        else 
        {
            Log.M("jsonstring is null");
            return null;
        }
    }

    /// <summary>
    /// Ignores its argument. Because it is a public void(string) method, it is still in the command
    /// table, so command lists that name it complete without error.
    /// </summary>
    public void SetLocalUserId(string jsonString) 
    {
    }

    /// <summary>
    /// Moves the state machine to the state whose enum number is in "state". The switch goes
    /// through the video framework, and only when there is no current state or the target differs
    /// from it, so resending the same state does nothing.
    /// </summary>
    public void ChangeState(string jsonString) 
    {
        Log.E("[ Unity ] Receive message from Xcode: ChangeState: " + jsonString);
        System.Collections.IDictionary parameters = JsonReader.Deserialize(jsonString) as System.Collections.IDictionary;

        // Enum.ToObject does not check the number, so an undefined value becomes an unnamed
        // StateName, which is passed on unchanged.
        int state_id = int.Parse(parameters["state"].ToString());
        StateMachine.StateName stateName = (StateMachine.StateName)(System.Enum.ToObject(typeof(StateMachine.StateName), state_id));
        if (FrameworkManager.Instance.mStateMachine.CurrentState != null)
        {
            if (FrameworkManager.Instance.mStateMachine.CurrentState.STATE_NAME != stateName)
            {
                FrameworkManager.Instance.mVideoFramework.ChangeState(stateName);
            }
        }
        else
        {
            FrameworkManager.Instance.mVideoFramework.ChangeState(stateName);
        }
       
    }

    /// <summary>
    /// Takes no argument, so it is not in the command table and cannot be run through ExecuteList.
    /// </summary>
    public void BackToPreviousState() 
    {
        FrameworkManager.Instance.mStateMachine.BackToPreviousState();
    
    }

    /// <summary>
    /// Plays an animation on a character. The animation type is given as a name and turned into its
    /// index in ErrorHandle.animation_type; in single-clip mode the recorded clip list and the
    /// host's music are cleared afterwards.
    /// </summary>
    public void PlayAnimation(string jsonString) 
    {
        mClearCount++;
        if (mClearCount > mCheckCount)
        {
            mClearCount = 0;
        }
        Log.E("[ Unity ] Receive message from Xcode: PlayAnimation: " + jsonString);
        System.Collections.IDictionary parameters = JsonReader.Deserialize(jsonString) as System.Collections.IDictionary;
        // Requires the package-id key; without it nothing is played and only the raw JSON is
        // logged. The other keys are read without checks, so a missing one throws.
        if (parameters.Contains(ResourceManager.PKGID)) 
        {
            string characterId = parameters["characterId"].ToString();
            string model = parameters["model"].ToString();
            string animationPkgId = parameters[ResourceManager.PKGID].ToString();
            string animationId = parameters[ResourceManager.ID].ToString();
            string type = parameters["type"].ToString();
            int type_id = 0;
            // Linear search by name. An unknown type leaves type_id at 0, the same as the first
            // listed type; for a list of three names where "b" is second, "b" gives 1.
            for (int i = 0; i < ErrorHandle.animation_type.Length; i++)
            {
                if (ErrorHandle.animation_type[i].Equals(type))
                {
                    type_id = i;
                    break;
                }
            }

         
            FrameworkManager.Instance.mVideoFramework.SetAnimation(characterId, animationPkgId, animationId, type_id);
            // In single-clip mode each change replaces the recording, so the clip list is cleared
            // after the animation is set.
            if (FrameworkManager.Instance.mVideoFramework.mRecordDataList.mIsSingleClip)
            {
                FrameworkManager.Instance.mVideoFramework.mRecordDataList.Clear();
                ClearMusic();
            }
        }
        else
        {
            Log.E("wrong format = " + jsonString);
        }

    }

    /// <summary>
    /// Equips one accessory on a character. It then sends the right-side character's full equipment
    /// to the host and copies the same accessory to every other character in any sticker that needs
    /// a face and has the same face data.
    /// </summary>
    public void EquipAccessory(string jsonString) 
    {
        Log.E("[ Unity ] Receive message from Xcode: EquipAccessory: " + jsonString);
       
        System.Collections.IDictionary parameters = JsonReader.Deserialize(jsonString) as System.Collections.IDictionary;
        // Tests the raw JSON text for the package-id key name as a substring rather than looking
        // up the parsed key, then reads the parsed keys without checks.
        if (jsonString.Contains(ResourceManager.PKGID))
        {
            string characterId = parameters["characterId"].ToString();
            string accessoryId = parameters[ResourceManager.ID].ToString();
            string accessoryPkgId = parameters[ResourceManager.PKGID].ToString();
            FrameworkManager.Instance.mVideoFramework.EquipAccessory(characterId, accessoryId, accessoryPkgId);
            Character character = FrameworkManager.Instance.mStickerFramework.GetRightCharacter();
            if (character != null)
            { 
                string ids, pkgids;
                // GetEquipItems fills package ids first and ids second; note the swapped order
                // when they are passed on to RefreshAccessoryStatus.
                character.Avatar.GetEquipItems(out pkgids, out ids);
                
                RefreshAccessoryStatus(true, ids, pkgids, character.characterId);
                string facedata = character.mCharacterFaceData;
                Sticker sticker = null;
                for (int x = 0; x < FrameworkManager.Instance.mStickerFramework.sortedStickers.Count; x++)
                {
                    sticker = FrameworkManager.Instance.mStickerFramework.GetSicker(FrameworkManager.Instance.mStickerFramework.sortedStickers[x]);
                    // update other faces
                    foreach (KeyValuePair<Character.Position, Character>  item in sticker.characters)
                    {
                        Log.E("facedata = " + item.Value.mCharacterFaceData + ":" + facedata + ":" + item.Value.needFace);
                        // Matches by face data but skips the character named in the request,
                        // because that one was already equipped through the video framework above.
                        if (item.Value.needFace && item.Value.mCharacterFaceData.Equals(facedata) && !item.Value.characterId.Equals(characterId))
                        {
                            Log.E("EquiptWithPKGId:" + accessoryId + ":" + accessoryPkgId);
                            // The false argument is passed for these copies only; the requested
                            // character went through VideoFramework.EquipAccessory instead.
                            item.Value.EquiptWithPKGId(accessoryId, accessoryPkgId, false);
                        }
                    }
                }
            }
            if (FrameworkManager.Instance.mVideoFramework.mRecordDataList.mIsSingleClip)
            {
                FrameworkManager.Instance.mVideoFramework.mRecordDataList.Clear();
            }
        }
        else 
        {
            Log.E("wrong format :" + jsonString);
        }
        
    }

    /// <summary>
    /// Equips a comma-joined set of accessories in one call. It requires the plural package-ids key
    /// and otherwise logs and returns. Unlike EquipAccessory, it does not copy the set to other
    /// characters or notify the host.
    /// </summary>
    public void EquipAccessorySet(string jsonString)
    {
        Log.M("[ Unity ] Receive message from Xcode: EquipAccessorySet: " + jsonString);

        System.Collections.IDictionary parameters = JsonReader.Deserialize(jsonString) as System.Collections.IDictionary;
        if (parameters.Contains(ResourceManager.PKGIDS))
        {
            string characterId = parameters["characterId"].ToString();
            string accessoryIds = parameters[ResourceManager.IDS].ToString();
            string accessoryPkgIds = parameters[ResourceManager.PKGIDS].ToString();
            FrameworkManager.Instance.mVideoFramework.EquipAccessorySet(characterId, accessoryIds, accessoryPkgIds);
            
            if (FrameworkManager.Instance.mVideoFramework.mRecordDataList.mIsSingleClip)
            {
                FrameworkManager.Instance.mVideoFramework.mRecordDataList.Clear();
            }
        }
        else 
        {
            Log.E("wrong fromat:" + jsonString);
        }
    }

    /// <summary>
    /// Removes an accessory. It reads the character from the "character_id" key, unlike the other
    /// handlers, which use "characterId". Single-clip recordings are cleared afterwards, as in the
    /// equip handlers.
    /// </summary>
    public void UnEquipAccessory(string jsonString)
    {
        Log.M("[ Unity ] Receive message from Xcode: EquipAccessorySet: " + jsonString);

        System.Collections.IDictionary parameters = JsonReader.Deserialize(jsonString) as System.Collections.IDictionary;
        if (parameters.Contains(ResourceManager.PKGID))
        {
            string characterId = parameters["character_id"].ToString();
            string assessoryIds = parameters[ResourceManager.ID].ToString();
            string assessoryPkgIds = parameters[ResourceManager.PKGID].ToString();
            FrameworkManager.Instance.mVideoFramework.UnEquipAccessory(characterId, assessoryIds, assessoryPkgIds);

            if (FrameworkManager.Instance.mVideoFramework.mRecordDataList.mIsSingleClip)
            {
                FrameworkManager.Instance.mVideoFramework.mRecordDataList.Clear();
            }
        }
        else
        {
            Log.E("wrong fromat:" + jsonString);
        }
    }


    /// <summary>
    /// Waits for two end-of-frame points before showing the character, so the animation set just
    /// before has been applied and the first visible frame is not the old pose.
    /// </summary>
    private IEnumerator waitForFrame(Character character)
    {
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        character.Show(true);
    }

    /// <summary>
    /// Plays a randomly chosen default photo animation on the right-side character. The ids in
    /// "photo_ids" are 1-based positions into the default photo-animation id and package-id arrays
    /// that InitResourceManager stores.
    /// </summary>
    public void PlayPhotoAnimation(string jsonString)
    {
        Log.M("[ Unity ] Receive message from Xcode: PlayPhotoAnimation: " + jsonString);

        System.Collections.IDictionary parameters = JsonReader.Deserialize(jsonString) as System.Collections.IDictionary;
        string animationIds = parameters["photo_ids"].ToString();

        // An empty list returns early, so Random.Range is never called with an empty range.
        if (animationIds.Length <= 0)
        {
            return;
        }
        string[] ids = parameters["photo_ids"].ToString().Split(',');

        if (ids != null && ids.Length > 0)
        {
            
            Character character = FrameworkManager.Instance.mStickerFramework.GetRightCharacter();
            
            if (character != null)
            {
                // Random.Range with int arguments excludes the upper bound, so for "2,5" the index
                // is 0 or 1.
                int index = UnityEngine.Random.Range(0, ids.Length);
                if (FrameworkManager.Instance.mStateMachine.CurrentState != null)
                {
                    // For "2,5", picking index 1 reads "5" and uses entry 4 of both default
                    // arrays, so each id must be between 1 and the array length.
                    int animationId = int.Parse(ids[index]) - 1;
                    string[] animationIdList = (string[])FrameworkManager.Instance.mResourceManager.GetValue(ResourceManager.DEFAULT_PHOTO_ANIMATION_IDS);
                    string[] animationPkgIds = (string[])FrameworkManager.Instance.mResourceManager.GetValue(ResourceManager.DEFAULT_PHOTO_ANIMATION_PKGIDS);
                    int type = (int)ANIMATION_TYPE.ANIM_SINGLE;
                    character.PlayAnimation(animationIdList[animationId], animationPkgIds[animationId], type, false);
                }
               
                // The character is shown after the delay even when no state is active and no
                // animation was started.
                FrameworkManager.Instance.StartCoroutine(waitForFrame(character));
            }
        }
    }

    public void UnloadUnusedAsset()
    {
        FrameworkManager.Instance.UnloadUnusedAssets();
    }


    /// <summary>
    /// Runs one frame after InitResourceManager. It asks for the reset state of the normal
    /// workspace and then of the VR workspace, so the host receives two OnResetState calls in that
    /// order, then initialises the scene manager and finally signals readiness to the host.
    /// </summary>
    private IEnumerator InitSceneManager()
    {
        yield return new WaitForEndOfFrame();
        Log.E("begin init scenemanager");
        // GetResetState reads only the "isvr" key, so each of these small objects selects one
        // workspace.
        IDictionary<string, object> json = new Dictionary<string, object>();
        json.Add("isvr", "0");
        Instance.GetResetState(JsonWriter.Serialize(json));

        IDictionary<string, object> vrJson = new Dictionary<string, object>();
        vrJson.Add("isvr", "1");
        Instance.GetResetState(JsonWriter.Serialize(vrJson));
        FrameworkManager.Instance.mSceneManager.InitSceneManager();
        Log.E("end init scenemanager");
        OnUnity3dReady();
    }

    /// <summary>
    /// Applies the host's first configuration: database, package and custom-scene folders,
    /// auto-save folders, optional max frame, cache folder and default accessory, animation, model,
    /// photo animation, environment and filter, then the Java class and the VR video texture. Later
    /// calls skip all of this but still restart InitSceneManager.
    /// </summary>
    public void InitResourceManager(string jsonString)   
    {
        if (!isInitResource)
        {
            isInitResource = true;
            // Attaches the calling thread to the Java VM before any AndroidJavaClass is created
            // below.
            AndroidJNI.AttachCurrentThread();
            Log.E("Bravenix unity version = " + ErrorHandle.UnityVersion);
            System.Collections.IDictionary parameters = JsonReader.Deserialize(jsonString) as System.Collections.IDictionary;
            FrameworkManager.DB_FOLDER = parameters["dbpath"].ToString();
            FrameworkManager.PACKAGE_FOLDER = parameters["packagepath"].ToString();
            FrameworkManager.CUSTOM_SCENE = parameters["custom_scene_path"].ToString();
            if (parameters.Contains("auto_save_path"))
            {
                // Appends '/' and then collapses doubled slashes: "/data/auto" becomes
                // "/data/auto/", and "/data/auto/" becomes "/data/auto//" and then "/data/auto/".
                FrameworkManager.AUTO_SAVE_FOLDER = (parameters["auto_save_path"].ToString() + "/").Replace("//", "/");
                // Every "auto" in the path is replaced, so "/x/autosave/" gives "/x/vr_autosave/";
                // a parent folder containing "auto" changes as well.
                FrameworkManager.VR_AUTO_SAVE_FOLDER = FrameworkManager.AUTO_SAVE_FOLDER.Replace("auto", "vr_auto");
            }
            else
            {
                // Without an explicit path, both auto-save folders are placed under the package
                // folder, using the same slash collapsing.
                FrameworkManager.AUTO_SAVE_FOLDER = (FrameworkManager.PACKAGE_FOLDER + "/autosave/").Replace("//", "/");
                FrameworkManager.VR_AUTO_SAVE_FOLDER = (FrameworkManager.PACKAGE_FOLDER + "/vr_autosave/").Replace("//", "/");
            }

            if (parameters.Contains("lastanimationuserid"))
            {
                ErrorHandle.mLastPlayAnimationUser = parameters["lastanimationuserid"].ToString();
            }
            
            

            if (parameters.Contains("maxframe"))
            {
                // A value of 0 keeps the current default, and any other value, including a
                // negative one, replaces it. SetMaxRecordFrame, by contrast, accepts 0 and ignores
                // negatives.
                int value = int.Parse(parameters["maxframe"].ToString());
                if (value != 0)
                {
                    ErrorHandle.mDefaultMaxFrame = value;
                }
            }
            if (parameters.Contains("catch_folder"))
            {
                FrameworkManager.mCatchFolder = parameters["catch_folder"].ToString();
            }
            // Each default group is an object holding id and package-id keys, and it must hold
            // them if present, because the casts and lookups here are not checked.
            if (parameters.Contains(ResourceManager.DEFAULT_ACCESSORYS))
            {
                IDictionary<string, object> accessory = (IDictionary<string, object>)parameters[ResourceManager.DEFAULT_ACCESSORYS];
                FrameworkManager.Instance.mResourceManager.SetValue(ResourceManager.DEFAULT_ACCESSORY_IDS, accessory[ResourceManager.IDS].ToString());
                FrameworkManager.Instance.mResourceManager.SetValue(ResourceManager.DEFAULT_ACCESSORY_PKGIDS, accessory[ResourceManager.PKGIDS].ToString());
            }

            if (parameters.Contains(ResourceManager.DEFAULT_ANIMTION))
            {
                IDictionary<string, object> defaultAnimation = (IDictionary<string, object>)parameters[ResourceManager.DEFAULT_ANIMTION];
                FrameworkManager.Instance.mResourceManager.SetValue(ResourceManager.DEFAULT_ANIMATION_ID, defaultAnimation[ResourceManager.ID].ToString());
                FrameworkManager.Instance.mResourceManager.SetValue(ResourceManager.DEFAULT_ANIMATION_PKGID, defaultAnimation[ResourceManager.PKGID].ToString());
                FrameworkManager.Instance.mResourceManager.SetValue(ResourceManager.DEFAULT_ANIMATION_TYPE, defaultAnimation[ResourceManager.TYPE].ToString());
            }

            if (parameters.Contains(ResourceManager.DEFAULT_MODEL))
            {
                IDictionary<string, object> defaultModel = (IDictionary<string, object>)parameters[ResourceManager.DEFAULT_MODEL];
                FrameworkManager.Instance.mResourceManager.SetValue(ResourceManager.DEFAULT_MODEL_ID, defaultModel[ResourceManager.ID].ToString());
                FrameworkManager.Instance.mResourceManager.SetValue(ResourceManager.DEFAULT_MODEL_PKGID, defaultModel[ResourceManager.PKGID].ToString());
            }
            if (parameters.Contains(ResourceManager.DEFAULT_PHOTO_ANIMATION))
            {
                IDictionary<string, object> defaultPhotoAnimation = (IDictionary<string, object>)parameters[ResourceManager.DEFAULT_PHOTO_ANIMATION];
                // Photo-animation ids are stored as string arrays, split on commas;
                // PlayPhotoAnimation indexes them directly.
                FrameworkManager.Instance.mResourceManager.SetValue(ResourceManager.DEFAULT_PHOTO_ANIMATION_IDS, defaultPhotoAnimation[ResourceManager.IDS].ToString().Split(','));
                FrameworkManager.Instance.mResourceManager.SetValue(ResourceManager.DEFAULT_PHOTO_ANIMATION_PKGIDS, defaultPhotoAnimation[ResourceManager.PKGIDS].ToString().Split(','));
            }
            if (parameters.Contains(ResourceManager.DEFAULT_ENV))
            {
                IDictionary<string, object> defaultEnv = (IDictionary<string, object>)parameters[ResourceManager.DEFAULT_ENV];
                FrameworkManager.Instance.mResourceManager.SetValue(ResourceManager.DEFAULT_ENV_MODEL, defaultEnv[ResourceManager.ID].ToString());
                FrameworkManager.Instance.mResourceManager.SetValue(ResourceManager.DEFAULT_ENV_PKGID, defaultEnv[ResourceManager.PKGID].ToString());
            }
            if (parameters.Contains(ResourceManager.DEFAULT_FILTER))
            {
                IDictionary<string, object> defaultFilter = (IDictionary<string, object>)parameters[ResourceManager.DEFAULT_FILTER];
                FrameworkManager.Instance.mResourceManager.SetValue(ResourceManager.DEFAULT_FILTER_MODEL, defaultFilter[ResourceManager.ID].ToString());
                FrameworkManager.Instance.mResourceManager.SetValue(ResourceManager.DEFAULT_FILTER_PKGID, defaultFilter[ResourceManager.PKGID].ToString());
            }
            if (parameters.Contains("class"))
            {
                ANDROID_CLASS_NAME = parameters["class"].ToString();
                Log.E("class name = " + ANDROID_CLASS_NAME);
            }
            // Without "class" the default class name is kept. Every host callback in this class
            // calls through mCls, including OnInitVrSurface a few lines below.
            mCls = new AndroidJavaClass(ANDROID_CLASS_NAME);
                
            // The VR capture texture is stored in the resource manager, and its native texture id
            // and size are handed to the host so the host can render into it. This must follow the
            // mCls creation above.
            Texture2D texture = new Texture2D(ErrorHandle.mVrCaptureWidth, ErrorHandle.mVrCaptureHeight, TextureFormat.RGB24, false);
            FrameworkManager.Instance.mResourceManager.SetValue(ResourceManager.VRVIDEOTEXTURE, texture);
            OnInitVrSurface(texture.GetNativeTextureID(), texture.width, texture.height);
            FrameworkManager.Instance.mResourceManager.InitResource();
        }
        // Started on every call, including repeated ones, so each init message leads to fresh
        // reset-state reports and another readiness signal.
        FrameworkManager.Instance.StartCoroutine(InitSceneManager());
    }


    #region Make Video Menu Share

    /// <summary>
    /// Only logs a warning; video is produced through MakeRecordVideo instead.
    /// </summary>
    public void MakeVideo(string jsonString)
    {
        Debug.LogWarning("[ Unity ] Not support MakeVideo: " + jsonString);
    }

    /// <summary>
    /// The argument is ignored, so internal callers pass string.Empty.
    /// </summary>
    public void CancelVideo(string jsonString) 
    {
        FrameworkManager.Instance.mVideoFramework.eventDispatcher.CancelVideo();
    }

    #endregion

    #region Pin2D Function

    /// <summary>
    /// Sets the current state's background from "bgpath". Defaults are a sphere model at 2048×1024,
    /// overridden by "vrbgtype", "width" and "height"; the model-with-background overload is used
    /// only for a cylinder with a non-empty "background". It requires a current state.
    /// </summary>
    public void SetBackGraound(string jsonString)
    {
        Log.E("[ Unity ] SetBackGraound: " + jsonString);
        System.Collections.IDictionary parameter = JsonReader.Deserialize(jsonString) as System.Collections.IDictionary;
        string path = parameter["bgpath"].ToString();
        int modelId = (int)VR_BGMODEL.VR_SPHERE;
        int width = 2048;
        int height = 1024;
        string background = string.Empty;
        if(parameter.Contains("vrbgtype"))
        {
            modelId = int.Parse(parameter["vrbgtype"].ToString());
        }
        if (parameter.Contains("width"))
        {
            width = int.Parse(parameter["width"].ToString());
        }
        if (parameter.Contains("height"))
        {
            height = int.Parse(parameter["height"].ToString());
        }
        if (parameter.Contains("background"))
        {
            background = parameter["background"].ToString();
        }
        // Only the exact string "1" clears the stickers, and this happens before the new
        // background is applied.
        if (parameter.Contains("isclear") && parameter["isclear"].ToString().Equals("1"))
        {
            FrameworkManager.Instance.mStickerFramework.clear();
        }
        VR_BGMODEL model = Utility.getVRModelById(modelId);
        if (model == VR_BGMODEL.VR_CYLINDER && background.Length > 0)
        {
            FrameworkManager.Instance.mStateMachine.CurrentState.SetBackGround(path, background, model, width, height);
        }
        else
        {
            FrameworkManager.Instance.mStateMachine.CurrentState.SetBackGround(path, model, width, height);
        }

       
        // Any existing background mask is always removed after a background change.
        FrameworkManager.Instance.mStateMachine.CurrentState.setBGMask(string.Empty);
    }

  
    /// <summary>
    /// Only "debug" equal to "1" turns debug logging on; any other value turns it off.
    /// </summary>
    public void SetDebug(string jsonString)
    {
        System.Collections.IDictionary parameters = JsonReader.Deserialize(jsonString) as System.Collections.IDictionary;
        bool isDebug = parameters["debug"].ToString().Equals("1");
        Log.SetDebug(isDebug);
    }

    /// <summary>
    /// Freezes the frame and pauses recording. Both branches do the same, so the current state does
    /// not affect the result.
    /// </summary>
    public void FramePause(string jsonString)
    {
        if (FrameworkManager.Instance.mStateMachine.CurrentState.STATE_NAME == StateMachine.StateName.PLAY_VIDEO)
        {
            FrameworkManager.Instance.mVideoFramework.Framefreeze();
            FrameworkManager.Instance.mVideoFramework.VideoRecordPause();
        }
        else
        {
            FrameworkManager.Instance.mVideoFramework.Framefreeze();
            FrameworkManager.Instance.mVideoFramework.VideoRecordPause();
        }
       
    }


    /// <summary>
    /// Waits until the video framework finishes a frame reset (the flag that RePlay raises), then
    /// three more end-of-frame points, and only then pauses recording and freezes. Pausing earlier
    /// would freeze on a frame from before the reset.
    /// </summary>
    private IEnumerator waitForReplay()
    {
        while (FrameworkManager.Instance.mVideoFramework.mResetFrame)
        {
            yield return new WaitForEndOfFrame();
        }
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        FrameworkManager.Instance.mVideoFramework.VideoRecordPause();
        FrameworkManager.Instance.mVideoFramework.Framefreeze();
    }

    /// <summary>
    /// Reverses FramePause: resumes frame updates first, then recording.
    /// </summary>
    public void FrameResume(string jsonString)
    {
        FrameworkManager.Instance.mVideoFramework.FrameResume();
        FrameworkManager.Instance.mVideoFramework.VideoRecordResume();
    }

    // record 
    public void StartRecordProcess(string jsonString) 
    {
        // Recording starts only when no capture is already running, but the host's music is
        // cleared on every call.
        if (!FrameworkManager.Instance.mVideoFramework.mIsCapture)
        {
            FrameworkManager.Instance.mVideoFramework.VideoRecordStart();
        }
        ClearMusic();
    }

    /// <summary>
    /// Stops recording when a recording is active or when there are no clips yet. Clip info is sent
    /// back only when at least one clip exists.
    /// </summary>
    public void StopRecordProcess(string jsonString) 
    {
        if (FrameworkManager.Instance.mVideoFramework.mIsRecord || FrameworkManager.Instance.mVideoFramework.mRecordDataList.Count == 0)
        {
            FrameworkManager.Instance.mVideoFramework.VideoRecordStop();
        }
        if (FrameworkManager.Instance.mVideoFramework.mRecordDataList.Count > 0)
        {
            OnGetVideoClipInfo(FrameworkManager.Instance.mVideoFramework.mRecordDataList.ToString());
        }
    }
    /// <summary>
    /// Clears all recorded clips after two frames. mIsRecord is dropped at once so no further
    /// frames are recorded while waiting. The video background is resumed, the active workspace's
    /// last character state is stored, cached text textures and music are cleared, and the
    /// now-empty clip list is reported.
    /// </summary>
    private IEnumerator waitForClear()
    {
        FrameworkManager.Instance.mVideoFramework.mIsRecord = false;
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        FrameworkManager.Instance.mVideoFramework.VideoRecordClear();
        if (FrameworkManager.Instance.mSceneManager.mVbgControl != null)
        {
            FrameworkManager.Instance.mSceneManager.mVbgControl.isPause = false;
        }
        // The merge-mode state's own background pause flag is also reset, and only the normal
        // workspace's data is updated; any other state updates the VR workspace data.
        if (FrameworkManager.Instance.mStateMachine.CurrentState.STATE_NAME.Equals(StateMachine.StateName.UIMERGE_MODE))
        {
            StateOfMergeMode state = (StateOfMergeMode)FrameworkManager.Instance.mStateMachine.getState(StateMachine.StateName.UIMERGE_MODE);
            state.isVBGPause = false;
            if (FrameworkManager.Instance.mSceneManager.mVbgControl != null)
            {
                FrameworkManager.Instance.mSceneManager.mVbgControl.isPause = false;
            }
            FrameworkManager.Instance.mResourceManager.mStateData.UpdateCharacterLastState();
        }
        else 
        {
            FrameworkManager.Instance.mResourceManager.mVRStateData.UpdateCharacterLastState();
        }
        FrameworkManager.Instance.mResourceManager.mTextTextureManager.clear();
        ClearMusic();
        OnGetVideoClipInfo(FrameworkManager.Instance.mVideoFramework.mRecordDataList.ToString());
        // Cleared last, so a ClearVideoClip arriving during the wait is dropped rather than
        // queued.
        isClear = false;
    }
    /// <summary>
    /// Starts at most one clear at a time; see isClear.
    /// </summary>
    public void ClearVideoClip(string jsonString) 
    {
        if (!isClear)
        {
            isClear = true;
            FrameworkManager.Instance.StartCoroutine(waitForClear());
        }
    }

    /// <summary>
    /// Sets the music, sound and output video paths for the next video and starts making it. A
    /// missing "music" or "sound" key resets that path to empty, while a missing "path" keeps the
    /// previous video path; an empty string skips parsing and keeps all three.
    /// </summary>
    public void MakeRecordVideo(string jsonString)
    {
        Application.targetFrameRate = 30;
        Log.E("MakeRecordVideo");
        if (jsonString.Length > 0)
        {
            IDictionary bgm = JsonReader.Deserialize(jsonString) as IDictionary;
            if (bgm.Contains("music"))
            {
                FrameworkManager.Instance.mVideoFramework.mRecordDataList.current_MusicPath = bgm["music"].ToString();
            }
            else
            {
                FrameworkManager.Instance.mVideoFramework.mRecordDataList.current_MusicPath = string.Empty;
            }
            if (bgm.Contains("sound"))
            {
                FrameworkManager.Instance.mVideoFramework.mRecordDataList.current_SoundPath = bgm["sound"].ToString();
            }
            else
            {
                FrameworkManager.Instance.mVideoFramework.mRecordDataList.current_SoundPath = string.Empty;
            }
            if (bgm.Contains("path"))
            {
                FrameworkManager.Instance.mVideoFramework.mRecordDataList.current_VideoPath = bgm["path"].ToString();
            }
        }
        FrameworkManager.Instance.mVideoFramework.eventDispatcher.MakeRecordVideo();
    }

    /// <summary>
    /// Clears the make-video flag first, so later PlayRecordData and enterAddTagMode calls no
    /// longer take their cancel branch.
    /// </summary>
    public void CancelRecordVideo(string jsonString) 
    {
        FrameworkManager.Instance.mVideoFramework.mIsMakeVideo = false;
        CancelVideo(string.Empty);
    }

    /// <summary>
    /// If a video is being made, this only cancels it. Otherwise it switches to the play-video
    /// state if needed and plays either the stored record data ("loop" equal to "1") or the
    /// recording process.
    /// </summary>
    public void PlayRecordData(string jsonString) 
    {
        Log.E("PlayRecordData");
        if (FrameworkManager.Instance.mVideoFramework.mIsMakeVideo)
        {
            CancelVideo(string.Empty);
        }
        else
        {
            Application.targetFrameRate = 30;
            IDictionary parameter = JsonReader.Deserialize(jsonString) as IDictionary;
            bool loop = false;
            if (parameter.Contains("loop"))
            {
                loop = parameter["loop"].ToString().Equals("1");
            }
            State state = FrameworkManager.Instance.mStateMachine.CurrentState;
            if (state.STATE_NAME != StateMachine.StateName.PLAY_VIDEO)
            { 
                // Builds the state request as JSON text with the state's enum number and sends it
                // through ChangeState, so the same change rule applies as for host requests.
                string changejsondata = "{'state':'" + (int)(StateMachine.StateName.PLAY_VIDEO) + "'}";
                Instance.ChangeState(changejsondata);
            }
            // The state is read again after the change. The cast assumes ChangeState switched
            // synchronously; if the current state is still something else, the cast throws
            // InvalidCastException.
            state = FrameworkManager.Instance.mStateMachine.CurrentState;
            StateOfPlayVideo playState = (StateOfPlayVideo)state;
            if (loop)
            {
                playState.playRecodeData();
            }
            else 
            {
                playState.playRecodeProcess();
            }
        }
        Log.E("PlayRecordData end");
    }
    /// <summary>
    /// Only raises the reset flag; the video framework performs the reset, and waitForReplay polls
    /// the same flag.
    /// </summary>
    public void RePlay(string jsonString)
    {
        FrameworkManager.Instance.mVideoFramework.mResetFrame = true;
    }
    /// <summary>
    /// Leaves the play-video state; outside that state it does nothing. While playing, it returns
    /// to the state saved by the play state. Otherwise, single, multi and none previous modes also
    /// return there, and any other previous mode returns to the video framework's own previous
    /// state.
    /// </summary>
    public void StopPlayRecordData(string jsonString) 
    {
        if (FrameworkManager.Instance.mStateMachine.CurrentState.STATE_NAME.Equals(StateMachine.StateName.PLAY_VIDEO))
        {
            StateOfPlayVideo playState = (StateOfPlayVideo)FrameworkManager.Instance.mStateMachine.CurrentState;
            if (FrameworkManager.Instance.mVideoFramework.mIsPlay)
            {
                FrameworkManager.Instance.mStateMachine.ChangeState(playState.mPrevStateName);
            }
            else
            {
                switch (FrameworkManager.Instance.mVideoFramework.mPreState)
                {
                    case StateMachine.StateName.SINGLE_VIDEO:
                        {
                            FrameworkManager.Instance.mStateMachine.ChangeState(playState.mPrevStateName);
                        }
                        break;
                    case StateMachine.StateName.MULTI_VIDEO:
                        {
                            FrameworkManager.Instance.mStateMachine.ChangeState(playState.mPrevStateName);
                        }
                        break;
                    case StateMachine.StateName.NONE:
                        {
                            FrameworkManager.Instance.mStateMachine.ChangeState(playState.mPrevStateName);
                        }
                        break;
                    default:
                        {
                            FrameworkManager.Instance.mStateMachine.ChangeState(FrameworkManager.Instance.mVideoFramework.mPreState);
                        }
                        break;
                }
            }
        }
    }

    /// <summary>
    /// Sends the current clip list to the host as its string form.
    /// </summary>
    public void GetVideoRecordInfo(string jsonString) 
    {
        VideoFramework framework = FrameworkManager.Instance.mVideoFramework;
        OnGetVideoClipInfo(framework.mRecordDataList.ToString());
    }
    
    /// <summary>
    /// Deletes a clip by id and reports the updated list, so the host view stays in step after
    /// every edit.
    /// </summary>
    public void DeleteMovieClip(string jsonString) 
    {
        System.Collections.IDictionary parameter = JsonReader.Deserialize(jsonString) as System.Collections.IDictionary;
        string clip_id = parameter["clip_id"].ToString();
        VideoFramework framework = FrameworkManager.Instance.mVideoFramework;
        framework.mRecordDataList.Delete(clip_id);
        OnGetVideoClipInfo(framework.mRecordDataList.ToString());
    }

    /// <summary>
    /// Moves a clip to a new position and reports the updated list. "index" must parse as an int or
    /// the call throws before anything moves.
    /// </summary>
    public void MoveClip(string jsonString) 
    {
        Log.E("MoveClip  = " + jsonString);
        System.Collections.IDictionary parameter = JsonReader.Deserialize(jsonString) as System.Collections.IDictionary;
        string clip_id = parameter["clip_id"].ToString();
        string index = parameter["index"].ToString();
        VideoFramework framework = FrameworkManager.Instance.mVideoFramework;
        framework.mRecordDataList.Move(clip_id, int.Parse(index));
        OnGetVideoClipInfo(framework.mRecordDataList.ToString());
    }

    /// <summary>
    /// Plays the clips from "begin_id" to "end_id"; the ids are passed through unchecked.
    /// </summary>
    public void PlayClip(string jsonString) 
    {
        Log.E("jsonString = " + jsonString);
        System.Collections.IDictionary parameter = JsonReader.Deserialize(jsonString) as System.Collections.IDictionary;
        string begin_id = parameter["begin_id"].ToString();
        string end_id = parameter["end_id"].ToString();
        VideoFramework framework = FrameworkManager.Instance.mVideoFramework;
        framework.playClip(begin_id, end_id);
    }

    /// <summary>
    /// Stops any recording, then snapshots the clip list so LeaveRecordEditor can restore it if no
    /// new clip order is confirmed.
    /// </summary>
    public void EnterRecordEditor(string jsonString) 
    {
        if (FrameworkManager.Instance.mVideoFramework.mIsRecord)
        {
            FrameworkManager.Instance.mVideoFramework.VideoRecordStop();
        }
        FrameworkManager.Instance.mVideoFramework.mIsSet = false;
        // mIsSet stays false until SetCurrentMovieClipArray confirms an order, so clearing it here
        // marks the editor session as unconfirmed.
        FrameworkManager.Instance.mVideoFramework.mTempRecordDataList = FrameworkManager.Instance.mVideoFramework.mRecordDataList.clone();
        FrameworkManager.Instance.mStateMachine.ChangeState(StateMachine.StateName.RECORD_EDITOR);
    }

    /// <summary>
    /// Closes the clip editor. Without a confirmed order it restores the snapshot and reorders it;
    /// either way it reports the list, stops clip playback, refreshes the last frame and returns to
    /// merge mode.
    /// </summary>
    public void LeaveRecordEditor(string jsonString) 
    {
        if (!FrameworkManager.Instance.mVideoFramework.mIsSet)
        {
            FrameworkManager.Instance.mVideoFramework.mRecordDataList = FrameworkManager.Instance.mVideoFramework.mTempRecordDataList;
            FrameworkManager.Instance.mVideoFramework.mRecordDataList.MakeOrder();
            Log.E("" + FrameworkManager.Instance.mVideoFramework.mRecordDataList.ToString());
        }
        OnGetVideoClipInfo(FrameworkManager.Instance.mVideoFramework.mRecordDataList.ToString());
        VideoFramework framework = FrameworkManager.Instance.mVideoFramework;

        framework.StopPlayClip();
        framework.updateLastFrame();
        FrameworkManager.Instance.mStateMachine.ChangeState(StateMachine.StateName.UIMERGE_MODE);

        // A subtitle with text but no attribute string is sent to the host again after leaving the
        // editor.
        if (framework.mTextProperty.mText.Length > 0 && framework.mTextProperty.mTextAttrib.Length == 0)
        {

            OnSetSubTitle(framework.mTextProperty.TEXT);
        }
    }

    /// <summary>
    /// Sets the focused clip to the given id.
    /// </summary>
    public void SetFocusClip(string jsonString) 
    {
        System.Collections.IDictionary parameter = JsonReader.Deserialize(jsonString) as System.Collections.IDictionary;
        string clip_id = parameter["clip_id"].ToString();
        FrameworkManager.Instance.mVideoFramework.SetClip(clip_id);
    }

    /// <summary>
    /// Rewinds to the first clip's first frame and holds playback there with the video muted. The
    /// first property of the first clip must be a DefaultProperty, and the cast throws otherwise.
    /// </summary>
    public void SetFirstClipPause(string jsonString)
    {
        FrameworkManager.Instance.mVideoFramework.mExecuteIndex = 0;
        FrameworkManager.Instance.mVideoFramework.mCurrentFrame = 0;
        FrameDataProperty.DefaultProperty defaultProperty = (FrameDataProperty.DefaultProperty)FrameworkManager.Instance.mVideoFramework.mRecordDataList.GetByIndex(0).mPropertys[0];
        defaultProperty.isWaitFirstFrame = true;
        OnSetVideoVolume(0);
        // When the first frame has been shown, the wait is released and the callback removes
        // itself. In merge mode it returns early, so the wait flag and the callback both stay set.
        defaultProperty.mCallBack = ()=> {
            if (FrameworkManager.Instance.mStateMachine.CurrentState.STATE_NAME.Equals(StateMachine.StateName.UIMERGE_MODE))
            {
                return;
            }
            defaultProperty.isWaitFirstFrame = false;
            defaultProperty.mCallBack = null;
        };
        // The reset flag is raised before Execute so the video framework performs a frame reset
        // when the property starts.
        FrameworkManager.Instance.mVideoFramework.mResetFrame = true;
        defaultProperty.Execute();
    }
    /// <summary>
    /// Confirms a clip order from the editor and marks it set, so LeaveRecordEditor keeps it. It
    /// then reports the custom-background count and keys, the total frame count and the end of clip
    /// editing, in that order.
    /// </summary>
    public void SetCurrentMovieClipArray(string jsonString) 
    {
        Log.E("jsonString = " + jsonString);
        FrameworkManager.Instance.mVideoFramework.mIsSet = true;
        System.Collections.IDictionary parameter = JsonReader.Deserialize(jsonString) as System.Collections.IDictionary;
        string clip_ids = parameter["clip_ids"].ToString();
        // An empty id list clears every clip and reports zero custom backgrounds as "[]".
        if (clip_ids.Length == 0)
        {
            FrameworkManager.Instance.mVideoFramework.VideoRecordClear();
            OnCustomerBgSize(0, "[]");
        }
        else
        {
            FrameworkManager.Instance.mVideoFramework.setCurrentMovieClipArray(clip_ids);
            // The keys are copied into a list so they can be counted and serialised as a JSON
            // array.
            List<string> keys = new List<string>(FrameworkManager.Instance.mVideoFramework.mRecordDataList.mResource.mCustomBackground.Keys);
            OnCustomerBgSize(keys.Count, JsonWriter.Serialize(keys));
        }
        
        OnGetTotalClipFrames(FrameworkManager.Instance.mVideoFramework.mRecordDataList.GetTotalFrames());
        FrameworkManager.Instance.mVideoFramework.StopPlayClip();
        OnLeaveEditClip();
    }
   
    /// <summary>
    /// Points the video framework at a resource folder, either a draft ("draft" equal to "1") or a
    /// normal folder, optionally VR. A stopped time scale is restored to 1 even when the folder
    /// change is skipped.
    /// </summary>
    public void SetWorkFolder(string jsonString) 
    {
        Log.E("SetWorkFolder jsonString = " + jsonString);
        if (Time.timeScale == 0)
        {
            Time.timeScale = 1;
        }
        // While mIsReply is set, the folder is left unchanged.
        if (!FrameworkManager.Instance.mVideoFramework.mIsReply)
        {
            IDictionary parameter = JsonReader.Deserialize(jsonString) as IDictionary;
            string folder = parameter["folder"].ToString();

            bool isDraft = parameter["draft"].ToString().Equals("1");
            bool isVr = false;
            if (parameter.Contains("isvr"))
            {
                isVr = parameter["isvr"].ToString().Equals("1");
            }
            FrameworkManager.Instance.mVideoFramework.SetResourceFolder(isDraft, folder, isVr);
        }
    }

    /// <summary>
    /// Exports the render script to "path" and reports that same path to the host right after the
    /// call returns.
    /// </summary>
    public void ExportRenderScript(string jsonString) 
    {
        Log.E("jsonString = " + jsonString);
        System.Collections.IDictionary parameter = JsonReader.Deserialize(jsonString) as System.Collections.IDictionary;
        Log.E("draft = " + parameter["draft"].ToString());
        bool draft = parameter["draft"].ToString().Equals("1");
        string path = parameter["path"].ToString();
        FrameworkManager.Instance.mVideoFramework.ExportRenderScript(draft, path);
        OnExportReady(path);
    }
    #endregion

    #region Character Funtions

    /// <summary>
    /// Loads the face named by "facedata" and applies it to the character with "characterId", then
    /// copies the new texture and its MD5 to every character that needs a face and has the same
    /// face data.
    /// </summary>
    public void ChangeCharacterFace(string jsonString) 
    {
        Log.E("[ Unity ] ResetCharacterFace: " + jsonString);
        mClearCount++;
        if (mClearCount > mCheckCount)
        {
            mClearCount = 0;
        }
        System.Collections.IDictionary parameters = JsonReader.Deserialize(jsonString) as System.Collections.IDictionary;
        string characterId = parameters["characterId"].ToString();
        string faceData = parameters["facedata"].ToString();
        
        // The face is reloaded and also registered under its file path, so lookups by path return
        // the new texture. This cache update happens even if no character matches.
        FrameworkManager.Instance.mResourceManager.mFaceTextureControl.reloadFace(Character.FaceType.LocalFace, faceData);
        string facePath = FrameworkManager.Instance.mResourceManager.mFaceTextureControl.GetPath(Character.FaceType.LocalFace, faceData);
        Texture2D faceTexture = (Texture2D)FrameworkManager.Instance.mResourceManager.mFaceTextureControl.GetTexture(Character.FaceType.LocalFace, faceData);

        FrameworkManager.Instance.mResourceManager.mFaceTextureControl.putFace(Character.FaceType.FILE_PATH, facePath, faceTexture);
       
        StickerManager stickerManager = FrameworkManager.Instance.mStickerFramework;
        Character character = stickerManager.GetCharacterFromCharacterId(characterId);
        
        if (character != null)
        {

            FrameworkManager.Instance.mVideoFramework.SetFace(character, Character.FaceType.LocalFace, faceData);
            if (FrameworkManager.Instance.mVideoFramework.mRecordDataList.mIsSingleClip)
            {
                FrameworkManager.Instance.mVideoFramework.mRecordDataList.Clear();
            }
            character.makeFaceMd5();
            OnChangeFaceSuccess(characterId);
        }
        // An unknown character id ends the call here; the face cache was still updated above.
        if (character == null)
        {
            return;
        }
        // update other faces
        Texture characterFace = character.faceTexture;
        string md5 = character.mFaceMd5;
        Sticker sticker;
        for (int x = 0; x < stickerManager.sortedStickers.Count; x++)
        {
            sticker = stickerManager.GetSicker(stickerManager.sortedStickers[x]);
            foreach (KeyValuePair<Character.Position, Character> item in sticker.characters)
            {
                // The requested character also matches this test, so it receives the same texture
                // and MD5 again.
                if (item.Value.needFace && item.Value.mCharacterFaceData.Equals(faceData))
                {
                    item.Value.mFaceMd5 = md5;
                    item.Value.changeFace(characterFace);
                }
            }
        }
    }

    /// <summary>
    /// Ignores its argument; it is still in the command table, so command lists that name it
    /// complete.
    /// </summary>
    public void SetUserVisible(string jsonString)
    {
    } 


    #endregion

    /// <summary>
    /// Parses "x,y,z" into a Vector3, e.g. "1,2.5,0" gives (1, 2.5, 0). float.Parse uses the
    /// current culture, and fewer than three parts throw IndexOutOfRangeException.
    /// </summary>
    public Vector3 vectorFromString(string vectorString)
    {
        string[] vecString = vectorString.Split(',');
        return new Vector3(float.Parse(vecString[0]), float.Parse(vecString[1]), float.Parse(vecString[2]));
    }

    /// <summary>
    /// Sets the caption text, its attribute string and its image file. Optional "width" and
    /// "height" give click bounds, and "height" must be present whenever "width" is. The text is
    /// then applied to the video framework and its JSON is saved into the active workspace's state
    /// data.
    /// </summary>
    public void SetTextWithFilename(string jsonString) 
    {
        {
            Log.E("XcodeToUnity SetTextWithFilename :" + jsonString);
            isSetText = true;
            System.Collections.IDictionary parameter = JsonReader.Deserialize(jsonString) as System.Collections.IDictionary;
            mTextFilename = parameter["filename"].ToString();
            mFileAttrib = parameter["text_attrib"].ToString();
            mCaption = parameter["caption"].ToString();
            
            // The caption is parsed before the text is applied.
            mConsole.Parser(mCaption);
            if (parameter.Contains("width"))
            {
                float width = float.Parse(parameter["width"].ToString());
                float height = float.Parse(parameter["height"].ToString());
                Log.E("width, height = " + width + "," + height);
                FrameworkManager.Instance.mVideoFramework.mTextProperty.SetClickBounds(width, height);
            }
            isSetText = false;
            
            VideoFramework framework = FrameworkManager.Instance.mVideoFramework;
            framework.SetTextWithFileName(mTextFilename, mCaption, mFileAttrib);            
            // The rendered text texture is cached by its file path only when filename, attribute
            // and caption are all non-empty.
            if(mTextFilename.Length > 0 && mFileAttrib.Length > 0 && mCaption.Length > 0)
            {
                FrameworkManager.Instance.mResourceManager.mTextTextureManager.PutTexture(framework.mTextProperty.mFilePath, framework.mTextProperty.mTexture, framework.mTextProperty.mTextBounds.x, framework.mTextProperty.mTextBounds.y);
            }
            
            StateData stateData = FrameworkManager.Instance.mResourceManager.mStateData;
            // The VR workspace's data is used only in the VR editor state; every other state saves
            // into the normal workspace.
            if (FrameworkManager.Instance.mStateMachine.CurrentState.STATE_NAME.Equals(StateMachine.StateName.VR_EDITOR_MODE))
            {
                stateData = FrameworkManager.Instance.mResourceManager.mVRStateData;
            }

            stateData.mTextJson = FrameworkManager.Instance.mVideoFramework.mTextProperty.ToJson();
            stateData.Save();
        }
    }

    /// <summary>
    /// Only "isshow" equal to "1" shows the text; any other value hides it.
    /// </summary>
    public void SetTextShow(string jsonString) 
    {
        System.Collections.IDictionary parameter = JsonReader.Deserialize(jsonString) as System.Collections.IDictionary;
        bool visible = parameter["isshow"].ToString().Equals("1");
        FrameworkManager.Instance.mVideoFramework.SetTextVisible(visible);
    }

    /// <summary>
    /// Throttles rendering while the host pauses. "pause" equal to "1" picks 5 fps, anything else
    /// 30. The store state and an active capture always keep 30 fps and video-background counting
    /// on.
    /// </summary>
    public void SetUpdateFramePause(string jsonString)
    {
        System.Collections.IDictionary parameters = JsonReader.Deserialize(jsonString) as System.Collections.IDictionary;
        bool isPause = parameters["pause"].ToString().Equals("1");
        int frameRate = isPause ? 5 : 30;
        // Returns before anything is changed, so without a state even the video framework's frame
        // rate is left untouched.
        if (FrameworkManager.Instance.mStateMachine.CurrentState == null)
        {
            return;
        }
        State state = FrameworkManager.Instance.mStateMachine.CurrentState;
        Log.E("state = " + state.STATE_NAME);
        if (state.STATE_NAME == StateMachine.StateName.STORE || FrameworkManager.Instance.mVideoFramework.mIsCapture)
        {
            Application.targetFrameRate = 30;
            if (FrameworkManager.Instance.mSceneManager.isVbg)
            {
                FrameworkManager.Instance.mSceneManager.mVbgControl.isCounting = true;
            }
        }
        else
        {
            if (isPause)
            {
                Application.targetFrameRate = 5;
                if (FrameworkManager.Instance.mSceneManager.mVbgControl != null)
                {
                    FrameworkManager.Instance.mSceneManager.mVbgControl.isCounting = false;
                }
            }
            else
            {
                if (state.STATE_NAME == StateMachine.StateName.VRPLAY_MODE || state.STATE_NAME == StateMachine.StateName.VR_EDITOR_MODE)
                {
                    Application.targetFrameRate = 30;    
                }
                else 
                {
                    Application.targetFrameRate = 30;
                }
                if (FrameworkManager.Instance.mSceneManager.mVbgControl != null && FrameworkManager.Instance.mSceneManager.isVbg)
                {
                    FrameworkManager.Instance.mSceneManager.mVbgControl.isCounting = true;
                }
            }
            
        }
        // Set to the requested 5 or 30 even in the store or capture branch, where the application
        // frame rate stayed at 30.
        FrameworkManager.Instance.mVideoFramework.mFrameRate = frameRate;
    }

    #region STATE_Switch
    /// <summary>
    /// Enters the store. The state being left is saved as the previous state, and leaving
    /// play-video is flagged so playback can be handled on return.
    /// </summary>
    public void EnterShop(string jsonString) 
    {
        Log.E("EnterShop:" + Application.targetFrameRate);
        Application.targetFrameRate = 30;
        State currentState = FrameworkManager.Instance.mStateMachine.CurrentState;
        Log.E("EnterShop state");
        if (currentState != null && currentState.STATE_NAME.Equals(StateMachine.StateName.PLAY_VIDEO))
        {
            FrameworkManager.Instance.mVideoFramework.mIsLeavePlay = true;
        }
        FrameworkManager.Instance.mStateMachine.mPreviousState = currentState;
        FrameworkManager.Instance.mStateMachine.ChangeState(StateMachine.StateName.STORE);
    }

    /// <summary>
    /// Leaves the store for the VR editor or merge mode, chosen by the VR flag rather than by the
    /// state saved in EnterShop.
    /// </summary>
    public void LeaveShop(string jsonString) 
    {
        if (FrameworkManager.Instance.mVideoFramework.mIsVr)
        {
            FrameworkManager.Instance.mStateMachine.ChangeState(StateMachine.StateName.VR_EDITOR_MODE);
        }
        else
        {
            FrameworkManager.Instance.mStateMachine.ChangeState(StateMachine.StateName.UIMERGE_MODE);
        }
    }

    /// <summary>
    /// Same pattern as PlayRecordData, for the add-tag state: cancel a pending video, otherwise
    /// switch state if needed and play the record data. The cast after the switch relies on
    /// ChangeState having taken effect.
    /// </summary>
    public void enterAddTagMode(string jsonString)
    {
        Log.E("Enter Add Tag");

        if (FrameworkManager.Instance.mVideoFramework.mIsMakeVideo)
        {
            CancelVideo(string.Empty);
        }
        else
        {
            Application.targetFrameRate = 30;
            State state = FrameworkManager.Instance.mStateMachine.CurrentState;
            if (state.STATE_NAME != StateMachine.StateName.ADD_TAG)
            {
                string changejsondata = "{'state':'" + (int)(StateMachine.StateName.ADD_TAG) + "'}";
                Instance.ChangeState(changejsondata);
            }
            state = FrameworkManager.Instance.mStateMachine.CurrentState;
            StateOfAddTag addState = (StateOfAddTag)state;
            addState.playRecodeData();
        }
    }

    /// <summary>
    /// Always returns to the play-video state, whatever state was active before add-tag mode.
    /// </summary>
    public void leaveAddTagMode(string jsonString)
    {
        FrameworkManager.Instance.mStateMachine.ChangeState(StateMachine.StateName.PLAY_VIDEO);
    }

    /// <summary>
    /// Clears tags on the add-tag state object even when it is not the current state.
    /// </summary>
    public void clearTags(string jsonString)
    {
        StateOfAddTag state = (StateOfAddTag)FrameworkManager.Instance.mStateMachine.getState(StateMachine.StateName.ADD_TAG);
        state.mTagManager.clear();
    }

    /// <summary>
    /// Provides an image for the first clip. An existing PNG capture is copied by the host into the
    /// auto-save folder as "&lt;record id&gt;_1.png" and reported at once; otherwise the video
    /// framework creates the screenshot.
    /// </summary>
    public void createFirstScreenShot(string jsonString)
    {
        Log.E("createFirstScreenShot begin");
        RecordData data = FrameworkManager.Instance.mVideoFramework.mRecordDataList.GetByIndex(0);
        // Both a ".png" substring and an existing file are required; the copy is requested from
        // the host, and the finish event follows right after the request.
        if (data.mCaptureFilePath.Contains(".png") && File.Exists(data.mCaptureFilePath))
        {
            Log.E("copy");
            string path = FrameworkManager.Instance.mResourceManager.getAutoSaveFolder() + data.mRecordDataId + "_1.png" ;
            OnCopy(data.mCaptureFilePath, path);
            OnCaptureImageFinish(path);
        }
        else
        {
            FrameworkManager.Instance.mVideoFramework.CreateScreenShot(data);
        }
        Log.E("createFirstScreenShot end");
    }

    /// <summary>
    /// Takes no argument, so it is not in the command table.
    /// </summary>
    public void createAllScreenShot() 
    {
    }

    /// <summary>
    /// Static, so not in the command table. The choice is forwarded to the host only in merge,
    /// store or VR editor state and dropped in any other state.
    /// </summary>
    public static void SetAnimationChoice(string jsondata)
    {
        StateMachine.StateName stateName = FrameworkManager.Instance.mStateMachine.CurrentState.STATE_NAME;
        if (stateName.Equals(StateMachine.StateName.UIMERGE_MODE) || stateName.Equals(StateMachine.StateName.STORE) || stateName.Equals(StateMachine.StateName.VR_EDITOR_MODE))
        {
            OnAnimationChoiceState(jsondata);
        }
    }
   
    public void SetFadeOut(string json) 
    {
        System.Collections.IDictionary parameter = JsonReader.Deserialize(json) as System.Collections.IDictionary;
        // Converts seconds to frames at 30 per second and truncates toward zero. "1.5" gives 45
        // frames, and "0.7", stored as a float just under 0.7, gives 20.
        ErrorHandle.mDefaultFadeout = (int)(float.Parse(parameter["fadeout"].ToString())*30.0);
    }

    /// <summary>
    /// Drops all cached asset bundles and textures and then asks Unity to unload unused assets, in
    /// that order, so the cleared caches no longer hold references.
    /// </summary>
    public void ReleaseAllMemory(string jsonStringArray)
    {
        ResourceManager resourceManager = FrameworkManager.Instance.mResourceManager;
        resourceManager.mAssetBundleCache.clearAll();
        resourceManager.clearTextureCache();
        FrameworkManager.Instance.UnloadUnusedAssets();
    }

    /// <summary>
    /// Seeks the video to the begin/end frame range; only "resetpos" equal to "1" resets the
    /// position.
    /// </summary>
    public void UpdateVideoFrameRange(string jsonStringArray)
    {
        Log.E("json = " + jsonStringArray);
        System.Collections.IDictionary jsonObejct = JsonReader.Deserialize(jsonStringArray) as System.Collections.IDictionary;
        int begin = int.Parse(jsonObejct["begin"].ToString());
        int end = int.Parse(jsonObejct["end"].ToString());
        bool resetpos = jsonObejct["resetpos"].ToString().Equals("1");
        FrameworkManager.Instance.mVideoFramework.SeekVideoTime(begin, end, resetpos);
    }

    /// <summary>
    /// Seeks the video background to "vbgpos" when a background controller exists; otherwise the
    /// value is parsed and ignored.
    /// </summary>
    public void SetVideoBackGroundPos(string jsonString) 
    {
        System.Collections.IDictionary jsonObejct = JsonReader.Deserialize(jsonString) as System.Collections.IDictionary;
        int begin = int.Parse(jsonObejct["vbgpos"].ToString());
        if(FrameworkManager.Instance.mSceneManager.mVbgControl != null)
        {
            FrameworkManager.Instance.mSceneManager.mVbgControl.Seek(begin);
        }
    }

    /// <summary>
    /// Negative values are ignored. Zero and positive values replace the default and are echoed to
    /// the host.
    /// </summary>
    public void SetMaxRecordFrame(string jsonString) 
    {
        System.Collections.IDictionary jsonObject = JsonReader.Deserialize(jsonString) as System.Collections.IDictionary;
        int maxFrame = int.Parse(jsonObject["maxframe"].ToString());
        if (maxFrame >= 0)
        {
            ErrorHandle.mDefaultMaxFrame = maxFrame;
            OnUpdateMaxRecordFrame(maxFrame);
        }
    }


    /// <summary>
    /// Registers a rendered text image that is ready. If the visible text's generated file name
    /// equals "file", its click bounds are updated. The image is always loaded at 512×512 RGBA32
    /// and cached with the given width and height.
    /// </summary>
    public void SetTextReady(string jsonString) 
    {
        System.Collections.IDictionary parameters = JsonReader.Deserialize(jsonString) as System.Collections.IDictionary;
        string path = parameters["file"].ToString();
        float width = float.Parse(parameters["width"].ToString());
        float height = float.Parse(parameters["height"].ToString());
        TextProperty textproperty = FrameworkManager.Instance.mVideoFramework.mTextProperty;
        if (textproperty.mIsVisible)
        {
            string filename = TextProperty.GetFileName(textproperty.mText, textproperty.mTextAttrib);
            if (filename.Equals(path))
            {
                FrameworkManager.Instance.mVideoFramework.mTextProperty.SetClickBounds(width, height);
            }
        }
        Texture2D textTexture = FrameworkManager.Instance.mResourceManager.LoadTexture(path, 512, 512, TextureFormat.RGBA32);
        FrameworkManager.Instance.mResourceManager.mTextTextureManager.PutTexture(path, textTexture, width, height);
    }
    /// <summary>
    /// Sets the video background: file, display rectangle, source video size and frame range. The
    /// range length is capped at the default max frame, the mask is cleared and host volume is set
    /// to full.
    /// </summary>
    public void setBackgroundInfo(string jsonString) 
    {
        Log.E("setBackgroundInfo = " + jsonString);
        System.Collections.IDictionary jsonObejct = (JsonReader.Deserialize(jsonString) as IDictionary);
        string filepath = jsonObejct["file"].ToString();
        int top = int.Parse(jsonObejct["top"].ToString());
        int left = int.Parse(jsonObejct["left"].ToString());
        int width = int.Parse(jsonObejct["width"].ToString());
        int height = int.Parse(jsonObejct["height"].ToString());
        int videowidth = int.Parse(jsonObejct["videowidth"].ToString());
        int videoheight = int.Parse(jsonObejct["videoheight"].ToString());
        int begin = int.Parse(jsonObejct["begin"].ToString());
        long end = long.Parse(jsonObejct["end"].ToString());
        Log.E("video end = " + end + ":" + ErrorHandle.mDefaultMaxFrame);
        // The range length is capped, not the end value: with begin 100, end 2000 and a max of
        // 900, end becomes 1000.
        if (end - begin > ErrorHandle.mDefaultMaxFrame)
        {
            end = begin + ErrorHandle.mDefaultMaxFrame;
        }
        VideoInfo info = new VideoInfo(filepath, new Rect(left, top, width, height), new Vector2(videowidth, videoheight), begin, end);
        // The same VideoInfo object goes into both the saved state data and the live video
        // framework.
        FrameworkManager.Instance.mResourceManager.mStateData.mVideoInfo = info;
        FrameworkManager.Instance.mVideoFramework.mVideoInfo = info;
        FrameworkManager.Instance.mVideoFramework.SetBackGroundMask(string.Empty);
        OnSetVideoVolume(1);
    }


    /// <summary>
    /// Copies the mask image into the auto-save folder under a new name, "mask_" plus the current
    /// tick count and the source extension, and applies that copy. Later changes to the source file
    /// therefore do not affect the mask.
    /// </summary>
    public void SetBackgroundMask(string jsonString) 
    {
        Log.E("setBackGroundMask:" + jsonString);
        System.Collections.IDictionary jsonObejct = (JsonReader.Deserialize(jsonString) as IDictionary);
        string path = jsonObejct["file"].ToString();
        string folder = FrameworkManager.Instance.mResourceManager.getAutoSaveFolder();
        string extension = Path.GetExtension(path);
        string save_path = folder + "/mask_" + System.DateTime.Now.Ticks + extension;
        OnCopy(path, save_path);
        FrameworkManager.Instance.mStateMachine.CurrentState.setBGMask(save_path);
    }

    /// <summary>
    /// Deletes a sticker ("delete" equal to "1") or only ends the trash button's drag state. Either
    /// way it saves the character data, hides the trash and flip buttons, announces the change,
    /// saves again and unloads unused assets.
    /// </summary>
    public void RemoveSticker(string jsonString) 
    {
        Log.E("setBackGroundMask:" + jsonString);
        System.Collections.IDictionary jsonObejct = (JsonReader.Deserialize(jsonString) as IDictionary);
        string stickerId = jsonObejct["strickid"].ToString();
        bool destory = jsonObejct["delete"].ToString().Equals("1");
        if (destory)
        {   
            
            FrameworkManager.Instance.mStickerFramework.RemoveSticker(stickerId);
            if (FrameworkManager.Instance.mVideoFramework.mIsRecord)
            {
                // While recording, the removal is stored in the current frame data so playback
                // removes the sticker at the same point.
                FrameworkManager.Instance.mVideoFramework.mCurrentData.AddProperty(new FrameDataProperty.RemoveStickerProperty(stickerId));
            }
        }
        else 
        {
            // Unlike the lookups below, this one is not null-checked, so a missing trash button
            // throws here.
            GameObject button = (GameObject)FrameworkManager.Instance.mResourceManager.GetValue(ResourceManager.TRASH_BUTTON);
            button.SendMessage("onTouchLeave");
        }
        // Character data is written to the VR workspace in the VR editor state, and to the normal
        // workspace otherwise.
        if (FrameworkManager.Instance.mStateMachine.CurrentState.STATE_NAME.Equals(StateMachine.StateName.VR_EDITOR_MODE))
        {
            FrameworkManager.Instance.mResourceManager.mVRStateData.UpdateCharacterData();
        }
        else 
        {
            FrameworkManager.Instance.mResourceManager.mStateData.UpdateCharacterData();
        }
        
        GameObject trashButton = (GameObject)FrameworkManager.Instance.mResourceManager.GetValue(ResourceManager.TRASH_BUTTON);
        if (trashButton != null)
        {
            trashButton.SendMessage("OnHide");
        }

        GameObject flipButton = (GameObject)FrameworkManager.Instance.mResourceManager.GetValue(ResourceManager.FLIP_BUTTON);
        if (flipButton != null)
        {
            flipButton.SendMessage("OnHide");
        }

        // The change is announced between the two saves, so the second save stores anything the
        // announcement changed.
        FrameworkManager.Instance.mStickerFramework.onStickerChange();

        if (FrameworkManager.Instance.mStateMachine.CurrentState.STATE_NAME.Equals(StateMachine.StateName.VR_EDITOR_MODE))
        {
            FrameworkManager.Instance.mResourceManager.mVRStateData.UpdateCharacterData();
        }
        else
        {
            FrameworkManager.Instance.mResourceManager.mStateData.UpdateCharacterData();
        }
        UnloadUnusedAsset();
    }

    /// <summary>
    /// Runs a batch of commands from one JSON object. "cmdlist" is an array of objects, each
    /// holding a "cmd" name and a "parameter" string. After all commands, the host gets "userData"
    /// back.
    /// </summary>
    public void ExecuteList(string jsonString) 
    {
        Log.E("ExecuteCMDList:" + jsonString);
        IDictionary<string, object> parameter = (IDictionary<string, object>)JsonReader.Deserialize(jsonString);
        string userData = parameter["userData"].ToString();
        IDictionary<string, object>[] commands = (IDictionary<string, object>[])parameter["cmdlist"];
        string cmdName;
        for (int i = 0; i < commands.Length; i++)
        {
            cmdName = commands[i]["cmd"].ToString();
            // Commands run in list order, synchronously. An unknown name throws
            // KeyNotFoundException, which stops the batch, so OnCmdFinish is not sent.
            mFuncMap[cmdName](commands[i]["parameter"].ToString());
        }
        OnCmdFinish(userData);
    }

    /// <summary>
    /// Resets one workspace, normal or VR by "isvr", to empty: it clears recordings, hides
    /// environment and filter, removes the custom background, mask and text, clears all stickers,
    /// saves, and lets the current state react.
    /// </summary>
    public void Reset(string jsonString) 
    {
        Application.targetFrameRate = 30;
        if (FrameworkManager.Instance.mStateMachine.CurrentState != null)
        {
            Log.E("Reset execure..null :" + Application.targetFrameRate);
        }
        else
        {
            Log.E("Reset execure..null :" + Application.targetFrameRate);
        }
        IDictionary parameter = JsonReader.Deserialize(jsonString) as IDictionary;
        bool isVr = false;
        if (parameter.Contains("isvr"))
        {
            isVr = parameter["isvr"].ToString().Equals("1");
        }
        ResourceManager resourceManager = FrameworkManager.Instance.mResourceManager;
       
        // The host is told no reset is pending before the local reset starts.
        OnResetState(false, isVr);
        StateData stateData;
        if (isVr)
        {
            stateData = resourceManager.mVRStateData;
        }
        else
        {
            stateData = resourceManager.mStateData;
        }
        // Saving is forced on for this reset and the previous save setting is restored after the
        // final Save, so the caller's setting survives.
        bool previousIsSave = stateData.isSave;
        ErrorHandle.mCharacterPositionIndex = 1;
        StickerManager stickerManager = FrameworkManager.Instance.mStickerFramework;
        stateData.enableSave();
        FrameworkManager.Instance.mVideoFramework.VideoRecordClear(true);
        stateData.isFirstTimeInit = true;
        
        Character envCharacter = stickerManager.GetEnvCharacter();
        Character filterCharacter = stickerManager.GetFilterCharacter();
        if (envCharacter != null)
        {
            envCharacter.Show(false);
        }
        if (filterCharacter != null)
        {
            filterCharacter.Show(false);
        }
        stateData.mEnvVisible = false;
        stateData.mFilterVisible = false;
        stateData.customBackGroundPath = string.Empty;
        stateData.mBackGroundMask = string.Empty;
        FrameworkManager.Instance.mVideoFramework.mTextProperty.mText = string.Empty;
        FrameworkManager.Instance.mVideoFramework.mTextProperty.isTextVisible = false;
        FrameworkManager.Instance.mVideoFramework.mTextProperty.SetPos(Vector3.zero);
        FrameworkManager.Instance.mStickerFramework.clear();

        stateData.UpdateCharacterData();
        stateData.mKeepJsonData = string.Empty;
        
        stateData.mTextJson = FrameworkManager.Instance.mVideoFramework.mTextProperty.ToJson();
        stateData.Save();
        stateData.isSave = previousIsSave;
        if (FrameworkManager.Instance.mStateMachine.CurrentState != null)
        {
            
            // The current state reacts last, after the data it will reload has been saved.
            FrameworkManager.Instance.mStateMachine.CurrentState.onReset();

        }
        Log.E("reset end!!");
    }

    /// <summary>
    /// Flips the sticker that holds the given character and saves the character data of the active
    /// workspace. While recording, the flip is also stored in the current frame data. An unknown
    /// character id does nothing.
    /// </summary>
    public void Flip(string jsonString)
    {
        IDictionary<string, object> parameter = (IDictionary<string, object>)JsonReader.Deserialize(jsonString);
        string userId = parameter["characterId"].ToString();
        Character character = FrameworkManager.Instance.mStickerFramework.GetCharacterFromCharacterId(userId);
        if (character != null)
        {
            Sticker sticker = FrameworkManager.Instance.mStickerFramework.GetSicker(character.stickerId);
            sticker.flip();

            if (FrameworkManager.Instance.mStateMachine.CurrentState.STATE_NAME.Equals(StateMachine.StateName.VR_EDITOR_MODE))
            {
                FrameworkManager.Instance.mResourceManager.mVRStateData.UpdateCharacterData();
            }
            else
            {
                FrameworkManager.Instance.mResourceManager.mStateData.UpdateCharacterData();
            }

            if (FrameworkManager.Instance.mVideoFramework.mIsRecord)
            {
                VideoFramework framework = FrameworkManager.Instance.mVideoFramework;
                framework.mCurrentData.AddProperty(new FrameDataProperty.FlipStickerProperty(character.stickerId));
            }
        }
    }
    // jsonString format = {"isvr":"0"}
    public void GetResetState(string jsonString) 
    {
        // Tells the host whether a workspace ("isvr" selects VR) holds content worth keeping. It
        // always sends exactly one OnResetState: true if saved clips exist, or if the background
        // differs from the default scene, an environment package is set, stickers exist or a mask
        // is set; otherwise false.
        Log.E("GetResetState :" + jsonString);
        
        IDictionary parameter = JsonReader.Deserialize(jsonString) as IDictionary;
        bool isVr = false;
        if (parameter.Contains("isvr"))
        {
            isVr = parameter["isvr"].ToString().Equals("1");
        }
        // A temporary clip list pointed at the auto-save folder is used to count saved clips
        // without touching the live list.
        RecordDataList recordDataList = new RecordDataList();
        recordDataList.SetResourceFolder(FrameworkManager.Instance.mResourceManager.getAutoSaveFolder());
        if (recordDataList.Count > 0)
        {
            Log.E("clip count != 0");
            OnResetState(true, isVr);
            return;
        }
        Log.E("is Vr mode:" + isVr.ToString());
        if (isVr)
        {
            StateData stateData = FrameworkManager.Instance.mResourceManager.mVRStateData;
            // The default background is ErrorHandle's VR default scene path; any other path counts
            // as user content.
            if ((!stateData.mCustomBackGroundPath.Equals(ErrorHandle.getErrorScenePath(ErrorHandle.mVrDefaultPic)) || stateData.mEnvAnimationPkgId.Length > 0 || StickerManager.GetStickCountFromJson(stateData.characterData) > 0 || stateData.mBackGroundMask.Length > 0))
            {
                Log.E("data = " + ( !stateData.mCustomBackGroundPath.Equals(ErrorHandle.getErrorScenePath(ErrorHandle.mVrDefaultPic)))  + ":" + (stateData.mEnvAnimationPkgId.Length > 0) + "::" +  StickerManager.GetStickCountFromJson(stateData.characterData) + ":" + (stateData.mBackGroundMask.Length > 0));
                
                OnResetState(true, isVr);
                return;
            }
        }
        else
        {
            Log.E("State 1");
            StateData stateData = FrameworkManager.Instance.mResourceManager.mStateData;
            Log.E("State 2");
            if ((!stateData.mCustomBackGroundPath.Equals(ErrorHandle.getErrorScenePath(ErrorHandle.mMainDefaultPic)) || stateData.mEnvAnimationPkgId.Length > 0 || StickerManager.GetStickCountFromJson(stateData.characterData) > 0 || stateData.mBackGroundMask.Length > 0))
            {
                Log.E("data = " + (!stateData.mCustomBackGroundPath.Equals(ErrorHandle.getErrorScenePath(ErrorHandle.mMainDefaultPic))) + ":" + (stateData.mEnvAnimationPkgId.Length > 0) + "::" +  StickerManager.GetStickCountFromJson(stateData.characterData) + ":" + (stateData.mBackGroundMask.Length > 0));
                
                OnResetState(true, isVr);
                Log.E("State 3");
                return;
            }
        }
        Log.E("State 4");
        Log.E("State 5");
        // Reached only when no check found content.
        OnResetState(false, isVr);
    }

    /// <summary>
    /// Clears stickers, recordings, environment and filter in the normal workspace and saves it
    /// with the caller's save setting restored, then does the same for the VR workspace through
    /// ClearVREditorSticker.
    /// </summary>
    public void ClearStickers(string jsonString)
    {
        Application.targetFrameRate = 30;
        if (FrameworkManager.Instance.mStateMachine.CurrentState != null)
        {
            Log.E("ClearStickers execure.." + FrameworkManager.Instance.mStateMachine.CurrentState.ToString() + ":" + Application.targetFrameRate);
        }
        else
        {
            Log.E("ClearStickers execure..null :" + Application.targetFrameRate);
        }
        ResourceManager resourceManager = FrameworkManager.Instance.mResourceManager;
        StateData stateData = FrameworkManager.Instance.mResourceManager.mStateData;
        bool previousIsSave = stateData.isSave;
        ErrorHandle.mCharacterPositionIndex = 1;
        StickerManager stickerManager = FrameworkManager.Instance.mStickerFramework;
        stateData.enableSave();
        FrameworkManager.Instance.mVideoFramework.VideoRecordClear(true);
        stateData.isFirstTimeInit = true;

        Character envCharacter = stickerManager.GetEnvCharacter();
        Character filterCharacter = stickerManager.GetFilterCharacter();
        if (envCharacter != null)
        {
            envCharacter.Show(false);
        }
        if (filterCharacter != null)
        {
            filterCharacter.Show(false);
        }
        stateData.mEnvVisible = false;
        stateData.mFilterVisible = false;
        FrameworkManager.Instance.mStickerFramework.clear();

        stateData.mKeepJsonData = string.Empty;
        stateData.UpdateCharacterData();
        

        stateData.Save();
        stateData.isSave = previousIsSave;
        ClearVREditorSticker();
    }
    /// <summary>
    /// Clears the VR workspace the same way and then refreshes the states. If merge mode or the VR
    /// editor is current, it re-enters that state and resets the other one; any other state is just
    /// reset. It takes no argument, so it is not in the command table.
    /// </summary>
    public void ClearVREditorSticker() 
    {
        if (FrameworkManager.Instance.mStateMachine.CurrentState != null)
        {
            Log.E("ClearStickers execure.." + FrameworkManager.Instance.mStateMachine.CurrentState.ToString() + ":" + Application.targetFrameRate);
        }
        else
        {
            Log.E("ClearStickers execure..null :" + Application.targetFrameRate);
        }
        ResourceManager resourceManager = FrameworkManager.Instance.mResourceManager;
        StateData stateData = FrameworkManager.Instance.mResourceManager.mVRStateData;
        bool previousIsSave = stateData.isSave;
        ErrorHandle.mCharacterPositionIndex = 1;
        StickerManager stickerManager = FrameworkManager.Instance.mStickerFramework;
        stateData.enableSave();
        FrameworkManager.Instance.mVideoFramework.VideoRecordClear(true);
        FrameworkManager.Instance.mStickerFramework.clear();
        stateData.isFirstTimeInit = true;

        Character envCharacter = stickerManager.GetEnvCharacter();
        Character filterCharacter = stickerManager.GetFilterCharacter();
        if (envCharacter != null)
        {
            envCharacter.Show(false);
        }
        if (filterCharacter != null)
        {
            filterCharacter.Show(false);
        }
        stateData.mEnvVisible = false;
        stateData.mFilterVisible = false;
        FrameworkManager.Instance.mStickerFramework.clear();

        stateData.mKeepJsonData = string.Empty;
        stateData.UpdateCharacterData();


        stateData.Save();
        stateData.isSave = previousIsSave;
        if (FrameworkManager.Instance.mStateMachine.CurrentState != null)
        {
            if (FrameworkManager.Instance.mStateMachine.CurrentState.STATE_NAME.Equals(StateMachine.StateName.UIMERGE_MODE))
            {
                FrameworkManager.Instance.mStateMachine.CurrentState.OnEnter(FrameworkManager.Instance.mStateMachine.CurrentState);
                FrameworkManager.Instance.mStateMachine.getState(StateMachine.StateName.VR_EDITOR_MODE).onReset();
            }
            else if (FrameworkManager.Instance.mStateMachine.CurrentState.STATE_NAME.Equals(StateMachine.StateName.VR_EDITOR_MODE))
            {
                FrameworkManager.Instance.mStateMachine.CurrentState.OnEnter(FrameworkManager.Instance.mStateMachine.CurrentState);
                FrameworkManager.Instance.mStateMachine.getState(StateMachine.StateName.UIMERGE_MODE).onReset();
            }
            else 
            {
                FrameworkManager.Instance.mStateMachine.CurrentState.onReset();
            }

        }

    }

    /// <summary>
    /// Switches straight to the photo state; the state to return to is chosen by leavePhotoPage.
    /// </summary>
    public void enterPhotoPage(string jsonString)
    {
        FrameworkManager.Instance.mStateMachine.ChangeState(StateMachine.StateName.CHANGE_PHOTO);
    }

    /// <summary>
    /// Returns to the VR editor or merge mode, chosen by the VR flag.
    /// </summary>
    public void leavePhotoPage(string jsonString)
    {
        Debug.LogError("LeavePhotoPage isVr:" + FrameworkManager.Instance.mVideoFramework.mIsVr);
        if (FrameworkManager.Instance.mVideoFramework.mIsVr)
        {
            FrameworkManager.Instance.mStateMachine.ChangeState(StateMachine.StateName.VR_EDITOR_MODE);
        }
        else 
        {
            FrameworkManager.Instance.mStateMachine.ChangeState(StateMachine.StateName.UIMERGE_MODE);
        }

    }

    /// <summary>
    /// Sets up VR playback: base URLs, optional video list, optional post to play and screen mode,
    /// then enters VR mode.
    /// </summary>
    public void enterVRMode(string jsonString)
    {
        IDictionary<string, object> parameter = (IDictionary<string, object>)JsonReader.Deserialize(jsonString);
        string thumbnailURL = parameter["thumbnailurl"].ToString();
        string videoURL = parameter["videourl"].ToString();
        Log.E("enterVRMode:" + jsonString);
        if (videoURL.Length > 0 && videoURL[videoURL.Length - 1] != '/')
        {
            videoURL += "/";
        }
        if (thumbnailURL.Length > 0 && thumbnailURL[thumbnailURL.Length - 1] != '/')
        {
            thumbnailURL += "/";
        }
        string playPostId = string.Empty;
        if(parameter.ContainsKey("playid"))
        {
            playPostId = parameter["playid"].ToString();
        }

        Log.E("type = " + parameter["videolist"].GetType());
        // The list must come out of JsonFx as an array that can be cast to string[]; an empty
        // array keeps the previous list.
        object[] objects = (object[])parameter["videolist"];
        StateOfVrPlayMode state = (StateOfVrPlayMode)FrameworkManager.Instance.mStateMachine.getState(StateMachine.StateName.VRPLAY_MODE);
        if (objects.Length > 0)
        {
            Log.E("objects type = " + objects.GetType());
            string[] posts = (string[])objects;
            state.setVRList(posts);
        } 
        if(playPostId.Length > 0)
        {
            state.mPlayPostId = playPostId;
        }
        else
        {
            state.mPlayPostId = string.Empty;
        }

        // "vrmode" indexes this array: 0 cardboard, 1 full screen, 2 home. Any other value throws
        // IndexOutOfRangeException.
        if (parameter.ContainsKey("vrmode"))
        {
            VR_SCREEN_MODE[] vr_mode_status = { VR_SCREEN_MODE.VR_SCREEN_MODE_CARDBOARD, VR_SCREEN_MODE.VR_SCREEN_MODE_FULLSCREEN,VR_SCREEN_MODE.VR_SCREEN_MODE_HOME };
            state.mVrScreenMode = vr_mode_status[int.Parse(parameter["vrmode"].ToString())];
        }
        state.mVideoURL = videoURL;
        state.mThumbURL = thumbnailURL;
        FrameworkManager.Instance.mVideoFramework.enterVRMode();
    }

    public void leaveVRMode(string jsonString)
    {
        FrameworkManager.Instance.mVideoFramework.leaveVRMode();
    }

    public void enterVREditor(string jsonString)
    {
        FrameworkManager.Instance.mVideoFramework.enterVREditor();
    }

    public void leaveVREditor(string jsonString)
    {
    }

    /// <summary>
    /// Changes the VR screen mode only during VR playback; in any other state the request is
    /// ignored. The mapping is the same as for "vrmode" in enterVRMode.
    /// </summary>
    public void setVRScreenMode(string jsonString)
    {
        if (FrameworkManager.Instance.mStateMachine.CurrentState.STATE_NAME.Equals(StateMachine.StateName.VRPLAY_MODE))
        {
            IDictionary<string, object> parameter = (IDictionary<string, object>)JsonReader.Deserialize(jsonString);
            int mode = int.Parse(parameter["mode"].ToString());
            VR_SCREEN_MODE[] vr_mode_status = { VR_SCREEN_MODE.VR_SCREEN_MODE_CARDBOARD, VR_SCREEN_MODE.VR_SCREEN_MODE_FULLSCREEN,VR_SCREEN_MODE.VR_SCREEN_MODE_HOME };
            StateOfVrPlayMode state = (StateOfVrPlayMode)FrameworkManager.Instance.mStateMachine.getState(StateMachine.StateName.VRPLAY_MODE);
            state.setVrMode(vr_mode_status[mode]);
        }
    }


    /// <summary>
    /// Replaces the VR playback list. An empty array leaves the previous list unchanged.
    /// </summary>
    public void setVRList(string jsonString)
    {
        IDictionary<string, object> parameter = (IDictionary<string, object>)JsonReader.Deserialize(jsonString);
        object[] objects = (object[])parameter["vrlist"];
        if (objects.Length > 0)
        {
            string[] posts = (string[])objects;
            StateOfVrPlayMode state = (StateOfVrPlayMode)FrameworkManager.Instance.mStateMachine.getState(StateMachine.StateName.VRPLAY_MODE);
            state.setVRList(posts);
        }
    }


    public void setVrOrientation(string jsonData)
    {
        IDictionary<string, object> parameter = (IDictionary<string, object>)JsonReader.Deserialize(jsonData);
        int mode = int.Parse(parameter["orientation"].ToString());
        // "orientation" indexes this array: 0 portrait, 1 landscape left, 2 upside down, 3
        // landscape right.
        ScreenOrientation[] orientations = { ScreenOrientation.Portrait, ScreenOrientation.LandscapeLeft, ScreenOrientation.PortraitUpsideDown, ScreenOrientation.LandscapeRight};
        FrameworkManager.Instance.mVideoFramework.mUIOrientation = orientations[mode];
        Log.E("setVrOrientation:" + jsonData);
    }

    /// <summary>
    /// Waits for the end of the frame so the angle is applied after the current frame's updates.
    /// </summary>
    private static IEnumerator setSceneAngle(float angle,string postid)
    {
        yield return new WaitForEndOfFrame();
        FrameworkManager.Instance.mVideoFramework.resetSceneAngle(angle, postid);
    }

    /// <summary>
    /// Only during VR playback. The angle, with an optional post id, is applied one frame later
    /// through setSceneAngle.
    /// </summary>
    public void setVrSceneAngle(string jsonData)
    {
        Log.E("setVrSceneAngle:" + FrameworkManager.Instance.mStateMachine.CurrentState.STATE_NAME +":\n" + jsonData);
        if (FrameworkManager.Instance.mStateMachine.CurrentState.STATE_NAME.Equals(StateMachine.StateName.VRPLAY_MODE))
        {
            IDictionary<string, object> parameter = (IDictionary<string, object>)JsonReader.Deserialize(jsonData);
            float angle = float.Parse(parameter["angle"].ToString());
            string postid = string.Empty;
            if(parameter.ContainsKey("postid"))
            {
                postid = parameter["postid"].ToString();
            }
            FrameworkManager.Instance.StartCoroutine(setSceneAngle(angle, postid));
        }
    }

    /// <summary>
    /// Tag changes go to whichever state is current; that state decides what to do with them.
    /// </summary>
    public void addTag(string jsonData)
    {
        IDictionary<string, object> parameter = (IDictionary<string, object>)JsonReader.Deserialize(jsonData);
        string tagId = parameter["tagId"].ToString();
        FrameworkManager.Instance.mStateMachine.CurrentState.OnAddTag(tagId);
    }

    public void removeTag(string jsonData)
    {
        IDictionary<string, object> parameter = (IDictionary<string, object>)JsonReader.Deserialize(jsonData);
        string tagId = parameter["tagId"].ToString();
        FrameworkManager.Instance.mStateMachine.CurrentState.OnRemoveTag(tagId);
    }

    /// <summary>
    /// An empty "postid" clears the tags with null data; otherwise "tags" must be an object and is
    /// passed on with the post id.
    /// </summary>
    public void setTags(string jsonData)
    {
        Log.E("setTags = " + jsonData);
        IDictionary<string, object> parameter = (IDictionary<string, object>)JsonReader.Deserialize(jsonData);
        string postId = parameter["postid"].ToString();
        if (postId.Length == 0)
        {
            FrameworkManager.Instance.mStateMachine.CurrentState.OnSetTags(string.Empty, null);
        }
        else 
        {
            IDictionary<string, object> tags = (IDictionary<string, object>)parameter["tags"];
            FrameworkManager.Instance.mStateMachine.CurrentState.OnSetTags(postId, tags);
        }

       
    }

    /// <summary>
    /// Both quality values are 1-based: "texture_quality" 1 to 5 maps to 1024×1024, 2048×1024,
    /// 2048, 1024×512 and 512, and "model_quality" 1 is low and 2 is high. For example, "2" and "2"
    /// select 2048×1024 and high.
    /// </summary>
    public void setVRQuality(string jsonData)
    {
        Log.E("setQuality = " + jsonData);
        IDictionary<string, object> parameter = (IDictionary<string, object>)JsonReader.Deserialize(jsonData);
        VR_TEXTURE_EXPORT_QUALITY[] vr_texture = { VR_TEXTURE_EXPORT_QUALITY.VR_TEXTURE_1024_1024, VR_TEXTURE_EXPORT_QUALITY.VR_TEXTURE_2048_1024, VR_TEXTURE_EXPORT_QUALITY.VR_TEXTURE_2048, VR_TEXTURE_EXPORT_QUALITY.VR_TEXTURE_1024_512, VR_TEXTURE_EXPORT_QUALITY.VR_TEXTURE_512 };
        VR_MODEL_QUALITY[] vr_model_quality = { VR_MODEL_QUALITY.VR_MODEL_LOW, VR_MODEL_QUALITY.VR_MODEL_HIGH };

        FrameworkManager.Instance.mVideoFramework.mVRExportTextureQuality = vr_texture[int.Parse(parameter["texture_quality"].ToString()) - 1];
        FrameworkManager.Instance.mVideoFramework.mVRModelQuality = vr_model_quality[int.Parse(parameter["model_quality"].ToString()) - 1];
    }

    #endregion

    #region  Native function

    /// <summary>
    /// Each callback below calls the Java static method named in its string through mCls, with the
    /// same arguments in the same order. Java method names are case-sensitive, so the string must
    /// match the host exactly.
    /// </summary>
    public static void RefreshAccessoryStatus(bool needBroadcast, string ids, string pkgids, string characterId)
    {
        mCls.CallStatic("refreshAccessoryStatus", needBroadcast, ids, pkgids, characterId);
    }

    public static void ExecuteSql(string db, string sql) 
    {
        mCls.CallStatic("executeSql", db, sql);
    }

    /// <summary>
    /// Only logs; it does not call the host.
    /// </summary>
    public static void SwitchCharacterDone()
    {
        Log.W("[ Unity ] SwitchCharacterDone");
    }

    public static void OnCancelVideo() 
    {
        mCls.CallStatic("onCancelVideo");
    }

    public static void OnCaptureImageFinish(string filename)
    {
        mCls.CallStatic("OnCaptureImageFinish", filename);
    }

    public static void OnUnity3dReady() 
    {
        mCls.CallStatic("OnUnity3dReady");
    }

    /// <summary>
    /// Tells the host to start recording up to maxFrame frames, then makes the current video path
    /// the cache video file for this recording.
    /// </summary>
    public static void startVideoRecord(int maxFrame, int textureId)
    {
        mCls.CallStatic("startVideoRecord", maxFrame);
        FrameworkManager.Instance.mVideoFramework.mRecordDataList.CatchVideoFile = FrameworkManager.Instance.mVideoFramework.mRecordDataList.current_VideoPath;
    }

    public static void addFrame(int frame) 
    {
        mCls.CallStatic("addFrame", frame);
    }

    public static void stopVideoRecord(string vbginfo)
    {
        mCls.CallStatic("stopVideoRecord", vbginfo);
    }

    public static string OnGetEquipItem(string characterId)
    { 
        return mCls.CallStatic<string>("OnGetEquipItem", characterId);
    }

    public static void OnFocusCharacter(string characterId) 
    {
        mCls.CallStatic("onFocusCharacter", characterId);
    }
    /// <summary>
    /// Runs a query through the host and returns its string result; both the SQL and the result are
    /// logged.
    /// </summary>
    public static string OnQuery(string dbname, string sql)
    {
        string value = mCls.CallStatic<string>("onQuery", dbname, sql);
        Log.E("sql = " + sql + "\n" + value);
        return value;
    }

    public static bool OnExecuteSql(string dbname, string sql) 
    {
        return mCls.CallStatic<bool>("onExecuteSql", dbname, sql);
    }

    public static void OnSetScene(int sceneId, string filename)
    { 
        mCls.CallStatic("onSetScene", sceneId, filename);
    }

    public static string OnLoadEncodeImage(string imagePath)
    {
        return mCls.CallStatic<string>("onLoadEncodeImage", imagePath);
    }

    public static void OnCreateSubTitle(string subText, string path) 
    {
        mCls.CallStatic("onCreateSubTitle", subText, path);
    }

    public static void OnSetSubTitle(string subtitle)
    {
        mCls.CallStatic("onSetSubTitle", subtitle);
    }
    public static void OnGetVideoClipInfo(string videoclips) 
    {
        mCls.CallStatic("onGetVideoClipInfo", videoclips);
    }

    public static void OnClickPostFromTag(string tagId)
    {
        mCls.CallStatic("onClickPostFromTag", tagId);
    }
    public static void OnClickWebFromTag(string tagId)
    {
        mCls.CallStatic("onClickWebFromTag", tagId);
    }

    public static void OnUpdateTagPosition(string json)
    {
        mCls.CallStatic("onUpdateTagPosition", json);
    }

    public static void OnRemoveTag(string tagId)
    {
        mCls.CallStatic("onRemoveTag", tagId);
    }

    public static void OnPlayVideoEnd(string folder)
    {
        mCls.CallStatic("onPlayVideoEnd", folder);
    }

    public static void OnFadeOut()
    {
        mCls.CallStatic("onFadeOut");
    }
    
    public static void MakeScreenShot(string filename)
    {
        mCls.CallStatic("makeScreenShot", filename);
    }

    public static void OnPlayClipEnd()
    {
        mCls.CallStatic("onPlayClipEnd");
    }

    public static void OnGetTotalClipFrames(int frames) 
    {
        mCls.CallStatic("onGetTotalClipFrames", frames);
    }

    public static void OnLeaveEditClip()
    {
        mCls.CallStatic("onLeaveEditClip");
    }

    public static void OnEditorCharacterReady() 
    {
        mCls.CallStatic("onEditorCharacterReady");
    }

    public static void OnUpdateRecordFrame(int frame)
    {
        mCls.CallStatic("onUpdateRecordFrame", frame);
    }

    public static void OnUpdateMaxRecordFrame(int maxFrame)
    {
        mCls.CallStatic("onUpdateMaxRecordFrame", maxFrame);
    }

    public static void OnLoadResourceReady(string folder)
    {
        mCls.CallStatic("onLoadResourceReady", folder);
    }

    public static void OnExportReady(string folder)
    {
        mCls.CallStatic("onExportReady", folder);
    }

   

    public static string OnGetCharacterFacePath(int facetype, string facedata) 
    {
        return mCls.CallStatic<string>("onGetCharacterFacePath", facetype, facedata);
    }

    public static string OnInitFaceData(string characterId)
    {
        return mCls.CallStatic<string>("onInitFaceData", characterId);
    }

    public static string OnExportMedia(int totalframe, bool isDraft, string exportfolder)
    {
        return mCls.CallStatic<string>("onExportMedia", totalframe, isDraft, exportfolder);
    }

    public static void OnCustomerBgSize(int size, string json) 
    {
        mCls.CallStatic("onCustomerBgSize", size, json);
    }

    public static void OnSetTextPos(string pos) 
    {
        mCls.CallStatic("onSetTextPos", pos);
    }

    public static void OnCopy(string source, string target) 
    {
        mCls.CallStatic("onCopy", source, target);
    }

    public static void OnCreateTextFile(string text, string attrib, string path) 
    {
        mCls.CallStatic("onCreateTextFile", text, attrib, path);
    }

    public static void OnMovieClipInfo(string clipinfo) 
    {
        mCls.CallStatic("onMovieClipInfo", clipinfo);
    }

    public static void ClearMusic()
    {
        mCls.CallStatic("clearMusic");
    }

    /// <summary>
    /// Accepts and ignores its argument; no host call is made.
    /// </summary>
    public static void OnCreateScreenShotReady(string jsonStringArray) 
    { 
    
    }

    #endregion


    /// <summary>
    /// Shape of every command-table entry: one JSON string in, nothing out.
    /// </summary>
    private delegate void cmd(string jsonstr);

    
    /// <summary>
    /// Writes text through the native library after logging it. Replace collapses each
    /// non-overlapping "//" once, so "a///b" becomes "a//b".
    /// </summary>
    public static void OnWriteTextFile(string filepath, string text)
    {
        Log.E("file = " + filepath + "\nwrite =" + text);
        filepath = filepath.Replace("//", "/");
        writeText(filepath, text);
    }

    /// <summary>
    /// Collapses doubled slashes once, then reads the file through OnLoadEncodeTextFile, which
    /// decides from the path whether to transform it.
    /// </summary>
    public static string OnLoadTextFile(string filepath)
    {
        filepath = filepath.Replace("//", "/");
        return OnLoadEncodeTextFile(filepath);
    }

    /// <summary>
    /// XORs the first encodelength bytes in place with the ASCII bytes of the key plus a fixed
    /// suffix. Because XOR undoes itself, the same call both encodes and decodes, given the same
    /// key and length.
    /// </summary>
    public static void transform(ref byte[] bytes, string key, int encodelength)
    {
        string newkey = key + "_!@#63Avl";
        byte[] intKey = Encoding.ASCII.GetBytes(newkey);
        int keylength = bytes.Length;
        int encodeLength = encodelength;
        int keylentth = newkey.Length;
        // The key position starts at encodelength modulo the key length. With a 12-character key
        // and 512 bytes it starts at 8, then runs 9, 10, 11, 0, 1 and so on.
        int keyinx = encodeLength % keylentth;

        // encodelength must not exceed the array length, or the loop throws
        // IndexOutOfRangeException.
        for (int i = 0; i < encodeLength; i++)
        {
            byte a = (byte)(bytes[i] ^   intKey[keyinx]);
            bytes[i] = a;
            int tmp = keyinx + 1;
            keyinx = tmp;
            keyinx = (tmp < keylentth) ? keyinx : 0;
        }
    }
    
    /// <summary>
    /// Loads image bytes into the texture. Files inside a folder whose name ends in '!' have their
    /// first 512 bytes transformed with that folder name as the key. It returns the LoadImage
    /// result, or false when the file does not exist.
    /// </summary>
    public static bool OnLoadTexture(Texture2D texture, string filename, int pixelsize)
    {
        
        if (System.IO.File.Exists(filename))
        {
            Log.E("begin load..." + filename);
            filename = filename.Replace("//", "/");
            byte[] bytes = File.ReadAllBytes(filename);
            string[] folders = filename.Split('/');
            // Unlike OnLoadEncodeTextFile, the key here is the parent folder name, not the file
            // name.
            string key = folders[folders.Length - 2];
            if(key[key.Length - 1] == '!')
            {
                transform(ref bytes, key, 512);
            }
            bool r = texture.LoadImage(bytes);
            Log.E("end load...");
            bytes = null;
            return r;
        }
        return false;
    }

    /// <summary>
    /// Asks the native library to transform a file in place. This happens only when the path
    /// contains "!/" and the parent folder name ends in '!', which also serves as the key, as in
    /// OnLoadTexture.
    /// </summary>
    public static void encodeToFile(string filename, int length)
    {
        if (filename.Contains("!/"))
        {
            Log.E("encodeToFile:" + filename);
            // Repeats until no "//" remains, so "a///b" becomes "a/b", unlike the single Replace
            // in the other helpers.
            while (filename.Contains("//"))
            {
                filename = filename.Replace("//", "/");
            }
            string[] names = filename.Replace("//", "/").Split('/');
            if (names.Length > 1)
            {
                string key = names[names.Length - 2];
                if (key.Length > 0 && key[key.Length - 1] == '!')
                {
                    encodeFile(filename, key, length);
                }
            }
        }
    }
    


    /// <summary>
    /// Passes the capture texture id to the native library.
    /// </summary>
    public static void OnInitCaptureTexture(int textureId)
    {
        initCaptureTexture(textureId);
    }

    public static void stopRecordVideo()
    {
        stop();
    }

    /// <summary>
    /// Asks the host, not the native library, whether the movie export has finished.
    /// </summary>
    public static bool checkMovieFinish()
    {
        return mCls.CallStatic<bool>("onCheckVideoFinish");
    }

    public static void saveCaptureFile(string fileName) 
    {
    }

    public static void videoReset() 
    {
        reset();            
    }
    /// <summary>
    /// Asks the host to merge music and sound, passing the total frame count of the clip list.
    /// </summary>
    public static void SoundMerge(string inMusic, string inSound, string vbginfo, string outFile)
    {
        mCls.CallStatic("mergeSound", inMusic, inSound, vbginfo, FrameworkManager.Instance.mVideoFramework.mRecordDataList.GetTotalFrames(), outFile);
    }

    public static void VideoMerge(string inSound, string inVideo, string outFile)
    {
        videoMerge(inSound, inVideo, FrameworkManager.Instance.mVideoFramework.mRecordDataList.GetTotalFrames(), outFile);
    }

    /// <summary>
    /// Merges the current music and sound into a new AAC file in the cache folder and records that
    /// path on the clip list. The merge is requested from the host and the method returns true
    /// without waiting for it.
    /// </summary>
    public static bool mergeMediaInfo() 
    {
        string inMusic = FrameworkManager.Instance.mVideoFramework.mRecordDataList.current_MusicPath;

        string inSound = FrameworkManager.Instance.mVideoFramework.mRecordDataList.current_SoundPath;
        Log.E("sound = " + inSound + " music = " + inMusic);
        // The name is the current tick count; with a cache folder "/c/" this gives "/c//…aac",
        // which the next line turns into "/c/…aac".
        string outSound = FrameworkManager.mCatchFolder + "/" + System.DateTime.Now.Ticks + ".aac";
        outSound = outSound.Replace("//", "/");
        int maxFrame = FrameworkManager.Instance.mVideoFramework.mRecordDataList.GetTotalFrames();
        mCls.CallStatic("mergeSound", inMusic, inSound, FrameworkManager.Instance.mVideoFramework.mRecordDataList.getVbgInfo(), maxFrame, outSound);
        FrameworkManager.Instance.mVideoFramework.mRecordDataList.mCatchSoundFile = outSound;
        return true;
    }

    /// <summary>
    /// Reads the record state from the native library.
    /// </summary>
    public static int OnGetRecordState() 
    {
        return getRecordState();
    }

    /// <summary>
    /// Sends the output file, frame size, audio file, frame count and VR flag of the recorded video
    /// to the host.
    /// </summary>
    public static void OnSetRecoredVideoInfo(string outFile, int width, int height, string audioFile, int maxFrame, bool isVr)
    {
        mCls.CallStatic("onSetRecoredVideoInfo", outFile, width, height, audioFile, maxFrame, isVr);
    }

    public static bool OnCheckVideoBackGroundReady() 
    {
        return mCls.CallStatic<bool>("OnCheckVideoBackGroundReady");
    }

    public static void OnInitVideoTexture(int textureId, int width, int height)
    {
        mCls.CallStatic("OnInitVideoTexture", textureId, width, height);
    }

    /// <summary>
    /// Asks the host to update the video texture for a seek time and the given record, pause and
    /// make-video flags, and returns the host's int result.
    /// </summary>
    public static int OnUpdateVideoTexture(int seekTime, bool isRecord, bool isPause, bool isMakeVideo)
    {
        return mCls.CallStatic<int>("OnUpdateVideoTexture", seekTime, isRecord, isPause, isMakeVideo);
    }

    public static void OnPlayVideo(string videofile, int beginFrame, int endFrame, int currentFrame, bool needSend, bool isMakeVideo)
    {
        mCls.CallStatic("OnPlayVideo", videofile, beginFrame, endFrame, currentFrame, needSend, isMakeVideo);
    }

    public static void OnStartPlayVideo() 
    {
        mCls.CallStatic("OnStartPlayVideo");
    }

    public static void OnSeekVideo(int begin, int end)
    {
        mCls.CallStatic("OnSeekVideo", begin, end);
    }

    public static bool OnCheckSeekReady() 
    {
        return mCls.CallStatic<bool>("OnCheckSeekReady");

    }

	public static int OnGetVideoMaxFrame()
    {
        return mCls.CallStatic<int>("OnGetVideoMaxFrame");
    }

    public static void OnChangeFaceSuccess(string userid) 
    {
        mCls.CallStatic("OnChangeFaceSuccess", userid);
    }

    public static string OnCropVideoFile(string sourceFile, string targetFile, int beginFrame, int endFrame)
    {
        return mCls.CallStatic<string>("OnCropVideoFile", sourceFile, targetFile, beginFrame, endFrame);
    
    }

    public static void OnUpdatePlayVideoFrame(int frame, int endFrame)
    {
        mCls.CallStatic("OnUpdatePlayVideoFrame", frame, endFrame);
    }

    public static void OnUpdateAutoSaveMusic(bool mute, string musicId)
    {
        mCls.CallStatic("OnUpdateAutoSaveMusic", mute, musicId);
    }

    public static void OnState(int state) 
    {
        mCls.CallStatic("OnState", state);
    }

    public static void OnSetRenderTarget(int textureId) 
    {
        mCls.CallStatic("OnSetRenderTarget", textureId);
    }

    public static void OnAnimationChoiceState(string json) 
    {
        mCls.CallStatic("onAnimationChoiceState", json);
    }

    public static void OnLoadAssetbundleFailed(string asssetBundleName) 
    {
        mCls.CallStatic("onLoadAssetbundleFailed", asssetBundleName);
    }

    public static void OnPauseVideoBackGround(bool isPause)
    {
        mCls.CallStatic("onPauseVideoBackGround", isPause);
    }

    public static void OnSetVideoVolume(float volume) 
    {
        mCls.CallStatic("onSetVideoVolume", volume);
    }

    public static void OnUpdateVideoInfo(int left, int top, int width, int height, int videowidth, int videoheight, int begin, long end)
    {
        mCls.CallStatic("onUpdateVideoInfo", left, top, width, height, videowidth, videoheight, begin, end);
    }
    public static void OnSingleClick(string userId)
    {   Log.E("OnSingleClick:" + userId);
        mCls.CallStatic("onSingleClick", userId);
    }

    public static void OnTouchDown(string userId)
    {
        mCls.CallStatic("onTouchDown", userId);
    }

    public static void OnLog(string text)
    { 
        mCls.CallStatic("onLog", text); 
    
    }

    public static void OnRemoveSticker(string stickid)
    {
        mCls.CallStatic("onRemoveSticker", stickid);
    }

    public static void OnCmdFinish(string userData)
    {
        mCls.CallStatic("OnCmdFinish", userData);
    }
    public static void OnChangeSticker(string jsonString)
    {
        mCls.CallStatic("onChangeSticker", jsonString);
    }

    public static void OnLongClick(string characterId)
    {
        mCls.CallStatic("onLongClick", characterId);
    }

    /// <summary>
    /// Sends whether the workspace needs a reset; GetResetState, Reset and InitSceneManager all
    /// report through this call.
    /// </summary>
    public static void OnResetState(bool isNeedReset, bool isVr)
    {
        mCls.CallStatic("onResetState", isNeedReset, isVr);
    }

    public static void OnGetVRList()
    {
        mCls.CallStatic("onGetVRList");
    }

    public static void OnVrBack()
    {
        mCls.CallStatic("onVrBack");
    }

    public static void OnInitVrSurface(int textureId, int width, int height)
    {
        mCls.CallStatic("onInitVrSurface", textureId, width, height);
    }

    public static void OnPlayVRVideo(string url)
    {
        mCls.CallStatic("onPlayVRVideo", url);
    }

    public static void OnUpdateVRVideo()
    {
        mCls.CallStatic("onUpdateVRVideo");
    }

    public static void OnStopVRVideo()
    {
        mCls.CallStatic("onStopVRVideo");
    }

    public static string OnGetVideoInfo(string videoid)
    {
        return mCls.CallStatic<string>("onGetVideoInfo", videoid);
    }


    public static void OnTagClick(string postid, string tag)
    {
        mCls.CallStatic("onTagClick", postid, tag);
    }

    /// <summary>
    /// Calls the same Java method name as OnTagClick, but with the tag id only, so the host must
    /// provide a one-argument overload.
    /// </summary>
    public static void OnAddedTagClick(string tagId) 
    {
        mCls.CallStatic("onTagClick", tagId);
    }
}
