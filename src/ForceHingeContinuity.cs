/*
 * Keeps a three-joint chain bending about one hinge axis. The constructor stores the joints and
 * the axis and calls Init, which fills missing links from End's parents and fixes the hinge in
 * Upper's and Lower's local space. ApplyUpdate, called after each pose change, turns Upper and
 * then Lower so that each hinge lines up with the normal of the plane through the three joints.
 */
using UnityEngine;

// makes two bones hinge in a perfect line
public partial class ForceHingeContinuity
{
    public Transform Upper;
    public Transform Lower;
    public Transform End;

    public ForceHingeContinuity(Transform parentToJoint, Transform theJoint, Transform childOfJoint, Vector3 hingeaxis)
    {
        Upper = parentToJoint;
        Lower = theJoint;
        End = childOfJoint;
        hinge = hingeaxis;
        Init();
    }

    void Init()
    {
        if (failtest())
        {
            if (End != null && End.parent != null)
            {
                Lower = End.parent;
                if (Lower.parent != null)
                {
                    Upper = Lower.parent;
                }
            }
            if (failtest())
            {
                // still failed
                return;
            }
        }

        // set the lower hinge to be accurate to the first move.
        Vector3 plane1 = (End.position - Upper.position);
        Vector3 hingeWorld = worldhinge;
        // Removes the part of the hinge that lies along the Upper-to-End line, so the stored axis
        // stands perpendicular to the limb.
        Vector3.OrthoNormalize(ref hingeWorld, ref plane1);
        worldhinge = hingeWorld;
        lowerhinge = Lower.InverseTransformVector(worldhinge);
    }

    public void ApplyUpdate()
    {
        if (failtest()) return;
        Quaternion initialBottomWorldRotation = End.rotation;
        Quaternion initialUpperWorldRotation = Lower.rotation;
        Vector3 plane1 = (Lower.position - Upper.position).normalized;
        Vector3 plane2 = (End.position - Lower.position).normalized;

        Vector3 plane3A = Vector3.Cross(plane1, plane2);
        // Rotating about cross(hinge, normal) by the angle between them swings Upper's hinge onto
        // the bend normal; parallel segments give a zero normal, an angle of 0 and no turn.
        Vector3 plane3B = Vector3.Cross(worldhinge, plane3A).normalized;

        float turn = Vector3.Angle(plane3A, worldhinge);
        Upper.RotateAround(Upper.position, plane3B, turn);
        // Lower's saved rotation is put back so that only the bone being corrected changes
        // orientation; End is restored the same way below.
        Lower.rotation = initialUpperWorldRotation;

        Vector3 lowerworld = Lower.rotation * lowerhinge;
        Vector3 plane3AUPP = Vector3.Cross(lowerworld, plane3A).normalized;

        float turn2 = Vector3.Angle(plane3A, lowerworld);

        Lower.RotateAround(Lower.position, plane3AUPP, turn2);
        End.rotation = initialBottomWorldRotation;

    } // ApplyUpdate

    bool failtest()
    {
        if (End == null) return true;
        if (Lower == null) return true;
        if (Upper == null) return true;
        return false;
    }

    Vector3 worldhinge
    {
        get
        {
            return (Upper.rotation * hinge);
        }
        set
        {
            hinge = Upper.InverseTransformVector(value);
        }
    }

} // class
