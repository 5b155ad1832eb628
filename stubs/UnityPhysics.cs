// Stand-in for the Unity engine (UnityEngine): colliders, raycasts, CharacterController movement and triggers.
// It renders nothing and plays no sound.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public struct RaycastHit
    {
        public Collider collider;
        public Vector3 point, normal;
        public float distance;

        public Transform transform { get { return collider != null ? collider.transform : null; } }
    }

    public class Collider : Component
    {
        [SerializeField] bool m_Enabled = true;
        [SerializeField] bool m_IsTrigger;

        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
        public bool isTrigger { get { return m_IsTrigger; } set { m_IsTrigger = value; } }
        public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }

        internal bool active { get { return m_Enabled && !m_Destroyed && m_GameObject.isLive && m_GameObject.activeInHierarchy; } }

        // boxes (or triangle boxes) of this collider inside the region
        internal virtual void Collect(Bounds region, List<Bounds> boxes) { boxes.Add(bounds); }

        // nearest hit along a unit direction; a ray starting inside a box does not hit it
        internal virtual bool Raycast(Vector3 o, Vector3 d, float max, ref RaycastHit hit)
        {
            Bounds b = bounds;
            float near;
            int axis;
            if (b.Contains(o) || !RayBox(b, o, d, max, out near, out axis) || axis < 0 || near >= hit.distance)
                return false;
            Vector3 n = Vector3.zero;
            n[axis] = d[axis] > 0f ? -1f : 1f;
            hit = new RaycastHit { collider = this, point = o + d * near, normal = n, distance = near };
            return true;
        }

        // slab test: where the ray enters the box within max, and across which axis (-1: it starts inside)
        internal static bool RayBox(Bounds b, Vector3 o, Vector3 d, float max, out float near, out int axis)
        {
            float far = max;
            near = 0f;
            axis = -1;
            for (int i = 0; i < 3; i++)
            {
                if (Math.Abs(d[i]) < 1e-9f)
                {
                    if (o[i] < b.min[i] || o[i] > b.max[i])
                        return false;
                    continue;
                }
                float t1 = (b.min[i] - o[i]) / d[i], t2 = (b.max[i] - o[i]) / d[i];
                if (t1 > t2)
                    (t1, t2) = (t2, t1);
                if (t1 > near)
                {
                    near = t1;
                    axis = i;
                }
                far = Math.Min(far, t2);
                if (near > far)
                    return false;
            }
            return true;
        }
    }

    public class BoxCollider : Collider
    {
        [SerializeField] Vector3 m_Center;
        [SerializeField] Vector3 m_Size = Vector3.one;

        public Vector3 center { get { return m_Center; } set { m_Center = value; } }
        public Vector3 size { get { return m_Size; } set { m_Size = value; } }

        public override Bounds bounds
        {
            get
            {
                Vector3 min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue), max = -min;
                for (int i = 0; i < 8; i++)
                {
                    Vector3 c = new Vector3((i & 1) == 0 ? -0.5f : 0.5f, (i & 2) == 0 ? -0.5f : 0.5f, (i & 4) == 0 ? -0.5f : 0.5f);
                    Vector3 p = transform.TransformPoint(m_Center + Vector3.Scale(c, m_Size));
                    min = Vector3.Min(min, p);
                    max = Vector3.Max(max, p);
                }
                // Raycasts, movement and triggers all use this axis-aligned world box, so a
                // rotated box collider fills more space than in Unity, which tests the rotated box
                // itself.
                return new Bounds((min + max) * 0.5f, max - min);
            }
        }
    }

    public class MeshCollider : Collider
    {
        const float k_Cell = 4f;
        [SerializeField] Mesh m_Mesh;
        Vector3[] m_Tris;
        Bounds m_Bounds;
        Dictionary<(int, int, int), List<int>> m_Grid;
        Mesh m_BuiltMesh;
        int m_BuiltVersion;
        Vector3 m_BuiltPos, m_BuiltScale;
        Quaternion m_BuiltRot;

        public Mesh sharedMesh { get { return m_Mesh; } set { m_Mesh = value; m_Tris = null; } }

        public override Bounds bounds
        {
            get
            {
                Build();
                return m_Bounds;
            }
        }

        // world triangles bucketed by grid cell; rebuilt when the mesh or the transform changed
        void Build()
        {
            Transform t = transform;
            Vector3 pos = t.position, scale = t.lossyScale;
            Quaternion rot = t.rotation;
            if (m_Tris != null && m_BuiltMesh == m_Mesh && (m_Mesh == null || m_BuiltVersion == m_Mesh.m_Version) && pos == m_BuiltPos && rot == m_BuiltRot && scale == m_BuiltScale)
                return;
            m_BuiltMesh = m_Mesh;
            m_BuiltPos = pos;
            m_BuiltRot = rot;
            m_BuiltScale = scale;
            m_Grid = new Dictionary<(int, int, int), List<int>>();
            if (m_Mesh == null)
            {
                m_Tris = new Vector3[0];
                m_Bounds = new Bounds(pos, Vector3.zero);
                return;
            }
            m_BuiltVersion = m_Mesh.m_Version;
            Vector3[] v = m_Mesh.vertices;
            int[] tri = m_Mesh.triangles;
            Vector3[] w = new Vector3[v.Length];
            for (int i = 0; i < v.Length; i++)
                w[i] = t.TransformPoint(v[i]);
            m_Tris = new Vector3[tri.Length];
            Vector3 min = pos, max = pos;
            for (int i = 0; i < tri.Length; i++)
            {
                m_Tris[i] = w[tri[i]];
                min = i == 0 ? m_Tris[i] : Vector3.Min(min, m_Tris[i]);
                max = i == 0 ? m_Tris[i] : Vector3.Max(max, m_Tris[i]);
            }
            m_Bounds = new Bounds((min + max) * 0.5f, max - min);
            for (int i = 0; i + 2 < m_Tris.Length; i += 3)
            {
                Bounds b = TriBounds(i);
                ForCells(b, key =>
                {
                    if (!m_Grid.TryGetValue(key, out List<int> list))
                        m_Grid[key] = list = new List<int>();
                    list.Add(i);
                });
            }
        }

        Bounds TriBounds(int i)
        {
            Vector3 min = Vector3.Min(Vector3.Min(m_Tris[i], m_Tris[i + 1]), m_Tris[i + 2]);
            Vector3 max = Vector3.Max(Vector3.Max(m_Tris[i], m_Tris[i + 1]), m_Tris[i + 2]);
            return new Bounds((min + max) * 0.5f, max - min);
        }

        static void ForCells(Bounds b, Action<(int, int, int)> action)
        {
            Vector3 min = b.min, max = b.max;
            for (int x = Mathf.FloorToInt(min.x / k_Cell); x <= Mathf.FloorToInt(max.x / k_Cell); x++)
                for (int y = Mathf.FloorToInt(min.y / k_Cell); y <= Mathf.FloorToInt(max.y / k_Cell); y++)
                    for (int z = Mathf.FloorToInt(min.z / k_Cell); z <= Mathf.FloorToInt(max.z / k_Cell); z++)
                        action((x, y, z));
        }

        // triangle indices in the cells of a region, each once
        List<int> Near(Bounds region)
        {
            var found = new HashSet<int>();
            var result = new List<int>();
            ForCells(region, key =>
            {
                if (m_Grid.TryGetValue(key, out List<int> list))
                    foreach (int i in list)
                        if (found.Add(i))
                            result.Add(i);
            });
            return result;
        }

        internal override void Collect(Bounds region, List<Bounds> boxes)
        {
            Build();
            foreach (int i in Near(region))
            {
                Bounds b = TriBounds(i);
                if (b.Intersects(region))
                    boxes.Add(b);
            }
        }

        internal override bool Raycast(Vector3 o, Vector3 d, float max, ref RaycastHit hit)
        {
            Build();
            Bounds b = m_Bounds;
            b.extents += new Vector3(1e-3f, 1e-3f, 1e-3f);
            float near = 0f;
            int axis;
            if (!b.Contains(o) && !RayBox(b, o, d, max, out near, out axis))
                return false;
            float far = Math.Min(max, near + b.size.magnitude);
            Vector3 a = o + d * near, e = o + d * far;
            bool got = false;
            foreach (int i in Near(new Bounds((a + e) * 0.5f, Vector3.Max(a, e) - Vector3.Min(a, e))))
            {
                Vector3 p0 = m_Tris[i], e1 = m_Tris[i + 1] - p0, e2 = m_Tris[i + 2] - p0;
                Vector3 pv = Vector3.Cross(d, e2);
                float det = Vector3.Dot(e1, pv);
                if (Math.Abs(det) < 1e-12f)
                    continue;
                Vector3 tv = o - p0;
                float u = Vector3.Dot(tv, pv) / det;
                if (u < 0f || u > 1f)
                    continue;
                Vector3 qv = Vector3.Cross(tv, e1);
                float v = Vector3.Dot(d, qv) / det;
                if (v < 0f || u + v > 1f)
                    continue;
                float dist = Vector3.Dot(e2, qv) / det;
                if (dist < 0f || dist > max || dist >= hit.distance)
                    continue;
                Vector3 n = Vector3.Cross(e1, e2).normalized;
                // Triangles are hit from either side here, with the normal turned against the ray;
                // Unity by default does not let raycasts hit the back faces of mesh colliders.
                if (Vector3.Dot(n, d) > 0f)
                    n = -n;
                hit = new RaycastHit { collider = this, point = o + d * dist, normal = n, distance = dist };
                got = true;
            }
            return got;
        }
    }

    public class CharacterController : Collider
    {
        const float k_Skin = 1e-4f;
        [SerializeField] float m_Height = 2f;
        [SerializeField] float m_Radius = 0.5f;
        [SerializeField] Vector3 m_Center;

        public float height { get { return m_Height; } set { m_Height = value; } }
        public float radius { get { return m_Radius; } set { m_Radius = value; } }
        public Vector3 center { get { return m_Center; } set { m_Center = value; } }
        public bool isGrounded { get; private set; }
        public Vector3 velocity { get; private set; }

        public override Bounds bounds
        {
            // The controller is treated as this upright box, not Unity's capsule, and the
            // transform's rotation and scale are not applied to its size.
            get { return new Bounds(transform.TransformPoint(m_Center), new Vector3(2f * m_Radius, Math.Max(m_Height, 2f * m_Radius), 2f * m_Radius)); }
        }

        // moves its box per axis (y, x, z) in sub-steps, stopping at the first non-trigger collider in the way
        public void Move(Vector3 motion)
        {
            // Unlike Unity's Move, this returns no CollisionFlags and has no step offset, slope
            // limit or skin width; blocked motion on one axis stops that axis without sliding up
            // slopes.
            if (!enabled)
                return;
            Vector3 start = transform.position, done = Vector3.zero;
            int steps = Math.Max(1, Mathf.CeilToInt(Math.Max(Math.Abs(motion.x), Math.Max(Math.Abs(motion.y), Math.Abs(motion.z))) / 0.25f));
            bool grounded = false;
            var boxes = new List<Bounds>();
            Bounds me = bounds;
            foreach (int axis in new[] { 1, 0, 2 })
                for (int s = 0; s < steps; s++)
                {
                    float step = motion[axis] / steps;
                    if (step == 0f)
                        break;
                    Vector3 delta = Vector3.zero;
                    delta[axis] = step;
                    Bounds region = me;
                    region.center += delta * 0.5f;
                    region.extents += new Vector3(Math.Abs(delta.x), Math.Abs(delta.y), Math.Abs(delta.z)) * 0.5f;
                    boxes.Clear();
                    foreach (Collider c in Host.s_Colliders)
                        if (c != this && !c.isTrigger && c.active && c.bounds.Intersects(region))
                            c.Collect(region, boxes);
                    float allowed = Math.Abs(step);
                    foreach (Bounds b in boxes)
                        allowed = Math.Min(allowed, Room(me, b, axis, step > 0f));
                    bool blocked = allowed < Math.Abs(step);
                    delta[axis] = Math.Sign(step) * allowed;
                    me.center += delta;
                    done += delta;
                    if (blocked)
                    {
                        grounded |= axis == 1 && step < 0f;
                        break;
                    }
                }
            transform.position = start + done;
            isGrounded = grounded;
            velocity = done / Time.deltaTime;
        }

        // free distance from box a to box b along an axis; overlaps present at the start and mere touching are ignored
        static float Room(Bounds a, Bounds b, int axis, bool positive)
        {
            for (int i = 0; i < 3; i++)
                if (i != axis && (a.min[i] >= b.max[i] - k_Skin || a.max[i] <= b.min[i] + k_Skin))
                    return float.MaxValue;
            float gap = positive ? b.min[axis] - a.max[axis] : a.min[axis] - b.max[axis];
            return gap < -k_Skin ? float.MaxValue : Math.Max(0f, gap);
        }
    }

    public static class Physics
    {
        internal static HashSet<(Collider, Collider)> s_Overlaps = new HashSet<(Collider, Collider)>();

        public static Vector3 gravity = new Vector3(0f, -9.81f, 0f);

        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = float.PositiveInfinity, int layerMask = -5)
        {
            return Raycast(origin, direction, out RaycastHit hit, maxDistance, layerMask);
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = -5)
        {
            hitInfo = new RaycastHit { distance = float.PositiveInfinity };
            direction = direction.normalized;
            bool got = false;
            foreach (Collider c in Host.s_Colliders)
                if ((layerMask & (1 << c.gameObject.layer)) != 0 && c.active)
                    got |= c.Raycast(origin, direction, maxDistance, ref hitInfo);
            if (!got)
                hitInfo = default(RaycastHit);
            return got;
        }

        // once a frame: strict bounds overlaps of pairs with a trigger, compared with the last frame
        internal static void CheckTriggers()
        {
            var all = new List<Collider>();
            var boxes = new List<Bounds>();
            var listens = new List<bool>();
            foreach (Collider c in Host.s_Colliders)
                if (c.active)
                {
                    all.Add(c);
                    boxes.Add(c.bounds);
                    listens.Add(Listens(c.gameObject));
                }
            var now = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < all.Count; i++)
                for (int j = i + 1; j < all.Count; j++)
                    if ((all[i].isTrigger || all[j].isTrigger) && (listens[i] || listens[j]) && all[i].gameObject != all[j].gameObject && Overlap(boxes[i], boxes[j]))
                        now.Add((all[i], all[j]));
            // Only OnTriggerEnter and OnTriggerExit are sent; Unity also sends OnTriggerStay each
            // physics step while a pair keeps overlapping.
            foreach ((Collider a, Collider b) in s_Overlaps)
                if (!now.Contains((a, b)))
                    Send(a, b, "OnTriggerExit");
            foreach ((Collider a, Collider b) in now)
                if (!s_Overlaps.Contains((a, b)))
                    Send(a, b, "OnTriggerEnter");
            s_Overlaps = now;
        }

        static bool Listens(GameObject go)
        {
            foreach (Component c in go.m_Components)
                if (c is MonoBehaviour && (Host.FindMethod(c.GetType(), "OnTriggerEnter") != null || Host.FindMethod(c.GetType(), "OnTriggerExit") != null))
                    return true;
            return false;
        }

        static bool Overlap(Bounds a, Bounds b)
        {
            Vector3 p = a.min, q = a.max, r = b.min, s = b.max;
            return p.x < s.x && q.x > r.x && p.y < s.y && q.y > r.y && p.z < s.z && q.z > r.z;
        }

        static void Send(Collider a, Collider b, string message)
        {
            foreach ((Collider to, Collider other) in new[] { (a, b), (b, a) })
                if (!to.m_GameObject.m_Destroyed)
                    foreach (Component c in to.m_GameObject.m_Components.ToArray())
                        if (c is MonoBehaviour m && !m.m_Destroyed)
                            Host.Call(m, message, other);
        }
    }
}
