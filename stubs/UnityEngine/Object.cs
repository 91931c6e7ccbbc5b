// Stand-in for the Unity engine's object model: Object, Component, Behaviour, MonoBehaviour,
// GameObject, Transform and RectTransform. It keeps the hierarchy, components, active flags and
// destruction as Unity does, so the game's code reads back what it set; nothing is drawn.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.Events;

namespace UnityEngine
{
    public class Object
    {
        private bool m_destroyed;
        public string name;

        internal bool IsDestroyed { get { return m_destroyed; } }

        internal virtual void MarkDestroyed()
        {
            m_destroyed = true;
        }

        public static bool operator ==(Object x, Object y)
        {
            bool xNull = (object)x == null || x.m_destroyed;
            bool yNull = (object)y == null || y.m_destroyed;
            if (xNull || yNull)
            {
                return xNull && yNull;
            }
            return ReferenceEquals(x, y);
        }

        public static bool operator !=(Object x, Object y)
        {
            return !(x == y);
        }

        public override bool Equals(object other)
        {
            return other is Object o ? this == o : (other == null && m_destroyed);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public static implicit operator bool(Object o)
        {
            return o != null;
        }

        public static void DestroyImmediate(Object obj)
        {
            if (obj == null)
            {
                return;
            }
            obj.MarkDestroyed();
        }

        /// <summary>
        /// Destruction happens at once in this stub, as with DestroyImmediate. Unity's Destroy
        /// waits until the end of the current frame, so there the object still reads as alive until
        /// then.
        /// </summary>
        public static void Destroy(Object obj)
        {
            DestroyImmediate(obj);
        }

        /// <summary>
        /// Keeps the object's GameObject when another scene is loaded.
        /// </summary>
        public static void DontDestroyOnLoad(Object target)
        {
            (target as GameObject ?? ((Component)target).gameObject).m_dontDestroyOnLoad = true;
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)CloneObject(original, null);
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            return (T)CloneObject(original, parent);
        }

        /// <summary>
        /// This stub ignores the position and rotation, and the clone keeps the original's layout.
        /// Unity places the clone at the given position and rotation.
        /// </summary>
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return (T)CloneObject(original, null);
        }

        private static Object CloneObject(Object original, Transform parent)
        {
            GameObject source = original is Component c ? c.gameObject : original as GameObject;
            if (source == null)
            {
                return original;
            }
            Dictionary<object, object> map = new Dictionary<object, object>();
            GameObject copy = source.CloneHierarchy(map);
            foreach (KeyValuePair<object, object> pair in map)
            {
                if (pair.Key is Component from && !(from is Transform))
                {
                    Component.CopyFields(from, (Component)pair.Value, map);
                }
            }
            if (parent != null)
            {
                copy.transform.SetParent(parent);
            }
            copy.RunAwake();
            return original is Component ? (Object)map[original] : copy;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform { get { return gameObject.transform; } }

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }

