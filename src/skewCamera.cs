/*
 * Gives the camera target's orientation and an off-centre projection, so the view through target's
 * plane stays framed around target however the camera moves. UpdateCamera runs before each render
 * of this camera, also in edit mode, and the static doIt switches it off for every instance. The
 * gizmo draws the framed rectangle, with its diagonals, at target.
 */
using UnityEngine;

[ExecuteInEditMode]
[RequireComponent(typeof(Camera))]
public class skewCamera : MonoBehaviour
{
    private Camera _camera;
    public Transform target;         // the target transform we're fitting to the camera.
    public bool clipFarPlaneToTarget;
    public bool clipNearPlaneToTarget;
    public bool lockHeight;

    public float screenHeight = 30f;

    private float horzShift = 0;
    private float vertShift = 0;

    /// <summary>
    /// Caches the Camera on first use; RequireComponent ensures one is present.
    /// </summary>
    private Camera mycamera{
        get
        {
            if (_camera == null)
            {
                _camera = GetComponent<Camera>();
            }
            return _camera;
        }
    }

    void OnDrawGizmos()
    {
        if (target == null) return;

        var localpos = transform.position;
        var trpos = target.position;

        Gizmos.DrawLine(localpos, trpos);
        float height, width, distLocalAxis;

        // Camera position in target's local space, with target's scale applied; z is the distance
        // along target's forward, and x and y are the sideways offset.
        Vector3 distanceInLocalSpace = target.InverseTransformPoint(localpos);
        distLocalAxis = distanceInLocalSpace.z;
        float fov = mycamera.fieldOfView;

        height = Mathf.Tan((Mathf.Deg2Rad) * (fov / 2) ) * distLocalAxis;
        width = height * ((1f * Screen.width / Screen.height));

        width = height * mycamera.aspect;

        var ABCD = height * Vector3.up;
        var ABCDa = height * Vector3.down;
        var ACCD = width * Vector3.left;
        var ACCDa = width * Vector3.right;

        Gizmos.DrawLine(trpos + target.rotation * (ABCD + (ACCD)), trpos + target.rotation * (ABCD + (ACCDa)));
        Gizmos.DrawLine(trpos + target.rotation * (ABCDa + (ACCD)), trpos + target.rotation * (ABCDa + (ACCDa)));

        Gizmos.DrawLine(trpos + target.rotation * (ABCD + (ACCD)), trpos + target.rotation * (ABCDa + (ACCD)));
        Gizmos.DrawLine(trpos + target.rotation * (ABCD + (ACCDa)), trpos + target.rotation * (ABCDa + (ACCDa)));

        Gizmos.DrawLine(trpos + target.rotation * (ABCD + (ACCD)), trpos + target.rotation * (ABCDa + (ACCDa)));
        Gizmos.DrawLine(trpos + target.rotation * (ABCD + (ACCDa)), trpos + target.rotation * (ABCDa + (ACCD)));

    }



    public static bool doIt = true;

    void OnPreCull()
    {
    }

    void OnPreRender()
    {
        UpdateCamera();
    }

    void OnPostRender()
    {
    }


    void UpdateCamera()
    {
        if (!doIt)
        {
            return;
        }


        if (target == null)
        {
            return;

        }

        var localpos = transform.position;
        var trpos = target.position;

        float height, width, distLocalAxis;

        Vector3 distanceInLocalSpace = target.InverseTransformPoint(localpos);
        distLocalAxis = distanceInLocalSpace.z;

        if (lockHeight)
        {
            // Sets the fov so the half-height at the target plane equals screenHeight: 30 at a
            // distance of 10 gives 2·atan(3), about 143 degrees.
            mycamera.fieldOfView = Mathf.Abs(Mathf.Atan(screenHeight / distLocalAxis) * Mathf.Rad2Deg * 2f);

        }

        float fov = mycamera.fieldOfView;

        transform.rotation = target.rotation;

        // Half-height and half-width of the view at the target plane; the shifts below are the
        // local offsets measured in those units.
        height = Mathf.Tan((Mathf.Deg2Rad) * (fov / 2)) * distLocalAxis;
        width = height * ((1f*Screen.width/Screen.height));


        horzShift = distanceInLocalSpace.x / width;
        vertShift = distanceInLocalSpace.y / height;

        if (clipNearPlaneToTarget)
        {
            // The near plane moves to the target plane and the far plane is kept at least 1 beyond
            // it; the far branch mirrors this.
            mycamera.nearClipPlane = Mathf.Abs(distLocalAxis);
            mycamera.farClipPlane = Mathf.Max(mycamera.farClipPlane, mycamera.nearClipPlane + 1);
        }
        else if (clipFarPlaneToTarget)
        {
            mycamera.farClipPlane = Mathf.Abs(distLocalAxis);
            mycamera.nearClipPlane = Mathf.Min(mycamera.farClipPlane - 1f, mycamera.nearClipPlane);
        }

        // Starting from a fresh perspective matrix keeps the shifts from piling up over frames;
        // m[0,2] and m[1,2] are the x and y off-centre terms.
        mycamera.ResetProjectionMatrix();
        Matrix4x4 m = mycamera.projectionMatrix;
        m[0, 2] = horzShift;
        m[1, 2] = vertShift;
        mycamera.projectionMatrix = m;

        if (!lockHeight)
        {
            // Tracking the current half-height lets lockHeight, once turned on, keep the present
            // framing, since the formula above then gives back the same fov.
            screenHeight = Mathf.Abs(height);
        }

    }

}
