// Stand-in for the Unity engine: renderers, materials, shaders, meshes, render textures and particle systems that keep their state and draw nothing.
using System.Collections.Generic;

namespace UnityEngine
{
    public struct Bounds
    {
        public Bounds(Vector3 center, Vector3 size)
        {
            this.center = center;
            extents = size * 0.5f;
        }

        public Vector3 center { get; }
        public Vector3 extents { get; }

        public Vector3 size
        {
            get { return extents * 2f; }
        }
    }

    /// <summary>
    /// Vertex data kept in serialized fields, so Instantiate makes an independent copy. The getters
    /// hand out copies, as the engine does; an empty mesh answers empty arrays.
    /// </summary>
    public class Mesh : Object
    {
        [SerializeField] private Vector3[] m_vertices = new Vector3[0];
        [SerializeField] private Vector2[] m_uv = new Vector2[0];
        [SerializeField] private Color[] m_colors = new Color[0];
        [SerializeField] private Bounds m_bounds;
        [SerializeField] private bool m_readable = true;

        public Vector3[] vertices
        {
            get { return Read(m_vertices, "vertices"); }
            set
            {
                if (CanWrite("vertices"))
                {
                    m_vertices = Copy(value);
                    RecalculateBounds();
                }
            }
        }

        public Vector2[] uv
        {
            get { return Read(m_uv, "uv"); }
            set
            {
                if (CanWrite("uv"))
                {
                    m_uv = Copy(value);
                }
            }
        }

        public Color[] colors
        {
            get { return Read(m_colors, "colors"); }
            set
            {
                if (CanWrite("colors"))
                {
                    m_colors = Copy(value);
                }
            }
        }

        public Bounds bounds
        {
            get { return m_bounds; }
            set { m_bounds = value; }
        }

        /// <summary>Hands the data to the graphics card; when told to, the mesh can no longer be read or changed from code.</summary>
        public void UploadMeshData(bool markNoLongerReadable)
        {
            if (markNoLongerReadable)
            {
                m_readable = false;
            }
        }

        private T[] Read<T>(T[] data, string what)
        {
            if (!m_readable)
            {
                Debug.LogError("Mesh '" + name + "' is no longer readable: its " + what + " cannot be read.");
                return new T[0];
            }
            return Copy(data);
        }

        private bool CanWrite(string what)
        {
            if (!m_readable)
            {
                Debug.LogError("Mesh '" + name + "' is no longer readable: its " + what + " cannot be changed.");
            }
            return m_readable;
        }

        private static T[] Copy<T>(T[] data)
        {
            return data == null ? new T[0] : (T[])data.Clone();
        }

        private void RecalculateBounds()
        {
            if (m_vertices.Length == 0)
            {
                m_bounds = new Bounds(Vector3.zero, Vector3.zero);
                return;
            }
            Vector3 min = m_vertices[0];
            Vector3 max = m_vertices[0];
            foreach (Vector3 v in m_vertices)
            {
                min = Vector3.Min(min, v);
                max = Vector3.Max(max, v);
            }
            m_bounds = new Bounds((min + max) * 0.5f, max - min);
        }
    }

    public class MeshFilter : Component
    {
        [SerializeField] private Mesh m_mesh;
        private bool m_meshIsOwnCopy;

        public Mesh sharedMesh
        {
            get { return m_mesh; }
            set
            {
                m_mesh = value;
                m_meshIsOwnCopy = false;
            }
        }

        /// <summary>This filter's own copy of its mesh, made on first use (an empty mesh if it has none).</summary>
        public Mesh mesh
        {
            get
            {
                if (!m_meshIsOwnCopy)
                {
                    Mesh copy = m_mesh == null ? new Mesh() : Instantiate(m_mesh);
                    copy.name = (m_mesh == null ? "" : m_mesh.name) + " Instance";
                    m_mesh = copy;
                    m_meshIsOwnCopy = true;
                }
                return m_mesh;
            }
        }
    }

    /// <summary>A shader is known by its name; every shader is found and supported, since nothing is drawn.</summary>
    public sealed class Shader : Object
    {
        private static readonly Dictionary<string, Shader> s_shaders = new Dictionary<string, Shader>();

        public static Shader Find(string name)
        {
            if (!s_shaders.TryGetValue(name, out Shader shader))
            {
                shader = new Shader { name = name };
                s_shaders[name] = shader;
            }
            return shader;
        }

        public bool isSupported
        {
            get { return true; }
        }
    }

    /// <summary>A material's shader, main texture and named colours and numbers, kept in serialized fields so Instantiate copies them.</summary>
    public class Material : Object
    {
        private struct Property
        {
            public string Name;
            public Color Color;
            public float Number;
        }

        [SerializeField] private Shader m_shader;
        [SerializeField] private Texture m_mainTexture;
        [SerializeField] private List<Property> m_properties = new List<Property>();

