// Stand-in for the Unity engine's object model and player loop: GameObjects, components, the messages
// Unity sends to scripts (Awake, OnEnable, Start, Update, OnGUI), coroutines and scene loading.
// Scenes are not files here: the example host registers one builder a scene in EngineLoop.SceneBuilders.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine
{
    /// <summary>
    /// Unlike Unity, this stub does not overload == and != for Object, so a destroyed Object still
    /// compares unequal to null; only the bool conversion below sees that it was destroyed.
    /// </summary>
    public class Object
    {
        internal bool _destroyed;
        private string _name;

        public virtual string name { get { return _name; } set { _name = value; } }

        // A destroyed Object tests false, as in Unity.
        public static implicit operator bool(Object obj)
        {
            return !ReferenceEquals(obj, null) && !obj._destroyed;
        }

        public static Object FindObjectOfType(Type type)
        {
            return EngineLoop.LiveComponents().FirstOrDefault(type.IsInstanceOfType);
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            return EngineLoop.LiveComponents().OfType<T>().ToArray();
        }

        /// <summary>
        /// Unity also takes a component here: it clones that component's GameObject and returns the
        /// matching copy. In this stub, a component cast to GameObject throws InvalidCastException.
        /// </summary>
        public static T Instantiate<T>(T original) where T : Object
        {
            var map = new Dictionary<Object, Object>();
            var copy = ((GameObject)(Object)original).CloneTree(null, map);
            copy.name = original.name + "(Clone)";
            foreach (var pair in map.Where(p => p.Value is Component))
            {
                RemapFields(pair.Value, map);
            }
            if (copy.activeInHierarchy)
            {
                EngineLoop.Enable(copy);
            }
            return (T)(Object)copy;
        }

        internal Object ShallowCopy()
        {
            return (Object)MemberwiseClone();
        }

        // Fields of a copied component that point into the copied tree point to the copies, as in Unity.
        private static void RemapFields(Object copy, Dictionary<Object, Object> map)
        {
            for (var type = copy.GetType(); type != typeof(Component); type = type.BaseType)
            {
                foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    var value = field.GetValue(copy) as Object;
                    Object mapped;
                    if (value != null && map.TryGetValue(value, out mapped))
                    {
                        field.SetValue(copy, mapped);
                    }
                }
            }
        }
    }

    public sealed class GameObject : Object
    {
        internal List<Component> _components = new List<Component>();
        internal bool _activeSelf = true;

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            transform = (Transform)AddComponent(components.Contains(typeof(RectTransform)) ? typeof(RectTransform) : typeof(Transform));
            EngineLoop.Objects.Add(this);
            foreach (var type in components.Where(t => t != typeof(RectTransform)))
            {
                AddComponent(type);
            }
        }

        public Transform transform { get; private set; }
        public bool activeSelf { get { return _activeSelf; } }
        public bool activeInHierarchy
        {
            get { return _activeSelf && !_destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        /// <summary>
        /// The name is matched whole in this stub, while Unity reads a name containing slashes as a
        /// path through the hierarchy.
        /// </summary>
        public static GameObject Find(string name)
        {
            return EngineLoop.Objects.FirstOrDefault(o => o.name == name && o.activeInHierarchy);
        }

        /// <summary>
        /// Deactivating an object sends no OnDisable in this stub, unlike Unity, which sends
        /// OnDisable to the scripts that were active.
        /// </summary>
        public void SetActive(bool value)
        {
            bool wasActive = activeInHierarchy;
            _activeSelf = value;
            if (!wasActive && activeInHierarchy)
            {
                EngineLoop.Enable(this);
            }
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type type)
        {
            var component = (Component)Activator.CreateInstance(type);
            component.gameObject = this;
            _components.Add(component);
            if (transform != null && activeInHierarchy)
            {
                EngineLoop.Wake(component);
            }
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

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var found = new List<T>();
            CollectInChildren(found, includeInactive);
            return found.ToArray();
        }

        private void CollectInChildren<T>(List<T> found, bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy)
            {
                return;
            }
            found.AddRange(_components.OfType<T>());
            foreach (var child in transform._children)
            {
                child.gameObject.CollectInChildren(found, includeInactive);
            }
        }

        internal GameObject CloneTree(Transform parent, Dictionary<Object, Object> map)
        {
            var copy = (GameObject)ShallowCopy();
            map[this] = copy;
            copy._components = new List<Component>();
            foreach (var component in _components)
            {
                var componentCopy = component.CopyTo(copy);
                map[component] = componentCopy;
                copy._components.Add(componentCopy);
            }
            copy.transform = (Transform)map[transform];
            copy.transform._children = new List<Transform>();
            copy.transform.SetParent(parent);
            EngineLoop.Objects.Add(copy);
            foreach (var child in transform._children)
            {
                child.gameObject.CloneTree(copy.transform, map);
            }
            return copy;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject.transform; } }
        public override string name { get { return gameObject.name; } set { gameObject.name = value; } }

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }

        internal virtual Component CopyTo(GameObject owner)
        {
            var copy = (Component)ShallowCopy();
            copy.gameObject = owner;
            return copy;
        }
    }

    public class Behaviour : Component
    {
        private bool _enabled = true;

        public bool enabled
        {
            get { return _enabled; }
            // Setting enabled only stores the flag in this stub. In Unity, switching a
            // MonoBehaviour on or off also sends OnEnable or OnDisable.
            set { _enabled = value; }
        }

        public bool isActiveAndEnabled { get { return _enabled && gameObject.activeInHierarchy; } }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool _awoken;
        internal bool _started;

        /// <summary>
        /// Nothing is returned in this stub, where Unity returns a Coroutine handle.
        /// </summary>
        public void StartCoroutine(IEnumerator routine)
        {
            EngineLoop.StartCoroutine(this, routine);
        }

        internal override Component CopyTo(GameObject owner)
        {
            var copy = (MonoBehaviour)base.CopyTo(owner);
            copy._awoken = false;
            copy._started = false;
            return copy;
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    public sealed class WaitForSeconds
    {
        internal readonly float _seconds;

        public WaitForSeconds(float seconds)
        {
            _seconds = seconds;
        }
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
    }

    /// <summary>The stand-in's player loop, which the example host drives (not a Unity API).</summary>
    public static class EngineLoop
    {
        private class Routine
        {
            public MonoBehaviour Owner;
            public IEnumerator Body;
            public float Wait;
        }

        internal static readonly List<GameObject> Objects = new List<GameObject>();
        private static readonly List<Routine> _routines = new List<Routine>();
        private static readonly Dictionary<string, MethodInfo> _messages = new Dictionary<string, MethodInfo>();
        private static int? _sceneToLoad;
        private static bool _building;

        /// <summary>The builders of the scenes, by build index: each creates the objects of its scene.</summary>
        public static readonly Dictionary<int, Action> SceneBuilders = new Dictionary<int, Action>();

        public static int LoadedScene { get; private set; } = -1;

        internal static readonly List<string> GuiLabels = new List<string>();

        /// <summary>The labels drawn with GUI.Label during the last frame.</summary>
        public static IEnumerable<string> Labels { get { return GuiLabels; } }

        /// <summary>The GameObjects of the loaded scene, active or not.</summary>
        public static IEnumerable<GameObject> SceneObjects { get { return Objects.ToArray(); } }

        internal static IEnumerable<Component> LiveComponents()
        {
            return Objects.Where(o => o.activeInHierarchy).SelectMany(o => o._components).ToArray();
        }

        internal static void RequestScene(int index)
        {
            _sceneToLoad = index;
        }

        /// <summary>Runs one frame: Start where due, Update, coroutines, OnGUI, then a scene load asked for during the frame.</summary>
        public static void RunFrame(float deltaTime)
        {
            Time.deltaTime = deltaTime;
            var behaviours = LiveComponents().OfType<MonoBehaviour>().Where(b => b.enabled).ToArray();
            foreach (var behaviour in behaviours.Where(b => !b._started))
            {
                behaviour._started = true;
                Send(behaviour, "Start");
            }
            foreach (var behaviour in behaviours.Where(b => b.isActiveAndEnabled))
            {
                Send(behaviour, "Update");
            }
            foreach (var routine in _routines.ToArray())
            {
                routine.Wait -= deltaTime;
                if (!routine.Owner.isActiveAndEnabled)
                {
                    _routines.Remove(routine);
                }
                else if (routine.Wait <= 0)
                {
                    Step(routine);
                }
            }
            GuiLabels.Clear();
            foreach (var behaviour in behaviours.Where(b => b.isActiveAndEnabled))
            {
                Send(behaviour, "OnGUI");
            }
            if (_sceneToLoad.HasValue)
            {
                LoadScene(_sceneToLoad.Value);
            }
        }

        private static void LoadScene(int index)
        {
            _sceneToLoad = null;
            // Old scene objects are only marked destroyed and get no OnDisable or OnDestroy,
            // unlike Unity, which sends both when a scene is unloaded.
            foreach (var gameObject in Objects)
            {
                gameObject._destroyed = true;
                gameObject._components.ForEach(c => c._destroyed = true);
            }
            Objects.Clear();
            _routines.Clear();
            LoadedScene = index;
            _building = true;
            SceneBuilders[index]();
            _building = false;
            foreach (var gameObject in Objects.Where(o => o.activeInHierarchy).ToArray())
            {
                gameObject._components.ForEach(Wake);
            }
        }

        internal static void Enable(GameObject gameObject)
        {
            if (_building)
            {
                return;
            }
            gameObject._components.ForEach(Wake);
            foreach (var child in gameObject.transform._children.Where(c => c.gameObject.activeSelf))
            {
                Enable(child.gameObject);
            }
        }

        // Awake the first time a script comes alive, then OnEnable.
        internal static void Wake(Component component)
        {
            var behaviour = component as MonoBehaviour;
            if (_building || behaviour == null)
            {
                return;
            }
            if (!behaviour._awoken)
            {
                behaviour._awoken = true;
                Send(behaviour, "Awake");
            }
            if (behaviour.enabled)
            {
                Send(behaviour, "OnEnable");
            }
        }

        internal static void StartCoroutine(MonoBehaviour owner, IEnumerator body)
        {
            var routine = new Routine { Owner = owner, Body = body };
            _routines.Add(routine);
            Step(routine);
        }

        private static void Step(Routine routine)
        {
            if (!routine.Body.MoveNext())
            {
                _routines.Remove(routine);
                return;
            }
            var wait = routine.Body.Current as WaitForSeconds;
            // Any yielded value other than WaitForSeconds waits one frame in this stub. Unity runs
            // a yielded IEnumerator or Coroutine as a nested coroutine and waits for it to finish.
            routine.Wait = wait != null ? wait._seconds : 0f;
        }

        private static void Send(MonoBehaviour behaviour, string message)
        {
            if (behaviour._destroyed)
            {
                return;
            }
            MethodInfo method;
            string key = behaviour.GetType().FullName + "." + message;
            if (!_messages.TryGetValue(key, out method))
            {
                for (var type = behaviour.GetType(); method == null && type != typeof(MonoBehaviour); type = type.BaseType)
                {
                    method = type.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                }
                _messages[key] = method;
            }
            try
            {
                // A message method that returns IEnumerator is called, but its iterator is
                // dropped, so its body never runs. Unity runs such a Start as a coroutine.
                method?.Invoke(behaviour, null);
            }
            catch (TargetInvocationException e)
            {
                // An exception in a script escapes RunFrame and stops the frame in this stub,
                // where Unity logs it and goes on with the other scripts.
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
            }
        }
    }
}
