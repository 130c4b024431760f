// Plain stand-in for the Unity engine (UnityEngine, UnityEngine.Networking): only the members that
// the plugin and the other stand-ins call.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name;
        private bool destroyed;

        public static implicit operator bool(Object obj) => !ReferenceEquals(obj, null) && !obj.destroyed;

        /// <summary>Copies the object (its name, not its components) under parent.</summary>
        public static GameObject Instantiate(GameObject original, Transform parent)
        {
            var copy = new GameObject(original.name + "(Clone)");
            copy.transform.parent = parent;
            return copy;
        }

        public static void Destroy(Object obj)
        {
            obj.destroyed = true;
            if (obj is GameObject gameObject) gameObject.transform.parent = null;
        }
    }

    public class ScriptableObject : Object { }

    public class Component : Object
    {
        public GameObject gameObject;
        public Transform transform => gameObject.transform;

        public T GetComponent<T>() where T : Component => gameObject.GetComponent<T>();

        /// <summary>Looks at this component's own object first, then at its children, depth first.</summary>
        public T GetComponentInChildren<T>() where T : Component
        {
            var found = GetComponent<T>();
            for (int i = 0; !found && i < transform.childCount; i++) found = transform.GetChild(i).GetComponentInChildren<T>();
            return found;
        }
    }

    public class Behaviour : Component { }

    public class MonoBehaviour : Behaviour { }

    public class GameObject : Object
    {
        private readonly List<Component> components = new List<Component>();
        public Transform transform { get; }

        public GameObject() : this("New Game Object") { }

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform { gameObject = this };
        }

        /// <summary>Adds the component and calls its Awake, if it has one, as the engine does.</summary>
        public T AddComponent<T>() where T : Component, new()
        {
            var component = new T { gameObject = this };
            components.Add(component);
            typeof(T).GetMethod("Awake", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(component, null);
            return component;
        }

        public T GetComponent<T>() where T : Component => components.OfType<T>().FirstOrDefault();
    }

    public class Transform : Component
    {
        private Transform parentTransform;
        private readonly List<Transform> children = new List<Transform>();
        public Vector3 localPosition;

        public Vector3 position
        {
            get => parentTransform ? parentTransform.position + localPosition : localPosition;
            set => localPosition = parentTransform ? value - parentTransform.position : value;
        }

        public Transform parent
        {
            get => parentTransform;
            set
            {
                parentTransform?.children.Remove(this);
                parentTransform = value;
                value?.children.Add(this);
            }
        }

        public int childCount => children.Count;

        public Transform GetChild(int index) => children[index];
    }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public float sqrMagnitude => x * x + y * y + z * z;

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
    }

    public static class Debug
    {
        public static void LogError(object message) => Console.WriteLine(message);
    }

    public class AssetBundleCreateRequest
    {
        public bool isDone = true;
        public float progress = 1f;
        public AssetBundle assetBundle;
    }

    /// <summary>
    /// A bundle file holds one asset a line: <c>&lt;type&gt; &lt;name&gt; [field=value ...]</c>.
    /// </summary>
    public class AssetBundle : Object
    {
        private string[][] assets;

        /// <summary>Reads the whole file at once; assetBundle is null when the file is missing.</summary>
        public static AssetBundleCreateRequest LoadFromFileAsync(string path)
        {
            var request = new AssetBundleCreateRequest();
            if (File.Exists(path))
            {
                var lines = File.ReadAllLines(path).Where(line => line.Trim() != "");
                request.assetBundle = new AssetBundle { name = Path.GetFileName(path), assets = lines.Select(line => line.Split(' ')).ToArray() };
            }
            return request;
        }

        /// <summary>Makes a new T from the line of that type and name, its fields set from the line; null when there is none.</summary>
        public T LoadAsset<T>(string name) where T : Object, new()
        {
            var line = assets.FirstOrDefault(words => words[0] == typeof(T).Name && words.Length > 1 && words[1] == name);
            if (line == null) return null;
            var asset = new T { name = name };
            foreach (var pair in line.Skip(2).Select(word => word.Split('=')))
            {
                var field = typeof(T).GetField(pair[0]);
                field.SetValue(asset, field.FieldType.IsEnum ? Enum.Parse(field.FieldType, pair[1]) : Convert.ChangeType(pair[1], field.FieldType, CultureInfo.InvariantCulture));
            }
            return asset;
        }
    }
}

namespace UnityEngine.Networking
{
    public static class NetworkServer
    {
        /// <summary>True on the server; set by the host.</summary>
        public static bool active;
    }
}
