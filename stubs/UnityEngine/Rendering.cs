// Stands in for Unity's cameras, renderers, meshes, materials, shaders and lights. Projection math is real; nothing is drawn.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum CameraClearFlags { Skybox = 1, Color = 2, SolidColor = 2, Depth = 3, Nothing = 4 }
    public enum LightType { Spot, Directional, Point, Area, Rectangle = 3, Disc = 4 }
    public enum LightShadows { None, Hard, Soft }
    public enum LightRenderMode { Auto, ForcePixel, ForceVertex }
    public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }
    public enum LineAlignment { View, TransformZ, Local = 1 }
    public enum SkinQuality { Auto = 0, Bone1 = 1, Bone2 = 2, Bone4 = 4 }

    public partial class Camera : Behaviour
    {
        public static Camera main
        {
            get
            {
                Camera first = null;
                foreach (var c in FindObjectsOfType<Camera>()) if (c.isActiveAndEnabled && c.CompareTag("MainCamera")) { first = c; break; }
                return first;
            }
        }
        /// <summary>
        /// Gives the main camera at any time in this stub, unlike Unity, where current is the
        /// camera now rendering and null outside rendering.
        /// </summary>
        public static Camera current => main;
        public static event Action<Camera> onPreCull, onPreRender, onPostRender;
        public float fieldOfView { get; set; } = 60f;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;
        public float depth { get; set; }
        public int cullingMask { get; set; } = -1;
        public int eventMask { get; set; } = -1;
        public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
        public Color backgroundColor { get; set; } = new Color(0.19f, 0.3f, 0.47f, 0f);
        public RenderTexture targetTexture { get; set; }
        public Rect rect { get; set; } = new Rect(0, 0, 1, 1);
        float? aspectOverride;
        public float aspect { get => aspectOverride ?? (pixelHeight == 0 ? 1f : (float)pixelWidth / pixelHeight); set => aspectOverride = value; }
        int FullW => targetTexture != null ? targetTexture.width : Screen.width;
        int FullH => targetTexture != null ? targetTexture.height : Screen.height;
        public Rect pixelRect { get => new Rect(rect.x * FullW, rect.y * FullH, rect.width * FullW, rect.height * FullH); set => rect = new Rect(value.x / FullW, value.y / FullH, value.width / FullW, value.height / FullH); }
        public int pixelWidth => (int)pixelRect.width;
        public int pixelHeight => (int)pixelRect.height;
        /// <summary>
        /// Only clears targetTexture to backgroundColor between the onPreRender and onPostRender
        /// events and never raises onPreCull, while Unity culls and draws the scene too.
        /// </summary>
        public void Render()
        {
            onPreRender?.Invoke(this);
            if (targetTexture != null && clearFlags != CameraClearFlags.Nothing && clearFlags != CameraClearFlags.Depth) targetTexture.Fill(backgroundColor);
            onPostRender?.Invoke(this);
        }
        /// <summary>
        /// Copies only the settings listed here plus position and rotation, while Unity's CopyFrom
        /// also copies the layer and the camera's other settings.
        /// </summary>
        public void CopyFrom(Camera other)
        {
            fieldOfView = other.fieldOfView; nearClipPlane = other.nearClipPlane; farClipPlane = other.farClipPlane; orthographic = other.orthographic;
            orthographicSize = other.orthographicSize; depth = other.depth; cullingMask = other.cullingMask; clearFlags = other.clearFlags;
            backgroundColor = other.backgroundColor; rect = other.rect; transform.position = other.transform.position; transform.rotation = other.transform.rotation;
        }

        // Viewport: (0,0) bottom-left … (1,1) top-right; z is the distance in front of the camera.
        Vector2 HalfExtents(float z) { float hh = orthographic ? orthographicSize : Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad) * z; return new Vector2(hh * aspect, hh); }
        public Vector3 WorldToViewportPoint(Vector3 p)
        {
            var l = Quaternion.Inverse(transform.rotation) * (p - transform.position);
            var e = HalfExtents(l.z);
            return new Vector3(0.5f + l.x / (2 * e.x), 0.5f + l.y / (2 * e.y), l.z);
        }
        public Vector3 ViewportToWorldPoint(Vector3 v)
        {
            var e = HalfExtents(v.z);
            return transform.position + transform.rotation * new Vector3((v.x - 0.5f) * 2 * e.x, (v.y - 0.5f) * 2 * e.y, v.z);
        }
        public Vector3 ViewportToScreenPoint(Vector3 v) { var r = pixelRect; return new Vector3(r.x + v.x * r.width, r.y + v.y * r.height, v.z); }
        public Vector3 ScreenToViewportPoint(Vector3 s) { var r = pixelRect; return new Vector3((s.x - r.x) / r.width, (s.y - r.y) / r.height, s.z); }
        public Vector3 WorldToScreenPoint(Vector3 p) => ViewportToScreenPoint(WorldToViewportPoint(p));
        public Vector3 ScreenToWorldPoint(Vector3 s) => ViewportToWorldPoint(ScreenToViewportPoint(s));
        public Ray ViewportPointToRay(Vector3 v)
        {
            var near = ViewportToWorldPoint(new Vector3(v.x, v.y, nearClipPlane));
            return orthographic ? new Ray(near, transform.forward) : new Ray(near, near - transform.position);
        }
        public Ray ScreenPointToRay(Vector3 s) => ViewportPointToRay(ScreenToViewportPoint(s));
    }

    public partial class Renderer : Component
    {
        [SerializeField] bool m_Enabled = true;
        public bool enabled { get => m_Enabled; set => m_Enabled = value; }
        [SerializeField] Material[] m_Materials = new Material[0];
        [NonSerialized] bool instanced;
        public Material sharedMaterial { get => m_Materials.Length > 0 ? m_Materials[0] : null; set { if (m_Materials.Length == 0) m_Materials = new Material[1]; m_Materials[0] = value; } }
        // Like Unity, the first access to material(s) gives this renderer its own copies.
        public Material material
        {
            get { Own(); if (m_Materials.Length == 0) m_Materials = new[] { new Material(Shader.Find("Standard")) }; return m_Materials[0]; }
            set { sharedMaterial = value; instanced = true; }
        }
        public Material[] materials { get { Own(); return (Material[])m_Materials.Clone(); } set { m_Materials = (Material[])value.Clone(); instanced = true; } }
        void Own() { if (instanced) return; instanced = true; m_Materials = m_Materials.Select(m => m == null ? null : new Material(m) { name = m.name + " (Instance)" }).ToArray(); }
        public int sortingOrder { get; set; }
        [NonSerialized] MaterialPropertyBlock block;
        public void SetPropertyBlock(MaterialPropertyBlock properties) => block = properties == null ? null : properties.Copy();
        /// <summary>
        /// The material index is ignored, so one block covers the whole renderer, unlike Unity,
        /// which keeps a separate block for each material index.
        /// </summary>
        public void SetPropertyBlock(MaterialPropertyBlock properties, int materialIndex) => SetPropertyBlock(properties);
        public void GetPropertyBlock(MaterialPropertyBlock dest) { dest.Clear(); if (block != null) dest.CopyFrom(block); }
        public void GetPropertyBlock(MaterialPropertyBlock dest, int materialIndex) => GetPropertyBlock(dest);
        public virtual Bounds bounds
        {
            get
            {
                var mesh = GetComponent<MeshFilter>()?.sharedMesh;
                var lb = mesh != null ? mesh.bounds : new Bounds(Vector3.zero, Vector3.one);
                return WorldBounds(transform, lb);
            }
        }
        internal static Bounds WorldBounds(Transform t, Bounds lb)
        {
            var m = t.localToWorldMatrix; var b = new Bounds(m.MultiplyPoint3x4(lb.center), Vector3.zero);
            for (int i = 0; i < 8; i++) b.Encapsulate(m.MultiplyPoint3x4(lb.center + Vector3.Scale(lb.extents, new Vector3((i & 1) == 0 ? -1 : 1, (i & 2) == 0 ? -1 : 1, (i & 4) == 0 ? -1 : 1))));
            return b;
        }
    }
    public partial class MeshRenderer : Renderer { public Mesh additionalVertexStreams { get; set; } }
    public partial class SkinnedMeshRenderer : Renderer
    {
        public Mesh sharedMesh { get; set; }
        public Transform[] bones { get; set; } = new Transform[0];
        public Transform rootBone { get; set; }
        public SkinQuality quality { get; set; }
        public Bounds localBounds { get; set; }
        [SerializeField] List<float> m_BlendShapeWeights = new List<float>();
        public override Bounds bounds => WorldBounds(rootBone ?? transform, sharedMesh != null ? sharedMesh.bounds : localBounds);
    }
    public partial class LineRenderer : Renderer
    {
        [SerializeField] List<Vector3> m_Positions = new List<Vector3>();
        public int positionCount { get => m_Positions.Count; set { while (m_Positions.Count < value) m_Positions.Add(Vector3.zero); if (m_Positions.Count > value) m_Positions.RemoveRange(value, m_Positions.Count - value); } }
        public void SetPosition(int index, Vector3 position) => m_Positions[index] = position;
        public float startWidth { get; set; } = 1f;
        public float endWidth { get; set; } = 1f;
        public Color startColor { get; set; } = Color.white;
        public Color endColor { get; set; } = Color.white;
        public bool loop { get; set; }
        public LineAlignment alignment { get; set; }
    }

    public partial class MeshFilter : Component
    {
        [SerializeField] Mesh m_Mesh;
        [NonSerialized] bool owned;
        public Mesh sharedMesh { get => m_Mesh; set { m_Mesh = value; owned = false; } }
        // Like Unity, reading mesh gives this filter its own copy of a shared mesh.
        public Mesh mesh
        {
            get { if (m_Mesh == null) { m_Mesh = new Mesh(); owned = true; } else if (!owned) { var c = new Mesh(); c.CopyFrom(m_Mesh); c.name = m_Mesh.name + " Instance"; m_Mesh = c; owned = true; } return m_Mesh; }
            set { m_Mesh = value; owned = true; }
        }
    }

    public partial class Mesh : Object
    {
        Vector3[] v = new Vector3[0], n = new Vector3[0];
        Vector4[] tan = new Vector4[0];
        Vector2[] uv0 = new Vector2[0], uv1 = new Vector2[0];
        Color[] col = new Color[0];
        List<int[]> subs = new List<int[]> { new int[0] };
        public Mesh() { name = ""; }
        /// <summary>
        /// Always true in this stub, while in Unity a mesh can be unreadable, depending on its
        /// import settings.
        /// </summary>
        public bool isReadable => true;
        public Bounds bounds { get; set; }
        public Vector3[] vertices { get => (Vector3[])v.Clone(); set => v = (Vector3[])(value ?? new Vector3[0]).Clone(); }
        public Vector3[] normals { get => (Vector3[])n.Clone(); set => n = (Vector3[])(value ?? new Vector3[0]).Clone(); }
        public Vector2[] uv { get => (Vector2[])uv0.Clone(); set => uv0 = (Vector2[])(value ?? new Vector2[0]).Clone(); }
        public Vector2[] uv2 { get => (Vector2[])uv1.Clone(); set => uv1 = (Vector2[])(value ?? new Vector2[0]).Clone(); }
        public Color[] colors { get => (Color[])col.Clone(); set => col = (Color[])(value ?? new Color[0]).Clone(); }
        /// <summary>
        /// Indices are stored without checking them against the vertex count, while Unity rejects
        /// triangles that point past the vertices with an error.
        /// </summary>
        public int[] triangles { get => subs.SelectMany(s => s).ToArray(); set { subs = new List<int[]> { (int[])value.Clone() }; RecalculateBounds(); } }
        public int subMeshCount { get => subs.Count; set { while (subs.Count < value) subs.Add(new int[0]); if (subs.Count > value) subs.RemoveRange(value, subs.Count - value); } }
        public Matrix4x4[] bindposes { get; set; } = new Matrix4x4[0];
        public BoneWeight[] boneWeights { get; set; } = new BoneWeight[0];
        /// <summary>
        /// A submesh index past the end grows subMeshCount here, while Unity reports an
        /// out-of-range submesh index as an error instead.
        /// </summary>
        public void SetTriangles(int[] tris, int submesh, bool calculateBounds = true) { subMeshCount = Math.Max(subMeshCount, submesh + 1); subs[submesh] = (int[])tris.Clone(); if (calculateBounds) RecalculateBounds(); }
        public void SetTriangles(List<int> tris, int submesh, bool calculateBounds = true) => SetTriangles(tris.ToArray(), submesh, calculateBounds);
        public void Clear() => Clear(true);
        /// <summary>
        /// keepVertexLayout is ignored and boneWeights are kept here, while Unity's Clear drops all
        /// vertex data, which includes bone weights.
        /// </summary>
        public void Clear(bool keepVertexLayout) { v = new Vector3[0]; n = new Vector3[0]; tan = new Vector4[0]; uv0 = new Vector2[0]; uv1 = new Vector2[0]; col = new Color[0]; subs = new List<int[]> { new int[0] }; bounds = default; }
        public void RecalculateBounds()
        {
            if (v.Length == 0) { bounds = default; return; }
            var b = new Bounds(v[0], Vector3.zero); foreach (var p in v) b.Encapsulate(p); bounds = b;
        }
        // Area-weighted vertex normals.
        public void RecalculateNormals()
        {
            var acc = new Vector3[v.Length];
            foreach (var t in subs)
                for (int i = 0; i + 2 < t.Length; i += 3)
                {
                    var f = Vector3.Cross(v[t[i + 1]] - v[t[i]], v[t[i + 2]] - v[t[i]]);
                    acc[t[i]] += f; acc[t[i + 1]] += f; acc[t[i + 2]] += f;
                }
            n = acc.Select(a => a.normalized).ToArray();
        }
        public void RecalculateTangents()
        {
            if (n.Length != v.Length) RecalculateNormals();
            // Tangents come only from each normal crossed with up, or with right when that is
            // nearly parallel, with w fixed at -1, while Unity derives them from the normals and
            // the uv coordinates.
            tan = n.Select(x => { var t = Vector3.Cross(x, Vector3.up); if (t.sqrMagnitude < 1e-6f) t = Vector3.Cross(x, Vector3.right); t = t.normalized; return new Vector4(t.x, t.y, t.z, -1); }).ToArray();
        }
        internal void CopyFrom(Mesh m) { v = m.v; n = m.n; tan = m.tan; uv0 = m.uv0; uv1 = m.uv1; col = m.col; subs = m.subs.Select(s => (int[])s.Clone()).ToList(); bounds = m.bounds; bindposes = m.bindposes; boneWeights = m.boneWeights; }
    }
    public struct BoneWeight { public int boneIndex0, boneIndex1, boneIndex2, boneIndex3; public float weight0, weight1, weight2, weight3; }

    public partial class Shader : Object
    {
        static readonly Dictionary<string, Shader> shaders = new Dictionary<string, Shader>();
        static readonly Dictionary<string, int> ids = new Dictionary<string, int>();
        static readonly Dictionary<int, object> globals = new Dictionary<int, object>();
        /// <summary>
        /// Fixed at 2000 in this stub, while Unity gives the render queue set by the shader.
        /// </summary>
        public int renderQueue => 2000;
        // Any shader name is found (the shaders themselves are not here).
        public static Shader Find(string name)
        {
            // Unity gives null for a name it cannot find; here a new shader is made and cached
            // under that name.
            lock (shaders) { if (!shaders.TryGetValue(name ?? "", out var s)) shaders[name ?? ""] = s = new Shader { name = name }; return s; }
        }
        public static int PropertyToID(string name) { lock (ids) { if (!ids.TryGetValue(name, out var i)) ids[name] = i = ids.Count + 1; return i; } }
        static T G<T>(int id) { lock (globals) return globals.TryGetValue(id, out var v) && v is T t ? t : default; }
        static void S(int id, object v) { lock (globals) globals[id] = v; }
        public static void SetGlobalVector(string name, Vector4 v) => S(PropertyToID(name), v);
        public static void SetGlobalVector(int id, Vector4 v) => S(id, v);
    }

    // Property values by id; shared by Material and MaterialPropertyBlock.
    public partial class MaterialPropertyBlock
    {
        internal Dictionary<int, object> props = new Dictionary<int, object>();
        public void Clear() => props.Clear();
        internal MaterialPropertyBlock Copy() => new MaterialPropertyBlock { props = new Dictionary<int, object>(props) };
        internal void CopyFrom(MaterialPropertyBlock o) { foreach (var p in o.props) props[p.Key] = p.Value; }
        internal T G<T>(int id) => props.TryGetValue(id, out var v) && v is T t ? t : default;
        public void SetFloat(string name, float value) => props[Shader.PropertyToID(name)] = value;
        public void SetFloat(int id, float value) => props[id] = value;
        public void SetInt(string name, int value) => props[Shader.PropertyToID(name)] = (float)value;
        public void SetInt(int id, int value) => props[id] = (float)value;
        public void SetColor(string name, Color value) => props[Shader.PropertyToID(name)] = (Vector4)value;
        public void SetColor(int id, Color value) => props[id] = (Vector4)value;
        public void SetVector(string name, Vector4 value) => props[Shader.PropertyToID(name)] = value;
        public void SetVector(int id, Vector4 value) => props[id] = value;
        public void SetTexture(string name, Texture value) => props[Shader.PropertyToID(name)] = value;
        public void SetTexture(int id, Texture value) => props[id] = value;
        public void SetMatrix(string name, Matrix4x4 value) => props[Shader.PropertyToID(name)] = value;
        public void SetFloatArray(string name, float[] values) => props[Shader.PropertyToID(name)] = values;
        public void SetVectorArray(string name, Vector4[] values) => props[Shader.PropertyToID(name)] = values;
        public float GetFloat(string name) => G<float>(Shader.PropertyToID(name));
        public float GetFloat(int id) => G<float>(id);
        public int GetInt(string name) => (int)GetFloat(name);
        public Color GetColor(string name) => G<Vector4>(Shader.PropertyToID(name));
        public Color GetColor(int id) => G<Vector4>(id);
        public Vector4 GetVector(string name) => G<Vector4>(Shader.PropertyToID(name));
        public Vector4 GetVector(int id) => G<Vector4>(id);
        public Texture GetTexture(string name) => G<Texture>(Shader.PropertyToID(name));
        public Texture GetTexture(int id) => G<Texture>(id);
        public Matrix4x4 GetMatrix(string name) => G<Matrix4x4>(Shader.PropertyToID(name));
        public bool HasProperty(string name) => props.ContainsKey(Shader.PropertyToID(name));
    }

    public partial class Material : Object
    {
        [NonSerialized] MaterialPropertyBlock p = new MaterialPropertyBlock();
        [NonSerialized] HashSet<string> kw = new HashSet<string>();
        public Shader shader { get; set; }
        public int renderQueue { get; set; } = -1;
        public Material(Shader shader) { this.shader = shader; name = ""; SetColor("_Color", Color.white); }
        public Material(Material source) { shader = source.shader; name = source.name; CopyPropertiesFromMaterial(source); renderQueue = source.renderQueue; }
        internal override void OnCloned() { p = p.Copy(); kw = new HashSet<string>(kw); }
        public void CopyPropertiesFromMaterial(Material m) { p = m.p.Copy(); kw = new HashSet<string>(m.kw); }
        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
        public Texture mainTexture { get => GetTexture("_MainTex"); set => SetTexture("_MainTex", value); }
        /// <summary>
        /// Only properties that were set on this material count here, unlike Unity, which checks
        /// the properties the shader declares.
        /// </summary>
        public bool HasProperty(string name) => p.HasProperty(name);
        public bool HasProperty(int id) => p.props.ContainsKey(id);
        public void SetFloat(string name, float value) => p.SetFloat(name, value);
        public void SetFloat(int id, float value) => p.SetFloat(id, value);
        public void SetInt(string name, int value) => p.SetInt(name, value);
        public void SetInt(int id, int value) => p.SetInt(id, value);
        public void SetColor(string name, Color value) => p.SetColor(name, value);
        public void SetColor(int id, Color value) => p.SetColor(id, value);
        public void SetVector(string name, Vector4 value) => p.SetVector(name, value);
        public void SetVector(int id, Vector4 value) => p.SetVector(id, value);
        public void SetTexture(string name, Texture value) => p.SetTexture(name, value);
        public void SetTexture(int id, Texture value) => p.SetTexture(id, value);
        public void SetMatrix(string name, Matrix4x4 value) => p.SetMatrix(name, value);
        public void SetFloatArray(string name, float[] values) => p.SetFloatArray(name, values);
        public void SetVectorArray(string name, Vector4[] values) => p.SetVectorArray(name, values);
        public float GetFloat(string name) => p.GetFloat(name);
        public float GetFloat(int id) => p.GetFloat(id);
        public int GetInt(string name) => p.GetInt(name);
        public Color GetColor(string name) => p.GetColor(name);
        public Color GetColor(int id) => p.GetColor(id);
        public Vector4 GetVector(string name) => p.GetVector(name);
        public Vector4 GetVector(int id) => p.GetVector(id);
        public Texture GetTexture(string name) => p.GetTexture(name);
        public Texture GetTexture(int id) => p.GetTexture(id);
        public Matrix4x4 GetMatrix(string name) => p.GetMatrix(name);
        /// <summary>
        /// Only the color is blended in this stub, while Unity interpolates the colors and floats
        /// of the two materials.
        /// </summary>
        public void Lerp(Material start, Material end, float t) => color = Color.Lerp(start.color, end.color, t);
    }

    public partial class Light : Behaviour
    {
        public LightType type { get; set; } = LightType.Point;
        public Color color { get; set; } = Color.white;
        public float range { get; set; } = 10f;
        public LightShadows shadows { get; set; }
        public int cullingMask { get; set; } = -1;
        public LightRenderMode renderMode { get; set; }
    }

    public partial class Font : Object
    {
        public Font() { }
        public Font(string name) { this.name = name; }
        public int fontSize { get; set; } = 14;
        public Material material { get; set; }
    }

}

namespace UnityEngine.Experimental.Rendering
{
    public enum GraphicsFormat { None = 0, R8_SRGB = 1, R8G8B8A8_SRGB = 8, R8G8B8A8_UNorm = 4, B8G8R8A8_SRGB = 57, B8G8R8A8_UNorm = 58, R8G8B8_UNorm = 31, R16G16B16A16_SFloat = 48, R32G32B32A32_SFloat = 52 }
    [Flags] public enum TextureCreationFlags { None = 0, MipChain = 1, Crunch = 64 }
}
