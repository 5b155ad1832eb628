// Stand-in for the Unity engine (UnityEngine, UnityEngine.SceneManagement): the player loop driven by Host,
// Time, coroutines, Invoke and scene loading. It renders nothing and plays no sound.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static class Host
    {
        internal class Invocation
        {
            internal MonoBehaviour m_Owner;
            internal string m_Method;
            internal double m_Due;
            internal float m_Repeat;
        }

        internal static List<GameObject> s_Objects = new List<GameObject>();
        internal static List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
        internal static List<Collider> s_Colliders = new List<Collider>();
        internal static List<Animator> s_Animators = new List<Animator>();
        internal static List<Coroutine> s_Coroutines = new List<Coroutine>();
        internal static List<Invocation> s_Invokes = new List<Invocation>();
        internal static List<(Object, double)> s_DestroyQueue = new List<(Object, double)>();
        internal static bool s_Building, s_LoadPending;
        static Action s_Builder;
        static Dictionary<(Type, string), MethodInfo> s_Methods = new Dictionary<(Type, string), MethodInfo>();

        public static float FrameStep = 1f / 30f;
        public static event Action OnReset;

        public static void MakePrefab(GameObject go) { go.m_Asset = true; }

        public static void Load(Action build)
        {
            s_Builder = build;
            Build();
        }

        static void Build()
        {
            s_Building = true;
            try
            {
                s_Builder();
            }
            finally
            {
                s_Building = false;
            }
            for (int i = 0; i < s_Behaviours.Count; i++)
            {
                MonoBehaviour b = s_Behaviours[i];
                if (!b.m_Awoken && !b.m_Destroyed && b.m_GameObject.isLive && b.m_GameObject.activeInHierarchy)
                    Awake(b);
            }
        }

        public static void Run(float seconds)
        {
            double end = Time.s_Time + seconds - 1e-4;
            while (Time.s_Time < end)
                Frame();
        }

        public static void Frame()
        {
            Time.frameCount++;
            Time.s_Time += FrameStep;
            Resume(true);
            Physics.CheckTriggers();
            foreach (MonoBehaviour b in s_Behaviours.ToArray())
                if (!b.m_Started && Runs(b))
                {
                    b.m_Started = true;
                    if (Call(b, "Start", null) is IEnumerator e)
                        StartCoroutine(b, e);
                }
            // The loop sends Update and LateUpdate but never FixedUpdate, OnEnable, OnDisable or
            // OnDestroy, all of which Unity sends; coroutines waiting for WaitForFixedUpdate still
            // resume in the pass earlier in the frame.
            Each("Update");
            foreach (Invocation i in s_Invokes.ToArray())
            {
                if (i.m_Due > Time.s_Time || !s_Invokes.Contains(i))
                    continue;
                if (i.m_Repeat < 0f || i.m_Owner.m_Destroyed)
                    s_Invokes.Remove(i);
                else
                    i.m_Due += Math.Max(i.m_Repeat, 1e-4f);
                if (!i.m_Owner.m_Destroyed)
                    Call(i.m_Owner, i.m_Method, null);
            }
            Resume(false);
            foreach (Animator a in s_Animators.ToArray())
                a.Tick();
            Each("LateUpdate");
            Input.EndFrame();
            ProcessDestroy(false);
            if (s_LoadPending)
            {
                s_LoadPending = false;
                foreach (GameObject go in s_Objects.ToArray())
                    if (go.m_Transform.m_Parent == null && !go.m_Keep && go.isLive)
                        DestroyNow(go);
                ProcessDestroy(true);
                Build();
            }
        }

        public static void Pause(bool paused) { Broadcast("OnApplicationPause", paused); }
        public static void Quit() { Broadcast("OnApplicationQuit", null); }

        public static void Reset()
        {
            foreach (GameObject go in s_Objects.ToArray())
                DestroyNow(go);
            ProcessDestroy(true);
            s_Coroutines.Clear();
            s_Invokes.Clear();
            s_DestroyQueue.Clear();
            s_LoadPending = false;
            Time.s_Time = 0;
            Time.frameCount = 0;
            Input.Clear();
            PlayerPrefs.Forget();
            Physics.s_Overlaps.Clear();
            OnReset?.Invoke();
        }

        internal static void LoadScene() { s_LoadPending = true; }

        static bool Runs(MonoBehaviour b)
        {
            return !b.m_Destroyed && b.enabled && b.m_Awoken && b.m_GameObject.isLive && b.m_GameObject.activeInHierarchy;
        }

        static void Each(string method)
        {
            foreach (MonoBehaviour b in s_Behaviours.ToArray())
                if (b.m_Started && Runs(b))
                    Call(b, method, null);
        }

        static void Broadcast(string method, object arg)
        {
            foreach (MonoBehaviour b in s_Behaviours.ToArray())
                if (!b.m_Destroyed && b.m_GameObject.isLive)
                    Call(b, method, arg);
        }

        internal static void Register(Component c)
        {
            if (c is MonoBehaviour b)
                s_Behaviours.Add(b);
            else if (c is Collider col)
                s_Colliders.Add(col);
            else if (c is Animator a)
                s_Animators.Add(a);
        }

        internal static void Awake(MonoBehaviour b)
        {
            b.m_Awoken = true;
            Call(b, "Awake", null);
        }

        internal static void AwakeTree(GameObject go)
        {
            foreach (Component c in go.m_Components.ToArray())
                if (c is MonoBehaviour b && !b.m_Awoken && !b.m_Destroyed)
                    Awake(b);
            foreach (Transform t in go.m_Transform.m_Children.ToArray())
                if (t.m_GameObject.m_Active)
                    AwakeTree(t.m_GameObject);
        }

        // methods of the game's own classes by name, private ones included
        internal static MethodInfo FindMethod(Type type, string name)
        {
            if (s_Methods.TryGetValue((type, name), out MethodInfo m))
                return m;
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && m == null; t = t.BaseType)
                foreach (MethodInfo mi in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (mi.Name == name && mi.GetParameters().Length <= 1)
                    {
                        m = mi;
                        break;
                    }
            return s_Methods[(type, name)] = m;
        }

        internal static object Call(MonoBehaviour b, string method, object arg)
        {
            MethodInfo m = FindMethod(b.GetType(), method);
            if (m == null)
                return null;
            try
            {
                return m.Invoke(b, m.GetParameters().Length == 1 ? new[] { arg } : null);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogError(e.InnerException);
                return null;
            }
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (!owner.m_GameObject.isLive || !owner.m_GameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var c = new Coroutine { m_Owner = owner, m_Routine = routine };
            c.m_Stack.Push(routine);
            s_Coroutines.Add(c);
            Advance(c);
            return c;
        }

        static void Advance(Coroutine c)
        {
            while (!c.m_Done)
            {
                IEnumerator top = c.m_Stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogError(e);
                    c.m_Done = true;
                    return;
                }
                if (!more)
                {
                    c.m_Stack.Pop();
                    c.m_Done = c.m_Stack.Count == 0;
                    continue;
                }
                object y = top.Current;
                if (y is IEnumerator e2)
                {
                    c.m_Stack.Push(e2);
                    continue;
                }
                c.m_Wait = y;
                c.m_Frame = Time.frameCount;
                if (y is WaitForSeconds w)
                    c.m_Until = Time.s_Time + w.m_Seconds - 1e-5;
                return;
            }
        }

        static void Resume(bool fixedStep)
        {
            foreach (Coroutine c in s_Coroutines.ToArray())
            {
                if (c.m_Owner.m_Destroyed || c.m_Owner.m_GameObject.m_Destroyed)
                    c.m_Done = true;
                if (c.m_Done || Time.frameCount <= c.m_Frame || (c.m_Wait is WaitForFixedUpdate) != fixedStep)
                    continue;
                if (c.m_Wait is WaitForSeconds && Time.s_Time < c.m_Until || c.m_Wait is Coroutine w && !w.m_Done)
                    continue;
                Advance(c);
            }
            s_Coroutines.RemoveAll(c => c.m_Done);
        }

        internal static void StopInactiveCoroutines()
        {
            foreach (Coroutine c in s_Coroutines)
                if (!c.m_Owner.m_GameObject.activeInHierarchy)
                    c.m_Done = true;
        }

        static void ProcessDestroy(bool all)
        {
            foreach ((Object o, double due) in s_DestroyQueue.ToArray())
                if (all || due <= Time.s_Time + 1e-5)
                {
                    s_DestroyQueue.Remove((o, due));
                    DestroyNow(o);
                }
            s_Objects.RemoveAll(o => o.m_Destroyed);
            s_Behaviours.RemoveAll(o => o.m_Destroyed);
            s_Colliders.RemoveAll(o => o.m_Destroyed);
            s_Animators.RemoveAll(o => o.m_Destroyed);
        }

        /// <summary>
        /// A Transform given to Destroy is silently left in place here, whereas Unity refuses it
        /// with an error.
        /// </summary>
        static void DestroyNow(Object o)
        {
            if (o.m_Destroyed)
                return;
            if (o is GameObject go)
            {
                go.m_Transform.m_Parent?.m_Children.Remove(go.m_Transform);
                go.m_Transform.m_Parent = null;
                DestroyTree(go);
            }
            else if (o is Component c && !(c is Transform))
            {
                c.m_GameObject.m_Components.Remove(c);
                c.m_Destroyed = true;
            }
        }

        static void DestroyTree(GameObject go)
        {
            go.m_Destroyed = true;
            foreach (Component c in go.m_Components)
                c.m_Destroyed = true;
            foreach (Transform t in go.m_Transform.m_Children)
                DestroyTree(t.m_GameObject);
        }
    }

    public static class Time
    {
        internal static double s_Time;

        public static float time { get { return (float)s_Time; } }
        /// <summary>
        /// Every frame lasts exactly FrameStep here, so deltaTime never varies as it does in Unity.
        /// </summary>
        public static float deltaTime { get { return Host.FrameStep; } }
        public static float fixedDeltaTime { get { return Host.FrameStep; } }
        public static int frameCount { get; internal set; }
    }

    public class YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour m_Owner;
        internal IEnumerator m_Routine;
        internal Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        internal object m_Wait;
        internal int m_Frame;
        internal double m_Until;
        internal bool m_Done;
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float m_Seconds;

        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }

    public sealed class WaitForFixedUpdate : YieldInstruction
    {
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>
        /// Any index or name reloads the scene last passed to Host.Load here, whereas Unity loads
        /// the scene the argument names.
        /// </summary>
        public static void LoadScene(int sceneBuildIndex) { Host.LoadScene(); }
        public static void LoadScene(string sceneName) { Host.LoadScene(); }
    }
}
