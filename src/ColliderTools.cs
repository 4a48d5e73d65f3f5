/*
 * Moves only the first transform, by exactly the overlap, so the two world-space spheres end up
 * touching; spheres already apart are left alone.
 */
using UnityEngine;

// Keeps spheres apart: pushes one sphere's transform out of another sphere.
public static class ColliderTools
{
    public static void pushCollider(Transform moved, SphereCollider sphere, Transform other, SphereCollider otherSphere)
    {
        Vector3 a = moved.TransformPoint(sphere.center), b = other.TransformPoint(otherSphere.center);
        float reach = sphere.radius * moved.lossyScale.x + otherSphere.radius * other.lossyScale.x;
        Vector3 gap = a - b;
        if (gap.magnitude >= reach) return;
        // Coincident centres give no direction to push along, so the moved sphere goes straight
        // up.
        Vector3 dir = gap.magnitude > 0 ? gap.normalized : Vector3.up;
        moved.position += dir * (reach - gap.magnitude);
    }
}
