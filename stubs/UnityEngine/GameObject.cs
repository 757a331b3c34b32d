// Stand-in for the Unity engine: GameObject, a named node of the scene tree that holds
// components, with activation, component lookup and SendMessage by method name.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum SendMessageOptions
    {
        RequireReceiver = 0,
        DontRequireReceiver = 1
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_components = new List<Component>();
        internal bool m_activeSelf = true;
        internal bool m_keepOnLoad;
        internal bool m_isAsset;
        Transform m_transform;

        public int layer;
        public string tag = "Untagged";

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name) : this(name, true)
        {
        }

        public GameObject(string name, params Type[] components) : this(name, true)
        {
            foreach (Type t in components)
            {
                AddComponent(t);
            }
        }

        internal GameObject(string name, bool inScene)
        {
            this.name = name;
            m_transform = new Transform();
            m_transform.m_gameObject = this;
            m_components.Add(m_transform);
            if (inScene)
            {
                EngineLoop.Register(this);
            }
            else
            {
                m_isAsset = true;
            }
        }

        public Transform transform
        {
            get { return m_transform; }
        }

        public GameObject gameObject
        {
            get { return this; }
        }

        // The shortcuts to the first component of each kind, null when there is none.
        public Camera camera
        {
            get { return GetComponent<Camera>(); }
        }

        public Collider collider
        {
            get { return GetComponent<Collider>(); }
        }

        public Renderer renderer
        {
            get { return GetComponent<Renderer>(); }
        }

        public bool activeSelf
        {
            get { return m_activeSelf; }
        }

        public bool activeInHierarchy
        {
            get
            {
                for (Transform t = m_transform; t != null; t = t.m_parent)
                {
                    if (!t.m_gameObject.m_activeSelf || t.m_gameObject.m_isAsset)
                    {
                        return false;
                    }
                }
                return !m_destroyed;
            }
        }

        public bool active
        {
            get { return activeInHierarchy; }
            set { SetActive(value); }
        }

        public void SetActive(bool value)
        {
            if (m_activeSelf == value)
            {
                return;
            }
            bool wasActive = activeInHierarchy;
            m_activeSelf = value;
            if (!wasActive && activeInHierarchy)
            {
                ActivateTree();
            }
            else if (wasActive && !activeInHierarchy)
            {
                DeactivateTree();
            }
        }

        internal void ActivateTree()
        {
            if (!activeInHierarchy)
            {
                return;
            }
            foreach (Component c in m_components.ToArray())
            {
                (c as Behaviour)?.Activate();
            }
            foreach (Transform t in m_transform.m_children.ToArray())
            {
                t.gameObject.ActivateTree();
            }
        }

        internal void DeactivateTree()
        {
            foreach (Component c in m_components.ToArray())
            {
                (c as Behaviour)?.Deactivate();
            }
            foreach (Transform t in m_transform.m_children.ToArray())
            {
                if (t.gameObject.m_activeSelf)
                {
                    t.gameObject.DeactivateTree();
                }
            }
        }

        public bool CompareTag(string tag)
        {
            // This stub only compares strings, so a tag that is not defined simply gives false,
            // unlike Unity, which reports an error for an undefined tag.
            return this.tag == tag;
        }

        // ---- components --------------------------------------------------

        public Component AddComponent(Type type)
        {
            Component c = (Component)Activator.CreateInstance(type, true);
            c.m_gameObject = this;
            c.name = name;
            m_components.Add(c);
            if (c is Behaviour b && activeInHierarchy)
            {
                b.Activate();
            }
            return c;
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(string className)
        {
            return AddComponent(EngineLoop.FindType(className));
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in m_components)
            {
                if (type.IsInstanceOfType(c) && !c.m_destroyed)
                {
                    return c;
                }
            }
            return null;
        }

        public T GetComponent<T>()
        {
            return (T)(object)GetComponent(typeof(T));
        }

        public Component GetComponent(string type)
        {
            Type t = EngineLoop.FindType(type);
            return t == null ? null : GetComponent(t);
        }

        public Component[] GetComponents(Type type)
        {
            return m_components.FindAll(c => type.IsInstanceOfType(c) && !c.m_destroyed).ToArray();
        }

        public T[] GetComponents<T>()
        {
            return m_components.FindAll(c => c is T && !c.m_destroyed).ConvertAll(c => (T)(object)c).ToArray();
        }

        public Component GetComponentInChildren(Type type)
        {
            Component[] all = GetComponentsInChildren(type, false);
            return all.Length > 0 ? all[0] : null;
        }

        public T GetComponentInChildren<T>()
        {
            return (T)(object)GetComponentInChildren(typeof(T));
        }

        public Component[] GetComponentsInChildren(Type type)
        {
            return GetComponentsInChildren(type, false);
        }

        public Component[] GetComponentsInChildren(Type type, bool includeInactive)
        {
            var list = new List<Component>();
            Collect(type, includeInactive, list);
            return list.ToArray();
        }

        public T[] GetComponentsInChildren<T>()
        {
            return GetComponentsInChildren<T>(false);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            return Array.ConvertAll(GetComponentsInChildren(typeof(T), includeInactive), c => (T)(object)c);
        }

        void Collect(Type type, bool includeInactive, List<Component> list)
        {
            if (!includeInactive && !activeInHierarchy)
            {
                return;
            }
            list.AddRange(GetComponents(type));
            foreach (Transform t in m_transform.m_children)
            {
                t.gameObject.Collect(type, includeInactive, list);
            }
        }

        // ---- messages ----------------------------------------------------

        public void SendMessage(string methodName)
        {
            SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
        }

        public void SendMessage(string methodName, object value)
        {
            SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
        }

        public void SendMessage(string methodName, SendMessageOptions options)
        {
            SendMessage(methodName, null, options);
        }

        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            bool received = false;
            foreach (Component c in m_components.ToArray())
            {
                if (c is MonoBehaviour mb && !mb.m_destroyed)
                {
                    received |= EngineLoop.CallMessage(mb, methodName, value);
                }
            }
            if (!received && options == SendMessageOptions.RequireReceiver)
            {
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
            }
        }

        // ---- searches ----------------------------------------------------

        public static GameObject Find(string name)
        {
            if (name.Contains("/"))
            {
                string path = name.TrimStart('/');
                int slash = path.IndexOf('/');
                string rootName = slash < 0 ? path : path.Substring(0, slash);
                foreach (GameObject root in EngineLoop.Roots())
                {
                    if (root.name == rootName && root.activeInHierarchy)
                    {
                        if (slash < 0)
                        {
                            return root;
                        }
                        Transform t = root.transform.Find(path.Substring(slash + 1));
                        if (t != null && t.gameObject.activeInHierarchy)
                        {
                            return t.gameObject;
                        }
                    }
                }
                return null;
            }
            foreach (GameObject go in EngineLoop.Objects())
            {
                if (go.name == name && go.activeInHierarchy)
                {
                    return go;
                }
            }
            return null;
        }

        internal GameObject CloneTree(Dictionary<Object, Object> map, Transform parent)
        {
            var copy = new GameObject(name, true);
            map[this] = copy;
            map[m_transform] = copy.m_transform;
            copy.m_activeSelf = m_activeSelf;
            copy.layer = layer;
            copy.tag = tag;
            copy.m_transform.CopyLocal(m_transform);
            copy.m_transform.SetParentInternal(parent);
            foreach (Component c in m_components)
            {
                if (c is Transform || c.m_destroyed)
                {
                    continue;
                }
                Component cc = (Component)c.MemberwiseCloneObject();
                cc.m_gameObject = copy;
                if (cc is Behaviour b)
                {
                    b.ResetLifeCycle();
                }
                copy.m_components.Add(cc);
                map[c] = cc;
            }
            foreach (Transform t in m_transform.m_children.ToArray())
            {
                t.gameObject.CloneTree(map, copy.m_transform);
            }
            return copy;
        }
    }
}
