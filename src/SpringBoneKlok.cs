/*
 * Swings a bone toward a spring-lagged point at Length along Axis, keeping its rotation within
 * AngleLimit degrees of the rest rotation. Awake stores the rest local rotation and seeds the
 * spring at the tip. Each LateUpdate restores the rest rotation so the tip is measured from the
 * rest pose, then steps the spring and aims the bone at the result.
 */
using UnityEngine;

public class SpringBoneKlok : MonoBehaviour
{
    public SmoothingSpring spring;
    public float Length = 1;

    Quaternion storedRotation;
    public float AngleLimit = 90;
    void Awake()
    {
        if (spring == null)
            spring = new SmoothingSpring();
        storedRotation = transform.localRotation;
        spring.Teleport(transform.TransformPoint(Axis * Length));
    }

    // Update is called once per frame
    void LateUpdate()
    {
        // Without this reset the tip would be computed from last frame's swung rotation.
        transform.localRotation = storedRotation;
        Vector3 parentUp = transform.up;
        Vector3 TargetPos = transform.TransformPoint(Axis * Length);
        Vector3 pos = spring.MoveTowards(TargetPos, Length);
        Vector3 dir = transform.parent.InverseTransformVector(pos-transform.position);
        Vector3 up = transform.parent.InverseTransformVector(parentUp);
        // LookRotation points local +Z along dir, using the rest up as the hint, which matches the
        // rest aim when Axis is forward. RotateTowards limits the swing: a 120° turn with
        // AngleLimit 90 stops at 90°.
        transform.localRotation = Quaternion.RotateTowards(storedRotation, Quaternion.LookRotation(dir, up), AngleLimit);
        Debug.DrawLine(TargetPos, transform.position, Color.yellow * 0.5f);
        Debug.DrawLine(TargetPos, pos, Color.yellow);
    }
    public Vector3 Axis= Vector3.forward;

    private void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.cyan;
        if (Application.isPlaying)
            Gizmos.DrawRay(transform.position, transform.parent.rotation * storedRotation * Vector3.forward * Length);
        else
        {
            Gizmos.DrawRay(transform.position, transform.forward*Length);
            Gizmos.matrix = Matrix4x4.TRS(transform.position,transform.rotation,Vector3.one*Length);
            for (int i = 0; i < 10; i++)
            {
                // Ten segments span -AngleLimit to +AngleLimit about local up. With 90, each
                // covers 18°, and the first runs from -90 to -72.
                Vector3 from = Quaternion.AngleAxis(Mathf.Lerp(-AngleLimit, AngleLimit, 0.1f * i), Vector3.up) * Vector3.forward;
                Vector3 to = Quaternion.AngleAxis(Mathf.Lerp(-AngleLimit, AngleLimit, 0.1f * (i + 1)), Vector3.up) * Vector3.forward;

                Gizmos.DrawLine(from, to);

                if (i==0)
                    Gizmos.DrawLine(Vector3.zero, from);
                else if (i == 9)
                    Gizmos.DrawLine(Vector3.zero, to);
            }
        }
    }
}
