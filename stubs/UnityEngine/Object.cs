// Stand-in for the Unity engine: the base of every engine object, its lifetime
// (Instantiate, Destroy, DontDestroyOnLoad) and the object searches.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        static int s_nextId = 1;
        readonly int m_id = s_nextId++;
        string m_name = "";
        internal bool m_destroyed;

        public virtual string name
        {
            get { return m_name; }
            set { m_name = value; }
        }

        // A destroyed object compares equal to null, as in the engine.
        internal static bool IsNull(Object o)
        {
            return ReferenceEquals(o, null) || o.m_destroyed;
        }

        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            if (an || bn)
            {
                return an && bn;
            }
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public static implicit operator bool(Object o)
        {
            return !IsNull(o);
        }

        public override bool Equals(object o)
        {
            return o is Object other ? this == other : ReferenceEquals(o, null) && IsNull(this);
        }

        public override int GetHashCode()
        {
            return m_id;
        }

        public override string ToString()
        {
            return name + " (" + GetType().Name + ")";
        }

        // ---- lifetime ----------------------------------------------------

        public static void Destroy(Object obj)
        {
            Destroy(obj, 0f);
        }

        public static void Destroy(Object obj, float t)
        {
            if (IsNull(obj))
            {
                return;
            }
            EngineLoop.ScheduleDestroy(obj, Time.time + t);
        }

        public static void DestroyImmediate(Object obj)
        {
            EngineLoop.DestroyNow(obj);
        }

        /// <summary>
        /// allowDestroyingAssets is ignored here and the object is always destroyed, while Unity
        /// refuses to destroy an asset unless this flag is true.
        /// </summary>
        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets)
        {
            EngineLoop.DestroyNow(obj);
        }

        public static void DestroyObject(Object obj)
        {
            Destroy(obj, 0f);
        }

        public static void DestroyObject(Object obj, float t)
        {
            Destroy(obj, t);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (!IsNull(go))
            {
                go.transform.root.gameObject.m_keepOnLoad = true;
            }
        }

        public static Object Instantiate(Object original)
        {
            return Instantiate(original, null);
        }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            Object copy = Instantiate(original, null);
            GameObject go = copy as GameObject ?? (copy as Component)?.gameObject;
            if (!IsNull(go))
            {
                go.transform.position = position;
                go.transform.rotation = rotation;
            }
            return copy;
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Instantiate((Object)original, null);
        }

        static Object Instantiate(Object original, Transform parent)
        {
            if (IsNull(original))
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            GameObject srcGo = original as GameObject ?? (original as Component)?.gameObject;
            if (IsNull(srcGo))
            {
                Object clone = (Object)original.MemberwiseCloneObject();
                clone.name = original.name + "(Clone)";
                return clone;
            }
            var map = new Dictionary<Object, Object>();
            GameObject copy = srcGo.CloneTree(map, parent ?? srcGo.transform.parent);
            copy.name = srcGo.name + "(Clone)";
            foreach (var kv in map)
            {
                if (kv.Value is Component c && !(c is Transform))
                {
                    RemapFields(c, map);
                }
            }
            copy.ActivateTree();
            return original is GameObject ? copy : map[original];
        }

        internal object MemberwiseCloneObject()
        {
            Object o = (Object)MemberwiseClone();
            typeof(Object).GetField("m_id", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(o, s_nextId++);
            return o;
        }

        /// <summary>
        /// Only fields whose declared type is an engine Object are remapped here, so references
        /// held in arrays or lists still point at the originals, whereas Unity also remaps
        /// serialized arrays and lists to the copies in the new hierarchy.
        /// </summary>
        static void RemapFields(Component c, Dictionary<Object, Object> map)
        {
            for (Type t = c.GetType(); t != typeof(Component) && t != null; t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (typeof(Object).IsAssignableFrom(f.FieldType) && f.GetValue(c) is Object v && map.TryGetValue(v, out Object nv))
                    {
                        f.SetValue(c, nv);
                    }
                }
            }
        }

        // ---- searches ----------------------------------------------------

        public static Object FindObjectOfType(Type type)
        {
            foreach (Object o in EngineLoop.AllActive(type))
            {
                return o;
            }
            return null;
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            return (T)FindObjectOfType(typeof(T));
        }

        public static Object[] FindObjectsOfType(Type type)
        {
            return new List<Object>(EngineLoop.AllActive(type)).ToArray();
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            return new List<Object>(EngineLoop.AllActive(typeof(T))).ConvertAll(o => (T)o).ToArray();
        }
    }
}
