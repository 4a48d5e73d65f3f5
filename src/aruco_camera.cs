/*
 * Places this object from a rotation vector and a translation vector through rodrigues.transform,
 * and shows how long ago it was last stamped by blending from green to red over one second.
 * Rodrigues stores the vectors and scale and applies them at once; Update reapplies them every
 * frame, so the last stored pose holds. age is Time.time minus timestamp, and forcenew keeps it at
 * zero by restamping on every read.
 */
using UnityEngine;

[RequireComponent(typeof(MeshRenderer))]
public partial class aruco_camera : MonoBehaviour
{
    public float percent;
    public float timestamp;
    public bool flipped;
    float _scale;
    Vector3 _Rvec, _Tvec;
    public bool forcenew;

    public void Rodrigues(Vector3 Rvec, Vector3 Tvec, float scale)
    {
        _Tvec = Tvec;
        _Rvec = Rvec;
        _scale = scale;
        updateTransform();
    }

    public float age
    {
        get
        {
            // While forcenew is set, each read of age restamps first, so it always returns zero.
            if (forcenew)
            {
                timestamp = Time.time;
            }
            return Time.time - timestamp;

        }
    }

    public void stamp()
    {
        timestamp = Time.time;
    }

    public void DrawCone()
    {
        Color c = Color.Lerp(Color.green, Color.red, Mathf.Clamp01(age));
        Debug.DrawRay(transform.position, transform.forward * .5f, Color.white);
        Debug.DrawRay(transform.position, transform.up * .25f, c);
    }

    public Vector3 getAnkle(Vector3 shinlength, float roll)
    {
        // Rotates by roll degrees about this object's right axis on top of its current rotation,
        // then offsets shinlength in that rotated frame from this object's position.
        var quat = Quaternion.AngleAxis(roll, transform.right) * transform.rotation;
        return transform.position + quat * shinlength;
    }

    public void updateTransform()
    {
        // A zero vector in either field counts as no pose yet, so the transform is left as it is
        // until both are set.
        if (_Rvec != Vector3.zero && _Tvec != Vector3.zero)
        {
            Vector3 pos;
            Quaternion rot;
            rodrigues.transform(out pos, out rot, _Rvec, _Tvec, _scale);
            transform.position = pos;
            transform.rotation = rot;
        }
    }

    void Update()
    {
        // Past 1.1 seconds the color is not touched, since Clamp01 has already reached full red at
        // age 1.
        if (age < 1.1f && GetComponent<Renderer>())
        {
            GetComponent<Renderer>().material.color = Color.Lerp(Color.green, Color.red, Mathf.Clamp01(age));
        }
        updateTransform();
    }
    private void OnDrawGizmos()
    {
        // Alpha is 1 - age: fully opaque just after a stamp, invisible from one second on.
        Gizmos.color = new Color(1, 1, 1, Mathf.Clamp01(1 - age));
        Gizmos.DrawRay(transform.position, transform.forward * .4f);
        Gizmos.DrawRay(transform.position, transform.up * .2f);
    }
}
