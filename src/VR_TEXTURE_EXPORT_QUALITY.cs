/*
 * Per-face export sizes; SICameraGrabber maps each value to a texture width and height.
 */
using UnityEngine;

public enum VR_TEXTURE_EXPORT_QUALITY
{
    VR_TEXTURE_1024_1024 = 1,
    VR_TEXTURE_2048_1024 = 2,
    VR_TEXTURE_2048 = 3,
    VR_TEXTURE_1024_512 = 4,
    VR_TEXTURE_512 = 5

}
