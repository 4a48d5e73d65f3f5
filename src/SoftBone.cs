/*
 * Makes a bone lag behind its rest pose using two SmoothingSpring instances. One trails the bone's
 * rest position, and the other trails a point along rotationAimingAxis that is used to bend the
 * bone's rotation. Awake records the rest local pose and the parent and places both springs. Each
 * LateUpdate restores the rest pose first, then applies the spring results.
 */
using UnityEngine;

public partial class SoftBone : MonoBehaviour
{
    Transform root;
    Quaternion localRotationOrigin;
    Vector3 localPositionOrigin;
    public Vector3 rotationAimingAxis = Vector3.up;

    public float LimitTranslation = 1;
    public SmoothingSpring translationSpring;
    public SmoothingSpring rotationSpring;
    void Awake()
    {
        localPositionOrigin = transform.localPosition;
        localRotationOrigin = transform.localRotation;
        root = transform.parent;
        translationSpring.Teleport(transform.position);
        // Seeded at the tip of the aiming axis in this bone's local space.
        rotationSpring.Teleport(transform.TransformPoint(rotationAimingAxis));
    }

    private void OnDrawGizmos()
    {
        if (!Application.isPlaying){return;}
        Vector3 target = translateTarget;
        Vector3 current = rotationSpring.getPosition();
        Debug.DrawLine(target, current, Color.yellow);
    }

    Vector3 translateTarget
    {
        get
        {
            return root.TransformPoint(localPositionOrigin);
        }
    }
    Vector3 rotationTarget
    {
        get
        {
            return translateTarget+root.rotation * localRotationOrigin * rotationAimingAxis;
        }
    }

    // Update is called once per frame
    void LateUpdate()
    {
        //back to localTransforms
        transform.localPosition = localPositionOrigin;
        // The position trails the rest position by at most LimitTranslation.
        transform.position = translationSpring.MoveTowards(translateTarget,LimitTranslation);

        transform.localRotation = localRotationOrigin;
        Vector3 target = root.rotation * localRotationOrigin * rotationAimingAxis;
        // The tip is capped to the axis length from its rest point.
        Vector3 current = rotationSpring.MoveTowards(translateTarget+target,rotationAimingAxis.magnitude); //capped to how far it can go
        // Rotates the rest aim direction onto the direction from the moved bone to the spring tip.
        Quaternion r = Quaternion.FromToRotation(target, current - transform.position);
        Debug.DrawLine(transform.position,current,Color.cyan);
        transform.rotation = r * transform.rotation;
    }
}
