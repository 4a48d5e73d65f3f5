/*
 * Moves this object to the end of a 10-segment arc of total length `length` that bends from the
 * parent's forward toward this object's own forward, and draws the arc as debug lines whenever
 * gizmos are drawn.
 */
using UnityEngine;

public class BenderChild : MonoBehaviour
{
    public float length;
    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    void placeit()
    {
        if (transform.parent == null) return;
        Vector3 parentvec = transform.parent.forward;
        Vector3 childvec = transform.forward;
        Vector3 planar = transform.parent.InverseTransformDirection(Vector3.Cross(parentvec, childvec));
        float angle = Vector3.Angle(parentvec, childvec);

        Vector3 pos = Vector3.zero;
        int numsegments = 10;

        Vector3 prevpos = Vector3.zero;
        for (int i = 0; i < numsegments; i++)
        {
            prevpos = pos;
            // Segment i is turned by angle*(i+1)/11, so with an angle of 110 the segments turn 10,
            // 20 … 100 degrees and the last one stops short of the full angle.
            pos += Quaternion.AngleAxis((angle)*(1f / (numsegments+1) * (i+1)),planar) * Vector3.forward*(1f/(float)numsegments*length);

            Debug.DrawLine(this.transform.parent.TransformPoint(prevpos), this.transform.parent.TransformPoint(pos));
        }

        transform.position = transform.parent.TransformPoint(pos);
    }

    private void OnDrawGizmos()
    {
        placeit();
    }
}
