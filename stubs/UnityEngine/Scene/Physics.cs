// Stand-in for the Unity engine: colliders, rigidbodies and joints hold their shapes and settings; nothing simulates, and a scene raycast hits nothing.
namespace UnityEngine
{
    public class Collider : Component { }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;
    }

    public class SphereCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;

        // The sphere in world space: its radius scales with the largest axis of the transform's scale.
        Vector3 WorldCenter { get { return transform.TransformPoint(center); } }
        float WorldRadius { get { var s = transform.lossyScale; return radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z))); } }

        public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = default;
            Vector3 c = WorldCenter, d = ray.direction.normalized, o = ray.origin - c;
            float r = WorldRadius, b = Vector3.Dot(o, d), disc = b * b - (Vector3.Dot(o, o) - r * r);
            if (disc < 0f) return false;
            float root = Mathf.Sqrt(disc), t = -b - root;
            if (t < 0f) t = -b + root;
            if (t < 0f || t > maxDistance) return false;
            // Only point and collider are filled in here, whereas Unity's hit also reports values
            // such as distance and normal.
            hitInfo = new RaycastHit { point = ray.origin + d * t, collider = this };
            return true;
        }

        public Vector3 ClosestPoint(Vector3 position)
        {
            Vector3 c = WorldCenter, off = position - c;
            float r = WorldRadius;
            return off.magnitude <= r ? position : c + off.normalized * r;
        }
    }

    public class CapsuleCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2f;
        public int direction { get; set; } = 1;
    }

    public class MeshCollider : Collider
    {
        public Mesh sharedMesh { get; set; }
    }

    public struct RaycastHit
    {
        public Vector3 point { get; set; }
        public Collider collider { get; set; }
        public Transform transform { get { return collider ? collider.transform : null; } }
    }

    public class Rigidbody : Component
    {
        public bool isKinematic { get; set; }
        public bool useGravity { get; set; } = true;
        public float drag { get; set; }
        public float angularDrag { get; set; } = 0.05f;
        public Vector3 velocity { get; set; }
        /// <summary>
        /// Setting position or rotation moves the transform at once in this stub, while Unity
        /// applies a Rigidbody position or rotation to the transform only after the next physics
        /// step.
        /// </summary>
        public Vector3 position { get { return transform.position; } set { transform.position = value; } }
        public Quaternion rotation { get { return transform.rotation; } set { transform.rotation = value; } }
    }

    public struct SoftJointLimit
    {
        public float limit { get; set; }
        public float bounciness { get; set; }
    }

    public class Joint : Component
    {
        public Rigidbody connectedBody { get; set; }
        public Vector3 axis { get; set; } = Vector3.right;
        public bool autoConfigureConnectedAnchor { get; set; } = true;
    }

    public class CharacterJoint : Joint
    {
        public Vector3 swingAxis { get; set; } = Vector3.up;
        public SoftJointLimit lowTwistLimit { get; set; }
        public SoftJointLimit highTwistLimit { get; set; }
    }

    public static class Physics
    {
        public static bool Raycast(Ray ray, out RaycastHit hitInfo) { hitInfo = default; return false; }
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask) { hitInfo = default; return false; }
    }
}

namespace UnityEngine
{
    [System.Serializable]
    public struct LayerMask
    {
        public int value;
        public static implicit operator int(LayerMask mask) { return mask.value; }
        public static implicit operator LayerMask(int value) { return new LayerMask { value = value }; }
    }
}
