/*
 * Holds global static settings shared across the app. These include recording states, default
 * picture names, frame and capture limits, character scale, position and rotation defaults, camera
 * rotation limits, and per-slot start placements. Several fields are computed from fields declared
 * above them when the type is initialized, so their order matters, and later runtime changes to a
 * source field do not update fields already derived from it. Three helpers build scene paths, set
 * up the VR culling mask and gyroscope, and cycle a character position index.
 */
using System;
using UnityEngine;

public class ErrorHandle
{
    /// <summary>
    /// Lists the recording stages in the order they are declared, from idle through sound merge and
    /// video merge to finish.
    /// </summary>
    public enum RecordState
    {
        RECORD_IDLE,
        RECORD_START,
        RECORD_MERGE_SOUND,
        RECORD_MERGE_SOUND_FINISH,
        RECORD_MERGE_VIDEO,
        RECORD_FINISH,
    }

    public static int mErrorSceneId = 72;

    public static string mAnimationPic = "default_scene.jpg";
    public static string mMainDefaultPic = "main_default.jpg";
    public static string mVrDefaultPic = "vr_default.jpg";
    /// <summary>
    /// Static initializers run in textual order, so this takes the value of mAnimationPic declared
    /// above, "default_scene.jpg". Changing mAnimationPic later does not change it.
    /// </summary>
    public static string mStorePic = mAnimationPic;

    public static int mDefaultFps = 30;
    public static int mDefaultFadeout = 90;
    public static Vector3 mDefaultTextPos = new Vector3(0.004168342f, -0.172597f, 0f);
    public static int mDefaultMaxFrame = 0;

    /** 手动截取视频的宽度 */
    public static int mRecordVideoWidth = 640;
    /** 手动截取视频的高度 */
    public static int mRecordVideoHeight = 640;
    /** 保存的视频位置	 */
    public static string mAutoSaveFolder = "/autosave/";

    public static string UnityVersion = "20160324";
    public static string mLastPlayAnimationUser = "2";

    public static int mSingleClipMaxFrame = 450;
    public static int mVrClipMaxFrame = 30;
    public static int mVrCaptureWidth = 1920;
    public static int mVrCaptureHeight = 960;
    public static int mMultiClipMaxFrame = 360;

    public static string opendb = "material.db";
    public static float mDefaultScale = 21f;
    public static float mOragonScale = 34f;
    /// <summary>
    /// With a default scale of 21 the step is 1/21, about 0.0476, and the other step is 1/34, about
    /// 0.0294. Both are fixed when the type is initialized.
    /// </summary>
    public static float mDefailtScaleStep = 1f / mDefaultScale;
    public static float mDefaultOtherScaleStep = 1f / mOragonScale;

    /// <summary>
    /// These five arrays each hold three entries, one per index from 0 to 2.
    /// </summary>
    public static float[] mOtherMaxScale = new float[] { 204f, 44f, 34f };
    public static float[] mOtherMinScale = new float[] { 8.5f, 10f, 13.5f };
    public static float[] mOtherMaxDistance = new float[] { -129.0034f, -52f, -39f };
    public static float[] mOtherMinDistance = new float[] { -226.0741f, -106f, -42f };
    public static float[] mOtherScaleDiff = new float[] { 0.0025f, 0.00125f, 0.000625f };

    /// <summary>
    /// Both vectors are built from mDefaultScale when the type loads, giving (21, 21, 21).
    /// </summary>
    public static Vector3 mLeftDefaultScale = new Vector3(mDefaultScale, mDefaultScale, mDefaultScale);
    public static Vector3 mRightDefaultScale = new Vector3(mDefaultScale, mDefaultScale, mDefaultScale);

    ////////////编辑模式下角色位置///
    public static Vector3 mLeftDefaultPos = new Vector3(8.26264f, -18, -107.1619f);

    public static Vector3 mRightDefaultPos = new Vector3(8.26264f, -18, -107.1619f);
    public static Vector3 mLeftDefaultRot = new Vector3(0, 355.6f, 0f);
    public static Vector3 mRightDefaultRot = new Vector3(0, 355.6f, 0f);

    public static Vector3 mFrontLeftTopPos = new Vector3(-17.77798f, 12.03815f, -107.1619f);

    public static Vector3 mFrontRightBottomPos = new Vector3(17.77798f, -82.19385f, -107.1619f);
    public static float mNearRange = 34.78556f;
    /// <summary>
    /// 34.78556 / 640 gives about 0.05435 per pixel.
    /// </summary>
    public static float mPixelToNearRange = mNearRange / 640f;
    public static float mFarScaleMulStep = 0.21331057f;
    public static float mScaleMaxRatio = 4.875143f;
    public static float mScaleMinRatio = 0.4047619f;
    public static float mVRScaleMinRatio = 1.3333334f;
    public static float mVRScaleNormalRatio = 2f;
    public static float mVrScaleMaxRatio = 9f;
    /// <summary>
    /// The top-left y minus the bottom-right y is 12.03815 - (-82.19385) = 94.232, and the x width
    /// below is 17.77798 * 2 = 35.55596.
    /// </summary>
    public static float mNearPlanlengthY = mFrontLeftTopPos.y - mFrontRightBottomPos.y;
    public static float mNearPlanlengthX = mFrontRightBottomPos.x - mFrontLeftTopPos.x;

