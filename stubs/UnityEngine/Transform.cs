// Stand-in for the Unity engine: Transform, the parent and children of a GameObject and its
// position, rotation and scale. World values add the parents' positions; rotation and scale
// of a parent do not move its children.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Transform m_parent;
        internal readonly List<Transform> m_children = new List<Transform>();

        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        // True from the start and kept as set: the positions here are plain fields, so a change
        // does not set it again.
        public bool hasChanged { get; set; } = true;

        /// <summary>
        /// Setting the parent keeps localPosition, so the world position shifts with the new
        /// parent, while Unity's parent setter keeps the world position.
        /// </summary>
        public Transform parent
        {
            get { return m_parent; }
            set { SetParentInternal(value); }
        }

        internal void SetParentInternal(Transform p)
        {
            if (ReferenceEquals(m_parent, p))
            {
                return;
            }
            bool wasActive = m_gameObject.activeInHierarchy;
            m_parent?.m_children.Remove(this);
            m_parent = p;
            p?.m_children.Add(this);
            if (!wasActive && m_gameObject.activeInHierarchy)
            {
                m_gameObject.ActivateTree();
            }
            else if (wasActive && !m_gameObject.activeInHierarchy)
            {
                m_gameObject.DeactivateTree();
            }
        }

        internal void CopyLocal(Transform t)
        {
            localPosition = t.localPosition;
            localRotation = t.localRotation;
            localScale = t.localScale;
        }

        public Transform root
        {
            get
            {
                Transform t = this;
                while (t.m_parent != null)
                {
                    t = t.m_parent;
                }
                return t;
            }
        }

        public int childCount
        {
            get { return m_children.Count; }
        }

        public Transform GetChild(int index)
        {
            return m_children[index];
        }

        public Transform Find(string name)
        {
            Transform cur = this;
            foreach (string part in name.Split('/'))
            {
                Transform next = null;
                foreach (Transform c in cur.m_children)
                {
                    if (c.name == part && !c.m_gameObject.m_destroyed)
                    {
                        next = c;
                        break;
                    }
                }
                if (next == null)
                {
                    return null;
                }
                cur = next;
            }
            return cur;
        }

        public Transform FindChild(string name)
        {
            return Find(name);
        }

        public void DetachChildren()
        {
            foreach (Transform c in m_children.ToArray())
            {
                c.SetParentInternal(null);
            }
        }

        public IEnumerator GetEnumerator()
        {
            return m_children.ToArray().GetEnumerator();
        }

        public Vector3 position
        {
            get { return m_parent == null ? localPosition : m_parent.position + localPosition; }
            set { localPosition = m_parent == null ? value : value - m_parent.position; }
        }

        /// <summary>
        /// World rotation here is just the local rotation, while Unity combines it with the
        /// parents' rotations.
        /// </summary>
        public Quaternion rotation
        {
            get { return localRotation; }
            set { localRotation = value; }
        }

        public Vector3 eulerAngles
        {
            get { return localRotation.eulerAngles; }
            set { localRotation = Quaternion.Euler(value); }
        }

        public Vector3 localEulerAngles
        {
            get { return localRotation.eulerAngles; }
            set { localRotation = Quaternion.Euler(value); }
        }

        public Vector3 lossyScale
        {
            get { return m_parent == null ? localScale : Vector3.Scale(m_parent.lossyScale, localScale); }
        }

        public Vector3 forward
        {
            get { return localRotation * Vector3.forward; }
        }

        public void Translate(Vector3 translation)
        {
            localPosition += translation;
        }

        public void Translate(float x, float y, float z)
        {
            localPosition += new Vector3(x, y, z);
        }

        /// <summary>
        /// relativeTo is ignored: the move is added to localPosition without rotation, while Unity
        /// moves along the object's own axes for Space.Self.
        /// </summary>
        public void Translate(Vector3 translation, Space relativeTo)
        {
            localPosition += translation;
        }

        public void Rotate(Vector3 eulerAngles)
        {
            localRotation = localRotation * Quaternion.Euler(eulerAngles);
        }

        public void Rotate(float x, float y, float z)
        {
            Rotate(new Vector3(x, y, z));
        }

        /// <summary>
        /// Only the world position is added here, while Unity also applies the object's rotation
        /// and scale.
        /// </summary>
        public Vector3 TransformPoint(Vector3 p)
        {
            return position + p;
        }

        public Vector3 InverseTransformPoint(Vector3 p)
        {
            return p - position;
        }
    }

    public enum Space
    {
        World = 0,
        Self = 1
    }
}
