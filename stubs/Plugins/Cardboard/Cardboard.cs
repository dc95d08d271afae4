// Stand-in for the Cardboard SDK's Cardboard component: the SDK instance with the head pose (read from the gyro), the VR settings and the trigger, click and back-button events.
using System;
using UnityEngine;

public class Cardboard : MonoBehaviour
{
    public enum BackButtonModes
    {
        Off,
        On,
        OnlyInVR
    }

    static Cardboard sdk;
    static BaseVRDevice sDevice;

    /// <summary>The Cardboard component in the scene (the CardboardMain rig carries one); made on first use when there is none.</summary>
    public static Cardboard SDK
    {
        get
        {
            if (sdk == null)
            {
                new GameObject("Cardboard").AddComponent<Cardboard>();
            }
            return sdk;
        }
    }

    public static BaseVRDevice device
    {
        get
        {
            if (sDevice == null)
            {
                sDevice = new BaseVRDevice();
            }
            return sDevice;
        }
    }

    public bool VRModeEnabled { get; set; }
    public bool EnableAlignmentMarker { get; set; }
    public bool EnableSettingsButton { get; set; }
    public BackButtonModes BackButtonMode { get; set; }

    public event Action OnTrigger;
    public event Action OnClick;
    public event Action OnBackButton;

    Pose3D mHeadPose = new Pose3D();
    int mPoseFrame = -1;

    /// <summary>The head's orientation this frame: the device's gyro attitude, as the head tracker reports it.</summary>
    public Pose3D HeadPose
    {
        get
        {
            if (mPoseFrame != Time.frameCount)
            {
                mPoseFrame = Time.frameCount;
                mHeadPose.Orientation = Input.gyro.attitude;
            }
            return mHeadPose;
        }
    }

    void Awake()
    {
        if (sdk == null)
        {
            sdk = this;
        }
    }

    void OnDestroy()
    {
        if (sdk == this)
        {
            sdk = null;
        }
    }

    // A screen tap is the click, and in VR mode the headset's trigger; the device's back key raises OnBackButton
    // as BackButtonMode allows.
    void Update()
    {
        if (sdk != this)
        {
            return;
        }
        if (Input.GetMouseButtonDown(0))
        {
            if (VRModeEnabled && OnTrigger != null)
            {
                OnTrigger();
            }
            if (OnClick != null)
            {
                OnClick();
            }
        }
        if (Input.GetKeyDown(KeyCode.Escape) && OnBackButton != null
            && (BackButtonMode == BackButtonModes.On || (BackButtonMode == BackButtonModes.OnlyInVR && VRModeEnabled)))
        {
            OnBackButton();
        }
    }
}

/// <summary>The phone as the SDK drives it.</summary>
public class BaseVRDevice
{
    /// <summary>Shows or hides the SDK's UI layer (alignment marker, settings and back buttons); nothing is drawn, so nothing changes.</summary>
    public void SetUILayerEnabled(bool enabled)
    {
    }
}
