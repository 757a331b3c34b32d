// Stand-in for the Unity engine: Component, Behaviour and MonoBehaviour with the life cycle
// (Awake, OnEnable, Start, Update, OnDisable, OnDestroy), coroutines and Invoke.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Components hand every lookup and message on to their game object. Behaviour keeps flags so
    /// that Awake runs once, on the first activation of an object that is active in the hierarchy.
    /// Those flags also make OnEnable and OnDisable alternate as enabled or activation changes.
    /// MonoBehaviour keeps the coroutines it starts, and each Invoke's method name and due time, in
    /// lists on the behaviour.
    /// </summary>
    public class Component : Object
    {
        internal GameObject m_gameObject;

        public GameObject gameObject
        {
            get { return m_gameObject; }
        }

        public Transform transform
        {
            get { return m_gameObject.transform; }
        }

        public override string name
        {
            get { return m_gameObject != null ? m_gameObject.name : base.name; }
            set
            {
                if (!ReferenceEquals(m_gameObject, null))
                {
                    m_gameObject.name = value;
                }
                else
                {
                    base.name = value;
                }
            }
        }

        public Camera camera
        {
            get { return m_gameObject.camera; }
        }

        public Collider collider
        {
            get { return m_gameObject.collider; }
        }

        public Renderer renderer
        {
            get { return m_gameObject.renderer; }
        }

        public Component GetComponent(Type type) { return m_gameObject.GetComponent(type); }
        public T GetComponent<T>() { return m_gameObject.GetComponent<T>(); }
        public Component GetComponent(string type) { return m_gameObject.GetComponent(type); }
        public T[] GetComponents<T>() { return m_gameObject.GetComponents<T>(); }
        public T GetComponentInChildren<T>() { return m_gameObject.GetComponentInChildren<T>(); }
        public T[] GetComponentsInChildren<T>() { return m_gameObject.GetComponentsInChildren<T>(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return m_gameObject.GetComponentsInChildren<T>(includeInactive); }

        public void SendMessage(string methodName) { m_gameObject.SendMessage(methodName); }
        public void SendMessage(string methodName, object value) { m_gameObject.SendMessage(methodName, value); }
        public void SendMessage(string methodName, SendMessageOptions options) { m_gameObject.SendMessage(methodName, options); }
        public void SendMessage(string methodName, object value, SendMessageOptions options) { m_gameObject.SendMessage(methodName, value, options); }
    }

    public class Behaviour : Component
    {
        bool m_enabled = true;
        internal bool m_awoken;
        internal bool m_started;
        internal bool m_onEnabled;

        public bool enabled
        {
            get { return m_enabled; }
            set
            {
                if (m_enabled == value)
                {
                    return;
                }
                m_enabled = value;
                if (value)
                {
                    Activate();
                }
                else if (m_onEnabled)
                {
                    m_onEnabled = false;
                    EngineLoop.CallMessage(this, "OnDisable", null);
                }
            }
        }

        public bool isActiveAndEnabled
        {
            get { return m_enabled && !ReferenceEquals(m_gameObject, null) && m_gameObject.activeInHierarchy; }
        }

        internal void ResetLifeCycle()
        {
            m_awoken = m_started = m_onEnabled = false;
        }

        // Called when the behaviour is added to an active object, or when its object becomes active.
        internal void Activate()
        {
            if (m_destroyed || !m_gameObject.activeInHierarchy)
            {
                return;
            }
            if (!m_awoken)
            {
                m_awoken = true;
                EngineLoop.Track(this);
                EngineLoop.CallMessage(this, "Awake", null);
            }
            if (m_enabled && !m_onEnabled && !m_destroyed)
            {
                m_onEnabled = true;
                EngineLoop.CallMessage(this, "OnEnable", null);
            }
        }

        internal void Deactivate()
        {
            if (m_onEnabled)
            {
                m_onEnabled = false;
                EngineLoop.CallMessage(this, "OnDisable", null);
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal readonly List<Coroutine> m_coroutines = new List<Coroutine>();
        internal readonly List<InvokeEntry> m_invokes = new List<InvokeEntry>();

        internal class InvokeEntry
        {
            public string method;
            public float time;
        }

        public static void print(object message)
        {
            Debug.Log(message);
        }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var co = new Coroutine(routine, this);
            m_coroutines.Add(co);
            co.Step();
            return co;
        }

        public Coroutine StartCoroutine(string methodName)
        {
            return StartCoroutine(methodName, null);
        }

        public Coroutine StartCoroutine(string methodName, object value)
        {
            var routine = EngineLoop.CallMethod(this, methodName, value, out bool _) as IEnumerator;
            return routine == null ? null : StartCoroutine(routine);
        }

        public void Invoke(string methodName, float time)
        {
            m_invokes.Add(new InvokeEntry { method = methodName, time = Time.time + time });
        }
    }
}
