/*
 * Enumerates animation kinds with explicit integer values zero through six.
 */
using UnityEngine;

public enum ANIMATION_TYPE
{
    ANIM_SINGLE = 0,
    ANIM_MULIT = 1,
    ANIM_ENV = 2,
    ANIM_TRANS = 3,
    ANIM_OTHER = 4,
    ANIM_VIDEO = 5,
    ANIM_IMAGE = 6,
}
