/*
 * Each frame eases two bones toward orientations built from the root's negative right axis and the
 * target's forward axis. It then shifts this object by the gap between the toolhead and the
 * target.
 */
using UnityEngine;


public class DriveATarget : MonoBehaviour
{
    public Transform target;
    public Transform root;
    public Transform bone1;
    public Transform bone2;
    public Transform toolhead;
    public float length1;
    public float length2;
    public float ease = 0.2f;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        Vector3 camdir = target.forward;
        Vector3 down = -root.right;
        // Lerp with ease 0.2 closes a fifth of the remaining angle each frame, so the bones turn
        // toward their pose gradually rather than snapping.
        bone1.rotation = Quaternion.Lerp(bone1.rotation, Quaternion.LookRotation(down, target.forward) * Quaternion.Euler(-90f, 90f, 180f), ease);
        bone2.rotation = Quaternion.Lerp(bone2.rotation, Quaternion.LookRotation(bone1.up, target.forward) * Quaternion.Euler(-90f, 0, 180f) * Quaternion.Euler(0, -90f, 0f), ease);

        Vector3 error = toolhead.position - target.position;
        // Subtracting the toolhead-to-target offset moves this object by that gap. ClampMagnitude
        // keeps the result within 3 units of the origin, so (4,0,0) becomes (3,0,0).
        transform.position = Vector3.ClampMagnitude(transform.position - error, 3f);
    }
}
