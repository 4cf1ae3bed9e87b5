// Stand-in for Unity's UnityEngine, UnityEngine.Rendering and UnityEngine.AddressableAssets:
// only what the plugin and the example call, with no engine, renderer or real assets behind it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name { get; set; }

        /// <summary>
        /// Only null tests false in this stub; in Unity a destroyed object also tests false.
        /// </summary>
        public static implicit operator bool(Object exists)
        {
            return exists is not null;
        }

        internal static T Blank<T>(string path) where T : Object
        {
            T asset = Activator.CreateInstance<T>();
            asset.name = Path.GetFileNameWithoutExtension(path.Replace('\\', '/'));
            return asset;
        }

        internal static void SendMessage(object target, string message)
        {
            target.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes)
                ?.Invoke(target, BindingFlags.DoNotWrapExceptions, null, null, null);
        }
    }

    public class GameObject : Object
    {
        private readonly List<Component> components = new List<Component>();

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
        }

        public Transform transform { get; }

        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T();
            component.gameObject = this;
            components.Add(component);
            SendMessage(component, "Awake");
            // Start runs here as soon as the component is added, unlike Unity, which calls it just
            // before the component's first frame update.
            SendMessage(component, "Start");
            return component;
        }

        public T GetComponent<T>() where T : Component
        {
            return components.Find(component => component is T) as T;
        }

        /// <summary>
        /// includeInactive is ignored: this stub has no inactive objects, so every matching
        /// component in the hierarchy, starting with this object's own, is returned, as Unity does
        /// when it is true.
        /// </summary>
        public T[] GetComponentsInChildren<T>(bool includeInactive) where T : Component
        {
            List<T> found = new List<T>();
            Collect(found);
            return found.ToArray();
        }

        private void Collect<T>(List<T> found) where T : Component
        {
            foreach (Component component in components)
            {
                if (component is T match)
                {
                    found.Add(match);
                }
            }
            foreach (Transform child in transform.children)
            {
                child.gameObject.Collect(found);
            }
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform => gameObject.transform;

        public T GetComponent<T>() where T : Component
        {
            return gameObject.GetComponent<T>();
        }
    }

    public class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();
        private Transform parent;

        public void SetParent(Transform newParent)
        {
            parent?.children.Remove(this);
            parent = newParent;
            parent?.children.Add(this);
        }
    }

    public class MonoBehaviour : Component
    {
    }

    public class Renderer : Component
    {
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject
        {
            T instance = Activator.CreateInstance<T>();
            SendMessage(instance, "Awake");
            return instance;
        }
    }

    public class Shader : Object
    {
    }

    public class Material : Object
    {
        public Shader shader { get; set; }
    }

    public class Mesh : Object
    {
    }

    public class Sprite : Object
    {
    }

    // The real bundle is built in the Unity editor; this one reads a placeholder that lists one asset path a line
    // and gives each listed asset as a blank object named after its file.
    public class AssetBundle : Object
    {
        private readonly Dictionary<string, Object> assets = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);

        public static AssetBundle LoadFromStream(Stream stream)
        {
            if (stream == null)
            {
                return null;
            }
            AssetBundle bundle = new AssetBundle();
            using (StreamReader reader = new StreamReader(stream))
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    if (line.Trim().Length > 0)
                    {
                        bundle.assets[Key(line)] = null;
                    }
                }
            }
            return bundle;
        }

        public T LoadAsset<T>(string name) where T : Object
        {
            string key = Key(name);
            if (!assets.TryGetValue(key, out Object asset))
            {
                return null;
            }
            if (asset == null)
            {
                assets[key] = asset = Blank<T>(key);
            }
            return asset as T;
        }

        private static string Key(string path)
        {
            return path.Trim().Replace('\\', '/');
        }
    }
}

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode
    {
        Off,
        On,
        TwoSided,
        ShadowsOnly
    }
}

namespace UnityEngine.AddressableAssets
{
    // The game's own addressable assets: a blank asset of the asked type, named after the key's file.
    public static class Addressables
    {
        private static readonly Dictionary<object, Object> loaded = new Dictionary<object, Object>();

        public static AsyncOperationHandle<T> LoadAssetAsync<T>(object key) where T : Object
        {
            if (!loaded.TryGetValue(key, out Object asset))
            {
                loaded[key] = asset = Object.Blank<T>(key.ToString());
            }
            return new AsyncOperationHandle<T>(asset as T);
        }
    }

    public struct AsyncOperationHandle<T>
    {
        private readonly T result;

        public AsyncOperationHandle(T result)
        {
            this.result = result;
        }

        public T WaitForCompletion()
        {
            return result;
        }
    }
}
