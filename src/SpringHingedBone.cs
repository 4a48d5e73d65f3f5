/*
 * Swings a bone about a single hinge, its local forward axis, toward a spring-lagged point at
 * Length along its local up. The rotation stays within AngleLimit degrees of the rest rotation.
 * Awake stores the rest rotation and seeds the spring at the tip; LateUpdate restores rest, steps
 * the spring and re-aims the bone.
 */
using UnityEngine;

public class SpringHingedBone : MonoBehaviour
{
    public SmoothingSpring spring;

    public float Length = 1;
    public float AngleLimit = 90;

    Quaternion storedRotation;
    void Awake()
    {
        if (spring == null)
            spring = new SmoothingSpring();
        storedRotation = transform.localRotation;
        spring.Teleport(transform.TransformPoint(Vector3.up * Length));
    }



    // Update is called once per frame
    void LateUpdate()
    {
        // Restoring rest first makes the tip and the hinge axis come from the rest pose, not last
        // frame's swing.
        transform.localRotation = storedRotation;
        // Holds the rest forward direction, which serves as the hinge axis.
        Vector3 parentUp = transform.forward;
        Vector3 TargetPos = transform.position + transform.up * Length;
        Vector3 pos = spring.MoveTowards(TargetPos, Length);
        Vector3 dir = pos - transform.position;
        float setLoz = dir.magnitude;

        Vector3.OrthoNormalize(ref parentUp, ref dir);
        dir = Vector3.ClampMagnitude(dir, Length);

        Vector3 up = transform.parent.InverseTransformVector(parentUp);
        Vector3 forw = transform.parent.InverseTransformVector(pos - transform.position);
        // LookRotation(up, forw) keeps local +Z on the hinge axis and turns local +Y toward the
        // spring point projected onto the plane across that axis. The bone can therefore rotate
        // only about the hinge, and RotateTowards caps the swing at AngleLimit.
        transform.localRotation = Quaternion.RotateTowards(storedRotation, Quaternion.LookRotation(up, forw), AngleLimit);
        Debug.DrawLine(TargetPos, transform.position, Color.yellow * 0.5f);
        Debug.DrawLine(TargetPos, pos, Color.yellow);
    }

    private void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.blue;
        if (Application.isPlaying)
            Gizmos.DrawRay(transform.position, transform.parent.rotation * storedRotation * Vector3.up * Length);
        else
        {
            Gizmos.DrawRay(transform.position, transform.up * Length);
            Gizmos.matrix = Matrix4x4.TRS(transform.position,transform.rotation,Vector3.one*Length);
            for (int i = 0; i < 10; i++)
            {
                // An arc of ten segments about local forward, sweeping local up from -AngleLimit
                // to +AngleLimit.
                Vector3 from = Quaternion.AngleAxis(Mathf.Lerp(-AngleLimit, AngleLimit, 0.1f * i), Vector3.forward) * Vector3.up;
                Vector3 to = Quaternion.AngleAxis(Mathf.Lerp(-AngleLimit, AngleLimit, 0.1f * (i + 1)), Vector3.forward) * Vector3.up;

                Gizmos.DrawLine(from, to);

                if (i==0)
                    Gizmos.DrawLine(Vector3.zero, from);
                else if (i == 9)
                    Gizmos.DrawLine(Vector3.zero, to);
            }
        }
    }
}
