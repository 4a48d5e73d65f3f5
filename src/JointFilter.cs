/*
 * Keeps elbows and knees continuous as hinges. Start builds one ForceHingeContinuity per lower arm
 * and lower leg, with the axis sign mirrored between left and right. Each AfterFrame applies all
 * four after the base step.
 */
using UnityEngine;
using Jalvorix.Smartsuit.Studio.Filters;


[FilterClass("Joint Correction", priority: -10)]
public class JointFilter : Jalvorix.Smartsuit.Studio.Filters.Filter
{
    public override Color GetCurveColor(int i)
    {
        return Color.gray;
    }

    ForceHingeContinuity[] hinges;
    /// <summary>
    /// Uses the first child when none is given. The child's world rotation is captured first and
    /// written back before returning. The axis vectors, with perp flipped toward the summed bone
    /// directions, feed only the debug rays.
    /// </summary>
    ForceHingeContinuity Hinge(Transform transform, Vector3 axis, Transform child = null)
    {
        if (child == null)
            child = transform.GetChild(0);

        Quaternion childRotation = Quaternion.identity;
        if (child)
            childRotation = child.rotation;

        Vector3 t_axis  = transform.rotation * new Vector3(0,-1, 0);
        Vector3 pt_axis = transform.parent.rotation * new Vector3(0,-1, 0);
        Vector3 pos = transform.position;
        Vector3 c_dir = -transform.parent.forward;
        Vector3 t_dir = -transform.forward;

        Vector3 perp = Vector3.Cross(t_axis, pt_axis).normalized;

        if (Vector3.Dot(perp, (c_dir + t_dir)) < 0)
            perp = -perp;


        Debug.DrawRay(pos, t_axis * 0.3f, Color.green);
        Debug.DrawRay(pos, -pt_axis * 0.3f, Color.yellow);
        Debug.DrawRay(pos, c_dir * 0.25f, Color.green);
        Debug.DrawRay(pos, t_dir * 0.25f, Color.yellow);
        Debug.DrawRay(pos, perp * 0.20f, Color.cyan);

        if (child)
            child.rotation = childRotation;
        return new ForceHingeContinuity(transform.parent, transform, child, axis);
    }
    protected override void Start()
    {
        base.Start();

        hinges = new ForceHingeContinuity[4];
        hinges[0] = Hinge(FilteredActor.Actor.Bone(HumanBodyBones.LeftLowerArm),   -Vector3.forward);
        hinges[1] = Hinge(FilteredActor.Actor.Bone(HumanBodyBones.RightLowerArm),   Vector3.forward);
        hinges[2] = Hinge(FilteredActor.Actor.Bone(HumanBodyBones.LeftLowerLeg),    Vector3.forward);
        hinges[3] = Hinge(FilteredActor.Actor.Bone(HumanBodyBones.RightLowerLeg),  -Vector3.forward);

    }

    /// <summary>
    /// Hinges are applied in array order: left arm, right arm, left leg, right leg.
    /// </summary>
    protected override void AfterFrame(float time, int currentFrame, Jalvorix.Smartsuit.Frame frame)
    {
        base.AfterFrame(time, currentFrame, frame);
        foreach (var hinge in hinges)
         hinge.ApplyUpdate();
    }

}