    public static Vector3 mDefaultMultiCenterPos = new Vector3(0, -18, -107.1619f);
    public static Vector3 mDefaultMultiPos = new Vector3(0, 0f, 0f);
    public static Vector3 mDefaultMultiRot = Vector3.zero;

    public static Vector3 mVrFixRot = new Vector3(15.12147f, 0, 0);

    public static float mMaxNearTopRot = 18f;
    public static float mMaxFarTopRot = 18f;
    public static float mMaxNearBottomRot = -28f;
    public static float mMaxNearLeftRot = 12f;
    public static float mMaxNearRightRot = -12f;

    /// <summary>
    /// Shares the z value -107.1619 used by the default and near-plane positions.
    /// </summary>
    public static float mChaeckDistance = -107.1619f;

    //商城默认位置
    public static Vector3 mStorePos = new Vector3(0f, -18f, -107.1619f);

    /// <summary>
    /// There are ten slots in two rows of five. Slots 0 to 4 sit at y -18 with a 2.06 degree tilt,
    /// and slots 5 to 9 repeat the same x values at y -2.317 with a 9.40 degree tilt. Indexes 0 to
    /// 9 match the range returned by getIndex.
    /// </summary>
    public static float[] characterInitPosXArray = { 13.2f, 6.880139f, 0.2797979f, -6.052957f, -12.65329f,
        13.2f, 6.880139f, 0.2797979f, -6.052957f, -12.65329f };
    public static float[] characterInitPosYArray = { -18.0f, -18.0f, -18.0f, -18.0f, -18.0f,
        -2.316998f, -2.316998f, -2.316998f, -2.316998f, -2.316998f };
    public static float[] characterInitAngleXArray = { 2.060645f, 2.060645f, 2.060645f, 2.060645f, 2.060645f,
        9.404668f, 9.404668f, 9.404668f, 9.404668f, 9.404668f };
    public static float[] characterInitAngleYArray = { 351.4358f, 355.0368f, 359.9707f, 4.005926f, 8.514283f,
        351.4358f, 355.0368f, 359.9707f, 4.005926f, 8.514283f};

    /// <summary>
    /// The multi-character layout uses the same two rows, but x runs from left to right and the y
    /// angles are mirrored.
    /// </summary>
    public static float[] multiCharacterInitPosXArray = { -14.0028f, -7.135499f, -0.6243581f, 5.396222f, 12.44253f,
        -14.0028f, -7.135499f, -0.6243581f, 5.396222f, 12.44253f };
    public static float[] multiCharacterInitPosYArray = { -18.0f, -18.0f, -18.0f, -18.0f, -18.0f,
        -2.316998f, -2.316998f, -2.316998f, -2.316998f, -2.316998f };
    public static float[] multiCharacterInitAngleXArray = { 2.060645f, 2.060645f, 2.060645f, 2.060645f, 2.060645f,
        9.404668f, 9.404668f, 9.404668f, 9.404668f, 9.404668f };
    public static float[] multiCharacterInitAngleYArray = { 9.478374f, 4.816407f, 0.4214373f, 356.462f, 351.6014f,
        9.478374f, 4.816407f, 0.4214373f, 356.462f, 351.6014f };

    public static bool isShowTextRange = false;

    public static int mCharacterPositionIndex = 1;

    public static bool mGyroscope = true;
    public static float mVrCameraFov = 50f;
    public static float mLocakCameraAngleX = 359.5f;
    public static Vector3 mVRZ90 = new Vector3(0, 0, 90);
    public static Vector3 mVRZ180 = new Vector3(0, 0, 180);
    public static Vector3 mVRZ270 = new Vector3(0, 0, 270);
    public static Vector3 mVRZ0 = Vector3.zero;

    /// <summary>
    /// Vector3 is a struct, so this stores a copy of (0, 0, 90), and later changes to mVRZ90 do not
    /// reach it.
    /// </summary>
    public static Vector3 mVRDefaultEditCameraRot = mVRZ90;

    public static int vrPlayModeCullMask = 0;

    public static string[] animation_type =
        {"anim_single", "anim_multi", "anim_env", "anim_trans", "anim_other", "anim_asset_fmo", "anim_image"};

    public static string getErrorScenePath(string path)
    {
        // Every "//" left by the join becomes "/", so "scenes/" joined with "a" gives "scenes/a"
        // and not "scenes//a".
        return (FrameworkManager.CUSTOM_SCENE + "/" + path).Replace("//", "/");
    }

    public static void init()
    {
        // Sets one bit per named layer, so a camera using this mask renders only the vr, left,
        // right and Ignore Raycast layers.
        vrPlayModeCullMask = (1 << LayerMask.NameToLayer("vr")) | (1 << LayerMask.NameToLayer("left")) | (1 << LayerMask.NameToLayer("right")) | (1 << LayerMask.NameToLayer("Ignore Raycast"));
        Input.gyro.enabled = true;
        // Reads back the enabled state after the request, so the flag reflects what the platform
        // reports and is not assumed to be true.
        mGyroscope = Input.gyro.enabled;
    }

    public static int getIndex()
    {
        // The index is advanced before it is returned and wraps from 9 to 0. Starting from 1,
        // calls return 2, 3 and so on up to 9, then 0, 1, 2.
        if (mCharacterPositionIndex == 9)
        {
            mCharacterPositionIndex = 0;
        }
        else
        { mCharacterPositionIndex += 1; }
        return mCharacterPositionIndex; ;
    }
}
