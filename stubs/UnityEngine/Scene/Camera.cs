// Stand-in for the Unity engine: Camera, with Unity's view and projection on the Screen (or its target texture); it renders nothing.
using System;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Camera computes Unity's OpenGL-style projection and the world, viewport and screen mappings
    /// from its transform and pixel rectangle; its other settings are only stored and produce no
    /// image.
    /// </summary>
    [Flags] public enum DepthTextureMode { None = 0, Depth = 1 }

    public class Camera : Behaviour
    {
        Matrix4x4? customProjection;

        public static Camera main
        {
            get { return FindObjectsOfType<Camera>().FirstOrDefault(c => c.enabled && c.CompareTag("MainCamera")); }
        }

        public float fieldOfView { get; set; } = 60f;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;
        public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);
        public Color backgroundColor { get; set; } = new Color(49f / 255f, 77f / 255f, 121f / 255f, 5f / 255f);
        /// <summary>
        /// Stored only; no depth texture is produced, as Unity would produce for Depth.
        /// </summary>
        public DepthTextureMode depthTextureMode { get; set; }
        public RenderTexture targetTexture { get; set; }

        // The pixel rectangle the camera draws into: its viewport rect on the screen or on its target texture.
        Rect pixelRect
        {
            get
            {
                float w = targetTexture ? targetTexture.width : Screen.width, h = targetTexture ? targetTexture.height : Screen.height;
                return new Rect(rect.x * w, rect.y * h, rect.width * w, rect.height * h);
            }
        }
        /// <summary>
        /// Read-only here and always the pixel rectangle's ratio, e.g. 1920/1080 ≈ 1.778 for a
        /// full-screen rect, or 1 when the height is 0; Unity also lets aspect be set.
        /// </summary>
        public float aspect { get { var p = pixelRect; return p.height > 0f ? p.width / p.height : 1f; } }

        public Matrix4x4 projectionMatrix
        {
            get
            {
                if (customProjection.HasValue) return customProjection.Value;
                float n = nearClipPlane, f = farClipPlane;
                var m = new Matrix4x4();
                if (orthographic)
                {
                    m.m00 = 1f / (orthographicSize * aspect); m.m11 = 1f / orthographicSize;
                    m.m22 = -2f / (f - n); m.m23 = -(f + n) / (f - n); m.m33 = 1f;
                }
                else
                {
                    float t = 1f / Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
                    m.m00 = t / aspect; m.m11 = t;
                    m.m22 = -(f + n) / (f - n); m.m23 = -2f * f * n / (f - n); m.m32 = -1f;
                }
                return m;
            }
            set { customProjection = value; }
        }
        public void ResetProjectionMatrix() { customProjection = null; }

        // Camera space looks down -z, as in Unity (OpenGL convention); the transform's scale is ignored.
        Matrix4x4 cameraToWorld
        {
            get { var flip = Matrix4x4.identity; flip.m22 = -1f; return Matrix4x4.TRS(transform.position, transform.rotation, Vector3.one) * flip; }
        }

        // x, y in 0..1 of the viewport; z is the distance along the camera's forward axis.
        Vector3 ToViewport(Vector3 world)
        {
            var c = cameraToWorld.inverse.MultiplyPoint3x4(world);
            var clip = projectionMatrix * new Vector4(c.x, c.y, c.z, 1f);
            float w = clip.w == 0f ? 1e-7f : clip.w;
            return new Vector3((clip.x / w + 1f) * 0.5f, (clip.y / w + 1f) * 0.5f, -c.z);
        }
        // The camera-space points on the near and far planes under a viewport point.
        void Unproject(float vx, float vy, out Vector3 near, out Vector3 far)
        {
            var inv = projectionMatrix.inverse;
            Vector4 a = inv * new Vector4(vx * 2f - 1f, vy * 2f - 1f, -1f, 1f), b = inv * new Vector4(vx * 2f - 1f, vy * 2f - 1f, 1f, 1f);
            near = new Vector3(a.x / a.w, a.y / a.w, a.z / a.w);
            far = new Vector3(b.x / b.w, b.y / b.w, b.z / b.w);
        }
        Vector3 FromViewport(Vector3 v)
        {
            Unproject(v.x, v.y, out var near, out var far);
            float t = Math.Abs(far.z - near.z) < 1e-9f ? 0f : (-v.z - near.z) / (far.z - near.z);
            return cameraToWorld.MultiplyPoint3x4(near + (far - near) * t);
        }
        Vector3 ScreenToViewport(Vector3 p) { var r = pixelRect; return new Vector3((p.x - r.x) / r.width, (p.y - r.y) / r.height, p.z); }

        public Vector3 WorldToViewportPoint(Vector3 position) { return ToViewport(position); }
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            var v = ToViewport(position);
            var r = pixelRect;
            return new Vector3(r.x + v.x * r.width, r.y + v.y * r.height, v.z);
        }
        public Vector3 ScreenToWorldPoint(Vector3 position) { return FromViewport(ScreenToViewport(position)); }
        public Ray ScreenPointToRay(Vector3 position)
        {
            var v = ScreenToViewport(position);
            Unproject(v.x, v.y, out var near, out var far);
            var m = cameraToWorld;
            Vector3 from = m.MultiplyPoint3x4(near), to = m.MultiplyPoint3x4(far);
            return new Ray(from, to - from);
        }
    }
}
