/*
 * Lets the user spin a sphere that a camera renders to a texture shown in a UI rect. Each frame
 * the mouse's place in the rect is scaled to the camera's target texture and ray-cast against the
 * sphere collider, giving a hit in the sphere's local space. A press stores that point, and
 * dragging rotates the sphere so the point follows the mouse, either freely or as a turntable spin
 * plus tilt. After release the last drag axis and a clamped speed keep it spinning with decay.
 * GoTo, or the K key, eases a longitude/latitude so it faces the camera. Start must run first,
 * because handle is set there.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public partial class GlobePick : MonoBehaviour
{
    public RectTransform _rectTransform;
    public SphereCollider _Sphere; // the collider thats sphere shaped for the hit-test.
    /// <summary>
    /// currentLocalPick is the grabbed point in handle's local space, gotoPosition is the local
    /// target for GoTo, and rotaionAxis is the last drag axis reused by the inertia spin.
    /// </summary>
    Vector3 currentLocalPick, gotoPosition, rotaionAxis;
    public Camera _camera; // the camera facing the sphere.
    public Text _text;
    [Range(0f, 1f)]
    public float _Zoom;

    public bool TurnTableMode;
    public bool releaseOnExit;
    /// <summary>
    /// The sphere's own transform; all drags, spins and coordinate conversions go through it.
    /// </summary>
    Transform handle;
    public Vector2 lastClick;

    bool grab = false;
    public float Damping = 1;

    bool _goto = false;
    Quaternion rotationLeftover;

    float speed = 0;

    public GlobePick()
    {
        // Gives pickRay a nonzero direction before the first click.
        currentLocalPick = Vector3.forward;
    }

    // Start is called before the first frame update
    void Start()
    {
        handle = _Sphere.gameObject.transform;
    }

    public void GoTo(Vector2 coords)
    {
        gotoPosition = LocalPositionFromCoords(coords);
        _goto = true;
    }

    public Vector3 LocalPositionFromCoords(Vector2 longtitude_latitude)
    {
        // A positive latitude turns forward upward, and a positive longitude turns it toward -x.
        // So (0,0) maps to forward*radius, (90,0) to left*radius and (0,90) to up*radius.
        Vector3 latitude = Quaternion.AngleAxis(longtitude_latitude.y, Vector3.left) * Vector3.forward * _Sphere.radius;
        Vector3 longtitude = Quaternion.AngleAxis(longtitude_latitude.x, Vector3.down) * latitude;
        return longtitude;
    }

    public Vector3 WorldPositionFromCoords(Vector2 longtitude_latitude)
    {
        Vector3 landmarklocalpos = LocalPositionFromCoords(longtitude_latitude);
        return handle.TransformPoint(landmarklocalpos);
    }

    static Vector2 CoordsOfSphere(Vector3 localposition)
    {
        localposition.Normalize();
        // Gives 90 straight up, 0 on the equator and -90 straight down; normalizing first makes
        // the radius irrelevant.
        float latitude = 90 - Mathf.Acos(Vector3.Dot(Vector3.up, localposition)) * Mathf.Rad2Deg;
        // Flattens onto the equatorial plane for longitude; at a pole this leaves a zero vector,
        // so longitude comes out 90.
        localposition.y = 0;
        localposition.Normalize();
        float longtitude = Mathf.Acos(Vector3.Dot(Vector3.forward, localposition)) * Mathf.Rad2Deg;
        // The -x side counts as positive, matching LocalPositionFromCoords, so longitude spans
        // -180 to 180.
        float isWestofPrimeMeridian = Mathf.Sign(Vector3.Dot(Vector3.left, localposition));
        return new Vector2(longtitude * isWestofPrimeMeridian, latitude);
    }

    static Vector3 worldSurfacePositionOf(SphereCollider sphere, Ray ray)
    {
        RaycastHit hity;
        if (sphere.Raycast(ray, out hity, float.MaxValue))
        {
            return hity.point;
        }
        // On a miss, steps along the ray as far as the sphere's center is from the origin, then
        // snaps to the nearest point on the collider.
        Vector3 check = ray.origin + ray.direction.normalized * Vector3.Distance(ray.origin, sphere.transform.position);
        return sphere.ClosestPoint(check);
    }

    static Vector3 localPositionOf(Transform transform, Vector3 worldposition)
    {
        return transform.InverseTransformPoint(worldposition);
    }

    Ray Trace(Vector2 screenspace)
    {
        return _camera.ScreenPointToRay(screenspace);
    }

    Vector2 positionInRect(RectTransform rectTransform)
    {
        return Vector2.zero;
    }

    bool SphereHit(out Vector3 surfacepoint)
    {
        Vector2 position;
        // A null camera treats the rect as lying in a screen-space overlay canvas.
        if (RectTransformUtility.ScreenPointToLocalPointInRectangle(_rectTransform, Input.mousePosition, null, out position))
        {
            Vector2 sizeDelta = _rectTransform.sizeDelta;
            // where the press happened
            Vector3 sizeNormalized = new Vector2(position.x / sizeDelta.x, position.y / sizeDelta.y);

            // dont need to check if were inside the rect if were grabbed & not releasing on exit.
            if ((grab && !releaseOnExit) || !(sizeNormalized.x < 0 || sizeNormalized.y < 0 || sizeNormalized.x > 1 || sizeNormalized.y > 1))
            {
                // Scales to target-texture pixels, since this camera renders to that texture; for
                // example, 0.5,0.5 on 512x512 gives 256,256, the center ray.
                Vector2 surfaceTexPoint = new Vector2((sizeNormalized.x) * _camera.targetTexture.width, (sizeNormalized.y) * _camera.targetTexture.height);

                Ray ray = _camera.ScreenPointToRay(surfaceTexPoint);

                Debug.DrawRay(ray.origin, ray.direction, Color.yellow);

                RaycastHit hity;
                if (_Sphere.Raycast(ray, out hity, float.MaxValue))
                {
                    surfacepoint = hity.point;
                    return true;
                }
            }
        }
        surfacepoint = Vector3.zero;
        return false;
    }

    Ray pickRay()
    {
        // Starts at the grabbed point and points along its local position vector.
        Vector3 origin = handle.TransformPoint(currentLocalPick);
        Vector3 direction = handle.TransformDirection(currentLocalPick);
        return new Ray(origin, direction);
    }

    void ZoomLevel()
    {
        if (handle.parent == _camera.transform)
        {
            // The sphere's world radius; the near and far limits keep its surface inside the clip
            // range. _Zoom 1 is nearest and 0 is farthest, and this only applies when the sphere
            // is a direct child of the camera.
            float camitemDist = handle.lossyScale.x * _Sphere.radius;
            float itemNear = _camera.transform.lossyScale.z * _camera.nearClipPlane + camitemDist;
            float itemFar = _camera.transform.lossyScale.z * _camera.farClipPlane - camitemDist;
            handle.localPosition = Vector3.forward * Mathf.Lerp(itemFar, itemNear, _Zoom);
        }
    }

    // Update is called once per frame
    void Update()
    {
        Vector3 surfacepoint;
        if (SphereHit(out surfacepoint))
        {
            float scrollWheel = Input.GetAxis("Mouse ScrollWheel");
            if (scrollWheel != 0)
            {
                _Zoom = Mathf.Clamp01(_Zoom + scrollWheel);
                ZoomLevel();
            }
            Vector3 localpoint = localPositionOf(handle, surfacepoint);

            if (Input.GetMouseButtonDown(0))
            {
                grab = true;
                currentLocalPick = localpoint;
                lastClick = CoordsOfSphere(localpoint);
            }
            else if (Input.GetMouseButton(0) && grab)
            {
                // Both points are taken as offsets from the sphere's center in world space, so a
                // rotation between them carries the grabbed point onto the current hit.
                Vector3 oldlocalpos = handle.TransformPoint(currentLocalPick) - handle.position;
                Vector3 newlocalpos = handle.TransformPoint(localpoint) - handle.position;
                if (TurnTableMode)
                {

                    Vector3 flatvectorold = new Vector3(oldlocalpos.x, 0, oldlocalpos.z);
                    Vector3 flatvectornew = new Vector3(newlocalpos.x, 0, newlocalpos.z);
                    // Yaw about world up, from the two offsets flattened to horizontal.
                    Quaternion turnTable = Quaternion.FromToRotation(flatvectorold, flatvectornew);

                    // The tilt axis is horizontal and perpendicular to the old offset; projecting
                    // the new offset onto its plane strips any sideways part from the tilt.
                    Vector3 tworotationAxis = Vector3.Cross(Vector3.up, oldlocalpos);
                    Vector3 projectedvectornew = Vector3.ProjectOnPlane(newlocalpos, tworotationAxis);

                    Quaternion tilt = Quaternion.FromToRotation(oldlocalpos, projectedvectornew);

                    handle.rotation = turnTable * tilt * handle.rotation;
                }
                else
                {
                    Quaternion framestuckturn = Quaternion.FromToRotation(oldlocalpos, newlocalpos);
                    handle.rotation = framestuckturn * handle.rotation;
                }
                rotaionAxis = Vector3.Cross(oldlocalpos, newlocalpos);

                float testspeed = Vector3.Angle(oldlocalpos, newlocalpos) / Time.deltaTime;
                // Degrees per second minus twice the radius, clamped to 0..360*Damping. For
                // example, 3 degrees in 0.02 s is 150; with radius 0.5 that gives 149.
                speed = Mathf.Clamp(testspeed - _Sphere.radius * 2f, 0f, 360f * Damping);
            }
            else if (Input.GetMouseButtonUp(0))
            {
                grab = false;
            }

            Vector2 sphereCoords = CoordsOfSphere(localpoint);

            if (_text)
            {
                _text.text = sphereCoords.ToString();
            }
            else
            {
                Debug.Log("Longtitude, Latitude " + sphereCoords);
            }
        }
        else if (releaseOnExit)
        {
            grab = false;
        }

        // free not mouse button pressed? still releases when hovering off.
        if (grab && !releaseOnExit && !Input.GetMouseButton(0)) grab = false;

        if (!grab && speed > 0.0001f)
        {
            Transform spinthing = _Sphere.transform;
            spinthing.rotation = Quaternion.AngleAxis(speed * Time.deltaTime, rotaionAxis) * spinthing.rotation;
            // Each frame speed loses deltaTime*Damping of itself, about 1.7% at 60 fps with
            // Damping 1, until it falls under 0.0001.
            speed = Mathf.Lerp(speed, 0, Time.deltaTime * Damping);
        }

        if (grab)
        {
            // Once set, goto keeps turning the target toward the camera until the next grab.
            _goto = false;
        }

        // IF GOTO
        if (_goto)
        {
            Vector3 local = handle.TransformPoint(gotoPosition) - handle.position;
            Vector3 forward = -_camera.transform.forward;
            Quaternion Kreising = Quaternion.FromToRotation(local, forward);
            // With t = deltaTime*15, each frame at 60 fps covers about a quarter of the remaining
            // turn.
            handle.rotation = Quaternion.Lerp(handle.rotation, Kreising * handle.rotation, Time.deltaTime * 15);
        }

        if (TurnTableMode)
        {
            // GIMBAL LOCK FIX
            {
                Vector3 currentupv3 = handle.up;
                // Zeroing x and keeping forward fixed through OrthoNormalize removes roll about
                // world z; a Lerp with t 1 sets the rotation outright.
                Vector3 upprojectedZ = new Vector3(0, currentupv3.y, currentupv3.z);
                Vector3 uppline = upprojectedZ.normalized;
                Vector3 fwdpline = handle.forward;
                Vector3.OrthoNormalize(ref uppline, ref fwdpline);
                Quaternion intended = Quaternion.LookRotation(fwdpline, uppline);
                handle.rotation = Quaternion.Lerp(handle.rotation, intended, 1.0f);

                Debug.DrawRay(handle.position, fwdpline * 3 , Color.cyan);
                Debug.DrawRay(handle.position, uppline * 3 , Color.magenta);

                // Drifts the inertia axis toward the sphere's up, keeping its side, so leftover
                // spin settles into a turntable spin.
                rotaionAxis = Vector3.Lerp(rotaionAxis, handle.up * Mathf.Sign(Vector3.Dot(handle.up, rotaionAxis)), Time.deltaTime);
            }
        }

        Ray ray = pickRay();
        Debug.DrawRay(ray.origin, ray.direction, Color.green);
        Debug.DrawRay(handle.position, handle.up * 4, Color.blue);

        // Marks the last clicked coordinate after converting it back to world space.
        Vector3 landmark = WorldPositionFromCoords(lastClick);
        Debug.DrawRay(landmark, Vector3.up, Color.white);

        if (Input.GetKeyDown(KeyCode.K))
        {
            GoTo(lastClick);
        }
    }
}
