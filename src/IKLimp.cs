/*
 * Two-bone inverse kinematics for a limb whose chain is found by walking up from an end bone:
 * parent, grandparent and great-grandparent become the outer bone, the inner bone and the root.
 * Initiate must succeed before either Solve overload does anything. It measures the bind pose and
 * stores rest directions in root space, plus per-bone offsets between a look rotation and the
 * bone's real rotation. Solve then gets the joint angles from the law of cosines, picks a bend
 * plane from an elbow hint or a roll angle, and sets both bones' world rotations.
 */
using UnityEngine;

[System.Serializable]
public partial class IKLimp {
    public string name;

    Transform Root;
    Transform Bone1;
    Transform Bone2;
    public Transform BoneEnd;

    public Transform Target;
    public Transform UpNode;

    public float AngleRoll;

    public bool DoNotAllowFlip;

    /// <summary>
    /// Placeholders until init measures the real segment lengths; Solve measures them again on
    /// every call.
    /// </summary>
    float LengthofOne = 1.0f;
    float LengthofTwo = 1.0f;

    float _length;
    bool _initiated;

    /// <summary>
    /// Offsets that turn a look rotation (forward along the bone, up along the limb-plane normal)
    /// back into the bone's own bind-pose rotation.
    /// </summary>
    Quaternion Bone1Orientation;
    Quaternion Bone2Orientation;

    public IKLimp()
    {
        _initiated = false;
    }

    IKLimp(Transform socket, Transform innerbone, Transform outerbone, Transform endBone)
    {
        Root = socket;
        Bone1 = innerbone;
        Bone2 = outerbone;
        BoneEnd = endBone;

        Initiate();
    }

    public IKLimp(string Name, Transform endBone)
    {
        name = Name;

        if (setEndBone(endBone)) Initiate();
    }

    public IKLimp(Transform endBone) {
        if (setEndBone(endBone)) Initiate();
    }


    public bool isInitiated { get { return _initiated; } }
    public Transform RootBone { get { return Root; } set { Root = value; } }
    public Transform FirstBone { get { return Bone1; } set { Bone1 = value; } }
    public Transform SecondBone { get { return Bone2; } set { Bone2 = value; } }

    /// <summary>
    /// Fields are assigned as it climbs, so a chain with too few ancestors still overwrites Bone2
    /// and possibly Bone1 before it returns false.
    /// </summary>
    public bool setEndBone(Transform endBone)
    {
        if (endBone == null) return false;

        BoneEnd = endBone;

        if (BoneEnd.parent != null) { Bone2 = BoneEnd.parent; }
        else return false;
        if (Bone2.parent != null) { Bone1 = Bone2.parent; }
        else return false;
        if (Bone1.parent != null) { Root = Bone1.parent; }
        else return false;

        return true;
    }

    public void Initiate() { _initiated = init(); }

    bool init()
    {
        if (BoneEnd == null) return false;
        // If either bone is unset, the chain is derived again from BoneEnd before any hierarchy
        // check.
        if (Bone1 == null || Bone2 == null) { if (!setEndBone(BoneEnd)) { Debug.Log("IKLimp: bones are missing."); return false; } }
        if (Bone1 != Bone2.parent) { Debug.Log("IKLimp: hierachy failed 1/2"); return false; }
        LengthofOne = (Bone2.position - Bone1.position).magnitude;
        if (Bone2 != BoneEnd.parent) { Debug.Log("IKLimp: hierachy failed 2/2"); return false; }
        LengthofTwo = (BoneEnd.position - Bone2.position).magnitude;

        Vector3 defHinge = (Bone2.position - Bone1.position);
        Vector3 Upnode = (BoneEnd.position - Bone2.position);

        // Normal of the plane through the two bind-pose segments; it is zero when the segments are
        // collinear, as in a fully straight limb.
        Vector3 areaNormal = -Vector3.Cross(defHinge, Upnode);

        Vector3 defIKPosition = BoneEnd.position - Bone1.position;

        // Rest aim and hinge are stored in Root's local space, so Solve can rotate them by Root's
        // current rotation and follow a turning root.
        _initaim = Root.InverseTransformDirection(defIKPosition);
        _inithinge = Root.InverseTransformDirection(Vector3.Cross(areaNormal, defIKPosition));

        Quaternion inverseWP_Bone1 = Quaternion.Inverse(Bone1.rotation);
        Quaternion inverseWP_Bone2 = Quaternion.Inverse(Bone2.rotation);

        Quaternion defaultRot_Bone1 = Quaternion.LookRotation(defHinge, areaNormal);
        Quaternion defaultRot_Bone2 = Quaternion.LookRotation(Upnode, areaNormal);

        // Equals Inverse(defaultRot) * bone rotation, so LookRotation(...) * offset gives back the
        // bind rotation when the look rotation matches the default.
        Bone1Orientation = Quaternion.Inverse(inverseWP_Bone1 * defaultRot_Bone1);
        Bone2Orientation = Quaternion.Inverse(inverseWP_Bone2 * defaultRot_Bone2);

        return true;
    }

    static Vector3 giveMeAngles(Vector3 lengths) {
        return giveMeAngles(lengths.x, lengths.y, lengths.z);
    }

