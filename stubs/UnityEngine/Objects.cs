// Stand-in for the Unity engine: objects, the hierarchy, components and the scripts' base class.
// Only what the game's scripts call, each doing what Unity does for that call; Engine drives the frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
#pragma warning disable 660, 661 // == treats a destroyed object as null, as Unity's does; Equals stays by reference.
    public class Object
    {
        public string name;
        internal bool destroyed;

        public static bool operator ==(Object a, Object b)
        {
            bool aIsNull = a is null || a.destroyed;
            bool bIsNull = b is null || b.destroyed;
            return aIsNull || bIsNull ? aIsNull && bIsNull : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);

        /// <summary>
        /// Copies a GameObject with its children and components. A public field of a copied
        /// component that points into the original's hierarchy points into the copy's; other
        /// references are kept.
        /// </summary>
        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation, Transform parent = null)
        {
            var copies = new Dictionary<Object, Object>();
            GameObject copy = Copy(original, copies);
            copy.name = original.name + "(Clone)";
            foreach (KeyValuePair<Object, Object> pair in copies)
            {
                if (!(pair.Key is Component) || pair.Key is Transform)
                {
                    continue;
                }
                for (Type type = pair.Key.GetType(); type != typeof(Component); type = type.BaseType)
                {
                    foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly))
                    {
                        field.SetValue(pair.Value, Remap(field.GetValue(pair.Key), copies));
                    }
                }
            }
            copy.transform.parent = parent;
            copy.transform.position = position;
            copy.transform.rotation = rotation;
            return copy;
        }

        static GameObject Copy(GameObject original, Dictionary<Object, Object> copies)
        {
            var copy = new GameObject(original.name) { tag = original.tag };
            copy.SetActive(original.activeSelf);
            copies[original] = copy;
            copies[original.transform] = copy.transform;
            copy.transform.localScale = original.transform.localScale;
            copy.transform.rotation = original.transform.rotation;
            foreach (Component component in original.components)
            {
                if (!(component is Transform))
                {
                    copies[component] = copy.Attach((Component)Activator.CreateInstance(component.GetType()));
                }
            }
            foreach (Transform child in original.transform.children)
            {
                GameObject childCopy = Copy(child.gameObject, copies);
                childCopy.transform.parent = copy.transform;
                childCopy.transform.local = child.local;
            }
            return copy;
        }

        static object Remap(object value, Dictionary<Object, Object> copies)
        {
            if (value is Object original)
            {
                return copies.TryGetValue(original, out Object copy) ? copy : original;
            }
            if (value is Array array && array.Rank == 1)
            {
                var copy = (Array)array.Clone();
                for (int i = 0; i < copy.Length; i++)
                {
                    copy.SetValue(Remap(array.GetValue(i), copies), i);
                }
                return copy;
            }
            if (value is IList list && value.GetType().IsGenericType)
            {
                var copy = (IList)Activator.CreateInstance(value.GetType());
                foreach (object item in list)
                {
                    copy.Add(Remap(item, copies));
                }
                return copy;
            }
            return value;
        }

        /// <summary>
        /// Removes a GameObject with its children, or a component, at the end of the frame or after
        /// t seconds of game time.
        /// </summary>
        public static void Destroy(Object obj, float t = 0f)
        {
            if (obj != null)
            {
                Engine.destroys.Add((Time.now + t, obj));
            }
        }

        /// <summary>
        /// The components of type T on live, active objects; prefabs and inactive objects are left out.
        /// </summary>
        public static T[] FindObjectsOfType<T>() where T : Object
        {
            var found = new List<T>();
            foreach (GameObject gameObject in GameObject.all)
            {
                if (!gameObject.destroyed && gameObject.ActiveInHierarchy)
                {
                    foreach (Component component in gameObject.components)
                    {
                        if (component is T match)
                        {
                            found.Add(match);
                        }
                    }
                }
            }
            return found.ToArray();
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject gameObject = target is Component component ? component.gameObject : (GameObject)target;
            gameObject.kept = true;
        }
    }
