/*
 * Background models with -1 as unknown; cylinder changes both composer and grabber layouts.
 */
using UnityEngine;

public enum VR_BGMODEL
{
    VR_UNKNOW = -1,
    VR_PLANE = 0,
    VR_SPHERE = 1,
    VR_CYLINDER = 2
}
