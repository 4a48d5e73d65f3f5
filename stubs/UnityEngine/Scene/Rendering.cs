// Stand-in for the Unity engine: renderers, meshes, materials and shaders; they hold what is set on them and draw nothing.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    // Shader properties by id, as materials and property blocks keep them.
    class ShaderProperties
    {
        /// <summary>
        /// Renderers, materials, meshes and compute objects keep their data in memory and draw or
        /// run nothing; shader properties are stored by integer id in dictionaries like this one.
        /// </summary>
        internal readonly Dictionary<int, object> values = new Dictionary<int, object>();
        internal T Get<T>(string name, T otherwise) { return values.TryGetValue(Shader.PropertyToID(name), out var v) && v is T t ? t : otherwise; }
        internal void Set(string name, object value) { values[Shader.PropertyToID(name)] = value; }
    }

    public class Shader : Object
    {
        static readonly Dictionary<string, Shader> shaders = new Dictionary<string, Shader>();
        static readonly Dictionary<string, int> ids = new Dictionary<string, int>();

        // Every shader the code names exists; it draws nothing.
        public static Shader Find(string name)
        {
            lock (shaders)
            {
                // Unity returns null for a shader name it does not know; here any name gets a
                // shader, made on first request and reused after that.
                if (!shaders.TryGetValue(name, out var s) || !s) shaders[name] = s = new Shader { name = name };
                return s;
            }
        }
        public static int PropertyToID(string name)
        {
            // Ids are 1, 2, 3 and so on, in the order names are first asked for, so they match
            // Unity's ids only in staying the same within one run.
            lock (ids) { if (!ids.TryGetValue(name, out var id)) ids[name] = id = ids.Count + 1; return id; }
        }
    }

    public class Material : Object
    {
        internal ShaderProperties properties = new ShaderProperties();
        readonly HashSet<string> keywords = new HashSet<string>();
        readonly Dictionary<string, string> tags = new Dictionary<string, string>();

        public Material(Shader shader) { this.shader = shader; color = Color.white; }
        public Material(Material source)
        {
            name = source.name;
            shader = source.shader;
            renderQueue = source.renderQueue;
            mainTextureScale = source.mainTextureScale;
            foreach (var p in source.properties.values) properties.values[p.Key] = p.Value;
            keywords.UnionWith(source.keywords);
            foreach (var t in source.tags) tags[t.Key] = t.Value;
        }

        public Shader shader { get; set; }
        public int renderQueue { get; set; } = 2000;
        public Color color { get { return properties.Get("_Color", Color.white); } set { properties.Set("_Color", value); } }
        public Texture mainTexture { get { return properties.Get<Texture>("_MainTex", null); } set { properties.Set("_MainTex", value); } }
        public Vector2 mainTextureScale { get; set; } = new Vector2(1f, 1f);

        public void SetColor(string name, Color value) { properties.Set(name, value); }
        public void SetFloat(string name, float value) { properties.Set(name, value); }
        public float GetFloat(string name) { return properties.Get(name, 0f); }
        public void SetInt(string name, int value) { properties.Set(name, (float)value); }
        public void SetTexture(string name, Texture value) { properties.Set(name, value); }
        public void SetOverrideTag(string tag, string value) { tags[tag] = value; }
        public void EnableKeyword(string keyword) { keywords.Add(keyword); }
        public void DisableKeyword(string keyword) { keywords.Remove(keyword); }
    }

    public sealed class MaterialPropertyBlock
    {
        internal readonly ShaderProperties properties = new ShaderProperties();
        public void Clear() { properties.values.Clear(); }
        public void SetColor(string name, Color value) { properties.Set(name, value); }
        public void SetColor(int nameID, Color value) { properties.values[nameID] = value; }
        public void SetFloat(string name, float value) { properties.Set(name, value); }
        public void SetVector(string name, Vector4 value) { properties.Set(name, value); }
        public Vector4 GetVector(string name)
        {
            var v = properties.Get<object>(name, null);
            return v is Color c ? new Vector4(c.r, c.g, c.b, c.a) : v is Vector4 w ? w : default;
        }
    }

    public class Renderer : Component
    {
        Material[] materials = new Material[0];
        [NonSerialized] bool instanced;
        readonly ShaderProperties block = new ShaderProperties();

        public bool enabled { get; set; } = true;

        public Material sharedMaterial
        {
            get { return materials.Length > 0 ? materials[0] : null; }
            set { if (materials.Length == 0) materials = new Material[1]; materials[0] = value; instanced = false; }
        }
        public Material[] sharedMaterials { get { return (Material[])materials.Clone(); } set { materials = (Material[])value.Clone(); instanced = false; } }

        // The first use makes the renderer's own copy of its shared material, as Unity does.
        public Material material
        {
            get
            {
                if (!instanced)
                {
                    var shared = sharedMaterial;
                    var copy = shared ? new Material(shared) : new Material(Shader.Find("Standard")) { name = "Default-Material" };
                    copy.name += " (Instance)";
                    sharedMaterial = copy;
                    instanced = true;
                }
                return sharedMaterial;
            }
            set { sharedMaterial = value; instanced = true; }
        }

        public void GetPropertyBlock(MaterialPropertyBlock properties)
        {
            properties.Clear();
            foreach (var p in block.values) properties.properties.values[p.Key] = p.Value;
        }
        public void SetPropertyBlock(MaterialPropertyBlock properties)
        {
            block.values.Clear();
            if (properties != null) foreach (var p in properties.properties.values) block.values[p.Key] = p.Value;
        }

        internal virtual Mesh DrawnMesh { get { var f = GetComponent<MeshFilter>(); return f ? f.sharedMesh : null; } }

        // The world box around the drawn mesh; a renderer without a mesh has an empty box at its position.
        public Bounds bounds
        {
            get
            {
                var mesh = DrawnMesh;
                if (!mesh || mesh.vertexCount == 0) return new Bounds(transform.position, Vector3.zero);
                var local = mesh.bounds;
                var m = transform.localToWorldMatrix;
                var box = new Bounds(m.MultiplyPoint3x4(local.min), Vector3.zero);
                for (int i = 1; i < 8; i++)
                    box.Encapsulate(m.MultiplyPoint3x4(local.center + Vector3.Scale(local.extents,
                        new Vector3((i & 1) == 0 ? -1 : 1, (i & 2) == 0 ? -1 : 1, (i & 4) == 0 ? -1 : 1))));
                return box;
            }
        }
    }

    public class MeshRenderer : Renderer { }

    public class SkinnedMeshRenderer : Renderer
    {
        readonly Dictionary<int, float> weights = new Dictionary<int, float>();
        public Mesh sharedMesh { get; set; }
        internal override Mesh DrawnMesh { get { return sharedMesh; } }
        /// <summary>
        /// Weights are stored and never read; unlike in Unity they deform no vertex, and the bounds
        /// still come from the unchanged shared mesh.
        /// </summary>
        public void SetBlendShapeWeight(int index, float value) { weights[index] = value; }
    }

    public class LineRenderer : Renderer
    {
        Vector3[] positions = new Vector3[0];
        public int positionCount { get { return positions.Length; } set { Array.Resize(ref positions, Math.Max(0, value)); } }
        public void SetPositions(Vector3[] positions) { Array.Copy(positions, this.positions, Math.Min(positions.Length, this.positions.Length)); }
        public int GetPositions(Vector3[] positions)
        {
            int n = Math.Min(positions.Length, this.positions.Length);
            Array.Copy(this.positions, positions, n);
            return n;
        }
    }

    public class MeshFilter : Component
    {
        [NonSerialized] Mesh own;
        public Mesh sharedMesh { get; set; }
        // The first use makes the filter's own copy of a shared mesh.
        public Mesh mesh
        {
            get
            {
                if (!sharedMesh) return null;
                if (own != sharedMesh) sharedMesh = own = sharedMesh.Copy();
                return own;
            }
            set { sharedMesh = own = value; }
        }
    }

    public class Mesh : Object
    {
        Vector3[] verts = new Vector3[0], normals = new Vector3[0];
        int[] tris = new int[0];
        Vector2[] uvs = new Vector2[0];

        public Vector3[] vertices { get { return (Vector3[])verts.Clone(); } set { verts = (Vector3[])value.Clone(); RecalculateBounds(); } }
        public int[] triangles
        {
            get { return (int[])tris.Clone(); }
            set
            {
                if (value.Any(i => i < 0 || i >= verts.Length)) throw new ArgumentException("Mesh.triangles: some indices are referencing out of bounds vertices");
                tris = (int[])value.Clone();
            }
        }
        public Vector2[] uv { get { return (Vector2[])uvs.Clone(); } set { uvs = (Vector2[])value.Clone(); } }
        public int vertexCount { get { return verts.Length; } }
        public int blendShapeCount { get; internal set; }
        public Bounds bounds { get; set; }

        public void RecalculateBounds()
        {
            if (verts.Length == 0) { bounds = default; return; }
            var b = new Bounds(verts[0], Vector3.zero);
            foreach (var v in verts) b.Encapsulate(v);
            bounds = b;
        }

        // Each vertex normal is the sum of its triangles' area-weighted normals.
        public void RecalculateNormals()
        {
            normals = new Vector3[verts.Length];
            for (int i = 0; i + 2 < tris.Length; i += 3)
            {
                var n = Vector3.Cross(verts[tris[i + 1]] - verts[tris[i]], verts[tris[i + 2]] - verts[tris[i]]);
                for (int k = 0; k < 3; k++) normals[tris[i + k]] += n;
            }
            for (int i = 0; i < normals.Length; i++) normals[i] = normals[i].normalized;
        }

        internal Mesh Copy()
        {
            return new Mesh { name = name, verts = verts, tris = tris, uvs = uvs, normals = normals, bounds = bounds, blendShapeCount = blendShapeCount };
        }
    }

    public static class Graphics
    {
        public static void DrawMesh(Mesh mesh, Vector3 position, Quaternion rotation, Material material, int layer) { }
        public static void DrawMesh(Mesh mesh, Matrix4x4 matrix, Material material, int layer) { }
        public static void DrawMesh(Mesh mesh, Matrix4x4 matrix, Material material, int layer, Camera camera, int submeshIndex, MaterialPropertyBlock properties) { }
        /// <summary>
        /// Leaves dest untouched, where Unity draws source into it through the material.
        /// </summary>
        public static void Blit(Texture source, RenderTexture dest, Material mat) { }
    }

    public sealed class ComputeShader : Object
    {
        readonly List<string> kernels = new List<string>();
        readonly ShaderProperties values = new ShaderProperties();
        /// <summary>
        /// Any name is accepted and gets the next index in lookup order; in Unity the index comes
        /// from the kernels the shader defines.
        /// </summary>
        public int FindKernel(string name) { if (!kernels.Contains(name)) kernels.Add(name); return kernels.IndexOf(name); }
        public void SetTexture(int kernelIndex, string name, Texture texture) { values.Set(kernels[kernelIndex] + "/" + name, texture); }
        public void SetBuffer(int kernelIndex, string name, ComputeBuffer buffer) { values.Set(kernels[kernelIndex] + "/" + name, buffer); }
        public void SetVector(string name, Vector4 value) { values.Set(name, value); }
        public void SetBool(string name, bool value) { values.Set(name, value); }
        public void SetInt(string name, int value) { values.Set(name, value); }
        // There is no GPU: the kernel does not run.
        public void Dispatch(int kernelIndex, int threadGroupsX, int threadGroupsY, int threadGroupsZ) { }
    }

    public sealed class ComputeBuffer : IDisposable
    {
        Array data;
        /// <summary>
        /// Count and stride are ignored, so SetData takes an array of any length or element type
        /// without the size checks Unity makes.
        /// </summary>
        public ComputeBuffer(int count, int stride) { }
        public void SetData(Array data) { this.data = (Array)data.Clone(); }
        public void Release() { data = null; }
        public void Dispose() { Release(); }
    }
}
