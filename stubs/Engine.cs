// Stand-in of the Unity engine (not Unity's code): scene objects, components, scene loading and
// the frame loop, with just the members that the scripts call, written from those calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name;

        // Clones the object and its components; fields that pointed at the original's own
        // components point at the clone's.
        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation, Transform parent)
        {
            var copy = new GameObject(original.name + "(Clone)") { tag = original.tag, layer = original.layer, activeSelf = original.activeSelf };
            copy.components.Clear();
            copy.components.AddRange(original.components.Select(c => (Component)c.MemberwiseClone()));
            foreach (var c in copy.components)
            {
                for (var type = c.GetType(); type != null; type = type.BaseType)
                {
                    foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        var value = field.GetValue(c);
                        if (value == original)
                        {
                            field.SetValue(c, copy);
                        }
                        else if (value is Component own && own.gameObject == original)
                        {
                            field.SetValue(c, copy.components[original.components.IndexOf(own)]);
                        }
                    }
                }
                if (c is Behaviour behaviour)
                {
                    behaviour.awoken = behaviour.live = behaviour.started = false;
                }
            }
            copy.transform.position = position;
            copy.transform.parent = parent;
            Engine.Sync();
            return copy;
        }

        // The object and its children go at the end of the frame.
        public static void Destroy(Object obj)
        {
            Engine.doomed.Add((GameObject)obj);
        }
    }

    public class GameObject : Object
    {
        public string tag = "Untagged";
        public int layer;
        internal readonly List<Component> components = new List<Component>();
        internal bool destroyed;

        public GameObject(string name)
        {
            this.name = name;
            Engine.objects.Add(this);
            AddComponent<Transform>();
        }

        public bool activeSelf { get; internal set; } = true;

        public bool activeInHierarchy =>
            !destroyed && activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public GameObject gameObject => this;

        public Transform transform => (Transform)components[0];

        public void SetActive(bool value)
        {
            activeSelf = value;
            Engine.Sync();
        }

        public T AddComponent<T>() where T : Component, new()
        {
            var component = new T { gameObject = this };
            components.Add(component);
            Engine.Sync();
            return component;
        }

        public T GetComponent<T>()
        {
            return components.OfType<T>().FirstOrDefault();
        }

        // Calls the method on every behaviour of the object that has it.
        public void SendMessage(string methodName)
        {
            foreach (var behaviour in components.OfType<MonoBehaviour>().ToArray())
            {
                Engine.Call(behaviour, methodName);
            }
        }

        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            return Engine.objects.Where(o => o.tag == tag && o.activeInHierarchy).ToArray();
        }

        internal bool IsUnder(GameObject ancestor)
        {
            for (var t = transform; t != null; t = t.parent)
            {
                if (t.gameObject == ancestor)
                {
                    return true;
                }
            }
            return false;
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

    // World position only: moving a parent does not move its children.
    public class Transform : Component
    {
        public Vector3 position;
        public Vector3 localScale = new Vector3(1, 1, 1);
        public Transform parent;

        public void Translate(Vector3 translation)
        {
            position = position + translation;
        }
    }

    public class Behaviour : Component
    {
        private bool isEnabled = true;
        internal bool awoken, live, started;

        public bool enabled
        {
            get => isEnabled;
            set
            {
                isEnabled = value;
                Engine.Sync();
            }
        }

        internal bool IsLive => isEnabled && gameObject.activeInHierarchy;

        // Awake once, when the object is first active; OnEnable each time the behaviour turns on.
        internal void Sync()
        {
            if (!awoken && gameObject.activeInHierarchy)
            {
                awoken = true;
                Engine.Call(this, "Awake");
            }
            if (!live && IsLive)
            {
                live = true;
                OnActivate();
                Engine.Call(this, "OnEnable");
            }
            live = IsLive;
        }

        internal virtual void OnActivate() { }

        internal virtual void Tick(float deltaTime) { }
    }

    public class MonoBehaviour : Behaviour
    {
        // Runs to the first yield now, then one step a frame while the behaviour is on.
        public void StartCoroutine(IEnumerator routine)
        {
            if (routine.MoveNext())
            {
                Engine.coroutines.Add((this, routine));
            }
        }
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float time { get; internal set; }
        public static float fixedTime { get; internal set; }
    }

    public class AsyncOperation
    {
        public float progress { get; internal set; }
        public bool isDone { get; internal set; }
    }

    // The stand-in's own entry, not Unity's API: the host runs the frames.
    public static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<(MonoBehaviour owner, IEnumerator routine)> coroutines = new List<(MonoBehaviour, IEnumerator)>();
        internal static readonly List<GameObject> doomed = new List<GameObject>();
        internal static bool loading;
        private static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        // A fresh start: no objects, no time, no input, no scene on its way, no social platform.
        public static void Reset()
        {
            Unload();
            Time.time = Time.fixedTime = 0;
            Input.heldKeys.Clear();
            Input.touches.Clear();
            SceneManagement.SceneManager.pending = null;
            Social.Active = null;
        }

        // One frame: a due scene load, coroutines, Start, FixedUpdate, Update, animation and
        // audio time, then the destroys.
        public static void RunFrame(float deltaTime)
        {
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;
            Time.fixedTime += deltaTime;
            SceneManagement.SceneManager.Advance();
            foreach (var coroutine in coroutines.ToArray())
            {
                if (!coroutine.owner.IsLive || !coroutine.routine.MoveNext())
                {
                    coroutines.Remove(coroutine);
                }
            }
            var behaviours = Behaviours();
            foreach (var b in behaviours)
            {
                if (!b.started && b.IsLive)
                {
                    b.started = true;
                    Call(b, "Start");
                }
            }
            foreach (var message in new[] { "FixedUpdate", "Update" })
            {
                foreach (var b in behaviours)
                {
                    if (b.started && b.IsLive)
                    {
                        Call(b, message);
                    }
                }
            }
            // Gathered again, so that what Update made (a popup) gets its time this frame too.
            foreach (var b in Behaviours())
            {
                if (b.IsLive)
                {
                    b.Tick(deltaTime);
                }
            }
            foreach (var gone in doomed.SelectMany(d => objects.Where(o => o.IsUnder(d))).ToArray())
            {
                gone.destroyed = true;
                objects.Remove(gone);
            }
            doomed.Clear();
        }

        internal static void Unload()
        {
            objects.ForEach(o => o.destroyed = true);
            objects.Clear();
            coroutines.Clear();
            doomed.Clear();
        }

        // Brings every behaviour up to date with its object's state, unless a scene is loading.
        internal static void Sync()
        {
            if (!loading)
            {
                foreach (var b in Behaviours())
                {
                    b.Sync();
                }
            }
        }

        internal static void Call(Behaviour target, string name)
        {
            var key = (target.GetType(), name);
            if (!methods.TryGetValue(key, out var method))
            {
                methods[key] = method = key.Item1.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes);
            }
            method?.Invoke(target, null);
        }

        private static Behaviour[] Behaviours()
        {
            return objects.SelectMany(o => o.components.OfType<Behaviour>()).ToArray();
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        // Set by the host: each scene's builder by its index, as the build settings list them.
        public static readonly Dictionary<int, Action> scenes = new Dictionary<int, Action>();
        internal static (int index, AsyncOperation operation)? pending;

        public static AsyncOperation LoadSceneAsync(int sceneIndex)
        {
            var operation = new AsyncOperation();
            pending = (sceneIndex, operation);
            return operation;
        }

        // On the next frame the current scene's objects go and the new scene is built; its
        // behaviours wake once every field is set, as after the engine's loading.
        internal static void Advance()
        {
            if (pending is not { } load)
            {
                return;
            }
            pending = null;
            Engine.Unload();
            Engine.loading = true;
            scenes[load.index]();
            Engine.loading = false;
            Engine.Sync();
            load.operation.progress = 1;
            load.operation.isDone = true;
        }
    }
}
