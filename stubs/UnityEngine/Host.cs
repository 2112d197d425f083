// Plain stand-in of the Unity engine, not Unity itself: the host's loop. Unity calls the scripts'
// messages itself; here PlayFrame plays one frame, and a prefab is an object marked with MakePrefab,
// which takes no part in the frames or physics while its clones do.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static class Host
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();
        static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();

        public static void MakePrefab(GameObject gameObject)
        {
            gameObject.asset = true;
        }

        // Empties the scene and sets the clock back to 0.
        public static void Clear()
        {
            objects.Clear();
            touching.Clear();
            Time.time = 0f;
        }

        // The clock moves on; each enabled behaviour in play gets Start once, triggers are entered,
        // each gets Update, and coroutines whose wait is over resume.
        public static void PlayFrame(float deltaTime)
        {
            Time.time += deltaTime;
            List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
            foreach (GameObject gameObject in objects)
            {
                if (gameObject.live)
                {
                    behaviours.AddRange(gameObject.components.FindAll(c => c is MonoBehaviour).ConvertAll(c => (MonoBehaviour)c));
                }
            }
            foreach (MonoBehaviour behaviour in behaviours)
            {
                if (behaviour.enabled && !behaviour.started && behaviour.gameObject.live)
                {
                    behaviour.started = true;
                    Send(behaviour, "Start");
                }
            }
            EnterTriggers();
            foreach (MonoBehaviour behaviour in behaviours)
            {
                if (behaviour.enabled && behaviour.gameObject.live)
                {
                    Send(behaviour, "Update");
                }
            }
            foreach (MonoBehaviour behaviour in behaviours)
            {
                if (behaviour.gameObject.live)
                {
                    behaviour.ResumeCoroutines();
                }
            }
        }

        // A trigger collider's behaviours get OnTriggerEnter once when a rigidbody's collider begins
        // to overlap it.
        static void EnterTriggers()
        {
            List<Collider> colliders = new List<Collider>(Physics.Colliders(~0));
            List<(Collider collider, Vector3 min, Vector3 max)> bodies = new List<(Collider, Vector3, Vector3)>();
            foreach (Collider body in colliders)
            {
                if (!body.isTrigger && body.attachedRigidbody != null && Physics.WorldBox(body, out Vector3 min, out Vector3 max))
                {
                    bodies.Add((body, min, max));
                }
            }
            HashSet<(Collider, Collider)> overlapping = new HashSet<(Collider, Collider)>();
            foreach (Collider trigger in colliders)
            {
                if (!trigger.isTrigger || !Physics.WorldBox(trigger, out Vector3 min, out Vector3 max))
                {
                    continue;
                }
                foreach ((Collider body, Vector3 bodyMin, Vector3 bodyMax) in bodies)
                {
                    if (min.x <= bodyMax.x && bodyMin.x <= max.x
                        && min.y <= bodyMax.y && bodyMin.y <= max.y
                        && min.z <= bodyMax.z && bodyMin.z <= max.z)
                    {
                        overlapping.Add((trigger, body));
                        if (!touching.Contains((trigger, body)))
                        {
                            foreach (Component component in trigger.gameObject.components.ToArray())
                            {
                                if (component is MonoBehaviour behaviour && behaviour.enabled)
                                {
                                    Send(behaviour, "OnTriggerEnter", body);
                                }
                            }
                        }
                    }
                }
            }
            touching = overlapping;
        }

        // Awake and OnEnable, when a component is added or instantiated.
        internal static void Awaken(Component component)
        {
            if (component is MonoBehaviour behaviour)
            {
                Send(behaviour, "Awake");
                if (behaviour.enabled)
                {
                    Send(behaviour, "OnEnable");
                }
            }
        }

        static void Send(MonoBehaviour behaviour, string message, params object[] args)
        {
            Type type = behaviour.GetType();
            if (!messages.TryGetValue((type, message), out MethodInfo method))
            {
                method = type.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                messages[(type, message)] = method;
            }
            method?.Invoke(behaviour, args);
        }
    }
}
