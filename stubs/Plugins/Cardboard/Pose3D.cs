// Stand-in for the Cardboard SDK's Pose3D: a tracked pose (the head's orientation).
using UnityEngine;

public class Pose3D
{
    public Quaternion Orientation { get; internal set; } = Quaternion.identity;
}