        public T GetComponentInChildren<T>()
        {
            return gameObject.GetComponentInChildren<T>();
        }

        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                T found = t.gameObject.GetComponent<T>();
                if (found != null)
                {
                    return found;
                }
            }
            return default(T);
        }

        internal override void MarkDestroyed()
        {
            base.MarkDestroyed();
            gameObject?.RemoveComponent(this);
        }

        /// <summary>
        /// Copies the serialized state of a component into its clone; references into the cloned
        /// hierarchy are pointed at their copies, as Instantiate does.
        /// </summary>
        internal static void CopyFields(Component from, Component to, Dictionary<object, object> map)
        {
            for (Type type = from.GetType(); type != null && type != typeof(Component); type = type.BaseType)
            {
                // Every instance field that is not readonly is copied here, private ones included.
                // Unity's Instantiate copies only serialized fields, so there a private field
                // without SerializeField starts at its default in the clone.
                foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (field.IsInitOnly)
                    {
                        continue;
                    }
                    object value = field.GetValue(from);
                    if (value != null && map.TryGetValue(value, out object mapped))
                    {
                        value = mapped;
                    }
                    else if (value is UnityEvent ev)
                    {
                        value = ev.Copy();
                    }
                    field.SetValue(to, value);
                }
            }
        }
    }

    public class Behaviour : Component
    {
        /// <summary>
        /// This is a plain field in this stub, so setting it runs neither OnEnable nor OnDisable.
        /// Unity sends those when enabled changes on an active object.
        /// </summary>
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        /// <summary>
        /// Every behaviour not yet destroyed, in creation order, so the host can run their
        /// lifecycle messages and find them by type.
        /// </summary>
        public static readonly List<MonoBehaviour> sm_live = new List<MonoBehaviour>();

        public bool m_awoken;
        public bool m_started;

        public MonoBehaviour()
        {
            sm_live.Add(this);
        }

        internal override void MarkDestroyed()
        {
            base.MarkDestroyed();
            sm_live.Remove(this);
        }

        /// <summary>
        /// Runs a lifecycle message (Awake, OnEnable, Start, Update) by name at any access level,
        /// as the engine does.
        /// </summary>
        public void SendLifecycle(string message)
        {
            MethodInfo method = null;
            for (Type type = GetType(); type != null && method == null && type != typeof(MonoBehaviour); type = type.BaseType)
            {
                method = type.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
            }
            if (method != null)
            {
                try
                {
                    method.Invoke(this, null);
                }
                catch (TargetInvocationException e)
                {
                    System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                }
            }
        }

        /// <summary>
        /// Awake and OnEnable when the object is first active; OnEnable again each time it
        /// becomes active after that (enabling), as the engine does.
        /// </summary>
        internal void Wake(bool enabling = false)
        {
            if (!m_awoken && gameObject.activeInHierarchy)
            {
                m_awoken = true;
                SendLifecycle("Awake");
                SendLifecycle("OnEnable");
            }
            else if (enabling && m_awoken && enabled)
            {
                SendLifecycle("OnEnable");
            }
        }
    }

    public sealed class GameObject : Object
    {
        private readonly List<Component> m_components = new List<Component>();
        private bool m_active = true;

        /// <summary>
        /// Set on objects that stand in for the scene and its prefabs: asked for a component it
        /// lacks, such an object gets one, with that component's inspector fields filled the same
        /// way.
        /// </summary>
        public bool m_sceneStandIn;

        public bool m_dontDestroyOnLoad;

        public Transform transform { get; private set; }

        public GameObject gameObject { get { return this; } }

        public GameObject() : this("GameObject")
        {
        }

        public GameObject(string name)
        {
            this.name = name;
            // Every object here gets a RectTransform. In Unity a plain GameObject gets a
            // Transform, and only UI objects carry a RectTransform.
            transform = new RectTransform();
            transform.gameObject = this;
            m_components.Add(transform);
        }

        public bool activeSelf { get { return m_active; } }

        public bool activeInHierarchy
        {
            get { return m_active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        /// <summary>
        /// Deactivating sends nothing in this stub. Unity sends OnDisable to the enabled behaviours
        /// of an object that leaves the active hierarchy.
        /// </summary>
        public void SetActive(bool value)
        {
            bool enabling = value && !activeInHierarchy;
            m_active = value;
            if (value)
            {
                RunAwake(enabling);
            }
        }

        internal void RunAwake(bool enabling = false)
        {
            if (!activeInHierarchy)
            {
                return;
            }
            foreach (Component c in m_components.ToArray())
            {
                (c as MonoBehaviour)?.Wake(enabling);
            }
            foreach (Transform child in transform.Children)
            {
                child.gameObject.RunAwake(enabling);
            }
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type type)
        {
            if (type == typeof(RectTransform) || type == typeof(Transform))
            {
                return transform;
            }
            Component component = (Component)Activator.CreateInstance(type);
            component.gameObject = this;
            m_components.Add(component);
            if (m_sceneStandIn)
            {
                FillSceneFields(component);
            }
            (component as MonoBehaviour)?.Wake();
            return component;
        }

        internal void RemoveComponent(Component component)
        {
            m_components.Remove(component);
        }

        public T GetComponent<T>()
        {
            foreach (Component c in m_components)
            {
                if (c is T found)
                {
                    return found;
                }
            }
            // With m_sceneStandIn set, a missing component is added and returned here. Unity's
            // GetComponent returns null when the object lacks the component.
            if (m_sceneStandIn && typeof(Component).IsAssignableFrom(typeof(T)) && !typeof(T).IsAbstract && !sm_runTimeComponents.Contains(typeof(T)))
            {
                return (T)(object)AddComponent(typeof(T));
            }
            return default(T);
        }

        public T GetComponentInChildren<T>()
        {
            T found = FindInChildren<T>();
            if (found == null && m_sceneStandIn)
            {
                return GetComponent<T>();
            }
            return found;
        }

        private T FindInChildren<T>()
        {
            // This loop checks the object's own components whether or not the object is active,
            // while Unity returns a component only from an active object. With m_sceneStandIn set,
            // a miss here also ends in GetComponent adding the component.
            foreach (Component c in m_components)
            {
                if (c is T found)
                {
                    return found;
                }
            }
            foreach (Transform child in transform.Children)
            {
                if (child.gameObject.activeSelf)
                {
                    T found = child.gameObject.FindInChildren<T>();
                    if (found != null)
                    {
                        return found;
                    }
                }
            }
            return default(T);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            List<T> result = new List<T>();
            CollectInChildren(result, includeInactive);
            return result.ToArray();
        }

        private void CollectInChildren<T>(List<T> result, bool includeInactive)
        {
            foreach (Component c in m_components)
            {
                if (c is T found)
                {
                    result.Add(found);
                }
            }
            foreach (Transform child in transform.Children)
            {
                if (includeInactive || child.gameObject.activeSelf)
                {
                    child.gameObject.CollectInChildren(result, includeInactive);
                }
            }
        }

        public IEnumerable<Component> Components { get { return m_components; } }

        internal override void MarkDestroyed()
        {
            base.MarkDestroyed();
            transform.SetParent(null);
            foreach (Transform child in transform.Children.ToArray())
            {
                child.gameObject.MarkDestroyed();
            }
            foreach (Component c in m_components.ToArray())
            {
                c.MarkDestroyed();
            }
        }

        /// <summary>
        /// How many objects the scene wires into a public list, by "Type.field".
        /// </summary>
        public static readonly Dictionary<string, int> sm_sceneListSizes = new Dictionary<string, int>();

        /// <summary>
        /// Components the game adds itself at run time, which no object of the scene holds.
        /// </summary>
        public static readonly HashSet<Type> sm_runTimeComponents = new HashSet<Type>();

        /// <summary>
        /// The children, by the component each holds, that the scene gives the object it wires into
        /// "Type.field", or the object of the scene behaviour "Type", ahead of what the game adds.
        /// </summary>
        public static readonly Dictionary<string, Type[]> sm_sceneChildren = new Dictionary<string, Type[]>();

        /// <summary>
        /// The scene panel, by its behaviour's type name, that the inspector wires into "Type.field".
        /// </summary>
        public static readonly Dictionary<string, string> sm_scenePanelLinks = new Dictionary<string, string>();

        /// <summary>
        /// The "Type.field" whose stand-in child the scene holds inactive until the game opens it.
        /// </summary>
        public static readonly HashSet<string> sm_sceneClosedChildren = new HashSet<string>();

        /// <summary>
        /// The inspector's values, by "Type.field".
        /// </summary>
        public static readonly Dictionary<string, string> sm_sceneValues = new Dictionary<string, string>();

        /// <summary>
        /// The scene's objects, by the behaviour each stands for, made before any behaviour is
        /// added, so that panels whose fields point at each other find one another.
        /// </summary>
        public static readonly Dictionary<string, GameObject> sm_scenePanels = new Dictionary<string, GameObject>();

        public static GameObject NewStandInChild(string name, Transform parent)
        {
            GameObject child = new GameObject(name);
            child.m_sceneStandIn = true;
            child.transform.SetParent(parent);
            return child;
        }

        /// <summary>
        /// Gives the object the children sm_sceneChildren names under key ("Type.field", or a scene
        /// behaviour's name).
        /// </summary>
        public static void AddSceneChildren(string key, Transform parent)
        {
            foreach (Type kind in sm_sceneChildren.TryGetValue(key, out Type[] kinds) ? kinds : Type.EmptyTypes)
            {
                NewStandInChild(kind.Name, parent).AddComponent(kind);
            }
        }

        /// <summary>
        /// Gives the public GameObject and component fields that the inspector would have wired the
        /// scene panel sm_scenePanelLinks names, or else a stand-in child object of their own (held
        /// inactive if sm_sceneClosedChildren names it), with the children sm_sceneChildren names;
        /// a public list gets as many as sm_sceneListSizes says; a list not named there, or an
        /// array, starts empty, as the inspector leaves it; a value field gets sm_sceneValues' value.
        /// </summary>
        private void FillSceneFields(Component component)
        {
            for (Type type = component.GetType(); type != null && type.Assembly != typeof(GameObject).Assembly; type = type.BaseType)
            {
                foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly))
                {
                    string key = type.Name + "." + field.Name;
                    if (sm_sceneValues.TryGetValue(key, out string text))
                    {
                        field.SetValue(component, Convert.ChangeType(text, field.FieldType, System.Globalization.CultureInfo.InvariantCulture));
                    }
                    if (field.GetValue(component) != null || field.IsInitOnly)
                    {
                        continue;
                    }
                    if (field.FieldType == typeof(GameObject) || (typeof(Component).IsAssignableFrom(field.FieldType) && !field.FieldType.IsAbstract))
                    {
                        GameObject child = sm_scenePanelLinks.TryGetValue(key, out string panel) ? (sm_scenePanels.GetValueOrDefault(panel) ?? MonoBehaviour.sm_live.Find(b => b.GetType().Name == panel)?.gameObject) : null;
                        if (child == null)
                        {
                            child = NewStandInChild(field.Name, transform);
                            child.m_active = !sm_sceneClosedChildren.Contains(key);
                            AddSceneChildren(key, child.transform);
                        }
                        field.SetValue(component, field.FieldType == typeof(GameObject) ? (object)child : child.FindOrAdd(field.FieldType));
                    }
                    else if (field.FieldType.IsGenericType && field.FieldType.GetGenericTypeDefinition() == typeof(List<>))
                    {
                        IList list = (IList)Activator.CreateInstance(field.FieldType);
                        Type element = field.FieldType.GetGenericArguments()[0];
                        sm_sceneListSizes.TryGetValue(key, out int count);
                        for (int i = 0; i < count; i++)
                        {
                            GameObject child = NewStandInChild(field.Name + i, transform);
                            list.Add(element == typeof(GameObject) ? child : child.FindOrAdd(element));
                        }
                        field.SetValue(component, list);
                    }
                    else if (field.FieldType.IsArray)
                    {
                        field.SetValue(component, Array.CreateInstance(field.FieldType.GetElementType(), 0));
                    }
                }
            }
        }

        private Component FindOrAdd(Type type)
        {
            foreach (Component c in m_components)
            {
                if (type.IsInstanceOfType(c))
                {
                    return c;
                }
            }
            return AddComponent(type);
        }

        internal GameObject CloneHierarchy(Dictionary<object, object> map)
        {
            GameObject copy = new GameObject(name + "(Clone)");
            copy.m_sceneStandIn = m_sceneStandIn;
            copy.m_active = m_active;
            map[this] = copy;
            map[transform] = copy.transform;
            ((RectTransform)copy.transform).CopyLayout((RectTransform)transform);
            foreach (Component c in m_components)
            {
                if (c is Transform)
                {
                    continue;
                }
                Component cc = (Component)Activator.CreateInstance(c.GetType());
                cc.gameObject = copy;
                copy.m_components.Add(cc);
                map[c] = cc;
            }
            foreach (Transform child in transform.Children)
            {
                child.gameObject.CloneHierarchy(map).transform.SetParent(copy.transform);
            }
            return copy;
        }
    }

    public class Transform : Component, IEnumerable
    {
        private Transform m_parent;
        private readonly List<Transform> m_children = new List<Transform>();

        public Vector3 localScale = Vector3.one;
        public Vector3 localPosition;
        /// <summary>
        /// This is a plain field here, not tied to localPosition or the parent. In Unity, position
        /// is the world position derived from the parent chain and localPosition.
        /// </summary>
        public Vector3 position;

        internal List<Transform> Children { get { return m_children; } }

        public Transform parent { get { return m_parent; } }

        public int childCount { get { return m_children.Count; } }

        public Transform GetChild(int index)
        {
            return m_children[index];
        }

        public void SetParent(Transform parent)
        {
            SetParent(parent, true);
        }

        /// <summary>
        /// worldPositionStays is ignored and no position changes. When it is true, Unity adjusts
        /// the local position, rotation and scale so that the world placement stays the same.
        /// </summary>
        public void SetParent(Transform parent, bool worldPositionStays)
        {
            m_parent?.m_children.Remove(this);
            m_parent = parent;
            parent?.m_children.Add(this);
        }

        public void SetSiblingIndex(int index)
        {
            if (m_parent == null)
            {
                return;
            }
            m_parent.m_children.Remove(this);
            m_parent.m_children.Insert(Math.Max(0, Math.Min(index, m_parent.m_children.Count)), this);
        }

        public IEnumerator GetEnumerator()
        {
            return m_children.ToArray().GetEnumerator();
        }
    }

    public sealed class RectTransform : Transform
    {
        public Vector2 anchoredPosition;
        public Vector2 sizeDelta;
        public Vector2 pivot;

        internal void CopyLayout(RectTransform from)
        {
            anchoredPosition = from.anchoredPosition;
            sizeDelta = from.sizeDelta;
            pivot = from.pivot;
            localScale = from.localScale;
            localPosition = from.localPosition;
            position = from.position;
        }
    }
}
