// Stand-in for the Unity engine: Resources. There are no assets here: a load gives the prefab
// that the start registered under the path (EngineLoop.Resource), else a blank placeholder named
// after the asset (the last part of the path), a GameObject outside the scene or, when another
// type is asked for, a blank object of that type.
using System;

namespace UnityEngine
{
    public static class Resources
    {
        public static Object Load(string path)
        {
            return Load(path, typeof(GameObject));
        }

        public static Object Load(string path, Type systemTypeInstance)
        {
            string name = path.Substring(path.LastIndexOf('/') + 1);
            if (systemTypeInstance == typeof(GameObject) || systemTypeInstance == typeof(Object))
            {
                return EngineLoop.s_resources.TryGetValue(path, out GameObject prefab) ? prefab : new GameObject(name, false);
            }
            if (typeof(Component).IsAssignableFrom(systemTypeInstance))
            {
                GameObject go = new GameObject(name, false);
                return go.GetComponent(systemTypeInstance) ?? go.AddComponent(systemTypeInstance);
            }
            var asset = (Object)Activator.CreateInstance(systemTypeInstance, true);
            asset.name = name;
            return asset;
        }

        public static AsyncOperation UnloadUnusedAssets()
        {
            return new AsyncOperation { m_done = true };
        }
    }
}
