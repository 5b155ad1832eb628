// Stand-in for the Unity engine (UnityEngine): objects, game objects, components, behaviours, Instantiate and attributes.
// It renders nothing and plays no sound.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        internal bool m_Destroyed;
        string m_Name = "";

        public virtual string name { get { return m_Name; } set { m_Name = value; } }

        public static bool operator ==(Object a, Object b)
        {
            bool la = (object)a != null && !a.m_Destroyed, lb = (object)b != null && !b.m_Destroyed;
            return la && lb ? ReferenceEquals(a, b) : la == lb;
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return (object)o != null && !o.m_Destroyed; }
        public override bool Equals(object o) { return base.Equals(o); }
        public override int GetHashCode() { return base.GetHashCode(); }

        public static Object Instantiate(Object original) { return Cloner.Clone(original, null, null); }
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Cloner.Clone(original, null, (position, rotation)); }
        public static Object Instantiate(Object original, Transform parent) { return Cloner.Clone(original, parent, null); }
        public static T Instantiate<T>(T original) where T : Object { return (T)Cloner.Clone(original, null, null); }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return (T)Cloner.Clone(original, null, (position, rotation)); }
        public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Cloner.Clone(original, parent, null); }

        public static void Destroy(Object obj) { Destroy(obj, 0f); }
        public static void Destroy(Object obj, float t) { if ((object)obj != null) Host.s_DestroyQueue.Add((obj, Time.s_Time + t)); }

        /// <summary>
        /// Given an object that has a parent, this stub keeps its whole root hierarchy, whereas
        /// Unity accepts only root objects and warns otherwise.
        /// </summary>
        public static void DontDestroyOnLoad(Object obj)
        {
            GameObject go = obj as GameObject ?? (obj as Component)?.gameObject;
            if ((object)go != null)
                go.transform.root.gameObject.m_Keep = true;
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            foreach (GameObject go in Host.s_Objects)
            {
                if (go.m_Destroyed || !go.isLive || !go.activeInHierarchy)
                    continue;
                T c = go.GetComponent<T>();
                if (c != null)
                    return c;
            }
            return null;
        }
    }

    public sealed class GameObject : Object
    {
        internal List<Component> m_Components = new List<Component>();
        internal Transform m_Transform;
        internal bool m_Active = true, m_Asset, m_Keep;

        public string tag = "Untagged";
        public int layer;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name)
        {
            this.name = name;
            Host.s_Objects.Add(this);
            AddComponent(typeof(Transform));
        }

        public Transform transform { get { return m_Transform; } }
        public GameObject gameObject { get { return this; } }
        public bool activeSelf { get { return m_Active; } }

        public bool activeInHierarchy
        {
            get
            {
                for (Transform t = m_Transform; t != null; t = t.m_Parent)
                    if (!t.m_GameObject.m_Active)
                        return false;
                return true;
            }
        }

        internal bool isLive { get { return !m_Destroyed && !m_Transform.root.m_GameObject.m_Asset; } }

        public void SetActive(bool value)
        {
            if (m_Active == value)
                return;
            bool was = activeInHierarchy;
            m_Active = value;
            if (!was && activeInHierarchy && isLive && !Host.s_Building)
                Host.AwakeTree(this);
            else if (was && !value)
                Host.StopInactiveCoroutines();
        }

        public T GetComponent<T>()
        {
            foreach (Component c in m_Components)
                if (c is T t)
                    return t;
            return default(T);
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in m_Components)
                if (type.IsInstanceOfType(c))
                    return c;
            return null;
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type type)
        {
            if (type.IsInstanceOfType(m_Transform))
                return m_Transform;
            foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (GetComponent(r.m_Type) == null)
                    AddComponent(r.m_Type);
            Component c = Attach(type);
            if (c is MonoBehaviour b && !Host.s_Building && isLive && activeInHierarchy)
                Host.Awake(b);
            return c;
        }

        internal Component Attach(Type type)
        {
            Component c = (Component)Activator.CreateInstance(type, true);
            c.m_GameObject = this;
            if (c is Transform t)
            {
                Transform old = m_Transform;
                m_Transform = t;
                if (old != null)
                {
                    t.Take(old);
                    m_Components[m_Components.IndexOf(old)] = t;
                    return t;
                }
            }
            m_Components.Add(c);
            Host.Register(c);
            return c;
        }

        public void SendMessage(string methodName) { SendMessage(methodName, null); }

        /// <summary>
        /// A message that no behaviour answers is dropped silently here, whereas Unity's default
        /// RequireReceiver option logs an error.
        /// </summary>
        public void SendMessage(string methodName, object value)
        {
            if (!isLive || !activeInHierarchy)
                return;
            foreach (Component c in m_Components.ToArray())
                if (c is MonoBehaviour b && !b.m_Destroyed)
                    Host.Call(b, methodName, value);
        }

        public static GameObject Find(string name)
        {
            name = name.TrimStart('/');
            int i = name.IndexOf('/');
            string first = i < 0 ? name : name.Substring(0, i);
            foreach (GameObject go in Host.s_Objects)
            {
                if (go.m_Destroyed || go.name != first || !go.isLive || !go.activeInHierarchy)
                    continue;
                if (i < 0)
                    return go;
                Transform t = go.m_Transform.Find(name.Substring(i + 1));
                if (t != null && t.gameObject.activeInHierarchy)
                    return t.gameObject;
            }
            return null;
        }
    }

    public class Component : Object
    {
        internal GameObject m_GameObject;

        public GameObject gameObject { get { return m_GameObject; } }
        public Transform transform { get { return m_GameObject.m_Transform; } }
        public string tag { get { return m_GameObject.tag; } set { m_GameObject.tag = value; } }
        public override string name { get { return m_GameObject.name; } set { m_GameObject.name = value; } }

        public T GetComponent<T>() { return m_GameObject.GetComponent<T>(); }
    }

    public class Behaviour : Component
    {
        [SerializeField] bool m_Enabled = true;

        /// <summary>
        /// Setting enabled only flips the flag here; Unity would also send OnEnable or OnDisable.
        /// </summary>
        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool m_Awoken, m_Started;

        public Coroutine StartCoroutine(IEnumerator routine) { return Host.StartCoroutine(this, routine); }

        public void StopCoroutine(IEnumerator routine)
        {
            foreach (Coroutine c in Host.s_Coroutines)
                if (c.m_Owner == this && c.m_Routine == routine)
                    c.m_Done = true;
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null && routine.m_Owner == this)
                routine.m_Done = true;
        }

        public void StopAllCoroutines()
        {
            foreach (Coroutine c in Host.s_Coroutines)
                if (c.m_Owner == this)
                    c.m_Done = true;
        }

        public void Invoke(string methodName, float time) { InvokeRepeating(methodName, time, -1f); }

        public void InvokeRepeating(string methodName, float time, float repeatRate)
        {
            Host.s_Invokes.Add(new Host.Invocation { m_Owner = this, m_Method = methodName, m_Due = Time.s_Time + time, m_Repeat = repeatRate });
        }

        public void CancelInvoke() { Host.s_Invokes.RemoveAll(i => i.m_Owner == this); }
        public void CancelInvoke(string methodName) { Host.s_Invokes.RemoveAll(i => i.m_Owner == this && i.m_Method == methodName); }

        public static void print(object message) { Debug.Log(message); }
    }

    // Instantiate: copies the hierarchy and the serialized fields, remapping references inside the copy
    static class Cloner
    {
        static Dictionary<Type, FieldInfo[]> s_Fields = new Dictionary<Type, FieldInfo[]>();
        static readonly object s_Skip = new object();

        internal static Object Clone(Object original, Transform parent, (Vector3, Quaternion)? pose)
        {
            GameObject src = original as GameObject ?? ((Component)original).gameObject;
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject copy = Copy(src, map);
            foreach (KeyValuePair<object, object> p in new List<KeyValuePair<object, object>>(map))
                if (p.Key is Component c)
                    CopyFields(c, p.Value, map);
            Transform t = copy.m_Transform;
            if (pose.HasValue)
            {
                t.position = pose.Value.Item1;
                t.rotation = pose.Value.Item2;
            }
            else if (parent == null)
            {
                t.position = src.m_Transform.position;
                t.rotation = src.m_Transform.rotation;
            }
            if (parent != null)
                t.SetParent(parent, false);
            copy.m_Active = src.m_Active;
            if (!Host.s_Building && copy.isLive && copy.activeInHierarchy)
                Host.AwakeTree(copy);
            return (Object)map[original];
        }

        static GameObject Copy(GameObject src, Dictionary<object, object> map)
        {
            // Copies keep the original's name here, while Unity appends "(Clone)" to the name of
            // the instantiated root.
            GameObject go = new GameObject(src.name);
            go.tag = src.tag;
            go.layer = src.layer;
            go.m_Active = false;
            map[src] = go;
            foreach (Component c in src.m_Components)
                map[c] = c is Transform && !(c is RectTransform) ? go.m_Transform : go.Attach(c.GetType());
            foreach (Transform child in src.m_Transform.m_Children)
            {
                GameObject g = Copy(child.m_GameObject, map);
                g.m_Active = child.m_GameObject.m_Active;
                g.m_Transform.SetParent(go.m_Transform, false);
            }
            return go;
        }

        static FieldInfo[] Fields(Type type)
        {
            if (!s_Fields.TryGetValue(type, out FieldInfo[] fields))
            {
                var list = new List<FieldInfo>();
                for (Type t = type; t != null && t != typeof(Object); t = t.BaseType)
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if ((f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute)))
                            list.Add(f);
                s_Fields[type] = fields = list.ToArray();
            }
            return fields;
        }

        static void CopyFields(object src, object dst, Dictionary<object, object> map)
        {
            foreach (FieldInfo f in Fields(src.GetType()))
            {
                object v = CopyValue(f.GetValue(src), map);
                if (v != s_Skip)
                    f.SetValue(dst, v);
            }
        }

        static object CopyValue(object v, Dictionary<object, object> map)
        {
            if (v == null || v is string)
                return v;
            if (v is Object o)
                return map.TryGetValue(o, out object c) ? c : o;
            // A delegate field is carried over here, rebound to the copy when its target was
            // cloned; Unity's serializer does not keep plain C# delegates, so in Unity the copy
            // keeps only what its own initializer gives.
            if (v is Delegate d)
                return d.Target != null && map.TryGetValue(d.Target, out object t) ? Delegate.CreateDelegate(d.GetType(), t, d.Method) : d;
            Type type = v.GetType();
            if (type.IsValueType)
                return v;
            if (v is Array a && a.Rank == 1)
            {
                Array r = Array.CreateInstance(type.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++)
                {
                    object e = CopyValue(a.GetValue(i), map);
                    r.SetValue(e == s_Skip ? null : e, i);
                }
                return r;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList r = (IList)Activator.CreateInstance(type);
                foreach (object e in (IList)v)
                {
                    object x = CopyValue(e, map);
                    r.Add(x == s_Skip ? null : x);
                }
                return r;
            }
            if (type.IsDefined(typeof(SerializableAttribute), false) && !(type.Namespace ?? "").StartsWith("System"))
            {
                object r = Activator.CreateInstance(type, true);
                CopyFields(v, r, map);
                return r;
            }
            return s_Skip;
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute { }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public sealed class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header) { }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class TooltipAttribute : Attribute
    {
        public TooltipAttribute(string tooltip) { }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class RangeAttribute : Attribute
    {
        public RangeAttribute(float min, float max) { }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        internal Type m_Type;

        public RequireComponent(Type type) { m_Type = type; }
    }
}