#pragma warning restore 660, 661

    public class GameObject : Object
    {
        internal static readonly List<GameObject> all = new List<GameObject>();
        internal readonly List<Component> components = new List<Component>();
        internal bool kept;
        bool active = true;

        public string tag = "Untagged";

        public GameObject(string name)
        {
            this.name = name;
            transform = (Transform)Attach(new Transform());
            all.Add(this);
        }

        public Transform transform { get; }

        public bool activeSelf => active;

        internal bool ActiveInHierarchy => active && (transform.parent is null || transform.parent.gameObject.ActiveInHierarchy);

        /// <summary>
        /// An inactive object and its children get no Start, Update or messages and are not found.
        /// </summary>
        public void SetActive(bool value) => active = value;

        public T GetComponent<T>()
        {
            foreach (Component component in components)
            {
                if (component is T match)
                {
                    return match;
                }
            }
            return default;
        }

        public T GetComponentInChildren<T>()
        {
            T[] matches = GetComponentsInChildren<T>();
            return matches.Length > 0 ? matches[0] : default;
        }

        /// <summary>
        /// This object and its active descendants, depth first.
        /// </summary>
        public T[] GetComponentsInChildren<T>()
        {
            var matches = new List<T>();
            Collect(this, matches);
            return matches.ToArray();
        }

        static void Collect<T>(GameObject gameObject, List<T> matches)
        {
            if (!gameObject.ActiveInHierarchy)
            {
                return;
            }
            foreach (Component component in gameObject.components)
            {
                if (component is T match)
                {
                    matches.Add(match);
                }
            }
            foreach (Transform child in gameObject.transform.children)
            {
                Collect(child.gameObject, matches);
            }
        }

        public T AddComponent<T>() where T : Component => (T)Attach((Component)Activator.CreateInstance(typeof(T)));

        internal Component Attach(Component component)
        {
            component.gameObject = this;
            components.Add(component);
            Engine.Register(component);
            return component;
        }

        /// <summary>
        /// Calls the named method, public or private, on each script of this object, passing the
        /// argument when the method takes one.
        /// </summary>
        public void SendMessage(string methodName, object value)
        {
            foreach (Component component in components.ToArray())
            {
                if (component is MonoBehaviour script)
                {
                    Engine.Call(script, methodName, value);
                }
            }
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform => gameObject.transform;

        public string tag
        {
            get => gameObject.tag;
            set => gameObject.tag = value;
        }

        public T GetComponent<T>() => gameObject.GetComponent<T>();

        /// <summary>
        /// This object first, then each parent up the hierarchy.
        /// </summary>
        public T GetComponentInParent<T>()
        {
            for (Transform level = transform; !(level is null); level = level.parent)
            {
                T match = level.gameObject.GetComponent<T>();
                if (match != null)
                {
                    return match;
                }
            }
            return default;
        }

        public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();

        public T[] GetComponentsInChildren<T>() => gameObject.GetComponentsInChildren<T>();
    }

    public class Transform : Component
    {
        internal Vector3 local;
        internal readonly List<Transform> children = new List<Transform>();
        Transform up;

        public Vector3 localScale = new Vector3(1f, 1f, 1f);
        public Quaternion rotation = Quaternion.identity;

        /// <summary>
        /// The world position; a child keeps its offset from its parent and so follows it.
        /// </summary>
        public Vector3 position
        {
            get => up is null ? local : up.position + local;
            set => local = up is null ? value : value - up.position;
        }

        /// <summary>
        /// Setting the parent keeps the world position, as Unity's does.
        /// </summary>
        public Transform parent
        {
            get => up;
            set
            {
                Vector3 world = position;
                up?.children.Remove(this);
                up = value;
                up?.children.Add(this);
                position = world;
            }
        }
    }

    public class Behaviour : Component
    {
        public bool enabled = true;

        /// <summary>
        /// Not destroyed, enabled, and on an active object: what gets messages and is found.
        /// </summary>
        internal bool Live => !destroyed && enabled && gameObject.ActiveInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken;
        internal bool started;

        /// <summary>
        /// Runs the routine to its first yield now, then on from each WaitForSeconds once that much
        /// game time has passed.
        /// </summary>
        public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine);

        public void StopCoroutine(Coroutine routine) => routine.stopped = true;

        /// <summary>
        /// Calls the named method, public or private, after time seconds of game time.
        /// </summary>
        public void Invoke(string methodName, float time) => Engine.invokes.Add((Time.now + time, this, methodName));
    }

    public sealed class Coroutine
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal double wakeAt;
        internal bool stopped;
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public static class Time
    {
        internal static double now;
        internal static double fixedNow;

        /// <summary>
        /// 0 freezes game time: no fixed steps, deltaTime 0, timed waits hold; Update still runs.
        /// </summary>
        public static float timeScale = 1f;
        public static float fixedDeltaTime = 0.02f;

        /// <summary>
        /// The frame's step of game time: the frame length times timeScale.
        /// </summary>
        public static float deltaTime { get; internal set; }
    }
}