        public Material(Shader shader)
        {
            m_shader = shader;
            name = shader == null ? "" : shader.name;
        }

        public Material(Material source)
        {
            m_shader = source.m_shader;
            m_mainTexture = source.m_mainTexture;
            m_properties = new List<Property>(source.m_properties);
            name = source.name;
        }

        // For Instantiate, which fills the fields itself.
        private Material()
        {
        }

        public Shader shader
        {
            get { return m_shader; }
            set { m_shader = value; }
        }

        public Texture mainTexture
        {
            get { return m_mainTexture; }
            set { m_mainTexture = value; }
        }

        public void SetColor(string propertyName, Color value)
        {
            Set(new Property { Name = propertyName, Color = value });
        }

        /// <summary>A colour never set reads as opaque white, a tint's usual starting value.</summary>
        public Color GetColor(string propertyName)
        {
            int i = m_properties.FindIndex(p => p.Name == propertyName);
            return i < 0 ? Color.white : m_properties[i].Color;
        }

        public void SetFloat(string propertyName, float value)
        {
            Set(new Property { Name = propertyName, Number = value });
        }

        public void SetInt(string propertyName, int value)
        {
            SetFloat(propertyName, value);
        }

        private void Set(Property property)
        {
            int i = m_properties.FindIndex(p => p.Name == property.Name);
            if (i < 0)
            {
                m_properties.Add(property);
            }
            else
            {
                m_properties[i] = property;
            }
        }
    }

    /// <summary>
    /// What a renderer draws with. A renderer that a scene gave no material gets a blank one on first
    /// use (missing art is a blank placeholder). Reading material gives the renderer its own copy of
    /// the shared material, once, as the engine does.
    /// </summary>
    public class Renderer : Component
    {
        [SerializeField] private bool m_enabled = true;
        [SerializeField] private Material m_sharedMaterial;
        [SerializeField] private int m_sortingOrder;
        private bool m_materialIsOwnCopy;

        public bool enabled
        {
            get { return m_enabled; }
            set { m_enabled = value; }
        }

        public int sortingOrder
        {
            get { return m_sortingOrder; }
            set { m_sortingOrder = value; }
        }

        /// <summary>
        /// The world box around what it draws: its mesh's bounds (from a MeshFilter beside it) carried
        /// through its transform, or else a unit square at its transform's position and scale.
        /// </summary>
        public Bounds bounds
        {
            get
            {
                MeshFilter filter = GetComponent<MeshFilter>();
                Bounds local = filter != null && filter.sharedMesh != null ? filter.sharedMesh.bounds : new Bounds(Vector3.zero, new Vector3(1f, 1f, 0f));
                Vector3 min = Vector3.zero;
                Vector3 max = Vector3.zero;
                for (int corner = 0; corner < 8; corner++)
                {
                    Vector3 offset = new Vector3((corner & 1) == 0 ? -1f : 1f, (corner & 2) == 0 ? -1f : 1f, (corner & 4) == 0 ? -1f : 1f);
                    Vector3 world = transform.TransformPoint(local.center + Vector3.Scale(local.extents, offset));
                    min = corner == 0 ? world : Vector3.Min(min, world);
                    max = corner == 0 ? world : Vector3.Max(max, world);
                }
                return new Bounds((min + max) * 0.5f, max - min);
            }
        }

        public Material sharedMaterial
        {
            get
            {
                if (m_sharedMaterial == null)
                {
                    m_sharedMaterial = new Material(Shader.Find("Default")) { name = "Default-Material" };
                }
                return m_sharedMaterial;
            }
            set
            {
                m_sharedMaterial = value;
                m_materialIsOwnCopy = false;
            }
        }

        public Material material
        {
            get
            {
                if (!m_materialIsOwnCopy)
                {
                    Material source = sharedMaterial;
                    m_sharedMaterial = new Material(source) { name = source.name + " (Instance)" };
                    m_materialIsOwnCopy = true;
                }
                return m_sharedMaterial;
            }
            set
            {
                m_sharedMaterial = value;
                m_materialIsOwnCopy = true;
            }
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    /// <summary>A render target of a size; nothing is drawn into it, so a camera's Render leaves it cleared to the camera's background colour.</summary>
    public class RenderTexture : Texture
    {
        internal Color m_contents = Color.clear;

        public RenderTexture(int width, int height, int depth)
        {
            this.width = width;
            this.height = height;
        }

        /// <summary>The target that ReadPixels reads from; null means the screen.</summary>
        public static RenderTexture active { get; set; }
    }

    /// <summary>Keeps whether it is playing; no particles are simulated or drawn.</summary>
    public class ParticleSystem : Component
    {
        private bool m_isPlaying;

        public bool isPlaying
        {
            get { return m_isPlaying; }
        }

        public void Play()
        {
            m_isPlaying = true;
        }

        public void Stop()
        {
            m_isPlaying = false;
        }
    }
}
