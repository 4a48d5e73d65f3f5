using UnityEngine;

public class lookAt : MonoBehaviour
{
    public Transform root;
    public Transform target;
    public float output;
    public float aa;
    public float bb;
    public float cc;

    public float offset = 0.1089998f;
    // Use this for initialization
    void Start()
    {

    }

    /// <summary>
    /// use law of cosines to find angle a
    /// a^2 = b^2+c^2 - 2bccos(A)
    /// (A^2 - b^2 -c^2)(-2bc) = cos(angle)
    /// </summary>
    /// <param name="A"></param>
    /// <param name="B"></param>
    /// <param name="C"></param>
    /// <returns></returns>
    static float angleof(float A, float B, float C)
    {
        // Gives NaN when B or C is zero, or when the sides cannot form a triangle.
        return (Mathf.Rad2Deg * Mathf.Acos(((B * B) + (C * C) - (A * A)) / (2 * B * C)));// derived form of law of cosines, used to find an unknown angleq
    }
    // Update is called once per frame
    void Update()
    {
        Vector3 bo, bt;
        Vector3 fwd;
        bo = transform.position;
        bt = target.position;

        /// we have 2 vectors, 1 from A to C, which is the forward vector
        /// we have the angle from up in B
        /// this means we can deduce the angle of BC
        Vector3 offset_v3 = Vector3.zero;
        Vector3 head_to_target = (bt - bo);
        offset_v3 = Vector3.Cross(root.up, head_to_target.normalized).normalized * offset;
        Debug.DrawLine(bo, bo - offset_v3, Color.cyan);
        Debug.DrawLine(bt, bo - offset_v3, Color.yellow);

        float ab_dist = Vector3.Magnitude(bo - bt);
        float cb = Mathf.Abs(offset);
        // The right-angle hypotenuse of the target distance and the side offset.
        float ac = Mathf.Sqrt(ab_dist * ab_dist + cb * cb);
        float a = angleof(ab_dist, cb, ac);
        aa = ab_dist;
        bb = cb;
        this.cc = ab_dist * cb / 2;
        this.cc = cb * Mathf.Sin(Mathf.Deg2Rad * 90);
        this.cc = ac;
        this.output = a;

        fwd = bt - bo;
        // Yaws away from the direct line by 90 minus the solved angle, so the offset point lines
        // up with the target.
        transform.rotation = Quaternion.LookRotation(fwd, root.up) * Quaternion.Euler(0, 90f - a, 0);
    }
}
