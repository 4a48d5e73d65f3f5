/*
 * Each frame drops the target's offset along the plane's local up axis and moves this object to
 * the result. It also draws a debug line from the plane's origin to that point.
 */
using UnityEngine;

public class TargetOnPlane : MonoBehaviour
{
    public Transform plane;
    public Transform target;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        Vector3 local = plane.InverseTransformPoint(target.position);
        local.y = 0;
        transform.position = plane.position + plane.rotation * local;
        Debug.DrawLine(plane.position, transform.position, Color.yellow);

        Debug.DrawLine(plane.position, transform.position, Color.red);

    }
}
