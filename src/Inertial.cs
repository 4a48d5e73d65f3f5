using UnityEngine;

// Inertial helpers of the legacy actor.
public static class Inertial
{
    // How far (degrees about world up) the heading of a shin camera, tilted by roll about its right axis, lies from the thigh's heading.
    public static void Kneamera(Quaternion thigh, Transform camera, float roll, out float angle)
    {
        Vector3 cam = Quaternion.AngleAxis(roll, camera.right) * camera.forward;
        Vector3 leg = thigh * Vector3.forward;
        cam.y = 0;
        leg.y = 0;
        angle = Vector3.Angle(leg, cam) * Mathf.Sign(Vector3.Dot(Vector3.up, Vector3.Cross(leg, cam)));
    }
}
