// Stand-in for the Unity engine (UnityEngine): meshes, renderers, materials, lights, particles and audio as plain values.
// It renders nothing and plays no sound.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Mesh : Object
    {
        Vector3[] m_Vertices = new Vector3[0];
        Vector2[] m_UV = new Vector2[0];
        List<int[]> m_Submeshes = new List<int[]> { new int[0] };
        internal int m_Version;

        public Vector3[] vertices { get { return (Vector3[])m_Vertices.Clone(); } set { m_Vertices = (Vector3[])value.Clone(); m_Version++; } }
        public Vector2[] uv { get { return (Vector2[])m_UV.Clone(); } set { m_UV = (Vector2[])value.Clone(); } }

        public int[] triangles
        {
            get { return m_Submeshes.SelectMany(s => s).ToArray(); }
            set
            {
                m_Submeshes = new List<int[]> { (int[])value.Clone() };
                m_Version++;
            }
        }

        public int subMeshCount
        {
            get { return m_Submeshes.Count; }
            set
            {
                while (m_Submeshes.Count < value)
                    m_Submeshes.Add(new int[0]);
                m_Submeshes.RemoveRange(value, m_Submeshes.Count - value);
                m_Version++;
            }
        }

        public void SetTriangles(int[] triangles, int submesh)
        {
            m_Submeshes[submesh] = (int[])triangles.Clone();
            m_Version++;
        }

        public void SetTriangles(List<int> triangles, int submesh) { SetTriangles(triangles.ToArray(), submesh); }
        /// <summary>
        /// No normals are stored, so this does nothing, unlike Unity, which computes them.
        /// </summary>
        public void RecalculateNormals() { }
    }

    public class MeshFilter : Component
    {
        [SerializeField] Mesh m_Mesh;

        /// <summary>
        /// Both getters return the same shared mesh, unlike Unity, where mesh makes a copy for this
        /// filter on first use.
        /// </summary>
        public Mesh mesh { get { return m_Mesh; } set { m_Mesh = value; } }
        public Mesh sharedMesh { get { return m_Mesh; } set { m_Mesh = value; } }
    }

    public class Material : Object
    {
        public Color color = Color.white;
        public Vector2 mainTextureOffset;
    }

    public class Renderer : Component
    {
        [SerializeField] bool m_Enabled = true;
        [SerializeField] Material[] m_Materials = { new Material() };

        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
        public Material[] materials { get { return (Material[])m_Materials.Clone(); } set { m_Materials = (Material[])value.Clone(); } }
        /// <summary>
        /// Gives the shared material, unlike Unity, which copies it for this renderer on first use.
        /// </summary>
        public Material material { get { return m_Materials.Length > 0 ? m_Materials[0] : null; } set { m_Materials = new[] { value }; } }
        public Material sharedMaterial { get { return material; } set { material = value; } }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class SkinnedMeshRenderer : Renderer
    {
    }

    public class ParticleSystemRenderer : Renderer
    {
        [SerializeField] Mesh m_Mesh;

        public Mesh mesh { get { return m_Mesh; } set { m_Mesh = value; } }
    }

    public class ParticleSystem : Component
    {
        public void Play() { }
        public void Stop() { }
    }

    public class Light : Behaviour
    {
        public float intensity = 1f;
    }

    public class Sprite : Object
    {
    }

    public class AudioClip : Object
    {
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;

        public AudioClip lastPlayed { get; private set; }

        public void Play() { lastPlayed = clip; }
        public void PlayOneShot(AudioClip clip) { lastPlayed = clip; }
    }
}
