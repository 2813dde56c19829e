// Stand-in for the Unity engine's object model (UnityEngine): plain objects, components and
// transforms with only the members that the interaction module and its host call. Not the engine.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        public string name { get; set; }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject, new()
        {
            return new T { name = typeof(T).Name };
        }
    }

    public class GameObject : Object
    {
        private readonly List<Component> _components = new List<Component>();

        public int layer { get; set; }
        public bool activeSelf { get; private set; } = true;
        public Transform transform { get; }

        public GameObject(string p_name)
        {
            name = p_name;
            transform = AddComponent<Transform>();
        }

        public void SetActive(bool p_value)
        {
            activeSelf = p_value;
        }

        public T AddComponent<T>() where T : Component, new()
        {
            // Copies the name once, so a later rename of the object misses its components; in
            // Unity a component's name is always its object's.
            T component = new T { gameObject = this, name = name };
            _components.Add(component);
            return component;
        }

        public T GetComponent<T>()
        {
            return _components.OfType<T>().FirstOrDefault();
        }

        public T[] GetComponents<T>()
        {
            return _components.OfType<T>().ToArray();
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }
    }

    /// <summary>
    /// World position and facing of an object, and its place in the hierarchy.
    /// </summary>
    public class Transform : Component
    {
        private readonly List<Transform> _children = new List<Transform>();
        private Transform _parent;

        /// <summary>
        /// Position is stored per transform, so moving a parent leaves its children in place,
        /// unlike Unity.
        /// </summary>
        public Vector3 position { get; set; }
        public Vector3 forward { get; set; } = new Vector3(0, 0, 1);
        public int childCount => _children.Count;

        public Transform parent
        {
            get => _parent;
            set
            {
                _parent?._children.Remove(this);
                _parent = value;
                _parent?._children.Add(this);
            }
        }

        public Transform GetChild(int p_index)
        {
            return _children[p_index];
        }
    }

    public class MonoBehaviour : Component { }

    public class Camera : MonoBehaviour
    {
        /// <summary>
        /// Set by the host, where Unity's is read-only and finds the camera tagged MainCamera.
        /// </summary>
        public static Camera main { get; set; }
    }

    public class Material : Object { }

    public class Sprite : Object { }

    public class Renderer : Component
    {
        public Material[] sharedMaterials { get; set; } = Array.Empty<Material>();
    }

    /// <summary>
    /// Holds the state that is playing; Rebind returns it to none.
    /// </summary>
    public class Animator : Component
    {
        public string State { get; private set; }

        public void Play(string p_stateName)
        {
            State = p_stateName;
        }

        public void Rebind()
        {
            State = null;
        }
    }

    public static class Time
    {
        /// <summary>
        /// Set by the host's frame loop.
        /// </summary>
        public static float deltaTime { get; set; }
    }

    public static class Debug
    {
        public static void Log(object p_message)
        {
            Console.WriteLine(p_message);
        }

        public static void LogError(object p_message)
        {
            Console.WriteLine($"Error: {p_message}");
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public class HideInInspector : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public class RangeAttribute : Attribute
    {
        /// <summary>
        /// The bounds are ignored, where Unity's keeps them as min and max.
        /// </summary>
        public RangeAttribute(float p_min, float p_max) { }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class CreateAssetMenuAttribute : Attribute
    {
        public string menuName { get; set; }
        public string fileName { get; set; }
    }
}
