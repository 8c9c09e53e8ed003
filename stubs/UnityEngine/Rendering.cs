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
        /// <summary>
        /// Any name gives a new shader in this stub, unlike Unity, where Find returns null for a
        /// shader it cannot find.
        /// </summary>
        public static Shader Find(string name) { return new Shader { name = name }; }
    }

    public class Material : Object
    {
        readonly Dictionary<string, object> props = new Dictionary<string, object>();
        public Shader shader;
        public int renderQueue;
        public Material(Shader shader) { this.shader = shader; name = shader != null ? shader.name : ""; }
        public Material(Material source) { shader = source.shader; name = source.name; props = new Dictionary<string, object>(source.props); renderQueue = source.renderQueue; }
        internal Material() { }
        internal override Object Copy() { return new Material(this); }
        T Get<T>(string key, T fallback) { object v; return props.TryGetValue(key, out v) && v is T ? (T)v : fallback; }
        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
        public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
        public void SetColor(string propertyName, Color c) { props[propertyName] = c; }
        public Color GetColor(string propertyName) { return Get(propertyName, Color.white); }
        public void SetTexture(string propertyName, Texture t) { props[propertyName] = t; }
        public Texture GetTexture(string propertyName) { return Get<Texture>(propertyName, null); }
    }

    public class Texture : Object
    {
        internal int w = 1, h = 1;
        public virtual int width { get { return w; } set { w = value; } }
        public virtual int height { get { return h; } set { h = value; } }
    }

    public sealed class Texture2D : Texture
    {
        Color[] pixels;
        public TextureFormat format { get; private set; }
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
        public void Apply() { }
        internal override Object Copy() { var t = (Texture2D)base.Copy(); t.pixels = (Color[])pixels.Clone(); return t; }
    }

    public sealed class Font : Object { }

    public sealed class TextAsset : Object
    {
        internal byte[] data = new byte[0];
        public string text { get { return new System.IO.StreamReader(new System.IO.MemoryStream(data), true).ReadToEnd(); } }
        public override string ToString() { return text; }
    }

    public struct CombineInstance
    {
        public Mesh mesh { get; set; }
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
        /// <summary>
        /// This stub sets every normal to Vector3.back, whatever the triangles. Unity computes each
        /// normal from the triangles around it.
        /// </summary>
        public void RecalculateNormals() { normals = verts.Select(v => Vector3.back).ToArray(); }
        public void CombineMeshes(CombineInstance[] combine) { CombineMeshes(combine, true, true); }
        /// <summary>
        /// This stub ignores mergeSubMeshes and drops colors and uv2. In Unity, false keeps one
        /// submesh per entry, and those vertex channels are combined as well.
        /// </summary>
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
        protected override Bounds LocalBounds { get { return sharedMesh != null ? sharedMesh.bounds : base.LocalBounds; } }
    }

    public class LineRenderer : Renderer
    {
        internal Vector3[] positions = new Vector3[2];
        internal float startWidth = 1f, endWidth = 1f;
        public void SetPosition(int index, Vector3 position) { positions[index] = position; }
        public void SetWidth(float start, float end) { startWidth = start; endWidth = end; }
    }

    public class TextMesh : Component
    {
        public string text = "";
        public Font font;
        public TextAnchor anchor;
        public TextAlignment alignment;
        public float characterSize = 1f, offsetZ, lineSpacing = 1f, tabSize = 4f;
    }

    public sealed class GUIText : Behaviour
    {
        public string text = "";
    }
    public sealed class GUITexture : Behaviour
    {
        public Color color = new Color(0.5f, 0.5f, 0.5f, 0.5f);
    }

    public class ParticleEmitter : Component
    {
        public bool enabled = true, emit = true, useWorldSpace;
        public float minEmission = 50f, maxEmission = 50f;
        public int particleCount { get; private set; }
        public void Emit() { particleCount++; }
    }

    public sealed class Gizmos
    {
        public static Color color { get; set; }
        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawSphere(Vector3 center, float radius) { }
        public static void DrawWireSphere(Vector3 center, float radius) { }
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
        public static void DrawIcon(Vector3 center, string name) { }
        public static void DrawGUITexture(Rect screenRect, Texture texture) { }
    }
}
