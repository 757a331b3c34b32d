// Stand-in for the Unity engine: the frame loop. EngineLoop.RunFrame() runs one frame:
// Start, Update, coroutines, Invoke, LateUpdate, then the destroys and the level load that
// the frame asked for. Messages (Awake, Update, SendMessage...) are found by method name.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static class EngineLoop
    {
        static readonly List<GameObject> s_objects = new List<GameObject>();
        static readonly List<Behaviour> s_behaviours = new List<Behaviour>();
        static readonly List<KeyValuePair<Object, float>> s_destroys = new List<KeyValuePair<Object, float>>();
        static readonly Dictionary<string, Type> s_types = new Dictionary<string, Type>();
        static readonly Dictionary<(Type, string), MethodInfo[]> s_methods = new Dictionary<(Type, string), MethodInfo[]>();
        internal static readonly Dictionary<string, GameObject> s_resources = new Dictionary<string, GameObject>();

        /// <summary>Called with the level's name when a level is loaded, after the objects
        /// that are not kept are destroyed: the start builds the level's objects here.</summary>
        public static event Action<string> LevelLoading;

        /// <summary>A prefab: an object that is not in the scene, to be copied with Instantiate.
        /// The start makes with it the prefabs that the unwritten scenes would hold.</summary>
        public static GameObject Prefab(string name)
        {
            return new GameObject(name, false);
        }

        /// <summary>Makes Resources.Load of that path give the prefab, as the project's resources would.</summary>
        public static void Resource(string path, GameObject prefab)
        {
            s_resources[path] = prefab;
        }

        internal static void Register(GameObject go)
        {
            s_objects.Add(go);
        }

        internal static void Track(Behaviour b)
        {
            s_behaviours.Add(b);
        }

        internal static IEnumerable<GameObject> Objects()
        {
            return s_objects.ToArray();
        }

        internal static IEnumerable<GameObject> Roots()
        {
            return s_objects.FindAll(go => go.transform.parent == null);
        }

        internal static IEnumerable<Object> AllActive(Type type)
        {
            foreach (GameObject go in s_objects.ToArray())
            {
                if (!go.activeInHierarchy)
                {
                    continue;
                }
                if (type.IsInstanceOfType(go))
                {
                    yield return go;
                }
                foreach (Component c in go.GetComponents(type))
                {
                    yield return c;
                }
            }
        }

        internal static Type FindType(string name)
        {
            if (s_types.TryGetValue(name, out Type found))
            {
                return found;
            }
            foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type t = a.GetType(name) ?? a.GetType("UnityEngine." + name);
                if (t != null)
                {
                    return s_types[name] = t;
                }
            }
            return null;
        }

        static MethodInfo[] Methods(Type type, string name)
        {
            if (!s_methods.TryGetValue((type, name), out MethodInfo[] found))
            {
                var list = new List<MethodInfo>();
                for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (m.Name == name && m.GetParameters().Length <= 1 && !list.Exists(x => x.GetBaseDefinition() == m.GetBaseDefinition()))
                        {
                            list.Add(m);
                        }
                    }
                }
                s_methods[(type, name)] = found = list.ToArray();
            }
            return found;
        }

        /// <summary>Calls the method of that name, with the value when it takes one.</summary>
        internal static object CallMethod(object target, string name, object value, out bool found)
        {
            MethodInfo[] ms = Methods(target.GetType(), name);
            found = ms.Length > 0;
            if (!found)
            {
                return null;
            }
            MethodInfo m = Array.Find(ms, x => x.GetParameters().Length == (value == null ? 0 : 1)) ?? ms[0];
            ParameterInfo[] ps = m.GetParameters();
            object[] args = ps.Length == 0 ? null : new object[] { value ?? (ps[0].ParameterType.IsValueType ? Activator.CreateInstance(ps[0].ParameterType) : null) };
            try
            {
                return m.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
                return null;
            }
        }

        internal static bool CallMessage(object target, string name, object value)
        {
            object ret = CallMethod(target, name, value, out bool found);
            if (ret is IEnumerator routine && target is MonoBehaviour mb)
            {
                mb.StartCoroutine(routine);
            }
            return found;
        }

        /// <summary>Runs one frame of the engine.</summary>
        public static void RunFrame()
        {
            // One frame here runs Start, Update, coroutines and Invoke, LateUpdate, then the due
            // destroys and any pending level load. No FixedUpdate is ever called, unlike Unity's
            // loop, which runs FixedUpdate on its own fixed timestep.
            Time.Advance();
            Behaviour[] all = s_behaviours.ToArray();
            foreach (Behaviour b in all)
            {
                if (b.isActiveAndEnabled && !b.m_destroyed && !b.m_started)
                {
                    b.m_started = true;
                    CallMessage(b, "Start", null);
                }
            }
            foreach (Behaviour b in all)
            {
                if (b.isActiveAndEnabled && !b.m_destroyed && b.m_started)
                {
                    CallMessage(b, "Update", null);
                }
            }
            foreach (Behaviour b in all)
            {
                if (b is MonoBehaviour mb && !mb.m_destroyed && mb.gameObject.activeInHierarchy)
                {
                    foreach (Coroutine co in mb.m_coroutines.ToArray())
                    {
                        co.Step();
                    }
                    mb.m_coroutines.RemoveAll(co => co.Done);
                    foreach (MonoBehaviour.InvokeEntry e in mb.m_invokes.ToArray())
                    {
                        if (e.time <= Time.time && mb.m_invokes.Contains(e))
                        {
                            mb.m_invokes.Remove(e);
                            CallMessage(mb, e.method, null);
                        }
                    }
                }
            }
            foreach (Behaviour b in all)
            {
                if (b.isActiveAndEnabled && !b.m_destroyed && b.m_started)
                {
                    CallMessage(b, "LateUpdate", null);
                }
            }
            foreach (KeyValuePair<Object, float> d in s_destroys.ToArray())
            {
                if (d.Value <= Time.time)
                {
                    s_destroys.Remove(d);
                    DestroyNow(d.Key);
                }
            }
            s_behaviours.RemoveAll(b => b.m_destroyed);
            Application.LoadPendingLevel();
        }

        internal static void ScheduleDestroy(Object obj, float time)
        {
            s_destroys.Add(new KeyValuePair<Object, float>(obj, time));
        }

        internal static void DestroyNow(Object obj)
        {
            if (Object.IsNull(obj))
            {
                return;
            }
            if (obj is GameObject go)
            {
                foreach (Transform t in go.transform.m_children.ToArray())
                {
                    DestroyNow(t.gameObject);
                }
                go.DeactivateTree();
                foreach (Component c in go.m_components.ToArray())
                {
                    DestroyComponent(c);
                }
                go.m_destroyed = true;
                go.transform.SetParentInternal(null);
                s_objects.Remove(go);
            }
            else if (obj is Transform tr)
            {
                // Destroying a Transform here destroys its whole object, whereas Unity refuses to
                // destroy a Transform component and logs an error telling the caller to destroy
                // the game object instead.
                DestroyNow(tr.gameObject);
            }
            else if (obj is Component c)
            {
                if (c is Behaviour b)
                {
                    b.Deactivate();
                }
                DestroyComponent(c);
                c.gameObject.m_components.Remove(c);
            }
            else
            {
                obj.m_destroyed = true;
            }
        }

        static void DestroyComponent(Component c)
        {
            if (c is Behaviour b && b.m_awoken)
            {
                CallMessage(b, "OnDestroy", null);
            }
            (c as MonoBehaviour)?.m_coroutines.Clear();
            c.m_destroyed = true;
        }

        internal static void RaiseLevelLoading(string name)
        {
            LevelLoading?.Invoke(name);
        }

        /// <summary>Destroys every object that is not kept on a level load.</summary>
        internal static void ClearLevel(string name)
        {
            foreach (GameObject go in Roots())
            {
                if (!go.m_keepOnLoad)
                {
                    DestroyNow(go);
                }
            }
            LevelLoading?.Invoke(name);
            foreach (Behaviour b in s_behaviours.ToArray())
            {
                if (b.isActiveAndEnabled)
                {
                    // OnLevelWasLoaded always receives 0 in this stub, whereas Unity passes the
                    // index of the level that was loaded.
                    CallMessage(b, "OnLevelWasLoaded", 0);
                }
            }
        }

        /// <summary>Destroys every object, kept or not: a new start of the engine.</summary>
        public static void Reset()
        {
            foreach (GameObject go in Roots())
            {
                DestroyNow(go);
            }
            s_destroys.Clear();
            s_behaviours.Clear();
            Application.Reset();
        }
    }

    public class YieldInstruction
    {
        internal virtual bool keepWaiting
        {
            get { return false; }
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        readonly float m_seconds;
        float m_until = -1f;

        public WaitForSeconds(float seconds)
        {
            m_seconds = seconds;
        }

        internal override bool keepWaiting
        {
            get
            {
                // The deadline is set the first time a Step checks this wait, not when the
                // coroutine yields it, so the wait can end a frame later than in Unity, which
                // counts from the yield.
                if (m_until < 0f)
                {
                    m_until = Time.time + m_seconds;
                }
                return Time.time < m_until;
            }
        }
    }

    public class AsyncOperation : YieldInstruction
    {
        internal bool m_done;

        public bool isDone
        {
            get { return m_done; }
        }

        public float progress
        {
            // Progress here is only 0 until done and 1 after, whereas Unity reports fractional
            // values while a load is under way.
            get { return m_done ? 1f : 0f; }
        }

        internal override bool keepWaiting
        {
            get { return !m_done; }
        }
    }

    public sealed class Coroutine : YieldInstruction
    {
        readonly Stack<IEnumerator> m_stack = new Stack<IEnumerator>();
        readonly MonoBehaviour m_owner;
        object m_wait;
        internal bool Done;

        internal Coroutine(IEnumerator routine, MonoBehaviour owner)
        {
            m_owner = owner;
            m_stack.Push(routine);
        }

        internal override bool keepWaiting
        {
            get { return !Done; }
        }

        internal void Step()
        {
            while (!Done)
            {
                if (m_wait is YieldInstruction yi && yi.keepWaiting)
                {
                    return;
                }
                if (m_wait is WWW www && !www.isDone)
                {
                    return;
                }
                m_wait = null;
                IEnumerator top = m_stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    Done = true;
                    return;
                }
                if (!more)
                {
                    m_stack.Pop();
                    if (m_stack.Count == 0)
                    {
                        Done = true;
                    }
                    continue;
                }
                object cur = top.Current;
                if (cur is IEnumerator nested)
                {
                    m_stack.Push(nested);
                    continue;
                }
                m_wait = cur;
                return;
            }
        }
    }
}
