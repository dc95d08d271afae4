/*
 * Drives clip recording, clip playback and VR background scenes for the editor by keeping shared
 * state on the FrameworkManager singletons. VideoRecordStart opens a RecordData and sets
 * mIsRecord, which starts the waitForFrame counter. Edits made while recording (faces,
 * accessories, text animation, positions, background) are appended to mCurrentData as
 * FrameDataProperty entries, and VideoRecordStop closes the clip and exports the list to the
 * auto-save folder. playClip replays the properties between two clip ids frame by frame, and
 * mPlayRunId lets a newer run supersede an older one. SetResourceFolder chooses between reloading
 * a folder (OnChcekReady), restoring auto-save data (OnLoadAutoSaveData) and starting fresh
 * (OnInitClip). setVrScene, setVrCylinderScene and resetSceneAngle build the sphere or cylinder
 * background, work out its yaw from the head angle, and persist the choice through StateData.Save.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using UnityStandardAssets.ImageEffects;


public class VideoFramework : Framework
{

    public delegate void OnLeavedPlayState();

    /// <summary>
    /// Written to mState by SetResourceFolder when it is given an empty path, which leads to either
    /// an auto-save restore or a fresh clip.
    /// </summary>
    public const string STATE_INIT = "init";
    /// <summary>
    /// Written to mState by SetResourceFolder when it is given a non-empty folder to load.
    /// </summary>
    public const string STATE_LOAD = "load";

    /// <summary>
    /// OnChcekReady resets this to StateMachine.StateName.NONE before it waits for processing and
    /// playback to finish.
    /// </summary>
    public StateMachine.StateName mPreState;

    /// <summary>
    /// Recording frame counter. waitForFrame advances it once per unpaused rendered frame while
    /// recording. Init, Destroy and VideoRecordClear reset it to 0, and updateLastFrame sets it to
    /// the list's total. VideoRecordStart uses it as the start frame of the next clip, so clips
    /// follow one another on a single timeline.
    /// </summary>
    public int mframe = 0;

    public int mFrame
    {
        get { return mframe; }
        set { mframe = value; }
    }
    /// <summary>
    /// Distinct property frames, kept in the order generaltKeyFrameProperty first meets them. The
    /// list is not sorted, so its order follows record order and then property order within each
    /// record.
    /// </summary>
    public List<int> mIndexFrames = new List<int>();

    /// <summary>
    /// Frame number mapped to every property recorded on that frame across all records. Filled by
    /// generaltKeyFrameProperty.
    /// </summary>
    public Dictionary<int, List<FrameDataProperty>> mKeyFrames = new Dictionary<int, List<FrameDataProperty>>();

    /// <summary>
    /// Pool of clips that setCurrentMovieClipArray picks ids from. That method sets it to null
    /// afterwards, so it must be assigned again before a second call.
    /// </summary>
    public RecordDataList mTempRecordDataList;

    /// <summary>
    /// The active clip list. It is replaced as a whole by setCurrentMovieClipArray,
    /// onLoadResourceFolder and SetResourceFolder, so holders of an older reference do not see
    /// later lists.
    /// </summary>
    public RecordDataList mrecordDataList = new RecordDataList();

    public RecordDataList mRecordDataList
    {
        get { return mrecordDataList; }
        set { mrecordDataList = value; }
    }

    //the current record data for recording.  
    public RecordData mCurrentData;

    public Material mTextRender;

    /// <summary>
    /// Busy flag. OnInitClip and OnChcekReady wait each frame while it is true, and the OnInitClip
    /// finish callbacks and OnChcekReady clear it.
    /// </summary>
    public bool isProcessing = false;
    /// <summary>
    /// Backing field for mIsRecord. Write through the property so the frame counter coroutine is
    /// started.
    /// </summary>
    private bool mbRecord;

    /// <summary>
    /// While true, waitForFrame keeps looping but neither advances mFrame nor reports frames. It is
    /// set by VideoRecordPause and by clip capture.
    /// </summary>
    public bool mPause = false;
    public bool mIsFramePause
    {
        get { return mPause; }
        set { mPause = value; }
    }

    /// <summary>
    /// Set to true by OnInitClip, OnChcekReady and OnMakeReply just before they wait for mIsPlay to
    /// become false.
    /// </summary>
    public bool misleavePlay = false;
    public bool mIsLeavePlay
    {
        get { return misleavePlay; }
        set { misleavePlay = value; }
    }

    /// <summary>
    /// Set by VideoPlay. Several coroutines poll it each frame and wait until it is false, and
    /// OnChcekReady clears it once it has re-entered the current state.
    /// </summary>
    public bool misPlay = false;
    public bool mIsPlay
    {
        get { return misPlay; }
        set { misPlay = value; }
    }

    public bool mismakevideo = false;
    public bool mIsMakeVideo
    {
        get { return mismakevideo; }
        set { mismakevideo = value; }
    }

    /// <summary>
    /// Last image texture loaded as a background by the BackGroundPath setter, in both the editor
    /// and the store branch.
    /// </summary>
    public Texture mLastTexture;

    public int mCurrentFrame = 0;

    public int mPreFrame = 0;

    public int mEndFrame = 0;

    public int mExecuteIndex = 0;

    /// <summary>
    /// Capture guard. CreateScreenShot returns at once while it is true, so only one capture
    /// coroutine runs at a time. It is cleared by the capture callback, by the early exit when the
    /// clip's property is destroyed, and by the branch where the png already exists.
    /// </summary>
    public bool isCapture = false;
    public bool mIsCapture
    {
        get { return isCapture; }
        set { isCapture = value; }
    }
    /// <summary>
    /// Cleared by OnChcekReady when it finishes or redirects a folder load.
    /// </summary>
    public bool mIsReply = false;


    private float mleft = 0;
    public float mLeftBegin
    {
        get { return mleft; }
        set
        {
            mleft = value;
        }
    }

    public float mRightBegin = 0;

    public float speed = 0;

    public float framestep = 0.000003f;

	public Character.FaceType mLastLeftFaceType; 
	public Character.FaceType mLastRightFaceType; 

    public float mLeftTime = 0f;
    public float mRightTime = 0;

    public float mEnvTime = 0;

    public float mFilterTime = 0;

    public float currentTime = 0;

    public bool mResetFrame = false;

    public int animationCount = 0;
    public int mAnimationCount
    {
        get { return animationCount; }
        set { animationCount = value; }
    }
    public bool mIsEditorPlaying = false;

    public bool mIsTouch = false;

    public bool mFilterEnd = false;

    public string mCurrentFolder = string.Empty;

    /// <summary>
    /// Backing field for mModel. Inside setVrScene the parameter named model hides this field.
    /// </summary>
    public VR_BGMODEL model;
    public VR_BGMODEL mModel
    {
        get
        {
            return model;
        }
        set
        {
            model = value;
        }
    }
    /// <summary>
    /// Size of the last VR background image, persisted into mVRStateData together with the model.
    /// </summary>
    public int mWidth = 0;
    public int mHeight = 0;

    /// <summary>
    /// The current VR background mesh, named either "VRSphere" or "VRCylinder". That name is how
    /// setVrScene and setVrCylinderScene detect a switch between the two models and destroy the
    /// other one.
    /// </summary>
    public GameObject mVrSceneObject = null;
    public GameObject mVrSceneBackgroundObject = null;
    public float vrCardboardHeadAngle = 0;

    /// <summary>
    /// When true, setVrScene and setVrCylinderScene leave the vrScene rotation alone, and the
    /// sphere branch also skips re-parenting. Clip capture forces it on and restores the previous
    /// value afterwards.
    /// </summary>
    private bool mIsLockVrSceneAngle = false;
    /// <summary>
    /// Horizontal coverage of the background in degrees. Cylinders clamp it to 180 once the
    /// coverage reaches 180, setVrScene's sphere branch sets 90, and resetSceneAngle(float,string)
    /// treats an incoming 0 as a sphere.
    /// </summary>
    public float vrSceneAngle = 0.0f;
    /// <summary>
    /// Yaw offset added to the head yaw to face the centre of a partial cylinder. It is 180 for
    /// coverage of 180 and above, and (180 - coverage) / 2 + 180 below that.
    /// </summary>
    public float vrCameraAngle = 0;

    /// <summary>
    /// One Texture2D reused for every VR background. Sphere and cylinder materials therefore share
    /// the same instance, which getBackGroundTexture overwrites on each load.
    /// </summary>
    public Texture2D mBackgroundTexture = null;

    public VR_TEXTURE_EXPORT_QUALITY mVRExportTextureQuality = VR_TEXTURE_EXPORT_QUALITY.VR_TEXTURE_2048;
    public VR_MODEL_QUALITY mVRModelQuality = VR_MODEL_QUALITY.VR_MODEL_HIGH;
    
    /// <summary>
    /// Path of the last VR scene image. setVrScene's sphere branch and setVrCylinderScene compare
    /// against it to skip reloading an unchanged texture.
    /// </summary>
    public string VRScenePath
    {
        get { return vrScenePath; }
    }

    public string VRSceneBackgroundPath
    {
        get { return vrSceneBackgroundPath; }
    }
    public string VRSceneMask
    {
        get { return vrScneMask; }
    }
    /// <summary>
    /// Stores the mask file name returned by VRSceneMask. The stored value is the same for every
    /// model.
    /// </summary>
    public void setVrSceneMask(string filename)
    {
        switch(mModel)
        {
            case VR_BGMODEL.VR_SPHERE:
            case VR_BGMODEL.VR_CYLINDER:
                break;
        }
        vrScneMask = filename;
    }

    public void lockVrSceneAngle(bool isLock)
    {
        mIsLockVrSceneAngle = isLock;
    }

    public bool isLockVrSceneAngle()
    {
        return mIsLockVrSceneAngle;
    }
    /// <summary>
    /// Re-aims the VR scene using the current vrSceneAngle and a fresh head yaw. In VRPLAY_MODE it
    /// rotates mVrScene and records the yaw in mLastHeaderAngle. In any other state it casts the
    /// current state to StateOfVrEditor, so it must only be called from one of those two states.
    /// Example: vrSceneAngle 120 gives vrCameraAngle 30 + 180 = 210, and a head yaw of 200 gives
    /// 410, which is reduced to 50.
    /// </summary>
    public void resetSceneAngle()
    {
        // Head yaw comes from the Cardboard head pose only when ErrorHandle.mGyroscope is set;
        // otherwise 0 is used, so the scene is aimed as if the head faced forward.
        vrCardboardHeadAngle = ErrorHandle.mGyroscope ? Cardboard.SDK.HeadPose.Orientation.eulerAngles.y : 0;

        if (FrameworkManager.Instance.mStateMachine.CurrentState.STATE_NAME.Equals(StateMachine.StateName.VRPLAY_MODE))
        {
            StateOfVrPlayMode state = (StateOfVrPlayMode)FrameworkManager.Instance.mStateMachine.CurrentState;

            float angle = vrCardboardHeadAngle - 180.0f;

            // For coverage between 0 and 180 the result lies between 270 and 180, so the single
            // subtraction of 360 below only takes effect for negative coverage values.
            vrCameraAngle = (180.0f - vrSceneAngle) *0.5f + 180.0f;
            if (vrCameraAngle > 360)
            {
                vrCameraAngle -= 360;
            }
            angle = vrCardboardHeadAngle + vrCameraAngle;
            // Brings the sum back to 360 or below. A result of exactly 360 is kept, and values are
            // never raised from below 0.
            while (angle > 360)
            {
                angle -= 360;
            }
            state.mVrScene.transform.localEulerAngles = new Vector3(0, angle, 0);
            Log.E("resetSceneAngle 1 vrScene :" + state.mVrScene.transform.localEulerAngles);
            state.mLastHeaderAngle.y = angle;
        }
        else
        {
            StateOfVrEditor state = (StateOfVrEditor)FrameworkManager.Instance.mStateMachine.CurrentState;

            float angle = vrCardboardHeadAngle - 180.0f;

            vrCameraAngle = (180.0f - vrSceneAngle) * 0.5f + 180.0f;
            if (vrCameraAngle > 360)
            {
                vrCameraAngle -= 360;
            }
            angle = vrCardboardHeadAngle + vrCameraAngle;
            while (angle > 360)
            {
                angle -= 360;
            }
            state.vrScene.transform.localEulerAngles = new Vector3(0, angle, 0);                                    
            Log.E("resetSceneAngle 1 vrScene :" + state.vrScene.transform.localEulerAngles);
        }
    }
    /// <summary>
    /// Aims the play-mode scene for a post. A repeated call with the post id already kept returns
    /// at once and leaves the orientation as it is. Otherwise it clears tags, hides the UI, stores
    /// the post id, and picks a sphere for angle 0 or a cylinder for any other value. Examples:
    /// angle 0 gives a sphere with yaw = head + 90; angle 240 gives camera 180 with coverage
    /// clamped to 180; angle 100 gives camera 40 + 180 = 220.
    /// </summary>
    public void resetSceneAngle(float angle,string postid)
    {
        StateOfVrPlayMode state = (StateOfVrPlayMode)FrameworkManager.Instance.mStateMachine.getState(StateMachine.StateName.VRPLAY_MODE);
        // An empty kept id never matches, so the first call for any post always proceeds.
        if(state.mKeepPostId.Length > 0)
        {
            if (state.mKeepPostId.Equals(postid))
            {
                Log.E("Reset Scene Angle :" + state.mKeepPostId);
                return;
            }
        }

        state.mTagManager.clear();

        state.showUI(false);
        state.mKeepPostId = postid;

        vrCardboardHeadAngle = ErrorHandle.mGyroscope ? Cardboard.SDK.HeadPose.Orientation.eulerAngles.y : 0;

        
        float sceneYaw = vrCardboardHeadAngle - 180.0f;

        Debug.LogError("Reset Scene Angle:" + angle);


        // An exact 0 selects the sphere. Any other value, negative values included, selects the
        // cylinder.
        if (angle == 0)
        {
            state.setVrSceneModel(VR_BGMODEL.VR_SPHERE);
            vrSceneAngle = angle;
            sceneYaw = vrCardboardHeadAngle + 90;
            vrCameraAngle = 0;
        }
        else
        {
            state.setVrSceneModel(VR_BGMODEL.VR_CYLINDER);
            vrSceneAngle = angle;

            // Coverage of 180 or more is treated as a half cylinder, and the stored vrSceneAngle
            // is capped at 180 to match.
            if (angle >= 180.0f)
            {
                vrCameraAngle = 180.0f;
                if (vrCameraAngle > 360)
                {
                    vrCameraAngle -= 360;
                }
                vrSceneAngle = 180;
            }
            else
            {
                vrCameraAngle = (180.0f - angle) * 0.5f + 180.0f;
                if (vrCameraAngle > 360)
                {
                    vrCameraAngle -= 360;
                }
            }

            sceneYaw = vrCardboardHeadAngle + vrCameraAngle;
        }

        // Same wrap as in resetSceneAngle(): yaw is reduced to 360 or below but never raised above
        // 0.
        while (sceneYaw > 360)
        {
            sceneYaw -= 360;
        }
        state.mVrScene.transform.localEulerAngles = new Vector3(0, sceneYaw, 0);
        Log.E("resetSceneAngle 2 vrScene :" + state.mVrScene.transform.localEulerAngles);
        // Flags play mode that mLastHeaderAngle was just rewritten from here.
        state.mIsResetLastHeadAngle = true;
        state.mLastHeaderAngle.y = sceneYaw;
        Log.E("resetScene!!!!");
    }

    /// <summary>
    /// Destroys the current background mesh, clears the reference, and asks the framework to unload
    /// assets that no object still uses. With no mesh it does nothing.
    /// </summary>
    private void clearVrSceneObject()
    {
        if (mVrSceneObject != null)
        {
            Log.E("destory mVrSceneObject");
            GameObject.Destroy(mVrSceneObject);
            mVrSceneObject = null;
            FrameworkManager.Instance.UnloadUnusedAssets();
        }
    }

    /// <summary>
    /// Fills the shared background texture from a file and returns it. The texture is created as
    /// linear RGB24 without mipmaps on first use, and resized when the requested size differs.
    /// LoadImage then replaces the size with the image's own dimensions, so width and height mostly
    /// matter before decoding. A missing file falls back to the default VR picture, and
    /// File.ReadAllBytes throws if that picture is missing too. mBackgroundFilename records which
    /// file was actually loaded.
    /// </summary>
    public Texture2D getBackGroundTexture(string filename,int width,int height)
    {
        if (mBackgroundTexture == null)
        {
            // The last argument asks Unity for a linear, not sRGB, texture.
            mBackgroundTexture = new Texture2D(width, height, TextureFormat.RGB24, false,true);
        }
        else
        {
            if(mBackgroundTexture.width != width || mBackgroundTexture.height != height)
            {
                mBackgroundTexture.Resize(width, height, TextureFormat.RGB24, false);
            }
        }
        
        byte[] fileData = null;
        if(System.IO.File.Exists(filename))
        {
            fileData = System.IO.File.ReadAllBytes(filename);
            mBackgroundTexture.LoadImage(fileData);
            mBackgroundFilename = filename;
        }
        else
        {
            // Fallback for a missing file: the default VR picture takes its place, and its path is
            // recorded below.
            fileData = System.IO.File.ReadAllBytes(ErrorHandle.getErrorScenePath(ErrorHandle.mVrDefaultPic));
            mBackgroundTexture.LoadImage(fileData);
            mBackgroundFilename = ErrorHandle.getErrorScenePath(ErrorHandle.mVrDefaultPic);
        }
        fileData = null;
        return mBackgroundTexture;
    }

    public string mBackgroundFilename = string.Empty;
    /// <summary>
    /// Shows an image on a cylinder whose arc follows the image's aspect ratio, aims vrScene at its
    /// centre unless locked, and persists model, size and background path into mVRStateData. The
    /// texture is reloaded only when the path changed or the mesh was newly created. This differs
    /// from setVrScene's cylinder branch, which always reloads and paints black edge columns.
    /// </summary>
    public void setVrCylinderScene(string filename,string background,int width,int height)
    {
        //make sure widths normal
        float new_width = ((1703 * 1.0f) / height) * width;

        // new_width rescales the width as if the height were 1703. Example: a 4000x1000 image
        // gives 6812, which is below 10598, so angle = 6812 / 10598 * 360, about 231.4 degrees.
        // Widths of 10598 or more keep the full 360.
        float angle = 360f;
        float extra = 0;
        if (new_width < 10598)
        {
            extra = angle = ((new_width * 1.0f) / 10598) * 360;
        }
        bool createVRScene = false;
        
        // Switching from a sphere destroys it, and createVRScene forces the texture to be reloaded
        // onto the new cylinder.
        if (mVrSceneObject != null && mVrSceneObject.name.Equals("VRSphere"))
        {
            clearVrSceneObject();
            createVRScene = true;
        }
        // An active cylinder already in the scene is reused before a new one is instantiated from
        // Resources.
        mVrSceneObject = GameObject.Find("VRCylinder");
        if (mVrSceneObject == null)
        {
            mVrSceneObject = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/VRCylinder"));
            mVrSceneObject.name = "VRCylinder";
            createVRScene = true;
        }
        // The texture is reloaded only when the path changed or the mesh is new. An unchanged path
        // on an existing cylinder keeps the old texture and UV scale even if width or height
        // differ.
        if (!filename.Equals(vrScenePath) || createVRScene)
        {
            mBackgroundTexture = getBackGroundTexture(filename, width, height);
            mBackgroundTexture.wrapMode = TextureWrapMode.Clamp;

            Material mt = mVrSceneObject.GetComponent<Renderer>().material;
            mt.mainTexture = mBackgroundTexture;
            // UV scale 360 / angle stretches the image over angle / 360 of the circumference. For
            // 231.4 degrees that is about 1.556. With Clamp wrap, the rest of the cylinder repeats
            // the edge pixels.
            mt.mainTextureScale = new Vector2(360 / angle, 1);
        }

        StateOfVrEditor state = (StateOfVrEditor)FrameworkManager.Instance.mStateMachine.getState(StateMachine.StateName.VR_EDITOR_MODE);

        // Only a mesh without a parent is attached to vrScene with an identity local transform, so
        // an already parented cylinder keeps its placement.
        if (mVrSceneObject.transform.parent == null)
        {
            mVrSceneObject.transform.parent = state.vrScene.transform;
            mVrSceneObject.transform.localEulerAngles = Vector3.zero;
            mVrSceneObject.transform.localScale = Vector3.one;
            mVrSceneObject.transform.localPosition = Vector3.zero;
        }
        vrCardboardHeadAngle = ErrorHandle.mGyroscope ? Cardboard.SDK.HeadPose.Orientation.eulerAngles.y : 0;
        // Aim rule: coverage of 180 or more faces camera yaw 180, and smaller coverage faces (180
        // - angle) / 2 + 180. Example: 120 degrees gives 210. The 231.4-degree example takes the
        // first branch and is stored as 180.
        if (angle >= 180)
        {
            vrCameraAngle = 180.0f;
            if (vrCameraAngle > 360)
            {
                vrCameraAngle -= 360;
            }
            if (isLockVrSceneAngle() == false)
            {
                state.vrScene.transform.localEulerAngles = new Vector3(0, vrCardboardHeadAngle + vrCameraAngle, 0);
            }
            angle = 180;
        }
        else
        {
            vrCameraAngle = (180.0f - angle) * 0.5f + 180.0f;
            if (vrCameraAngle > 360)
            {
                vrCameraAngle -= 360;
            }
            if (isLockVrSceneAngle() == false)
            {
                state.vrScene.transform.localEulerAngles = new Vector3(0, vrCardboardHeadAngle + vrCameraAngle, 0);
            }
        }
        // Records the coverage after clamping, so later resetSceneAngle() calls reuse the clamped
        // value.
        vrSceneAngle = angle;

        vrScenePath = filename;
        vrSceneBackgroundPath = background;
        // Reports the new scene file through XcodeToUnity.OnSetScene with 0 as the first argument.
        XcodeToUnity.OnSetScene(0, filename);
        mModel = VR_BGMODEL.VR_CYLINDER;
        mWidth = width;
        mHeight = height;

        // Persists the cylinder setup, including the separate background path, so it can be
        // restored later; Save writes the VR state data.
        FrameworkManager.Instance.mResourceManager.mVRStateData.mModel = mModel;
        FrameworkManager.Instance.mResourceManager.mVRStateData.mVRBGWidth = mWidth;
        FrameworkManager.Instance.mResourceManager.mVRStateData.mVRBGHeight = mHeight;
        FrameworkManager.Instance.mResourceManager.mVRStateData.mVRBackgroundPath = vrSceneBackgroundPath;
        FrameworkManager.Instance.mResourceManager.mVRStateData.Save();

        Log.E("Width:" + width + " Height:" + height + "New:" + new_width + "Angle:" + angle + ":" + extra);
    }

    /// <summary>
    /// Shows an image as a cylinder or a sphere. Any model value other than VR_CYLINDER takes the
    /// sphere branch, and the shadowed parameter is set to VR_SPHERE there, so mModel ends as
    /// sphere. Both branches clear vrSceneBackgroundPath. The shared tail persists model and size
    /// but, unlike setVrCylinderScene, not the background path.
    /// </summary>
    public void setVrScene(string filename, VR_BGMODEL model, int width, int height)
    {
        Log.E("setVrScene:" + model.ToString() + ":" + filename);
        switch (model)
        {

            case VR_BGMODEL.VR_CYLINDER:
                // Switching from a sphere destroys it. This branch reloads the texture on every
                // call, so no createVRScene flag is needed.
                if (mVrSceneObject != null && mVrSceneObject.name.Equals("VRSphere"))
                {
                    clearVrSceneObject();                   
                }

                mVrSceneObject = GameObject.Find("VRCylinder");

                if (mVrSceneObject == null)
                {
                    mVrSceneObject = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/VRCylinder"));
                    mVrSceneObject.name = "VRCylinder";
                }

                // tex is the shared mBackgroundTexture, so the edge painting below changes the
                // same texture any other material is using.
                Texture2D tex = getBackGroundTexture(filename, width, height);
                tex.wrapMode = TextureWrapMode.Clamp;

                //make sure widths normal
                float new_width = ((1703 * 1.0f) / height) * width;

                float angle = 360f;
                float extra = 0;
                // Same arc rule as setVrCylinderScene. Only a partial cylinder gets its first and
                // last pixel columns painted black, and with Clamp wrap those black columns fill
                // the uncovered part of the cylinder. Apply uploads the edited pixels.
                if (new_width < 10598)
                {
                    extra = angle = ((new_width * 1.0f) / 10598) * 360;
                    for (int i = 0; i < tex.height; i++)
                    {
                        tex.SetPixel(0, i, Color.black);
                        tex.SetPixel(tex.width - 1, i, Color.black);
                    }
                    tex.Apply();
                }


                // UV scale 360 / angle maps the image onto angle / 360 of the circumference. A
                // full 360 gives scale 1.
                Material mt = mVrSceneObject.GetComponent<Renderer>().material;
                mt.mainTexture = tex;
                mt.mainTextureScale = new Vector2(360 / angle, 1);

                StateOfVrEditor state = (StateOfVrEditor)FrameworkManager.Instance.mStateMachine.getState(StateMachine.StateName.VR_EDITOR_MODE);
                // Head yaw is refreshed only when the mesh is newly parented. Otherwise the value
                // stored by an earlier call is used for aiming.
                if (mVrSceneObject.transform.parent == null)
                {
                    mVrSceneObject.transform.parent = state.vrScene.transform;
                    mVrSceneObject.transform.localEulerAngles = Vector3.zero;
                    mVrSceneObject.transform.localScale = Vector3.one;
                    mVrSceneObject.transform.localPosition = Vector3.zero;
                    vrCardboardHeadAngle = ErrorHandle.mGyroscope ? Cardboard.SDK.HeadPose.Orientation.eulerAngles.y : 0;
                }

                // Coverage of 180 or more faces camera yaw 180 and is stored as 180; below that
                // the yaw is (180 - angle) / 2 + 180.
                if (angle >= 180)
                {
                    vrCameraAngle = 180.0f; ;
                    if (vrCameraAngle > 360)
                    {
                        vrCameraAngle -= 360;
                    }
                    if (isLockVrSceneAngle() == false)
                    {
                        state.vrScene.transform.localEulerAngles = new Vector3(0, vrCardboardHeadAngle + vrCameraAngle, 0);
                    }
                    angle = 180;
                }
                else
                {
                    vrCameraAngle = (180.0f - angle) * 0.5f + 180.0f;
                    if (vrCameraAngle > 360)
                    {
                        vrCameraAngle -= 360;
                    }
                    if (isLockVrSceneAngle() == false)
                    {
                        state.vrScene.transform.localEulerAngles = new Vector3(0, vrCardboardHeadAngle + vrCameraAngle, 0);
                    }
                }
                vrSceneAngle = angle;
                vrScenePath = filename;
                vrSceneBackgroundPath = string.Empty;
                XcodeToUnity.OnSetScene(0, filename);
                Log.E("Width:" + width + " Height:" + height + "New:" + new_width + "Angle:" + angle + ":" + extra + ":"
                    + tex.texelSize);
                break;
            case VR_BGMODEL.VR_SPHERE:
            default:
                // createVRScene forces a texture load when a cylinder was replaced or a sphere was
                // instantiated, even if the path matches.
                bool createVRScene = false;
                if (mVrSceneObject != null && mVrSceneObject.name.Equals("VRCylinder"))
                {
                    clearVrSceneObject();
                    createVRScene = true;
                }

                // An existing sphere found in the scene is reused, and a new one gets a zeroed
                // local pose before it is named.
                mVrSceneObject = GameObject.Find("VRSphere");
                if (mVrSceneObject == null)
                {
                    mVrSceneObject = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/VRSphere"));
                    mVrSceneObject.transform.localEulerAngles = Vector3.zero;
                    mVrSceneObject.transform.localPosition = Vector3.zero;
                    mVrSceneObject.name = "VRSphere";
                    createVRScene = true;
                }
                // Only a changed path or a fresh mesh reloads the texture. The same path on an
                // existing sphere keeps its current texture.
                if (!vrScenePath.Equals(filename) || createVRScene)
                {
                    mVrSceneObject.GetComponent<Renderer>().material.mainTexture = getBackGroundTexture(filename, width, height);
                }

                vrScenePath = filename;
                vrSceneBackgroundPath = string.Empty;
                XcodeToUnity.OnSetScene(0, filename);

                model = VR_BGMODEL.VR_SPHERE;
                // When the angle is locked, the sphere is neither re-parented nor rotated.
                // Otherwise it is attached to vrScene and vrScene is turned to the head yaw plus
                // 90 degrees.
                if (isLockVrSceneAngle() == false)
                {
                    StateOfVrEditor vrSceneState = (StateOfVrEditor)FrameworkManager.Instance.mStateMachine.getState(StateMachine.StateName.VR_EDITOR_MODE);
                    mVrSceneObject.transform.parent = vrSceneState.vrScene.transform;
                    mVrSceneObject.transform.localEulerAngles = Vector3.zero;
                    mVrSceneObject.transform.localScale = Vector3.one;
                    mVrSceneObject.transform.localPosition = Vector3.zero;
                    vrCardboardHeadAngle = ErrorHandle.mGyroscope ? Cardboard.SDK.HeadPose.Orientation.eulerAngles.y : 0;
                    vrSceneAngle = 90;
                    vrSceneState.vrScene.transform.localEulerAngles = new Vector3(0, vrCardboardHeadAngle + vrSceneAngle, 0);
                }
                break;
        }
        // At this point model is VR_CYLINDER or VR_SPHERE, and it is written to the field and
        // persisted.
        mModel = model;
        mWidth = width;
        mHeight = height;

        FrameworkManager.Instance.mResourceManager.mVRStateData.mModel = mModel;
        FrameworkManager.Instance.mResourceManager.mVRStateData.mVRBGWidth = mWidth;
        FrameworkManager.Instance.mResourceManager.mVRStateData.mVRBGHeight = mHeight;
        FrameworkManager.Instance.mResourceManager.mVRStateData.Save();
    }
    /// <summary>
    /// Destroys the background mesh for sphere and cylinder models. vrScenePath is kept, but a
    /// later setVrScene still reloads because the mesh has to be instantiated again.
    /// </summary>
    public void hideVRScene()
    {
        if (mVrSceneObject != null)
        {
            switch (mModel)
            {
                case VR_BGMODEL.VR_SPHERE:
                case VR_BGMODEL.VR_CYLINDER:
                    GameObject.Destroy(mVrSceneObject);
                    mVrSceneObject = null;
                    break;
            }
        }
    }

    public VideoInfo mvideoInfo = null;
    /// <summary>
    /// Assigning a non-null info also assigns its file to BackGroundPath, which runs the whole
    /// background load. Assigning null only clears the field.
    /// </summary>
    public VideoInfo mVideoInfo
    {
        get { return mvideoInfo; }
        set
        {
            if (value != null)
			{
				Log.E("mVideoInfo = " + value.mFile);
                mvideoInfo = value;
                BackGroundPath = mvideoInfo.mFile;
            }
            else
            {
                mvideoInfo = null;
            }
        }
    }

    public string mScenePath = string.Empty;
    public string vrScenePath = string.Empty;
    public string vrSceneBackgroundPath = string.Empty;
    public string vrScneMask = string.Empty;
    /// <summary>
    /// Validates a background path, stores it with "//" collapsed to "/", and, in the merge or VR
    /// editor state, persists it and loads it as a video or an image. Paths starting with "http"
    /// skip the file checks. In the store state it only loads an image. In any other state just
    /// mScenePath changes.
    /// </summary>
    public string BackGroundPath
    {
        get { return mScenePath; }
        set
        {
            // A null path falls back to the default main picture, but only when that file exists.
            // In either case the stored path stays as it was.
            if (value == null)
            {
                if (File.Exists(ErrorHandle.getErrorScenePath(ErrorHandle.mMainDefaultPic)))
                {
                    resetScene();
                }
                return;
            }

            if (!value.StartsWith("http"))
            {
                if (!File.Exists(value))
                {
                    Log.E("file not found:" + value);
                    resetScene();
                    return;
                }

                FileInfo fileInfo = new FileInfo(value);
                // Local files under 10 bytes are rejected and replaced by the default picture.
                if (fileInfo.Length < 10)
                {
                    resetScene();
                    Log.E("file error !!! image file or video file too small!!!" + value + " size : " + fileInfo.Length);

                    return;
                }

            }

            mScenePath = value.Replace("//", "/");



            State currentState = FrameworkManager.Instance.mStateMachine.CurrentState;

            // Only the merge and VR editor states persist the path, each into its own StateData.
            if (currentState.STATE_NAME == StateMachine.StateName.UIMERGE_MODE || currentState.STATE_NAME == StateMachine.StateName.VR_EDITOR_MODE)
            {
                StateData stateData = FrameworkManager.Instance.mResourceManager.mStateData;
                if (currentState.STATE_NAME == StateMachine.StateName.VR_EDITOR_MODE)
                {
                    stateData = FrameworkManager.Instance.mResourceManager.mVRStateData;
                }

                stateData.mCustomBackGroundPath = mScenePath;
                stateData.Save();
                Log.E("mScene = " + value);

                if (currentState.STATE_NAME == StateMachine.StateName.UIMERGE_MODE)
                {
                    StateOfMergeMode state = (StateOfMergeMode)FrameworkManager.Instance.mStateMachine.CurrentState;
                    state.isVBGPause = false;
                }

                string vbgpath = string.Empty;
                if (mvideoInfo != null)
                {
                    vbgpath = mvideoInfo.mFile;
                }

                // A path counts as video when it matches the current video info file or ends in
                // .mp4 or .mov, compared in lower case, so "A.MOV" counts too.
                if (mScenePath.Equals(vbgpath) || mScenePath.ToLower().EndsWith(".mp4") || mScenePath.ToLower().EndsWith(".mov"))
                {

                    Log.E("vbg");
                    // http sources are accepted without a file check. A local video that has
                    // disappeared falls back to the default picture.
                    if (mScenePath.StartsWith("http") || File.Exists(mScenePath))
                    {
                        SceneManager sceneManager = FrameworkManager.Instance.mSceneManager;

                        sceneManager.mVBGInfo = 0;

                        // Without video info, a 640x640 VideoInfo is created with begin 0 and end
                        // -1. It is written to the field directly, so the setter does not assign
                        // BackGroundPath again.
                        if (mVideoInfo == null)
                        {
                            mvideoInfo = new VideoInfo(mScenePath, new Rect(0, 0, 640, 640), new Vector2(640, 640), 0, -1);
                        }

                        sceneManager.mVBGFrame = mVideoInfo.mVideoBegin;
                        sceneManager.mVBGStartTime = mVideoInfo.mVideoBegin;
                        sceneManager.mVBGEndTime = (int)mVideoInfo.mVideoEnd;



                        SetVideoBackGround(mScenePath, sceneManager.mVBGStartTime, sceneManager.mVBGEndTime);

                        //set vbg voice
                        XcodeToUnity.OnSetVideoVolume(1);
                    }
                    else
                    {
                        Log.E("file not found = " + mScenePath);
                        resetScene();
                    }
                }
                else
                {
                    // Image branch. Clearing the video info through the property only nulls the
                    // field, because the setter ignores null.
                    mVideoInfo = null;

                    FrameDataProperty.SceneDataProperty property = null;

                    // While recording, a SceneDataProperty is appended so that playback changes
                    // the background on this frame.
                    if (mIsRecord)
                    {
                        property = new FrameDataProperty.SceneDataProperty(mScenePath, mRecordDataList, mCurrentData);
                        mCurrentData.AddProperty(property);
                    }

                    // The texture is loaded from the path as given, not the "//"-collapsed copy,
                    // at 1024x1024 RGB24.
                    Texture2D tex = FrameworkManager.Instance.mResourceManager.LoadTexture(value, 1024, 1024, TextureFormat.RGB24);
                    mLastTexture = tex;
                    FrameworkManager.Instance.mSceneManager.ChangeCustomBackground(tex, mScenePath);
                }

                // Reports the current clip list after every editor-state background change.
                XcodeToUnity.OnGetVideoClipInfo(FrameworkManager.Instance.mVideoFramework.mRecordDataList.ToString());
            }
            else if (currentState.STATE_NAME == StateMachine.StateName.STORE)
            {
                // Store state: the image is loaded and shown without persisting the path or
                // recording anything.
                Texture2D tex = FrameworkManager.Instance.mResourceManager.LoadTexture(value, 1024, 1024, TextureFormat.RGB24);
                mLastTexture = tex;
                FrameworkManager.Instance.mSceneManager.ChangeCustomBackground(tex, mScenePath);
            }
        }
    }
    /// <summary>
    /// Clears the video info both here and in mStateData, then goes through the BackGroundPath
    /// setter with the default main picture, so the usual validation and loading run.
    /// </summary>
    public void resetScene()
    {
        mVideoInfo = null;
        FrameworkManager.Instance.mResourceManager.mStateData.mVideoInfo = null;
        BackGroundPath = ErrorHandle.getErrorScenePath(ErrorHandle.mMainDefaultPic);
    }

    public string mSceneMaskPath = string.Empty;

    /// <summary>
    /// Each assignment of true starts another waitForFrame coroutine on the FrameworkManager.
    /// Assigning false lets a running counter leave its loop on its next check.
    /// </summary>
    public bool mIsRecord
    {
        get { return mbRecord; }
        set
        {
            mbRecord = value;

            if (value)
            {
                FrameworkManager.Instance.StartCoroutine(waitForFrame());
            }
        }
    }


    /// <summary>
    /// Resets the frame counter and initialises the shared text property with false.
    /// </summary>
    public override void Init()
    {
        mFrame = 0;
        mTextProperty.Init(false);

    }

    public override void Destroy()
    {
        mFrame = 0;

    }

    //update the frame value, while recording 
    public IEnumerator waitForFrame()
    {
        // Picks the recording frame limit: ErrorHandle.mDefaultMaxFrame when it is non-zero,
        // otherwise mMultiClipMaxFrame. A "recodeMaxFrame" file in the package folder whose whole
        // content parses as an int overrides both. The loop then advances mFrame once per unpaused
        // frame and writes it into mCurrentData. It breaks once mFrame exceeds the limit, so with
        // a limit of 300 it stops at 301 and stores 301 as mTotalFrame.
        int MaxFrame = ErrorHandle.mDefaultMaxFrame != 0 ? ErrorHandle.mDefaultMaxFrame : ErrorHandle.mMultiClipMaxFrame;

        string debugpath = FrameworkManager.PACKAGE_FOLDER + "/recodeMaxFrame";
        debugpath = debugpath.Replace("//", "/");

        // A file that is missing or not parseable leaves the limit chosen above in place.
        if (System.IO.File.Exists(debugpath))
        {
            StreamReader sr = new StreamReader(debugpath);
            string frametest = sr.ReadToEnd();

            int frames;
            if (int.TryParse(frametest, out frames))
            {
                MaxFrame = frames;
            }
        }

        XcodeToUnity.OnUpdateMaxRecordFrame(MaxFrame);
        // Runs until mIsRecord turns false or the limit is passed. Pausing only skips counting, so
        // the coroutine keeps yielding at the end of each frame.
        while (mIsRecord)
        {
            if (!mIsFramePause)
            {
                mFrame = mFrame + 1;
                mCurrentData.mEndframe = mFrame;

                // The check comes after mFrame and mEndframe are written, so the record ends one
                // frame past the limit. mIsRecord stays true after this break.
                if (mFrame > MaxFrame)
                {
                    break;
                }

                XcodeToUnity.OnUpdateRecordFrame(mFrame);
            }
            yield return new WaitForEndOfFrame();
        }
        // Reached both when recording stops and when the limit is hit.
        mRecordDataList.mTotalFrame = mFrame;
    }

    /// <summary>
    /// Opens a new recorded clip. A list marked single-clip is emptied first. The video background
    /// is muted, the list is switched to multi-clip, and a RecordData starting at the current
    /// mFrame is created. Setting mIsRecord starts the frame counter. Sticker and text frame
    /// addresses are cleared so that they are taken again for this clip.
    /// </summary>
    public void VideoRecordStart()
    {
        if (mRecordDataList.mIsSingleClip)
        {
            mRecordDataList.Clear();
        }
        //while record mute vbg
        XcodeToUnity.OnSetVideoVolume(0);
        mRecordDataList.misSingleClip = false;
        // mFrame carries over from earlier clips, so a second clip starts where the first ended.
        mCurrentData = mRecordDataList.CreateRecordData(mFrame);
        mAnimationCount++;
        mIsRecord = true;

        FrameworkManager.Instance.mStickerFramework.clearSticksFrameAddress();
        mTextProperty.clearFrameAddress();
    }
    /// <summary>
    /// Stores the current time in currentTime and forwards to the current state. The current
    /// state's PlayAnimation takes id before pkgid, unlike this method's parameter order.
    /// </summary>
    public void SetAnimation(string groupid, string pkgid, string id, int type)
    {
        currentTime = Time.time;
        FrameworkManager.Instance.mStateMachine.CurrentState.PlayAnimation(groupid, id, pkgid, type);
    }


    /// <summary>
    /// Remembers the face per side, records it when recording, then applies it. A character whose
    /// stickerId is "1" is tracked as left, and every other id as right.
    /// </summary>
    public void SetFace(Character character, Character.FaceType facetype, string strFaceData)
    {
        if (character.stickerId.Equals("1"))
        {
            mLastLeftFaceId = strFaceData;
			mLastLeftFaceType = facetype; 
        }
        else
        {
            mLastRightFaceId = strFaceData;
			mLastRightFaceType = facetype; 
        }

        if (mIsRecord)
        {
            FrameDataProperty.CharacterFaceProperty property = null;

            property = new FrameDataProperty.CharacterFaceProperty(
                character,
                facetype,
                strFaceData);

            // mEnableAddProperty is forced on just for this add and then put back, so a face
            // change is always recorded whatever the current setting.
            bool enable = mCurrentData.mEnableAddProperty;

            mCurrentData.mEnableAddProperty = true;

            mCurrentData.AddProperty(property);

            mCurrentData.mEnableAddProperty = enable;
        }

        // The face is applied whether or not recording is on.
        character.changeFace(facetype, strFaceData);
    }

    public string mLastLeftFaceId = string.Empty;
    public string mLastRightFaceId = string.Empty;

    //temply freeze frame;
    public void Framefreeze()
    {
        // Time.timeScale 0 halts scaled time and time-based updates. The video background is
        // paused separately because it is controlled by its own flag.
        Time.timeScale = 0;
        if (FrameworkManager.Instance.mSceneManager.mVbgControl != null)
        {
            FrameworkManager.Instance.mSceneManager.mVbgControl.isPause = true;
        }
    }

    //resume the recording
    public void FrameResume()
    {
        // Mirrors Framefreeze in reverse: unpause the video background, then restore normal time.
        if (FrameworkManager.Instance.mSceneManager.mVbgControl != null)
        {
            FrameworkManager.Instance.mSceneManager.mVbgControl.isPause = false;
        }
        Time.timeScale = 1f;
    }

    //Pause the recording. While Pause, the recording still works but without recording data
    public void VideoRecordPause()
    {
        // The pause flag is always set. The video background is paused and muted only while
        // recording with a video background active.
        mIsFramePause = true;

        if (FrameworkManager.Instance.mVideoFramework.mIsRecord)
        {
            if (FrameworkManager.Instance.mSceneManager.isVbg)
            {
                FrameworkManager.Instance.mSceneManager.mVbgControl.isPause = true;
                //while Pause vgb mute
                XcodeToUnity.OnSetVideoVolume(0);
            }
        }
    }

    //Resume the recording.
    public void VideoRecordResume()
    {
        // Unpauses and unmutes the video background only while recording with a video background,
        // then lets the frame counter run again.
        if (FrameworkManager.Instance.mVideoFramework.mIsRecord)
        {
            if (FrameworkManager.Instance.mSceneManager.isVbg)
            {
                FrameworkManager.Instance.mSceneManager.mVbgControl.isPause = false;
                XcodeToUnity.OnSetVideoVolume(1);
            }

        }
        mIsFramePause = false;
    }

    /// <summary>
    /// Resets the clip timeline unless a work folder is being set. It drops the current clip,
    /// empties the list (deleting files only when isDeleteFile is true), zeroes the frame and
    /// animation counters, and rewinds the video background with sound on. Time is resumed in every
    /// case.
    /// </summary>
    public void VideoRecordClear(bool isDeleteFile)
    {
        // While mSetWorkFolder is true the list and counters are left alone, so only the resume,
        // the character snapshot and the report below run.
        if (mSetWorkFolder == false)
        {
            mCurrentData = null;
            if (isDeleteFile)
            {
                mRecordDataList.Clear();
            }
            else
            {
                mRecordDataList.ClearWithoutDeleteFile();
            }
            mFrame = 0;
            mAnimationCount = 0;

            if (FrameworkManager.Instance.mSceneManager.mVbgControl != null)
            {
                FrameworkManager.Instance.mSceneManager.mVbgControl.isPause = false;

                Log.E("vbg begin frame = " + FrameworkManager.Instance.mSceneManager.mVbgControl.mBeginFrame);
                FrameworkManager.Instance.mSceneManager.mVbgControl.Reset();
                XcodeToUnity.OnSetVideoVolume(1);
            }
        }
        FrameResume();

        // With deletion, the character's last state is saved into mStateData in merge mode, and
        // into mVRStateData in every other state.
        if (isDeleteFile)
        {
            State state = FrameworkManager.Instance.mStateMachine.CurrentState;
            if (state.STATE_NAME == StateMachine.StateName.UIMERGE_MODE)
            {
                FrameworkManager.Instance.mResourceManager.mStateData.UpdateCharacterLastState();
            }
            else
            {
                FrameworkManager.Instance.mResourceManager.mVRStateData.UpdateCharacterLastState();
            }
        }

        // Reports the clip list, which may now be empty, whether or not it was cleared.
        XcodeToUnity.OnGetVideoClipInfo(mRecordDataList.ToString());
    }

    /// <summary>
    /// Clears and deletes files.
    /// </summary>
    public void VideoRecordClear()
    {
        VideoRecordClear(true);
    }

    //Stop record 
    public void VideoRecordStop()
    {

        // Closes the recording. The open clip's end is set to mFrame, and its first property,
        // which must be a DefaultProperty, updates its frame address. The total frame count is
        // updated only when mFrame is non-zero. Text JSON and character state are saved into the
        // StateData for the current mode, and the list is exported to the auto-save folder with
        // draft set to true. Calling it while not recording does nothing.
        if (mIsRecord)
        {
            if (mCurrentData != null)
            {
                VideoFramework frame = FrameworkManager.Instance.mVideoFramework;
                mCurrentData.mEndFrame = mFrame;

                // Assumes index 0 of every recorded clip holds its DefaultProperty. The cast
                // throws if it does not.
                FrameDataProperty.DefaultProperty property = (FrameDataProperty.DefaultProperty)mCurrentData.mPropertys[0];
                property.updateFrameAddress();
            }

            mCurrentData = null;

            if (mFrame != 0)
            {
                mRecordDataList.mTotalFrame = mFrame;
            }
            // Turning recording off ends the waitForFrame loop on its next check, and mEndFrame
            // keeps the stop frame.
            mIsRecord = false;
            mEndFrame = mFrame;
            mIsFramePause = false;
            // The video background is paused and muted, and its frame is stored in the merge-mode
            // state as vbgFrame, even when the current state is the VR editor.
            if (FrameworkManager.Instance.mSceneManager.isVbg)
            {
                FrameworkManager.Instance.mSceneManager.mVbgControl.isPause = true;

                StateOfMergeMode state = (StateOfMergeMode)FrameworkManager.Instance.mStateMachine.getState(StateMachine.StateName.UIMERGE_MODE);
                Log.E("keep vgb frame = " + FrameworkManager.Instance.mSceneManager.mVbgControl.getFrameCount());

                state.vbgFrame = FrameworkManager.Instance.mSceneManager.mVbgControl.getFrameCount();

                //while Pause vgb mute
                XcodeToUnity.OnSetVideoVolume(0);

            }

            StateData stateData = FrameworkManager.Instance.mResourceManager.mStateData;
            if (FrameworkManager.Instance.mStateMachine.CurrentState.STATE_NAME == StateMachine.StateName.VR_EDITOR_MODE)
            {
                stateData = FrameworkManager.Instance.mResourceManager.mVRStateData;
            }
            stateData.mTextJson = mTextProperty.ToJson();
            stateData.UpdateCharacterLastState();

            FrameworkManager.Instance.mVideoFramework.mRecordDataList.Export(true, FrameworkManager.Instance.mResourceManager.getAutoSaveFolder());
        }
    }


    //start play the clip array
    public void VideoPlay()
    {
        // Starts playback with normal time, stops recording (the counter ends on its next check),
        // and keeps the current frame as the end frame.
        Time.timeScale = 1f;
        mIsRecord = false;

        mEndFrame = mFrame;

        mIsPlay = true;
    }

    //equip accessory;
    public void EquipAccessorySet(string characterId, string ids, string pkgids)
    {
        
        // While recording, a "ets" property already recorded on this same frame as the last entry
        // is removed first, so only the latest set per frame is kept. Example: two calls on frame
        // 42 leave one entry. The list must already hold at least one property. The add is forced
        // on like SetFace, and the set is then applied to the current state and reported back.
        if (mIsRecord)
        {
            FrameDataProperty etProperty = mCurrentData.mPropertys[mCurrentData.mPropertys.Count - 1];
            if(etProperty.mKey.Equals("ets") && etProperty.mFrame == mFrame)
            {
                Log.E("remove EquipAccessorySet");
                mCurrentData.mPropertys.Remove(etProperty);
            }

            bool enable = mCurrentData.mEnableAddProperty;

            mCurrentData.mEnableAddProperty = true;

            mCurrentData.AddProperty(new FrameDataProperty.CharacterEquiptItemSetProperty(
                FrameworkManager.Instance.mStickerFramework.GetCharacterFromCharacterId(characterId), ids, pkgids));

            mCurrentData.mEnableAddProperty = enable;
        }

        if (FrameworkManager.Instance.mStateMachine.CurrentState != null)
        {
            FrameworkManager.Instance.mStateMachine.CurrentState.EquipAccessorySet(characterId, ids, pkgids);
            XcodeToUnity.RefreshAccessoryStatus(true, pkgids, ids, characterId);
        }
    }
    //unequip accessory;
    public void UnEquipAccessory(string characterId, string id, string pkgid)
    {
        // Recorded with whatever mEnableAddProperty currently is, unlike EquipAccessorySet and
        // SetFace, which force it on.
        if (mIsRecord)
        {
            mCurrentData.AddProperty(new FrameDataProperty.CharacterUnEquiptItemProperty(
                FrameworkManager.Instance.mStickerFramework.GetCharacterFromCharacterId(characterId), id,pkgid));
        }
        if (FrameworkManager.Instance.mStateMachine.CurrentState != null)
        {
            FrameworkManager.Instance.mStateMachine.CurrentState.UnEquipAccessory(characterId, id, pkgid);
        }
    }

    /// <summary>
    /// Re-entering the current state calls its OnEnter with itself as the previous state instead of
    /// going through a state change.
    /// </summary>
    public void ChangeState(StateMachine.StateName state)
    {
        StateMachine machine = FrameworkManager.Instance.mStateMachine;
        if (machine.CurrentState != null && state.Equals(machine.CurrentState.STATE_NAME))
        {
            machine.CurrentState.OnEnter(machine.CurrentState);
        }
        else
        {
            machine.ChangeState(state);
        }
    }

    //calculate the length for the whole recording data.
    public float getCurrentRecoFrame()
    {        
        // End frame of the last clip. On an empty list the index is -1.
        return mRecordDataList.GetByIndex(mRecordDataList.Count - 1).mEndframe;
    }

    /// <summary>
    /// Rebuilds the frame-indexed view of every property in every clip. Example: properties on
    /// frames 0, 5 and 0 give mKeyFrames {0: [first, third], 5: [second]} and mIndexFrames [0, 5].
    /// An open recording first has its end frame brought up to mFrame.
    /// </summary>
    public void generaltKeyFrameProperty()
    {

        if (mCurrentData != null)
        {
            mCurrentData.mEndframe = mFrame;
        }

        // A new list rather than Clear, so anyone holding the previous list keeps its contents.
        mIndexFrames = new List<int>();
        mKeyFrames.Clear();
        foreach (RecordData data in mRecordDataList.mRecordDatas)
        {
            foreach (FrameDataProperty property in data.mPropertys)
            {
                if (!mKeyFrames.ContainsKey(property.mFrame))
                {
                    List<FrameDataProperty> frameProperties = new List<FrameDataProperty>();
                    frameProperties.Add(property);

                    mKeyFrames.Add(property.mFrame, frameProperties);
                    mIndexFrames.Add(property.mFrame);
                }
                else
                {
                    mKeyFrames[property.mFrame].Add(property);
                }
            }
        }

    }

    public RecordData mEditorFocusData = null;

    public string mBeginPlayRecordId = string.Empty;
    public string mEndPlayRecordId = string.Empty;

    /// <summary>
    /// True while a PlayClipProcess loop is running. Setting it false from SetClip, StopPlayClip or
    /// LeaveEditorMode stops that loop at its next frame.
    /// </summary>
    private bool bExecute = false;
    /// <summary>
    /// Incremented for each PlayClipProcess run. A coroutine whose run id no longer matches stops
    /// and skips its final restore, leaving the shared flags to the newer run.
    /// </summary>
    private int mPlayRunId = 0;

    /// <summary>
    /// Selects a clip in the editor. During editor playback it only moves the focus, and clearing
    /// bExecute ends the loop. Otherwise a different clip is shown by running its DefaultProperty
    /// with sound muted, and the callback then pauses frames through XcodeToUnity. Selecting the
    /// clip already in focus only reports that the character is ready. An unknown id sets the focus
    /// to null and shows nothing.
    /// </summary>
    public void SetClip(string id)
    {
        bExecute = false;

        if (mIsEditorPlaying == true)
        {
            mEditorFocusData = mRecordDataList.GetById(id);
            bExecute = false;
        }
        else
        {
            if (mEditorFocusData == null || !mEditorFocusData.mRecordDataId.Equals(id))
            {
                RecordData data = null;

                data = mRecordDataList.GetById(id);

                mEditorFocusData = data;

                if (data != null)
                {
					FrameResume ();
                    FrameDataProperty.DefaultProperty property = (FrameDataProperty.DefaultProperty)data.mPropertys[0];
                    //while play clip
                    XcodeToUnity.OnSetVideoVolume(0);

                    // One-shot callback: it clears itself after pausing, so later executions of
                    // this property do not pause again.
                    property.mCallBack = () =>
                    {
                        XcodeToUnity.Instance.FramePause(string.Empty);
                        property.isWaitFirstFrame = false;
                        property.mCallBack = null;
                    };

                    data.mPropertys[0].Execute();
                    FrameworkManager.Instance.mVideoFramework.mResetFrame = true;
                }
            }
            else
            {
                XcodeToUnity.OnEditorCharacterReady();
            }
        }
    }

    /// <summary>
    /// Set to Environment.TickCount by each playClip call and passed to PlayClipProcess.
    /// </summary>
    public int mSeed = 0;

    /// <summary>
    /// Replays clips from the begin id through the end id, one frame per rendered frame. First it
    /// waits until no earlier loop is marked as running. It then gathers every property of those
    /// clips by frame and executes each frame's list when nowFrame reaches it, updating stickers
    /// and text after every step. The gathered frames must be ascending and no earlier than the
    /// begin clip's start frame; otherwise frameIndex never advances past the first mismatch.
    /// </summary>
    IEnumerator PlayClipProcess(string begin, string end,int seed)
    {
        //while play clip
        XcodeToUnity.OnSetVideoVolume(0);

        // Waits for a running loop to clear bExecute, which happens when that loop ends or is
        // stopped from outside.
        while (bExecute)
        {
            yield return new WaitForEndOfFrame();
        }
        
        FrameResume();

        Dictionary<int, List<FrameDataProperty>> propertys = new Dictionary<int, List<FrameDataProperty>>();

        List<int> frames = new List<int>();

        int nowFrame = 0;
        int endFrame = 0;

        bool isSet = false;

        // Clips are walked in list order. Collection starts at the begin id and stops after the
        // end id. If the begin id is missing nothing is collected and nowFrame stays 0; if the end
        // id is missing endFrame stays 0.
        for (int i = 0; i < mRecordDataList.Count; i++)
        {
            if (mRecordDataList.mRecordDatas[i].mRecordDataId.Equals(begin))
            {
                mEditorFocusData = mRecordDataList.mRecordDatas[i];
                nowFrame = mRecordDataList.mRecordDatas[i].BeginFrame;
                isSet = true;
            }

            if (isSet == true)
            {
                mRecordDataList.mRecordDatas[i].SetFrameDataProperty(ref propertys, ref frames);
            }

            // The end check follows the begin check, so passing the same id twice replays just
            // that one clip.
            if (mRecordDataList.mRecordDatas[i].mRecordDataId.Equals(end))
            {
                // The loop below includes endFrame, so a clip starting at 100 with length 30 plays
                // frames 100 through 130.
                endFrame = mRecordDataList.mRecordDatas[i].BeginFrame + mRecordDataList.mRecordDatas[i].mLength;
                isSet = false;
                break;
            }
        }

        int frameIndex = 0;

        bExecute = true;
        int runId = ++mPlayRunId;
        mIsEditorPlaying = true;

        Log.E("begin :" + nowFrame + ":" + endFrame + ":" + bExecute);

        // Three stop conditions: frames run out, an outside call clears bExecute, or a newer run
        // takes over.
        while (nowFrame <= endFrame && bExecute && runId == mPlayRunId)
        {
            // Frames are matched in order. nowFrame only has to equal the next pending entry, so
            // the lookup is O(1) per frame.
            if (frameIndex < frames.Count)
            {
                if (nowFrame == frames[frameIndex])
                {
                    List<FrameDataProperty> framedatapropertys = propertys[nowFrame];
                    for (int i = 0; i < framedatapropertys.Count; i++)
                    {

                        // Each "dft" property mutes the sound, and its one-shot callback unpauses
                        // and unmutes the video background when the clip uses one.
                        if (framedatapropertys[i].mKey.Equals("dft"))
                        {
                            FrameDataProperty.DefaultProperty property = (FrameDataProperty.DefaultProperty)framedatapropertys[i];
                            property.mCallBack = () =>
                            {
                                property.mCallBack = null;
                                if (property.isVBG)
                                {
                                    FrameworkManager.Instance.mSceneManager.mVbgControl.isPause = false;
                                    //recover vbg volume
                                    XcodeToUnity.OnSetVideoVolume(1);
                                }                                
                            };
                            //mute it
                            XcodeToUnity.OnSetVideoVolume(0);
                        }
                        framedatapropertys[i].Execute();
                    }
                    frameIndex++;
                }
            }
            // Stickers and text are advanced with the frame number after the increment, so they
            // lead the executed properties by one frame.
            nowFrame += 1;

            FrameworkManager.Instance.mStickerFramework.updateByFrame(nowFrame);
            FrameworkManager.Instance.mVideoFramework.mTextProperty.updateByFrame(nowFrame);
            yield return new WaitForEndOfFrame();
        }

        // A superseded run stops here without touching bExecute or mIsEditorPlaying.
        if (runId != mPlayRunId)
        {
            yield break;
        }

        bExecute = false;

        if (mEditorFocusData != null)
        {

            //while play clip
            XcodeToUnity.OnSetVideoVolume(0);

            // After a natural end outside merge mode, the focus clip's DefaultProperty is run
            // again to restore its first frame. The callback then freezes time and rewinds and
            // pauses the video background, reporting OnPlayClipEnd only when one exists.
            if (!FrameworkManager.Instance.mStateMachine.CurrentState.STATE_NAME.Equals(StateMachine.StateName.UIMERGE_MODE))
            {
                FrameDataProperty.DefaultProperty defaultProperty = (FrameDataProperty.DefaultProperty)mEditorFocusData.mPropertys[0];
                defaultProperty.mCallBack = () =>
                {
                    if (!FrameworkManager.Instance.mStateMachine.CurrentState.STATE_NAME.Equals(StateMachine.StateName.UIMERGE_MODE))
                    {
                        Time.timeScale = 0;

                        defaultProperty.mCallBack = null;
                        if (FrameworkManager.Instance.mSceneManager.mVbgControl != null)
                        {
                            FrameworkManager.Instance.mSceneManager.mVbgControl.Reset();
                            FrameworkManager.Instance.mSceneManager.mVbgControl.isPause = true;
                            XcodeToUnity.OnPlayClipEnd();
                        }
                        Log.E("mode = " + FrameworkManager.Instance.mStateMachine.CurrentState.STATE_NAME);
                    }
                };

                defaultProperty.Execute();
            }
        }

        // Reached when the loop ends by itself or through bExecute, so editor playback is marked
        // finished in both cases.
        mIsEditorPlaying = false;

        Log.E("PlayClipProcess end");
    }

    /// <summary>
    /// Each call starts a new coroutine on the FrameworkManager. That run waits for any running one
    /// to clear bExecute and then takes a new run id.
    /// </summary>
    public void playClip(string beginId, string endId)
    {

        mSeed = Environment.TickCount;
        FrameworkManager.Instance.StartCoroutine(PlayClipProcess(beginId, endId, mSeed));
    }

    /// <summary>
    /// Clearing the focus as well means the stopped loop skips the first-frame restore in its tail.
    /// </summary>
    public void StopPlayClip()
    {
        mEditorFocusData = null;
        bExecute = false;
    }

    /// <summary>
    /// Replaces the clip list with the clips named in a comma-separated id string, taken from
    /// mTempRecordDataList, added in the given order and then ordered by MakeOrder. The resource
    /// object moves from the old list to the new one, music is cleared, the temp pool is dropped,
    /// mIsSet is raised, and the new list is exported to the auto-save folder as a draft.
    /// </summary>
    public void setCurrentMovieClipArray(string clipids)
    {
        RecordDataList datalist = new RecordDataList();
        // Split keeps empty entries: "a,,b" gives three ids, and an empty string gives one empty
        // id.
        string[] ids = clipids.Split(',');

        foreach (string id in ids)
        {
            datalist.addAndInit(mTempRecordDataList.GetById(id));
        }

        datalist.MakeOrder();

        // Ownership moves: the old list's reference is cleared so that only the new list holds the
        // resource.
        datalist.mResource = mRecordDataList.mResource;
        mRecordDataList.mResource = null;

        mRecordDataList = datalist;        

        XcodeToUnity.ClearMusic();

        mTempRecordDataList = null;

        mIsSet = true;

        FrameworkManager.Instance.mVideoFramework.mRecordDataList.Export(
            true,
            FrameworkManager.Instance.mResourceManager.getAutoSaveFolder());
    }

    public bool mIsSet = false;

    /// <summary>
    /// Same effect as StopPlayClip: any playback loop stops and skips its first-frame restore.
    /// </summary>
    public void LeaveEditorMode()
    {
        mEditorFocusData = null;
        bExecute = false;
    }

    /// <summary>
    /// Moves the recording counter to the end of the list, so a new clip starts after the existing
    /// ones.
    /// </summary>
    public void updateLastFrame()
    {
        mFrame = mRecordDataList.GetTotalFrames();
    }

    public bool mIsVr = false;

    /// <summary>
    /// While true, VideoRecordClear keeps the list and counters, and SetResourceFolder stops after
    /// its setup steps. OnInitClip, OnChcekReady and onLoadResourceFolder reset it to false.
    /// </summary>
    public bool mSetWorkFolder
    {
        get { return msetWorkFolder; }
        set { msetWorkFolder = value; }
    }
    /// <summary>
    /// Starts an empty project. It waits until nothing is processing or playing, clears the list
    /// without deleting files, resets video and texture caches and the filter fields of the state
    /// data for the mode, then enters the merge or VR editor state. A one-shot finish callback on
    /// that state clears again, unpauses the video background and reports 0 frames and readiness
    /// for the folder. Pending text saved on XcodeToUnity is applied last.
    /// </summary>
    public IEnumerator OnInitClip(string folder)
    {
        Time.timeScale = 1;
        FrameworkManager.Instance.mVideoFramework.mIsLeavePlay = true;
        // Raising mIsLeavePlay first signals playback to end, and the loop waits until it has.
        while (isProcessing || mIsPlay)
        {
            Log.E("OnInitClip:" + isProcessing + "," + mIsPlay);
            yield return new WaitForEndOfFrame();
        }

        mSetWorkFolder = false;

        FrameworkManager.Instance.mVideoFramework.VideoRecordClear(false);

        Utility.resetVideoToDefault();
        FrameworkManager.Instance.mResourceManager.clearTextureCache();

        // The filter reset goes to mVRStateData when mIsVr is set and to mStateData otherwise.
        StateData stateData = FrameworkManager.Instance.mResourceManager.mStateData;
        if (FrameworkManager.Instance.mVideoFramework.mIsVr)
        {
            stateData = FrameworkManager.Instance.mResourceManager.mVRStateData;
        }
        stateData.mFilterVisible = false;
        stateData.mFilterAnimationId = string.Empty;
        stateData.mFilterAnimationPkgId = string.Empty;

        StateMachine.StateName stateName;

        if (mIsVr)
        {
            StateOfVrEditor vrEditor = (StateOfVrEditor)FrameworkManager.Instance.mStateMachine.getState(StateMachine.StateName.VR_EDITOR_MODE);
            // One-shot: the callback removes itself so that a later entry into the editor does not
            // redo this reset.
            vrEditor.mFinsihCallBack = (state) =>
            {
                Log.E("init clip = " + folder);
                vrEditor.mFinsihCallBack = null;

                FrameworkManager.Instance.mVideoFramework.VideoRecordClear(false);

                FrameworkManager.Instance.mResourceManager.mStateData.UpdateCharacterLastState();

                if (FrameworkManager.Instance.mSceneManager.mVbgControl != null)
                {
                    FrameworkManager.Instance.mSceneManager.mVbgControl.isPause = false;
                }

                XcodeToUnity.OnGetTotalClipFrames(0);
                XcodeToUnity.OnLoadResourceReady(folder);
                mIsFramePause = false;
                isProcessing = false;
                mSetWorkFolder = false;
            };
            stateName = vrEditor.STATE_NAME;
        }
        else
        {
            StateOfMergeMode mode = (StateOfMergeMode)FrameworkManager.Instance.mStateMachine.getState(StateMachine.StateName.UIMERGE_MODE);
            mode.isVBGPause = false;
            mode.mFinsihCallBack = (state) =>
            {
                Log.E("init clip = " + folder);
                mode.mFinsihCallBack = null;

                FrameworkManager.Instance.mVideoFramework.VideoRecordClear(false);

                FrameworkManager.Instance.mResourceManager.mStateData.UpdateCharacterLastState();

                if (FrameworkManager.Instance.mSceneManager.mVbgControl != null)
                {
                    FrameworkManager.Instance.mSceneManager.mVbgControl.isPause = false;
                }

                XcodeToUnity.OnGetTotalClipFrames(0);
                XcodeToUnity.OnLoadResourceReady(folder);
                mIsFramePause = false;
                isProcessing = false;
                mSetWorkFolder = false;
            };
            stateName = mode.STATE_NAME;
        }

        // Leaving PLAY_VIDEO waits for playback to end before changing state. An editor that is
        // already current is re-entered with OnEnter(null). Any other state, or none, goes through
        // ChangeState.
        if (FrameworkManager.Instance.mStateMachine.CurrentState != null)
        {
            if (FrameworkManager.Instance.mStateMachine.CurrentState.STATE_NAME == StateMachine.StateName.PLAY_VIDEO)
            {

                if (FrameworkManager.Instance.mVideoFramework.mIsPlay)
                {

                    FrameworkManager.Instance.mVideoFramework.mIsLeavePlay = true; ;
                    while (FrameworkManager.Instance.mVideoFramework.mIsPlay)
                    {
                        yield return new WaitForEndOfFrame();
                    }
                }
                FrameworkManager.Instance.mVideoFramework.ChangeState(stateName);
            }
            else if (FrameworkManager.Instance.mStateMachine.CurrentState.STATE_NAME == stateName)
            {
                FrameworkManager.Instance.mStateMachine.getState(stateName).OnEnter(null);
            }
            else
            {
                FrameworkManager.Instance.mVideoFramework.ChangeState(stateName);
            }
        }
        else
        {
            FrameworkManager.Instance.mVideoFramework.ChangeState(stateName);
        }

        // Text received through XcodeToUnity before this point is applied once and its flag is
        // cleared.
        if (XcodeToUnity.isSetText)
        {
            XcodeToUnity.isSetText = false;
            SetTextWithFileName(XcodeToUnity.mTextFilename, XcodeToUnity.mCaption, XcodeToUnity.mFileAttrib);
        }


    }

    /// <summary>
    /// Polls the list's readiness once per frame, holding the frame rate at 30, then waits one more
    /// frame.
    /// </summary>
    public IEnumerator onInitRecordDataList(RecordDataList recordDataList)
    {
        while (!recordDataList.checkReady())
        {
            Application.targetFrameRate = 30;
            yield return new WaitForEndOfFrame();
        }
        yield return new WaitForEndOfFrame();
        Log.E("onInitRecordDataList end");
    }

    /// <summary>
    /// Restores auto-saved work into the merge or VR editor state. If that state is not current, a
    /// one-shot finish callback is installed and the state is changed, so loading waits for the
    /// state to finish entering. Otherwise assets are unloaded and loading runs at once.
    /// </summary>
    public IEnumerator OnLoadAutoSaveData(bool isDraft, string folder)
    {
        yield return new WaitForEndOfFrame();
        Application.targetFrameRate = 30;
        if (FrameworkManager.Instance.mStateMachine.CurrentState != null)
        {
            Log.E("OnLoadAutoSaveData : " + FrameworkManager.Instance.mStateMachine.CurrentState.STATE_NAME);
        }
        if (mIsVr)
        {
            if (FrameworkManager.Instance.mStateMachine.CurrentState == null ||
                !FrameworkManager.Instance.mStateMachine.CurrentState.STATE_NAME.Equals(StateMachine.StateName.VR_EDITOR_MODE))
            {

                StateOfVrEditor mode = (StateOfVrEditor)FrameworkManager.Instance.mStateMachine.getState(StateMachine.StateName.VR_EDITOR_MODE);
                // The callback receives the entered state and clears that state's own callback
                // before restoring time and loading.
                mode.mFinsihCallBack = (curstate) =>
                {
                    curstate.mFinsihCallBack = null;
                    FrameworkManager.Instance.UnloadUnusedAssets();
                    Time.timeScale = 1;
                    onLoadResourceFolder(isDraft, folder);
                };
                FrameworkManager.Instance.mStateMachine.ChangeState(StateMachine.StateName.VR_EDITOR_MODE);
            }
            else
            {
                FrameworkManager.Instance.UnloadUnusedAssets();
                onLoadResourceFolder(isDraft, folder);
            }
        }
        else
        {
            if (FrameworkManager.Instance.mStateMachine.CurrentState == null ||
                !FrameworkManager.Instance.mStateMachine.CurrentState.STATE_NAME.Equals(StateMachine.StateName.UIMERGE_MODE))
            {

                StateOfMergeMode mode = (StateOfMergeMode)FrameworkManager.Instance.mStateMachine.getState(StateMachine.StateName.UIMERGE_MODE);
                mode.mFinsihCallBack = (curstate) =>
                {
                    curstate.mFinsihCallBack = null;
                    FrameworkManager.Instance.UnloadUnusedAssets();
                    Time.timeScale = 1;
                    onLoadResourceFolder(isDraft, folder);
                };
                FrameworkManager.Instance.mStateMachine.ChangeState(StateMachine.StateName.UIMERGE_MODE);
            }
            else
            {
                FrameworkManager.Instance.UnloadUnusedAssets();
                onLoadResourceFolder(isDraft, folder);
            }
        }
    }

    /// <summary>
    /// Rebuilds the clip list from the auto-save folder, starts its readiness check without waiting
    /// for it, and reports scene, music, clip list and total frames. It then restores the video
    /// background from the state data when the stored path ends in ".mp4" or ".mov" (case-sensitive
    /// here) and signals readiness. It ends with OnState reporting UIMERGE_MODE as an int, whatever
    /// the state.
    /// </summary>
    public void onLoadResourceFolder(bool isDraft, string folder)
    {
        RecordDataList recordDataList = new RecordDataList();
        recordDataList.mIsDraft = isDraft;
        string autoSavePath = FrameworkManager.Instance.mResourceManager.getAutoSaveFolder();
        recordDataList.SetResourceFolder(autoSavePath);
        recordDataList.MakeOrder();
        FrameworkManager.Instance.mVideoFramework.mRecordDataList = recordDataList;
        // Readiness is checked in the background, so the reports below can run before every clip
        // has finished loading.
        FrameworkManager.Instance.StartCoroutine(onInitRecordDataList(recordDataList));
        XcodeToUnity.OnSetScene(0, BackGroundPath);
        XcodeToUnity.OnUpdateAutoSaveMusic(FrameworkManager.Instance.mVideoFramework.mRecordDataList.mResource.mute, FrameworkManager.Instance.mVideoFramework.mRecordDataList.mResource.musId);
        XcodeToUnity.OnGetVideoClipInfo(FrameworkManager.Instance.mVideoFramework.mRecordDataList.ToString());
        XcodeToUnity.OnGetTotalClipFrames(FrameworkManager.Instance.mVideoFramework.mRecordDataList.GetTotalFrames());

        StateData stateData = FrameworkManager.Instance.mResourceManager.mStateData;
        if (FrameworkManager.Instance.mStateMachine.CurrentState.STATE_NAME == StateMachine.StateName.VR_EDITOR_MODE)
        {
            stateData = FrameworkManager.Instance.mResourceManager.mVRStateData;
        }

        // Example: "clip.mp4" restores the video background with its saved pause state, record
        // frame, seek position and volume, while "clip.MP4" falls to the else branch and only
        // resumes playback with sound on.
        if (stateData.customBackGroundPath.EndsWith(".mp4") || stateData.customBackGroundPath.EndsWith(".mov"))
        {
            SceneManager sceneManager = FrameworkManager.Instance.mSceneManager;
            sceneManager.SetVideoBackGround(stateData.customBackGroundPath, stateData.mVBGBeginFrame, stateData.mVBGEndFrame, stateData.vbgFrame);

            VBGControl vbgControl = FrameworkManager.Instance.mSceneManager.mVbgControl;
            vbgControl.isPause = stateData.isVBGPause;
            vbgControl.mRecordFrame = stateData.mVBGRecordFrame;
            vbgControl.Seek(stateData.vbgFrame);

            XcodeToUnity.OnPauseVideoBackGround(false);
            if (!stateData.isVBGPause)
            {
                XcodeToUnity.OnSetVideoVolume(1);
            }
            else
            {
                XcodeToUnity.OnSetVideoVolume(0);
            }
            FrameworkManager.Instance.mSceneManager.SeekVideoTime(stateData.mVBGBeginFrame, stateData.mVBGEndFrame, false);
            Log.E("vbg is = " + FrameworkManager.Instance.mSceneManager.isVbg + ":" + FrameworkManager.Instance.mSceneManager.mFilePath + ":");
        }
        else
        {
            XcodeToUnity.OnPauseVideoBackGround(false);
            XcodeToUnity.OnSetVideoVolume(1);
            Log.E("vbg control = NULL");
        }

        UpdateCharacterAnimation();
        FrameworkManager.Instance.mStickerFramework.onStickerChange();
        XcodeToUnity.OnLoadResourceReady(string.Empty);
        XcodeToUnity.OnUnity3dReady();
        XcodeToUnity.OnState((int)StateMachine.StateName.UIMERGE_MODE);
        mSetWorkFolder = false;
    }

    /// <summary>
    /// Finishes a folder load started by SetResourceFolder. It waits until nothing is processing or
    /// playing and every clip reports ready. A request for the current folder with an empty list
    /// reloads it. A non-empty list runs the first clip's DefaultProperty, waits for its callback
    /// and four more frames, then reports readiness unless another SetResourceFolder call arrived.
    /// A request for a different folder reloads mCurrentFolder instead, so the latest request wins.
    /// </summary>
    public IEnumerator OnChcekReady(bool isDraft, string folder, bool isvr)
    {
        Log.E("OnChcekReady begin...");
        mPreState = StateMachine.StateName.NONE;
        FrameworkManager.Instance.mVideoFramework.mIsLeavePlay = true;
        // Raised just before, mIsLeavePlay signals any playback to end, and this loop waits until
        // it has.
        while (isProcessing || mIsPlay)
        {
            Log.E("isProcessing || mIsPlay :" + isProcessing + ":" + misPlay);
            yield return new WaitForEndOfFrame();
        }
        while (!mRecordDataList.checkReady())
        {
            Log.E("FrameworkManager.Instance.mVideoFramework.mRecordDataList.checkReady()");
            yield return new WaitForEndOfFrame();
        }
        FrameworkManager.Instance.UnloadUnusedAssets();
        Time.timeScale = 1;

        // If playback is still flagged, the merge state is entered and its readiness awaited. The
        // tail then re-enters a store or merge state and clears the flag instead of loading.
        if (FrameworkManager.Instance.mVideoFramework.mIsPlay)
        {
            FrameworkManager.Instance.mStateMachine.ChangeState(StateMachine.StateName.UIMERGE_MODE);
            while (!FrameworkManager.Instance.mStateMachine.CurrentState.mIsReady)
            {
                Log.E("wait for CurrentState ready!!");
                yield return new WaitForEndOfFrame();
            }
        }

        if (FrameworkManager.Instance.mVideoFramework.mIsPlay == false)
        {

            if (mCurrentFolder.Equals(folder))
            {

                // An empty list means nothing was loaded. The folder is loaded again through
                // SetResourceFolder, which sets mCurrentFolder back to it.
                if (FrameworkManager.Instance.mVideoFramework.mRecordDataList.Count == 0)
                {
                    string folderToReload = mCurrentFolder;
                    mCurrentFolder = string.Empty;

                    SetResourceFolder(false, folderToReload, mIsVr);
                }
                else
                {
                    // Running the first clip's DefaultProperty puts the scene into that clip's
                    // starting state. The callback is replaced, not chained, and clears itself.
                    FrameDataProperty.DefaultProperty property = (FrameDataProperty.DefaultProperty)FrameworkManager.Instance.mVideoFramework.mRecordDataList.GetByIndex(0).mPropertys[0];

                    bool isready = false;

                    property.mCallBack = null;
                    property.mCallBack = () =>
                    {
                        Log.E("OnChcekReady = " + folder);
                        isready = true;
                        property.mCallBack = null;
                    };
                    property.Execute();
                    while (!isready)
                    {
                        Log.E("wait for defaultProperty.mIsReady!!");
                        yield return new WaitForEndOfFrame();
                    }
                    yield return new WaitForEndOfFrame();
                    yield return new WaitForEndOfFrame();
                    yield return new WaitForEndOfFrame();
                    yield return new WaitForEndOfFrame();
                    mIsReply = false;
                    mSetWorkFolder = false;
                    isProcessing = false;

                    // Stays true only when a SetResourceFolder call was skipped because a work
                    // folder was being set, which suppresses this readiness report.
                    if (mIsSetWorkFolder == false)
                    {
                        XcodeToUnity.OnLoadResourceReady(folder);
                    }
                }
            }
            else
            {
                // mCurrentFolder is overwritten by each SetResourceFolder call, so a different
                // value here means a newer folder request arrived, and that folder is loaded
                // instead.
                mIsReply = false;
                mSetWorkFolder = false;
                isProcessing = false;
                SetResourceFolder(false, mCurrentFolder, mIsVr);
            }

        }
        else
        {
            switch (FrameworkManager.Instance.mStateMachine.CurrentState.STATE_NAME)
            {
                case StateMachine.StateName.STORE:
                    FrameworkManager.Instance.mStateMachine.CurrentState.OnEnter(null);
                    break;
                case StateMachine.StateName.UIMERGE_MODE:
                    FrameworkManager.Instance.mStateMachine.CurrentState.OnEnter(null);
                    break;
            }
            mIsPlay = false;
        }
        Log.E("on check ready end!!!");
    }
    public bool mIsSetWorkFolder = false;
    /// <summary>
    /// Either STATE_INIT or STATE_LOAD, set by SetResourceFolder.
    /// </summary>
    public string mState = VideoFramework.STATE_INIT;
    public bool msetWorkFolder = false;
    /// <summary>
    /// Entry point for opening a project folder. It records the VR flag and folder, forces 30 fps
    /// and resumes frozen time. While mSetWorkFolder is true it stops there and leaves
    /// mIsSetWorkFolder raised. A non-empty path is loaded into a new list and finished by
    /// OnChcekReady. An empty path restores the auto-save data when it exists and this is not the
    /// first init, and otherwise starts an empty project through OnInitClip.
    /// </summary>
    public void SetResourceFolder(bool isDraft, string path, bool isVr)
    {
        mIsVr = isVr;
        Application.targetFrameRate = 30;
        mCurrentFolder = path;
        mIsSetWorkFolder = true;
        if (Time.timeScale == 0)
        {
            Time.timeScale = 1f;
        }
        if (!mSetWorkFolder)
        {

            mIsSetWorkFolder = false;
            if (path.Length > 0)
            {
                Log.E("VideoFramework.STATE_LOAD");
                mState = VideoFramework.STATE_LOAD;
                FrameworkManager.Instance.mResourceManager.clearTextureCache();
                // Clear is the variant VideoRecordClear uses when isDeleteFile is true, before a
                // new list replaces this one.
                mRecordDataList.Clear();

                RecordDataList recordDataList = new RecordDataList();
                recordDataList.mIsDraft = isDraft;
                recordDataList.SetResourceFolder(path);
                recordDataList.MakeOrder();
                FrameworkManager.Instance.mVideoFramework.mRecordDataList = recordDataList;
                FrameworkManager.Instance.StartCoroutine(OnChcekReady(isDraft, path, mIsVr));
            }
            else
            {
                mState = VideoFramework.STATE_INIT;
                string frspath = FrameworkManager.Instance.mResourceManager.getAutoSaveFrsData();
                // In VR the path is emptied. File.Exists returns false for an empty string, so VR
                // always starts through OnInitClip.
                if(mIsVr)
                {
                    frspath = string.Empty;
                }
                Log.E("frs = " + frspath);
                if (File.Exists(frspath) && !FrameworkManager.Instance.mResourceManager.mStateData.isFirstTimeInit)
                {
                    Log.E("VideoFramework.STATE_INIT auto save");
                    FrameworkManager.Instance.mResourceManager.clearTextureCache();
                    FrameworkManager.Instance.StartCoroutine(OnLoadAutoSaveData(isDraft, FrameworkManager.Instance.mResourceManager.getAutoSaveFrsData()));
                }
                else
                {
                    Log.E("VideoFramework.STATE_INIT OnInitClip");
                    FrameworkManager.Instance.StartCoroutine(OnInitClip(path));
                }
            }
        }
    }

    /// <summary>
    /// A position is recorded only while recording and only once the open clip has at least one
    /// property, which keeps it after the clip's first entry.
    /// </summary>
    public void setCharacterPos(Character character)
    {
        if (mIsRecord && mCurrentData.mPropertys.Count > 0)
        {
            FrameDataProperty property = new FrameDataProperty.CharacterPosProperty(character);
            mCurrentData.AddProperty(property);
        }
    }

    /// <summary>
    /// Exports the current list; isDraft is passed through unchanged.
    /// </summary>
    public void ExportRenderScript(bool isDraft, string path)
    {
        mRecordDataList.Export(isDraft, path);
    }

    public void SetTextVisible(bool visible)
    {
        mTextProperty.isTextVisible = visible;
    }

    /// <summary>
    /// Always hands the values to the text property, then decides visibility. All three empty hides
    /// the text. A non-empty caption with a non-empty attribute string shows it. Any other mix,
    /// such as caption "x" with an empty attribute, leaves visibility as it was.
    /// </summary>
    public void SetTextWithFileName(string filename, string caption, string text_attrib)
    {
        Log.E("VideoFramework SetTextWithFileName:" + caption + ":" + text_attrib);
        mTextProperty.SetTextWithFile(caption, text_attrib, filename);
        if(filename.Length + text_attrib.Length + caption.Length <= 0)
        {
            mTextProperty.isTextVisible = false;
            return;
        }
        //text to be visiable
        if(caption.Length > 0 && text_attrib.Length > 0)
        {            
            mTextProperty.isTextVisible = true;
        }
    }



    /// <summary>
    /// While recording the animation is recorded into the open clip. Outside recording, a list
    /// marked single-clip is emptied.
    /// </summary>
    public void SetTextAnimation(int animationId)
    {
        mTextProperty.SetAnimation(animationId);
        if (mIsRecord)
        {
            FrameDataProperty property = new FrameDataProperty.TextAnimationProperty(animationId);
            mCurrentData.AddProperty(property);
        }
        else if (FrameworkManager.Instance.mVideoFramework.mRecordDataList.mIsSingleClip)
        {
            FrameworkManager.Instance.mVideoFramework.mRecordDataList.Clear();
        }
    }

    public TextProperty mTextProperty = new TextProperty();

    public int mFrameRate = 30;

    /// <summary>
    /// Restores the saved background for the current mode. Existing png or jpg files are loaded as
    /// images. Other existing files are restored through the stored VideoInfo, whose setter loads
    /// the video. A missing file or missing info falls back to the default main picture.
    /// </summary>
    public void LoadDefaultScene()
    {
        StateData stateData = FrameworkManager.Instance.mResourceManager.mStateData;
        if (FrameworkManager.Instance.mStateMachine.CurrentState.STATE_NAME == StateMachine.StateName.VR_EDITOR_MODE)
        {
            stateData = FrameworkManager.Instance.mResourceManager.mVRStateData;
        }

        string filepath = stateData.mCustomBackGroundPath;
        {
            if (File.Exists(filepath))
            {
                string extension = Path.GetExtension(filepath).ToLower();
                // Extensions are lower-cased and matched with Contains, so ".JPG" and ".png" match
                // while ".jpeg" does not and is treated as video.
                if (extension.Contains("png") || extension.Contains("jpg"))
                {
                    BackGroundPath = filepath;
                    return;
                }
                else
                {
                    if (stateData.mVideoInfo == null)
                    {
                        Log.E("mStateData.mVideoInfo = null");
                        filepath = ErrorHandle.getErrorScenePath(ErrorHandle.mMainDefaultPic);
                    }
                    else
                    {
                        mVideoInfo = stateData.mVideoInfo;
                        return;
                    }

                }
            }

        }

        BackGroundPath = ErrorHandle.getErrorScenePath(ErrorHandle.mMainDefaultPic);
    }

    public void UpdateCharacterAnimation()
    {
    }

    private string writePngFilename = string.Empty;

    /// <summary>
    /// Encodes and writes synchronously, logging the milliseconds elapsed since tickCount after
    /// each step.
    /// </summary>
    public static void writeToPng(Texture2D texture, string filename, int tickCount)
    {
        Log.E("begin png waitCount = " + (Environment.TickCount - tickCount));
        byte[] bytes = texture.EncodeToPNG();
        Log.E("encode png waitCount = " + (Environment.TickCount - tickCount));
        File.WriteAllBytes(filename, bytes);
        Log.E("write png waitCount = " + (Environment.TickCount - tickCount));
    }

    /// <summary>
    /// Captures a 640x640 thumbnail for a clip into the auto-save folder as its record id with
    /// ".png". It hides buttons and pauses frame counting. It ensures the clip has a
    /// DefaultProperty and waits until that property's files are ready, giving up if the property
    /// is destroyed. It then runs the property, and one render later the Antialiasing callback
    /// reads the target into the draw canvas and writes the png. The callback also restores the
    /// video background frame, head event, angle lock, frame rate and volume, and reports the file.
    /// </summary>
    public IEnumerator onVRCreateAndroidClipShot(RecordData data)
    {
        yield return new WaitForEndOfFrame();

        HideButton();
        yield return new WaitForEndOfFrame();

        bool isNeedToDelete = false;

        Log.E("OnCreateAndroidClipShot begin");

        // Outside the VR editor, and outside PLAY_VIDEO entered from it, the second camera itself
        // is used and is not destroyed afterwards.
        GameObject captureCamera = FrameworkManager.Instance.mSceneManager.mSecondCamera.gameObject;

        State state = FrameworkManager.Instance.mStateMachine.CurrentState;
        if (state.STATE_NAME.Equals(StateMachine.StateName.VR_EDITOR_MODE)
            || (state.STATE_NAME.Equals(StateMachine.StateName.PLAY_VIDEO) && ((StateOfPlayVideo)state).mPrevStateName.Equals(StateMachine.StateName.VR_EDITOR_MODE)))
        {
            isNeedToDelete = true;
            // In VR a clone of the second camera renders into the same target, facing the stored
            // head yaw, with field of view 50, a far plane of 250000 and the "vr" layer added to
            // its mask.
            captureCamera = GameObject.Instantiate<GameObject>(FrameworkManager.Instance.mSceneManager.mSecondCamera.gameObject);

            captureCamera.transform.localPosition = Vector3.zero;

            StateOfVrEditor vrEditor = (StateOfVrEditor)FrameworkManager.Instance.mStateMachine.getState(StateMachine.StateName.VR_EDITOR_MODE);
            captureCamera.transform.localEulerAngles = new Vector3(0, vrCardboardHeadAngle, 0);
            StateOfVrEditor editmode = (StateOfVrEditor)FrameworkManager.Instance.mStateMachine.getState(StateMachine.StateName.VR_EDITOR_MODE);
            captureCamera.transform.parent = vrEditor.vrScene.transform;
            captureCamera.transform.parent = null;
            captureCamera.GetComponent<Camera>().targetTexture = FrameworkManager.Instance.mSceneManager.mSecondCamera.targetTexture;
            captureCamera.GetComponent<Camera>().fieldOfView = 50;
            captureCamera.GetComponent<Camera>().farClipPlane = 10 * 25000.0f;

            int cullingMask = captureCamera.GetComponent<Camera>().cullingMask;
            // Shift binds tighter than |, so this ORs in only the "vr" layer's bit.
            captureCamera.GetComponent<Camera>().cullingMask = cullingMask | 1 << LayerMask.NameToLayer("vr");
        }

        bool isAddHeaderEvernt = false;

        // The head event is removed during capture and added back only if it was present before.
        StateOfVrEditor vrEdit = (StateOfVrEditor)FrameworkManager.Instance.mStateMachine.getState(StateMachine.StateName.VR_EDITOR_MODE);
        isAddHeaderEvernt = vrEdit.isAddHeadEvent();
        vrEdit.removeHeadEvent();

        mIsFramePause = true;
        data.mCaptureFilePath = FrameworkManager.Instance.mResourceManager.getAutoSaveFolder() + "/" + data.mRecordDataId + ".png";
        Antialiasing effect = captureCamera.GetComponent<Antialiasing>();

        FrameDataProperty.DefaultProperty defaultProperty;
        // A clip with no properties gets a new DefaultProperty at index 0, which the rest of the
        // capture relies on.
        if(data.mPropertys.Count == 0)
        {
            defaultProperty = new FrameDataProperty.DefaultProperty(mRecordDataList, data, mIsVr);
            data.mPropertys.Add(defaultProperty);
        }
        else
        {
            Log.E("ata.mPropertys[0] = " + data.mPropertys[0].mKey);
            defaultProperty = (FrameDataProperty.DefaultProperty)data.mPropertys[0];
            
        }

        // The live caption is hidden and moved to the "Second" layer before the clip's own caption
        // texture may be shown.
        mTextProperty.ShowCaption(false);
        mTextProperty.SetCaptionShowLayer(LayerMask.NameToLayer("Second"));

        // Waits frame by frame for the property's files. A property destroyed meanwhile ends the
        // capture early with mIsCapture cleared.
        while (defaultProperty.OnCheckVideoPropertyFileOk() == false)
        {
            if (defaultProperty.mIsDistory)
            {
                Log.E("property is clean");
                mIsCapture = false;

                Log.E("OnCreateAndroidClipShot end");
                yield break;
            }
            yield return new WaitForEndOfFrame();
        }

        // The clip's caption texture is shown only when the clip's text is hidden but non-empty;
        // every other case hides the caption.
        if (!defaultProperty.mTextProperty.isTextVisible)
        {
            if (defaultProperty.mTextProperty.mText.Length > 0)
            {
                FrameworkManager.Instance.mVideoFramework.mTextProperty.ChangeTexture(FrameworkManager.Instance.mVideoFramework.mTextProperty.mCaption, defaultProperty.mTextProperty.mTexture);
                FrameworkManager.Instance.mVideoFramework.mTextProperty.ShowCaption(true);
            }
            else
            {
                FrameworkManager.Instance.mVideoFramework.mTextProperty.ShowCaption(false);
            }
            
        }
        else
        {
            FrameworkManager.Instance.mVideoFramework.mTextProperty.ShowCaption(false);
        }

        SceneManager sceneManager = FrameworkManager.Instance.mSceneManager;

        // The video background's record frame is saved so it can be sought back after the property
        // has moved it.
        int vgbFrame = 0;
        if (FrameworkManager.Instance.mSceneManager.mVbgControl != null)
        {
            vgbFrame = FrameworkManager.Instance.mSceneManager.mVbgControl.mRecordFrame;
        }

        // Locks the scene angle while the property runs so that background changes do not rotate
        // the view. The previous lock value is restored in the callback.
        bool isLockVrScene = isLockVrSceneAngle();
        lockVrSceneAngle(true);

        mIsCapture = true;

        int tickCount = Environment.TickCount;

        // Runs when the property has applied the clip. It arms a one-shot Antialiasing callback
        // that receives the next render target, then clears the capture and pause flags and
        // reports the clip list.
        defaultProperty.mCallBack = () =>
        {
            mTextProperty.ShowCaption(false);
            Antialiasing antialiasing = captureCamera.GetComponent<Antialiasing>();
            antialiasing.mCallBack = (target) =>
            {
                antialiasing.mCallBack = null;
                RenderTexture previousActive = RenderTexture.active;
                RenderTexture.active = target;

                // An existing png is kept, so a capture only writes files that do not exist yet.
                if (!File.Exists(data.mCaptureFilePath))
                {
                    // ReadPixels copies from RenderTexture.active, which was just set to the
                    // render target, into the draw canvas at its origin.
                    sceneManager.mDrawCanvas.ReadPixels(new Rect(0, 0, 640, 640), 0, 0);
                    sceneManager.mDrawCanvas.Apply();
                    RenderTexture.active = previousActive;
                    System.IO.File.WriteAllBytes(data.mCaptureFilePath, sceneManager.mDrawCanvas.EncodeToPNG()); //save to file
                }

                if (FrameworkManager.Instance.mSceneManager.mVbgControl != null)
                {

                    StateOfMergeMode state = (StateOfMergeMode)FrameworkManager.Instance.mStateMachine.getState(StateMachine.StateName.UIMERGE_MODE);
                    FrameworkManager.Instance.mSceneManager.mVbgControl.Seek(vgbFrame);
                    FrameworkManager.Instance.mSceneManager.mVbgControl.mRecordFrame = vgbFrame;
                }
                if (isAddHeaderEvernt)
                {
                    vrEdit.addHeadEvent();
                }
                lockVrSceneAngle(isLockVrScene);
                XcodeToUnity.OnCaptureImageFinish(data.mCaptureFilePath);
                // Only the VR clone is destroyed. The shared second camera is left in place.
                if (isNeedToDelete)
                {
                    GameObject.Destroy(captureCamera);
                }
                Application.targetFrameRate = mFrameRate;
                XcodeToUnity.OnSetVideoVolume(1);
                FrameworkManager.Instance.mVideoFramework.FrameResume();
            };

            mIsCapture = false;
            mIsFramePause = false;
            int waitCount = Environment.TickCount - tickCount;
            XcodeToUnity.OnGetVideoClipInfo(FrameworkManager.Instance.mVideoFramework.mRecordDataList.ToString());
            Log.E("waitCount = " + waitCount);
        };

        defaultProperty.Execute();

        Log.E("OnCreateAndroidClipShot end");

    }
    private IEnumerator saveFile(string filename, Texture2D texture)
    {
        yield return new WaitForEndOfFrame();
        if (!File.Exists(filename))
        {
            XcodeToUnity.OnCaptureImageFinish(filename);
        }

    }
    /// <summary>
    /// Starts a clip capture unless one is running. mIsCapture is raised before the coroutine
    /// starts so repeated calls are ignored until it finishes. If the clip already has a capture
    /// file, it is reported at once with sound on and the guard is released. The coroutine then
    /// sets the path to the auto-save folder.
    /// </summary>
    public void CreateScreenShot(RecordData data)
    {
        if (!mIsCapture)
        {
            mIsCapture = true;
            if (!File.Exists(data.mCaptureFilePath))
            {
                FrameworkManager.Instance.StartCoroutine(onVRCreateAndroidClipShot(data));
            }
            else
            {
                XcodeToUnity.OnCaptureImageFinish(data.mCaptureFilePath);
                XcodeToUnity.OnSetVideoVolume(1);
                mIsCapture = false;
            }
        }
    }

    /// <summary>
    /// Waits for playback to end after signalling it with mIsLeavePlay, then re-enters or changes
    /// to the merge state.
    /// </summary>
    public IEnumerator OnMakeReply()
    {
        mIsLeavePlay = true;
        while (mIsPlay)
        {
            yield return new WaitForEndOfFrame();
        }

        if (FrameworkManager.Instance.mStateMachine.CurrentState.STATE_NAME.Equals(StateMachine.StateName.UIMERGE_MODE))
        {
            FrameworkManager.Instance.mStateMachine.CurrentState.OnEnter(null);
        }
        else
        {
            ChangeState(StateMachine.StateName.UIMERGE_MODE);
        }
    }

    public void MakeReply()
    {
        FrameworkManager.Instance.StartCoroutine(OnMakeReply());
    }


    /// <summary>
    /// Each entry maps ResourceManager.ID and ResourceManager.PKGID to an animation, plus
    /// "characterId". choiceExport serializes the list as a JSON array.
    /// </summary>
    public List<Dictionary<string, string>> mAnimationChoice = new List<Dictionary<string, string>>();

    public void clearChoice()
    {
        mAnimationChoice.Clear();
    }

    /// <summary>
    /// Adds the character's current animation even when its ids are empty, unlike the string
    /// overload.
    /// </summary>
    public void setChoice(Character character, bool isChoice = true)
    {
        Dictionary<string, string> animationChoice = new Dictionary<string, string>();
        animationChoice.Add(ResourceManager.ID, character.mAnimationId);
        animationChoice.Add(ResourceManager.PKGID, character.mAnimationPkgId);
        animationChoice.Add("characterId", character.characterId);

        mAnimationChoice.Add(animationChoice);
    }

    /// <summary>
    /// Added only when both ids are non-empty. Duplicate entries are allowed.
    /// </summary>
    public void setChoice(string characterId, string animationId, string animationPkgId, bool isChoice)
    {
        if (animationId.Length > 0 && animationPkgId.Length > 0)
        {
            Dictionary<string, string> animationChoice = new Dictionary<string, string>();
            animationChoice.Add(ResourceManager.ID, animationId);
            animationChoice.Add(ResourceManager.PKGID, animationPkgId);
            animationChoice.Add("characterId", characterId);
            mAnimationChoice.Add(animationChoice);
        }
    }

    /// <summary>
    /// Sends the whole choice list as JSON through XcodeToUnity.SetAnimationChoice; the list is not
    /// cleared.
    /// </summary>
    public void choiceExport()
    {
        XcodeToUnity.SetAnimationChoice(JsonFx.Json.JsonWriter.Serialize(mAnimationChoice).ToString());
    }

    /// <summary>
    /// Starts the video background at beginFrame, which is passed as both the range start and the
    /// initial frame.
    /// </summary>
    public void SetVideoBackGround(string filename, int beginFrame, int endFrame)
    {
        FrameworkManager.Instance.mSceneManager.SetVideoBackGround(filename, beginFrame, endFrame, beginFrame);
    }

    /// <summary>
    /// Seeks the video background to a range and always unpauses it. With resetPos in the merge or
    /// VR editor state, the range is persisted with the current frame set to begin and pause
    /// cleared. Example: begin 30, end 90 stores vbgFrame 30.
    /// </summary>
    public void SeekVideoTime(int begin, int end, bool resetPos)
    {

        FrameworkManager.Instance.mSceneManager.SeekVideoTime(begin, end, resetPos);

        if (resetPos && FrameworkManager.Instance.mStateMachine.CurrentState.STATE_NAME.Equals(StateMachine.StateName.UIMERGE_MODE))
        {
            StateOfMergeMode state = (StateOfMergeMode)FrameworkManager.Instance.mStateMachine.CurrentState;
            state.isVBGPause = false;
            StateData stateData = FrameworkManager.Instance.mResourceManager.mStateData;
            stateData.mVBGBeginFrame = begin;
            stateData.mVBGEndFrame = end;
            stateData.vbgFrame = begin;
            stateData.isVBGPause = false;
            stateData.Save();
        }
        else if (resetPos && FrameworkManager.Instance.mStateMachine.CurrentState.STATE_NAME.Equals(StateMachine.StateName.VR_EDITOR_MODE))
        {
            StateData stateData = FrameworkManager.Instance.mResourceManager.mVRStateData;
            stateData.mVBGBeginFrame = begin;
            stateData.mVBGEndFrame = end;
            stateData.vbgFrame = begin;
            stateData.isVBGPause = false;
            stateData.Save();
        }

        // Runs in every state, so a video background control must exist when this is called.
        FrameworkManager.Instance.mSceneManager.mVbgControl.isPause = false;
    }

    /// <summary>
    /// Persists the mask into the StateData of the merge or VR editor state, then applies it in any
    /// state.
    /// </summary>
    public void SetBackGroundMask(string filename)
    {
        if (FrameworkManager.Instance.mStateMachine.CurrentState.STATE_NAME.Equals(StateMachine.StateName.UIMERGE_MODE))
        {
            StateData stateData = FrameworkManager.Instance.mResourceManager.mStateData;
            stateData.mBackGroundMask = filename;
            stateData.Save();
        }
        else if (FrameworkManager.Instance.mStateMachine.CurrentState.STATE_NAME.Equals(StateMachine.StateName.VR_EDITOR_MODE))
        {
            StateData stateData = FrameworkManager.Instance.mResourceManager.mVRStateData;
            stateData.mBackGroundMask = filename;
            stateData.Save();
        }
        mSceneMaskPath = filename;
        FrameworkManager.Instance.mSceneManager.SetBackGroundMask(filename);
    }

    /// <summary>
    /// Forwards to the current state's PlayAnimation with id before pkg_id.
    /// </summary>
    public void setAnimation(string group_id, string model_path, string pkg_id, string id, int animationType)
    {
        FrameworkManager.Instance.mStateMachine.CurrentState.PlayAnimation(group_id, id, pkg_id, animationType);
    }

    //dress up clothes
    public void EquipAccessory(string charaterId, string id, string pkgid)
    {
        // Recorded with whatever mEnableAddProperty currently is, then applied to the current
        // state when one exists.
        if (mIsRecord)
        {
            mCurrentData.AddProperty(new FrameDataProperty.CharacterEquiptItemProperty(charaterId, id, pkgid));
        }
        if (FrameworkManager.Instance.mStateMachine.CurrentState != null)
        {
            FrameworkManager.Instance.mStateMachine.CurrentState.EquipAccessory(charaterId, id, pkgid);
        }
    }

    /// <summary>
    /// Only the mesh renderers are disabled, so both objects stay active and can still be found.
    /// </summary>
    public void HideButton()
    {
        GameObject flip = GameObject.Find(ResourceManager.FLIP_BUTTON);
        if (flip != null)
        {
            flip.GetComponent<MeshRenderer>().enabled = false;
        }

        GameObject trash = GameObject.Find(ResourceManager.TRASH_BUTTON);
        if (trash != null)
        {
            trash.GetComponent<MeshRenderer>().enabled = false;
        }
    }

    /// <summary>
    /// Already in VR play mode, the current screen mode is reapplied and the kept post replayed if
    /// there is one. Otherwise the state is changed to VR play mode.
    /// </summary>
    public void enterVRMode()
    {
        if (FrameworkManager.Instance.mStateMachine.CurrentState != null
                    && FrameworkManager.Instance.mStateMachine.CurrentState.STATE_NAME.Equals(StateMachine.StateName.VRPLAY_MODE))
        {
            StateOfVrPlayMode state = (StateOfVrPlayMode)FrameworkManager.Instance.mStateMachine.CurrentState;
            state.setVrMode(state.mVrScreenMode);
            if (state.mPlayPostId != null && state.mPlayPostId.Length > 0)
            {
#pragma warning disable 0618
                state.playVR(state.mPlayPostId);
#pragma warning restore 0618
            }
        }
        else
        {
            FrameworkManager.Instance.mStateMachine.ChangeState(StateMachine.StateName.VRPLAY_MODE);
        }
    }

    /// <summary>
    /// Sets the VR play state to the home screen mode without changing the state machine's current
    /// state.
    /// </summary>
    public void leaveVRMode()
    {
        StateOfVrPlayMode state = (StateOfVrPlayMode)FrameworkManager.Instance.mStateMachine.getState(StateMachine.StateName.VRPLAY_MODE);

        state.setVrMode(VR_SCREEN_MODE.VR_SCREEN_MODE_HOME);
    }

    /// <summary>
    /// Re-enters the VR editor with OnEnter(null) if it is current, and changes to it otherwise.
    /// </summary>
    public void enterVREditor()
    {
        if (FrameworkManager.Instance.mStateMachine.CurrentState != null
                    && FrameworkManager.Instance.mStateMachine.CurrentState.STATE_NAME.Equals(StateMachine.StateName.VR_EDITOR_MODE))
        {
            FrameworkManager.Instance.mStateMachine.CurrentState.OnEnter(null);
        }
        else
        {
            FrameworkManager.Instance.mStateMachine.ChangeState(StateMachine.StateName.VR_EDITOR_MODE);
        }
    }

    public CheckRotationEvent mCheckRotationEvent;

    private EventDispatcher mEventDispatcher = null;
    public EventDispatcher eventDispatcher
    {
        get { return mEventDispatcher; }
        set { mEventDispatcher = value; }
    }

    /// <summary>
    /// Lazily creates the VR capture render target and caches it in the resource manager under
    /// VRBGTEXTURE. It uses 24-bit depth, 2x antialiasing, clamp wrap, no mipmaps and random write
    /// enabled. The setter replaces the cached value, and a stored null makes the next get create a
    /// new target.
    /// </summary>
    public RenderTexture getVRRenderTarget
    {
        get
        {
            RenderTexture renderTexture = (RenderTexture)FrameworkManager.Instance.mResourceManager.GetValue(ResourceManager.VRBGTEXTURE);
            if (renderTexture == null)
            {
                renderTexture = new RenderTexture(ErrorHandle.mVrCaptureWidth, ErrorHandle.mVrCaptureHeight, 24);
                renderTexture.antiAliasing = 2;
                renderTexture.wrapMode = TextureWrapMode.Clamp;
                renderTexture.useMipMap = false;
                renderTexture.enableRandomWrite = true;

                FrameworkManager.Instance.mResourceManager.SetValue(ResourceManager.VRBGTEXTURE, renderTexture);
            }
            return renderTexture;
        }

        set { FrameworkManager.Instance.mResourceManager.SetValue(ResourceManager.VRBGTEXTURE, value); }
    }
    /// <summary>
    /// Cardboard and fullscreen modes return 0, home returns 270, and any other mode returns the
    /// given default.
    /// </summary>
    public float getlockSceneAngle(VR_SCREEN_MODE screenMode, float defaultAngle)
    {
        float angle = defaultAngle;
        switch (screenMode)
        {
            case VR_SCREEN_MODE.VR_SCREEN_MODE_CARDBOARD:
                angle = 0;
                break;
            case VR_SCREEN_MODE.VR_SCREEN_MODE_FULLSCREEN:
                angle = 0;
                break;
            case VR_SCREEN_MODE.VR_SCREEN_MODE_HOME:
                angle = 270;
                break;
        }
        return angle;
    }
    /// <summary>
    /// Landscape orientations return 0. Portrait, upside down, face up and face down return 270.
    /// Unknown falls back to Screen.orientation, where all four fixed orientations, landscape
    /// included, return 270, and any other screen orientation keeps the default.
    /// </summary>
    public float getlockSceneAngle(float defaultAngle)
    {
        float angle = defaultAngle;
        switch (Input.deviceOrientation)
        {
            case DeviceOrientation.LandscapeLeft:
                angle = 0;
                break;
            case DeviceOrientation.LandscapeRight:
                angle = 0;
                break;
            case DeviceOrientation.PortraitUpsideDown:
                angle = 270;
                break;
            case DeviceOrientation.Portrait:
                angle = 270;
                break;
            case DeviceOrientation.FaceUp:
            case DeviceOrientation.FaceDown:
                angle = 270;
                break;
            case DeviceOrientation.Unknown:
                switch (Screen.orientation) 
				{
                    case ScreenOrientation.Portrait: 
                    case ScreenOrientation.PortraitUpsideDown: 
                    case ScreenOrientation.LandscapeLeft: 
                    case ScreenOrientation.LandscapeRight: 
					angle = 270; 
					break; 
				}
                break;
        }

        return angle;
    }
    public ScreenOrientation mUIOrientation;
}
