using UnityEngine;

/// <summary>
/// One tracking camera worn on the body: the frame last applied and the bones it offsets.
/// </summary>
public struct CameraUnit
{
    public string cameraID;
    public int frame;
    public Transform boneCamera;
    public Transform offsetBone;
    public Color color;
}
