/*
 * Two model quality levels: low as one, high as two.
 */
using UnityEngine;

public enum VR_MODEL_QUALITY
{
    VR_MODEL_LOW = 1,
    VR_MODEL_HIGH = 2
}
