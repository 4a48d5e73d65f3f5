/*
 * Moves a point toward a target each step with a stiffness-and-damping spring, and can cap how far
 * it trails. Callers set the target through MoveTowards or Teleport. MoveTowards calls Update and
 * returns the new position, and dynamicPos, vel and acc persist between calls.
 */
using UnityEngine;
[System.Serializable]
public class SmoothingSpring
{
    private Vector3 dynamicPos = Vector3.zero;
    private Vector3 targetPos = Vector3.zero;

    public float bStiffness = 0.1f;
    public float bMass = 0.9f;
    public float bDamping = 0.75f;
    public float bGravity;
    public float frequency = 60;

    private Vector3 force;
    private Vector3 acc;
    private Vector3 vel;

    public SmoothingSpring()
    {
        dynamicPos = Vector3.zero;
        force = Vector3.zero;
        acc = Vector3.zero;
        vel = Vector3.zero;
    }
    /// <summary>
    /// Position and target start equal, so the first step applies no force.
    /// </summary>
    public SmoothingSpring(Vector3 start)
    {
        dynamicPos = Vector3.zero;
        force = Vector3.zero;
        acc = Vector3.zero;
        vel = Vector3.zero;
        dynamicPos = start;
        targetPos = start;
    }



    public Vector3 getPosition()
    {
        return dynamicPos;
    }
    public Vector3 getVelocity()
    {
        return vel;
    }

    /// <summary>
    /// Past the limit, the part of acc along the lag axis is removed. The position is then clamped
    /// to at most length from the target.
    /// </summary>
    void capLag(float length)
    {
        Vector3 axis = (dynamicPos - targetPos);
        float diff = axis.magnitude;

        if (length < diff)
        {

            acc = Vector3.ProjectOnPlane(acc, axis);
        }
        dynamicPos = targetPos + Vector3.ClampMagnitude(axis, length);
    }
    void capLag2(float length)
    {
        Vector3 axis = (dynamicPos - targetPos);
        float diff = axis.magnitude;

        Vector3 forcePart = Vector3.ProjectOnPlane(acc, axis);
        acc = (acc + forcePart).normalized*acc.magnitude;
        Debug.DrawRay(dynamicPos, acc, Color.red);
    }

    public Vector3 MoveTowards(Vector3 newTarget,float CappedDistance)
    {
        targetPos = newTarget;
        // Clamping both before and after the step keeps the result within CappedDistance of the
        // new target.
        capLag(CappedDistance);
        Update();
        capLag(CappedDistance);
        return dynamicPos;
    }
    public Vector3 MoveTowards(Vector3 newTarget)
    {
        targetPos = newTarget;
        Update();
        return dynamicPos;
    }
    public Vector3 MoveTowards(float customDeltaTime, Vector3 newTarget)
    {
        targetPos = newTarget;
        Update(customDeltaTime);
        return dynamicPos;
    }
    /// <summary>
    /// Velocity carries over unless resetVelocity is set, so the point can keep moving after the
    /// jump.
    /// </summary>
    public void Teleport(Vector3 newTarget,bool resetVelocity = false)
    {
        targetPos = newTarget;
        dynamicPos = newTarget;
        if (resetVelocity)
        {
            vel = Vector3.zero;
        }
    }

    public void Update(float deltaTime = -1)
    {
        // Zero or a negative value means use Time.deltaTime, which is why the default is -1.
        float dt = deltaTime > 0 ? deltaTime : Time.deltaTime;
        force = (targetPos - dynamicPos) * bStiffness;
        force.y -= bGravity / 10;

        acc = force / bMass;
        vel += acc * (1.0f - bDamping) * dt * frequency;


        // Trace with the defaults at 60 fps and a target 1 unit away: force is 0.1 and acc is
        // 0.111. vel gains 0.111×0.25×1 = 0.028, so the point moves 0.128. The force is added to
        // the position directly as well as through vel, and a damping of 1 stops vel from
        // changing.
        dynamicPos += vel + force;
    }
}