    /// <summary>
    /// dA is the distance to the target and dB, dC are the bone lengths; each component is the
    /// angle opposite one side: x at the elbow, y at the end, z at the root joint. For sides 1, 1,
    /// 1 all three are 60 degrees.
    /// </summary>
    static Vector3 giveMeAngles(float dA, float dB, float dC) {
        // Target out of reach: the elbow is straight (180) and the limb points straight at the
        // target.
        if (dB + dC < dA) return new Vector3(180, 0, 0); //Stretch
        // Target closer than the bones can fold to; the 180 goes to the angle opposite the longer
        // bone.
        if (Mathf.Abs(dC - dB) > dA) { //Folded
            if (dC < dB) return new Vector3(0, 180, 0);
            return new Vector3(0, 0, 180);
        }

        float angA = angleof(dA, dB, dC);
        float angB = angleof(dB, dA, dC);
        float angC = 180 - angA - angB;

        return new Vector3(angA, angB, angC);
    }

    static float angleof(float A,float B,float C) {
        // Law of cosines in degrees: the angle opposite side A, between sides B and C.
        return (180 / Mathf.PI) * Mathf.Acos(((B * B) + (C * C) - (A * A)) / (2 * B * C));
    }

    static Vector3 VectorSpin(float angle) {
        float rad = angle * Mathf.Deg2Rad;
        return new Vector3(0, Mathf.Cos(rad), Mathf.Sin(rad));
    }
    
    /// <summary>
    /// An assigned UpNode's position is the elbow hint; without one, AngleRoll rolls the rest hinge
    /// around the target line.
    /// </summary>
    public void Solve() {
        if (!isInitiated) { Debug.Log("IKLimp not initiated, solve failed."); return; }

        if (Target == null) return;
        if (UpNode != null) Solve(Target.position, UpNode.position, true, 0);
        else  Solve(Target.position, Vector3.zero, false, AngleRoll);
    }

    public void Solve(Vector3 hand, float rollAngle) {
        Solve(hand, Vector3.zero, false, rollAngle);
    }

    Vector3 _initaim;
    Vector3 _inithinge;

    public void Solve(Vector3 hand, Vector3 elbow, bool useTarget = true, float rollAngle = 0f)
    {
        if (!isInitiated) return;
        
        Vector3 ikPosition = hand - Bone1.position;
        float ikMagnitude = ikPosition.magnitude;

        // Measured from the current pose, so scaled or moved bones are followed.
        LengthofOne = (Bone2.position - Bone1.position).magnitude;
        LengthofTwo = (BoneEnd.position - Bone2.position).magnitude;

        Vector3 angles = giveMeAngles(ikMagnitude, LengthofOne, LengthofTwo);
        Vector3 normalA;
        float angleA;
        Quaternion diffQ;

        Vector3 rotAim = Root.rotation * _initaim;

        if (useTarget) upnodeDirection = (elbow - Bone1.position);
        else
        {
            // The pole comes from the rest hinge. It is turned by the rotation that swings the
            // rest aim onto the target direction, then rolled by rollAngle about that direction.
            normalA = Vector3.Cross (rotAim, ikPosition);
            angleA = Vector3.Angle (rotAim, ikPosition);
            diffQ = Quaternion.AngleAxis(angleA, normalA);
            Vector3 rotHinge = Root.rotation * _inithinge;
            upnodeDirection = ((Quaternion.AngleAxis(rollAngle, ikPosition) * diffQ * rotHinge));
        }

        // roll Axis is normal to both Arm and Pole vector, ensures arm exactly on PoleVector
        Vector3 rollAxis = Vector3.Cross(ikPosition, upnodeDirection);

        // Also the fallback axis when the target line and the pole are parallel, which makes their
        // cross product zero.
        Vector3 rotHinge2 = Root.rotation * _inithinge;
        // if angle small use pole as primary
        if (rollAxis == Vector3.zero) rollAxis = rotHinge2;

        // Hinge direction in the solved plane, perpendicular to the target line; the flip test
        // below compares it against the rest hinge.
        Vector3 defaultHingeAlignedWithArm = Vector3.Cross(rollAxis, ikPosition);

        // If Upnode should never flip from one end to the other through the limbs plane (applies in 2D solving):
        if (DoNotAllowFlip)
        {
            Debug.DrawRay(Bone1.position, defaultHingeAlignedWithArm.normalized, Color.white);
            Debug.DrawRay(Bone1.position, rotHinge2.normalized, Color.magenta);

            // If the solved hinge points away from the rest hinge, reversing the axis mirrors the
            // bend, so the elbow stays on its rest side.
            if (Vector3.Dot(defaultHingeAlignedWithArm, rotHinge2) < 0) {
                Debug.DrawRay(Bone2.position, Vector3.up, Color.red);
                rollAxis *= -1;
            }
        }

        // b1rot turns the target line by the root-joint angle to give the inner bone's direction;
        // b2rot turns the reversed inner direction by the elbow angle. With sides 1, 1, 1 both
        // turns are 60 degrees, which closes an equilateral triangle.
        Quaternion b1rot = Quaternion.AngleAxis(angles.z, rollAxis);
        Quaternion b2rot = Quaternion.AngleAxis(angles.x, rollAxis);

        var bone1vec = (b1rot * ikPosition);
        var bone2vec = (b2rot * -bone1vec);

        // Only directions matter here: bone1vec keeps the target distance as its length, and
        // LookRotation ignores it.
        Bone1.rotation = Quaternion.LookRotation(bone1vec, rollAxis) * Bone1Orientation;
        Bone2.rotation = Quaternion.LookRotation(bone2vec, rollAxis) * Bone2Orientation;

        var midPoint = Bone1.position;

        // Debug.DrawLine only draws a debug line; the pose is unchanged.
        Debug.DrawLine(midPoint, BoneEnd.position, Color.cyan * 0.5f);
    }

}
