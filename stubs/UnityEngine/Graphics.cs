// Stand-in for Unity's cameras, meshes, materials, renderers and GUI. Nothing is drawn: missing art is a
// blank placeholder texture, and GUI.Label prints its text.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public bool orthographic = true;
        public float orthographicSize = 5f;
        public float aspect = 16f / 9f;
        public Rect pixelRect = new Rect(0, 0, 1920, 1080);

        /// <summary>The active, enabled camera tagged "MainCamera".</summary>
        public static Camera main
        {
            get
            {
                foreach (var c in Host.cameras)
                    if (c.enabled && !c.destroyed && c.gameObject.activeInHierarchy && c.CompareTag("MainCamera")) return c;
                return null;
            }
        }

        /// <summary>Orthographic: viewport 0..1 spans the camera's view, z is the distance in front of it.</summary>
        public Vector3 ViewportToWorldPoint(Vector3 v)
        {
            var t = transform;
            return t.position + t.right * ((v.x - 0.5f) * 2f * orthographicSize * aspect)
                + t.up * ((v.y - 0.5f) * 2f * orthographicSize) + t.forward * v.z;
        }
    }

    public class Texture : Object
    {
        public int width = 256, height = 256;
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
    }

    public class Sprite : Object
    {
        public Texture2D texture = new Texture2D(256, 256);
    }

    public class Shader : Object
    {
        static readonly HashSet<string> known = new HashSet<string> { "Standard", "Sprites/Default", "Unlit/Color", "Unlit/Texture" };
        static readonly Dictionary<string, int> ids = new Dictionary<string, int>();

        /// <summary>Only the built-in shaders are known; any other name gives null.</summary>
        public static Shader Find(string name) { return known.Contains(name) ? new Shader { name = name } : null; }

        public static int PropertyToID(string name)
        {
            if (!ids.TryGetValue(name, out int id)) ids[name] = id = ids.Count + 1;
            return id;
        }
    }

    public class Material : Object
    {
        public Shader shader;
        public Texture mainTexture = new Texture2D(256, 256);
        readonly Dictionary<int, object> values = new Dictionary<int, object>();

        public Material(Shader shader) { this.shader = shader; name = shader == null ? "" : shader.name; }
        public Material(Material source) { shader = source.shader; mainTexture = source.mainTexture; values = new Dictionary<int, object>(source.values); }

        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
        public void SetColor(string name, Color value) { values[Shader.PropertyToID(name)] = value; }
        public Color GetColor(string name) { return values.TryGetValue(Shader.PropertyToID(name), out var v) ? (Color)v : Color.white; }
        public void SetFloat(string name, float value) { SetFloat(Shader.PropertyToID(name), value); }
        public void SetFloat(int id, float value) { values[id] = value; }
        public float GetFloat(int id) { return values.TryGetValue(id, out var v) ? (float)v : 0f; }
    }

    public class Mesh : Object
    {
        internal Vector3[] m_vertices = new Vector3[0];
        internal int[] m_triangles = new int[0];
        public Vector3[] vertices { get { return (Vector3[])m_vertices.Clone(); } set { m_vertices = (Vector3[])value.Clone(); } }
        public int[] triangles { get { return (int[])m_triangles.Clone(); } set { m_triangles = (int[])value.Clone(); } }
        public Vector2[] uv = new Vector2[0];
        public Vector3[] normals = new Vector3[0];
        public Bounds bounds;

        public void Clear() { m_vertices = new Vector3[0]; m_triangles = new int[0]; uv = new Vector2[0]; normals = new Vector3[0]; }

        public void RecalculateNormals()
        {
            normals = new Vector3[m_vertices.Length];
            for (int i = 0; i + 2 < m_triangles.Length; i += 3)
            {
                int a = m_triangles[i], b = m_triangles[i + 1], c = m_triangles[i + 2];
                Vector3 n = Vector3.Cross(m_vertices[b] - m_vertices[a], m_vertices[c] - m_vertices[a]);
                normals[a] += n; normals[b] += n; normals[c] += n;
            }
            for (int i = 0; i < normals.Length; i++) normals[i] = normals[i].normalized;
        }

        public void RecalculateBounds() { bounds = Bounds.Of(m_vertices); }
    }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh;
        public Mesh mesh { get { return sharedMesh ?? (sharedMesh = new Mesh()); } set { sharedMesh = value; } }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        Material m_material;
        public Material material { get { return m_material ?? (m_material = new Material(Shader.Find("Standard"))); } set { m_material = value; } }
        public Material sharedMaterial { get { return material; } set { m_material = value; } }
    }

    public class MeshRenderer : Renderer { }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public bool flipX;
    }

    public static class GUI
    {
        public static void Label(Rect position, string text) { Console.WriteLine("GUI.Label: " + text); }
    }
}

namespace UnityEngine.Rendering
{
    public class SortingGroup : Behaviour
    {
        public string sortingLayerName = "Default";
        public int sortingOrder;
    }
}

namespace UnityEngine.UI
{
    /// <summary>The UI module's text; nothing of it is drawn.</summary>
    public class Text : Behaviour
    {
        public string text;
    }
}

namespace UnityEngine.Video
{
    public class VideoClip : Object
    {
        public double length;
    }

    /// <summary>Plays a clip for its length; no picture.</summary>
    public class VideoPlayer : Behaviour
    {
        public VideoClip clip;
        double end = -1;
        public bool isPlaying { get { return Time.timeExact < end; } }
        public void Play() { end = Time.timeExact + (clip == null ? 0 : clip.length); }
        public void Stop() { end = -1; }
        public void SetTargetAudioSource(ushort trackIndex, AudioSource source) { }
    }
}
