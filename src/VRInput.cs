using UnityEngine;

/// <summary>
/// The tracked VR head and hand controllers. With no VR runtime each one is an untracked transform
/// that rests at the origin; a runtime moves them.
/// </summary>
public static class VRInput
{
    static Transform head, left, right;

    public static Transform HeadController { get { return Tracked(ref head, "VR Head"); } }
    public static Transform LeftController { get { return Tracked(ref left, "VR Left Controller"); } }
    public static Transform RightController { get { return Tracked(ref right, "VR Right Controller"); } }

    static Transform Tracked(ref Transform t, string name)
    {
        if (!t) t = new GameObject(name).transform;
        return t;
    }
}
