/*
 * Screen modes cardboard, fullscreen and home, valued zero to two.
 */
using UnityEngine;

public enum VR_SCREEN_MODE
{
    VR_SCREEN_MODE_CARDBOARD = 0,
    VR_SCREEN_MODE_FULLSCREEN = 1,
    VR_SCREEN_MODE_HOME = 2
}
