// Stand-in for the Unity engine (not Unity's code): meshes, materials, textures, renderers, text and
// particle components, and Gizmos. Nothing is drawn; they hold their state. Renderer.bounds is the world
// box of the object's MeshFilter mesh (or of a unit cube) through its transform.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class Shader : Object
    {
        public static Shader Find(string name) { return new Shader { name = name }; }
        public int renderQueue;
    }

    public class Material : Object
    {
        readonly Dictionary<string, object> props = new Dictionary<string, object>();
        public Shader shader;
        public int renderQueue;
        public Material(Shader shader) { this.shader = shader; name = shader != null ? shader.name : ""; }
        public Material(Material source) { shader = source.shader; name = source.name; props = new Dictionary<string, object>(source.props); renderQueue = source.renderQueue; }
        public Material(string contents) { name = contents; }
        internal Material() { }
        internal override Object Copy() { return new Material(this); }
        T Get<T>(string key, T fallback) { object v; return props.TryGetValue(key, out v) && v is T ? (T)v : fallback; }
        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
        public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
        public Vector2 mainTextureOffset { get { return Get("_MainTex_ST_O", Vector2.zero); } set { props["_MainTex_ST_O"] = value; } }
        public Vector2 mainTextureScale { get { return Get("_MainTex_ST_S", Vector2.one); } set { props["_MainTex_ST_S"] = value; } }
        public void SetColor(string propertyName, Color c) { props[propertyName] = c; }
        public Color GetColor(string propertyName) { return Get(propertyName, Color.white); }
        public void SetTexture(string propertyName, Texture t) { props[propertyName] = t; }
        public Texture GetTexture(string propertyName) { return Get<Texture>(propertyName, null); }
        public void SetFloat(string propertyName, float v) { props[propertyName] = v; }
        public float GetFloat(string propertyName) { return Get(propertyName, 0f); }
        public bool HasProperty(string propertyName) { return props.ContainsKey(propertyName); }
    }

    public class Texture : Object
    {
        internal int w = 1, h = 1;
        public virtual int width { get { return w; } set { w = value; } }
        public virtual int height { get { return h; } set { h = value; } }
    }

    public enum TextureWrapMode { Repeat, Clamp }
    public enum FilterMode { Point, Bilinear, Trilinear }

    public sealed class Texture2D : Texture
    {
        Color[] pixels;
        public TextureFormat format { get; private set; }
        public TextureWrapMode wrapMode;
        public FilterMode filterMode;
        public Texture2D(int width, int height) : this(width, height, TextureFormat.ARGB32, true) { }
        public Texture2D(int width, int height, TextureFormat format, bool mipmap)
        {
            w = width; h = height; this.format = format;
            pixels = Enumerable.Repeat(new Color(0f, 0f, 0f, 0f), width * height).ToArray();
        }
        public Color[] GetPixels() { return (Color[])pixels.Clone(); }
        public void SetPixels(Color[] colors)
        {
            if (colors.Length != pixels.Length) throw new ArgumentException("Array size must be at least width*height");
            pixels = (Color[])colors.Clone();
        }
        public Color GetPixel(int x, int y) { return pixels[Mathf.Clamp(y, 0, h - 1) * w + Mathf.Clamp(x, 0, w - 1)]; }
        public void SetPixel(int x, int y, Color c) { if (x >= 0 && y >= 0 && x < w && y < h) pixels[y * w + x] = c; }
        public void Apply() { }
        public void Apply(bool updateMipmaps) { }
        public bool Resize(int width, int height) { w = width; h = height; pixels = new Color[width * height]; return true; }
        internal override Object Copy() { var t = (Texture2D)base.Copy(); t.pixels = (Color[])pixels.Clone(); return t; }
    }

    public sealed class Font : Object { public Material material; }

    public sealed class TextAsset : Object
    {
        internal byte[] data = new byte[0];
        public string text { get { return new System.IO.StreamReader(new System.IO.MemoryStream(data), true).ReadToEnd(); } }
        public byte[] bytes { get { return data; } }
        public override string ToString() { return text; }
    }

    public struct CombineInstance
    {
        public Mesh mesh { get; set; }
        public int subMeshIndex { get; set; }
        public Matrix4x4 transform { get; set; }
    }

    public sealed class Mesh : Object
    {
        Vector3[] verts = new Vector3[0];
        Bounds? fixedBounds;
        public Vector3[] normals = new Vector3[0];
        public Vector2[] uv = new Vector2[0], uv2 = new Vector2[0];
        public Color[] colors = new Color[0];
        public int[] triangles = new int[0];
        public Vector3[] vertices { get { return (Vector3[])verts.Clone(); } set { verts = (Vector3[])value.Clone(); fixedBounds = null; } }
        public int vertexCount { get { return verts.Length; } }
        public Bounds bounds
        {
            get
            {
                if (fixedBounds.HasValue) return fixedBounds.Value;
                if (verts.Length == 0) return new Bounds();
                var b = new Bounds(verts[0], Vector3.zero);
                foreach (var v in verts) b.Encapsulate(v);
                return b;
            }
            set { fixedBounds = value; }
        }
        public void Clear() { verts = new Vector3[0]; normals = new Vector3[0]; uv = uv2 = new Vector2[0]; colors = new Color[0]; triangles = new int[0]; fixedBounds = null; }
        public void RecalculateBounds() { fixedBounds = null; }
        public void RecalculateNormals() { normals = verts.Select(v => Vector3.back).ToArray(); }
        public int[] GetTriangles(int submesh) { return triangles; }
        public void CombineMeshes(CombineInstance[] combine) { CombineMeshes(combine, true, true); }
        public void CombineMeshes(CombineInstance[] combine, bool mergeSubMeshes) { CombineMeshes(combine, mergeSubMeshes, true); }
        public void CombineMeshes(CombineInstance[] combine, bool mergeSubMeshes, bool useMatrices)
        {
            var v = new List<Vector3>(); var n = new List<Vector3>(); var u = new List<Vector2>(); var t = new List<int>();
            foreach (var c in combine.Where(c => c.mesh != null))
            {
                var m = c.transform;
                t.AddRange(c.mesh.triangles.Select(i => i + v.Count));
                v.AddRange(c.mesh.verts.Select(p => useMatrices ? m.MultiplyPoint(p) : p));
                n.AddRange(c.mesh.normals.Select(p => useMatrices ? m.MultiplyVector(p).normalized : p));
                u.AddRange(c.mesh.uv);
            }
            verts = v.ToArray(); normals = n.ToArray(); uv = u.ToArray(); triangles = t.ToArray(); fixedBounds = null;
        }
    }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh;
        // As in Unity, reading mesh on a filter without one gives it a new empty mesh.
        public Mesh mesh { get { return sharedMesh ?? (sharedMesh = new Mesh()); } set { sharedMesh = value; } }
    }

    public class Renderer : Component
    {
        public bool enabled = true, castShadows = true, receiveShadows = true;
        public Material[] sharedMaterials = new Material[0];
        bool ownMaterial;
        public Material sharedMaterial
        {
            get { return sharedMaterials.Length > 0 ? sharedMaterials[0] : null; }
            set { if (sharedMaterials.Length == 0) sharedMaterials = new Material[1]; sharedMaterials[0] = value; ownMaterial = false; }
        }
        // The renderer's own copy of its first material, made on first use (a blank one when it has none).
        public Material material
        {
            get
            {
                if (!ownMaterial) { var m = sharedMaterial; sharedMaterial = m == null ? new Material((Shader)null) : new Material(m) { name = m.name + " (Instance)" }; ownMaterial = true; }
                return sharedMaterial;
            }
            set { sharedMaterial = value; ownMaterial = true; }
        }
        public Material[] materials { get { if (!ownMaterial) { var first = material; } return sharedMaterials; } set { sharedMaterials = value; ownMaterial = true; } }
        public bool isVisible { get { return enabled && gameObject.activeInHierarchy; } }
        protected virtual Bounds LocalBounds
        {
            get { var mf = GetComponent<MeshFilter>(); return mf != null && mf.sharedMesh != null ? mf.sharedMesh.bounds : new Bounds(Vector3.zero, Vector3.one); }
        }
        public Bounds bounds
        {
            get
            {
                var lb = LocalBounds; Bounds? b = null;
                for (int i = 0; i < 8; i++)
                {
                    var p = transform.TransformPoint(lb.center + Vector3.Scale(lb.extents, new Vector3((i & 1) == 0 ? -1 : 1, (i & 2) == 0 ? -1 : 1, (i & 4) == 0 ? -1 : 1)));
                    if (b == null) b = new Bounds(p, Vector3.zero); else { var x = b.Value; x.Encapsulate(p); b = x; }
                }
                return b.Value;
            }
        }
    }

    public class MeshRenderer : Renderer { }

    public class SkinnedMeshRenderer : Renderer
    {
        public Mesh sharedMesh;
        public Transform[] bones = new Transform[0];
        public bool updateWhenOffscreen;
        protected override Bounds LocalBounds { get { return sharedMesh != null ? sharedMesh.bounds : base.LocalBounds; } }
    }

    public class LineRenderer : Renderer
    {
        internal Vector3[] positions = new Vector3[2];
        internal float startWidth = 1f, endWidth = 1f;
        internal Color startColor = Color.white, endColor = Color.white;
        public bool useWorldSpace = true;
        public void SetVertexCount(int count) { Array.Resize(ref positions, count); }
        public void SetPosition(int index, Vector3 position) { positions[index] = position; }
        public void SetWidth(float start, float end) { startWidth = start; endWidth = end; }
        public void SetColors(Color start, Color end) { startColor = start; endColor = end; }
    }

    public class TextMesh : Component
    {
        public string text = "";
        public Font font;
        public int fontSize;
        public TextAnchor anchor;
        public TextAlignment alignment;
        public float characterSize = 1f, offsetZ, lineSpacing = 1f, tabSize = 4f;
        public Color color = Color.white;
        public bool richText = true;
    }

    public class GUIElement : Behaviour
    {
        public bool HitTest(Vector3 screenPosition) { return GetScreenRect().Contains(screenPosition); }
        public virtual Rect GetScreenRect() { return new Rect(); }
    }
    public sealed class GUIText : GUIElement
    {
        public string text = "";
        public Font font;
        public Material material;
        public int fontSize;
        public TextAnchor anchor;
        public TextAlignment alignment;
        public Vector2 pixelOffset;
        public Color color = Color.white;
    }
    public sealed class GUITexture : GUIElement
    {
        public Color color = new Color(0.5f, 0.5f, 0.5f, 0.5f);
        public Texture texture;
        public Rect pixelInset;
        public override Rect GetScreenRect()
        {
            var p = transform.position;
            return new Rect(p.x * Screen.width + pixelInset.x, p.y * Screen.height + pixelInset.y, pixelInset.width + transform.localScale.x * Screen.width, pixelInset.height + transform.localScale.y * Screen.height);
        }
    }

    public class ParticleEmitter : Component
    {
        public bool enabled = true, emit = true, useWorldSpace;
        public float minSize = 0.1f, maxSize = 0.1f, minEnergy = 3f, maxEnergy = 3f, minEmission = 50f, maxEmission = 50f;
        public int particleCount { get; private set; }
        public void Emit() { particleCount++; }
        public void Emit(int count) { particleCount += count; }
        public void ClearParticles() { particleCount = 0; }
    }

    public sealed class Gizmos
    {
        public static Color color { get; set; }
        public static Matrix4x4 matrix { get; set; }
        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawRay(Vector3 from, Vector3 direction) { }
        public static void DrawSphere(Vector3 center, float radius) { }
        public static void DrawWireSphere(Vector3 center, float radius) { }
        public static void DrawCube(Vector3 center, Vector3 size) { }
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
        public static void DrawIcon(Vector3 center, string name) { }
        public static void DrawGUITexture(Rect screenRect, Texture texture) { }
    }
}
