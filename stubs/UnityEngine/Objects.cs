// Plain stand-in of the Unity engine, not Unity itself: objects, game objects, components,
// transforms, behaviours, coroutines, audio and the attributes that the game's scripts use.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name;

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            return Clone(original, parent, false, Vector3.zero, Quaternion.identity);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
        {
            return Clone(original, parent, true, position, rotation);
        }

        // Copies the original's whole object with its children; references inside the copied
        // hierarchy are pointed at the copies.
        static T Clone<T>(T original, Transform parent, bool placed, Vector3 position, Quaternion rotation) where T : Object
        {
            GameObject source = original as GameObject ?? (original as Component).gameObject;
            Dictionary<Object, Object> copies = new Dictionary<Object, Object>();
            // The copy keeps the original's name, unlike Unity, which appends "(Clone)" to it.
            Transform copy = source.Copy(copies).transform;
            copy.Attach(parent);
            if (placed)
            {
                copy.position = position;
                copy.rotation = rotation;
            }
            foreach (Object o in copies.Values)
            {
                (o as MonoBehaviour)?.Relink(copies);
            }
            foreach (Object o in copies.Values)
            {
                Host.Awaken(o as Component);
            }
            return (T)copies[original];
        }

        // Takes a game object away with its children.
        public static void Destroy(Object obj)
        {
            // Removes the object at once, not at the end of the frame as Unity does. A component
            // argument fails this cast, where Unity would remove just that component.
            GameObject gameObject = (GameObject)obj;
            gameObject.transform.Attach(null);
            gameObject.Remove();
        }

        /// <summary>
        /// MemberwiseClone copies every field, private ones too, so a clone carries the original's
        /// runtime state. Unity copies only serialized fields.
        /// </summary>
        internal Object Shallow() => (Object)MemberwiseClone();
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject, new() => new T();
    }

    public class GameObject : Object
    {
        public int layer;
        public bool activeSelf { get; private set; } = true;
        internal List<Component> components = new List<Component>();
        internal bool asset;
        bool destroyed;

        public GameObject(string name)
        {
            this.name = name;
            Attach(new Transform());
            Host.objects.Add(this);
        }

        public Transform transform => (Transform)components[0];

        // In play: active, not destroyed, and under no prefab.
        internal bool live => activeSelf && !destroyed && (transform.parent == null ? !asset : transform.parent.gameObject.live);

        public void SetActive(bool value)
        {
            // Only sets the flag: no OnEnable or OnDisable is sent, unlike Unity.
            activeSelf = value;
        }

        public T AddComponent<T>() where T : Component, new()
        {
            return (T)AddComponent(typeof(T));
        }

        Component AddComponent(Type type)
        {
            foreach (RequireComponent required in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                if (GetComponent(required.type) == null)
                {
                    AddComponent(required.type);
                }
            }
            Component component = Attach((Component)Activator.CreateInstance(type));
            Host.Awaken(component);
            return component;
        }

        Component Attach(Component component)
        {
            component.gameObject = this;
            components.Add(component);
            return component;
        }

        public T GetComponent<T>() where T : Component => (T)GetComponent(typeof(T));

        Component GetComponent(Type type) => components.Find(type.IsInstanceOfType);

        internal GameObject Copy(Dictionary<Object, Object> copies)
        {
            GameObject copy = (GameObject)Shallow();
            copy.asset = false;
            copy.components = new List<Component>();
            copies[this] = copy;
            foreach (Component component in components)
            {
                copies[component] = copy.Attach((Component)component.Shallow());
            }
            copy.transform.children = new List<Transform>();
            foreach (Transform child in transform.children)
            {
                child.gameObject.Copy(copies).transform.Attach(copy.transform);
            }
            Host.objects.Add(copy);
            return copy;
        }

        internal void Remove()
        {
            destroyed = true;
            Host.objects.Remove(this);
            foreach (Transform child in transform.children)
            {
                child.gameObject.Remove();
            }
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform => gameObject.transform;

        public T GetComponent<T>() where T : Component => gameObject.GetComponent<T>();
    }

    public class Transform : Component
    {
        Vector3 localPosition;
        Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;
        Transform parentTransform;
        internal List<Transform> children = new List<Transform>();

        public Vector3 position
        {
            get => parentTransform == null ? localPosition : parentTransform.TransformPoint(localPosition);
            set => localPosition = parentTransform == null ? value : parentTransform.InverseTransformPoint(value);
        }

        public Quaternion rotation
        {
            get => parentTransform == null ? localRotation : parentTransform.rotation * localRotation;
            set => localRotation = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * value;
        }

        // Keeps the world position and rotation.
        public Transform parent
        {
            get => parentTransform;
            set
            {
                Vector3 p = position;
                Quaternion r = rotation;
                Attach(value);
                position = p;
                rotation = r;
            }
        }

        public int childCount => children.Count;

        // Keeps the local position and rotation.
        internal void Attach(Transform parent)
        {
            parentTransform?.children.Remove(this);
            parentTransform = parent;
            parent?.children.Add(this);
        }

        public Vector3 TransformPoint(Vector3 point)
        {
            point = localPosition + localRotation * Vector3.Scale(localScale, point);
            return parentTransform == null ? point : parentTransform.TransformPoint(point);
        }

        internal Vector3 InverseTransformPoint(Vector3 point)
        {
            if (parentTransform != null)
            {
                point = parentTransform.InverseTransformPoint(point);
            }
            point = Quaternion.Inverse(localRotation) * (point - localPosition);
            return new Vector3(point.x / localScale.x, point.y / localScale.y, point.z / localScale.z);
        }
    }

    public class Behaviour : Component
    {
        /// <summary>
        /// This is a plain field here, so switching it sends no OnEnable or OnDisable, unlike
        /// Unity's property.
        /// </summary>
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool started;
        List<(IEnumerator routine, float wake)> routines = new List<(IEnumerator, float)>();

        public void StartCoroutine(IEnumerator routine)
        {
            if (routine.MoveNext())
            {
                // Any yield other than WaitForSeconds wakes at the current time. So a coroutine
                // begun in Start or Update resumes later in the same PlayFrame, where Unity waits
                // for the next frame.
                routines.Add((routine, Time.time + (routine.Current is WaitForSeconds wait ? wait.seconds : 0f)));
            }
        }

        public void StopAllCoroutines()
        {
            routines = new List<(IEnumerator, float)>();
        }

        internal void ResumeCoroutines()
        {
            List<(IEnumerator routine, float wake)> waiting = routines;
            routines = new List<(IEnumerator, float)>();
            foreach ((IEnumerator routine, float wake) in waiting)
            {
                if (Time.time >= wake)
                {
                    StartCoroutine(routine);
                }
                else
                {
                    routines.Add((routine, wake));
                }
            }
        }

        // A copy starts afresh, and its fields that name objects of the copied hierarchy name their
        // copies.
        internal void Relink(Dictionary<Object, Object> copies)
        {
            started = false;
            routines = new List<(IEnumerator, float)>();
            for (Type type = GetType(); type != typeof(MonoBehaviour); type = type.BaseType)
            {
                foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    object value = field.GetValue(this);
                    // Only arrays are copied here. A List field stays shared between the original
                    // and the clone, where Unity would copy a serialized list.
                    if (value is Array array)
                    {
                        array = (Array)array.Clone();
                        for (int i = 0; i < array.Length; i++)
                        {
                            if (array.GetValue(i) is Object item && copies.TryGetValue(item, out Object itemCopy))
                            {
                                array.SetValue(itemCopy, i);
                            }
                        }
                        field.SetValue(this, array);
                    }
                    else if (value is Object target && copies.TryGetValue(target, out Object targetCopy))
                    {
                        field.SetValue(this, targetCopy);
                    }
                }
            }
        }
    }

    public class WaitForSeconds
    {
        internal float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public class AudioClip : Object
    {
        public float length { get; private set; }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, length = (float)lengthSamples / frequency };
        }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        float playedAt = float.NegativeInfinity;

        public bool isPlaying => enabled && clip != null && Time.time < playedAt + clip.length;

        public void Play()
        {
            // Only notes the time and plays no sound. isPlaying is then true until the clip's
            // length has passed.
            playedAt = Time.time;
        }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RequireComponent : Attribute
    {
        internal Type type;

        public RequireComponent(Type type)
        {
            this.type = type;
        }
    }

    [AttributeUsage(AttributeTargets.Method)]
    public class ContextMenu : Attribute
    {
        internal string itemName;

        public ContextMenu(string itemName)
        {
            this.itemName = itemName;
        }
    }
}
