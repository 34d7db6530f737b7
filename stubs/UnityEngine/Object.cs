// Stand-in for Unity's object model: Object (a destroyed object compares equal to null),
// GameObject with its components and hierarchy, Component, Behaviour and Transform, and
// Instantiate, which copies an object, its children and its components' fields and wakes them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public enum FindObjectsSortMode { None, InstanceID }
    public enum FindObjectsInactive { Exclude, Include }

    public class Object
    {
        private static int _nextId = 1;
        internal static readonly List<Object> Live = new();
        private readonly int _id = _nextId++;
        internal bool m_destroyed;
        private string _name = "";

        public Object() => Live.Add(this);

        public virtual string name { get => _name; set => _name = value ?? ""; }
        public int GetInstanceID() => _id;
        public override string ToString() => $"{name} ({GetType().Name})";

        public static bool operator ==(Object? a, Object? b)
        {
            bool aNull = a is null || a.m_destroyed, bNull = b is null || b.m_destroyed;
            if (aNull || bNull) return aNull && bNull;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object? a, Object? b) => !(a == b);
        public static implicit operator bool(Object? o) => !(o is null) && !o.m_destroyed;
        public override bool Equals(object? other) => other is Object o ? this == o : other == null && m_destroyed;
        public override int GetHashCode() => _id;

        /// <summary>
        /// The delay t is ignored and destruction happens at once; Unity waits t seconds, and at
        /// least until the end of the frame.
        /// </summary>
        public static void Destroy(Object? obj, float t = 0f)
        {
            if (obj is null || obj.m_destroyed) return;
            switch (obj)
            {
                case GameObject go: go.DestroyTree(); break;
                // Destroying a Transform here destroys its whole object; Unity refuses to destroy
                // a Transform and logs an error.
                case Transform tr: tr.gameObject.DestroyTree(); break;
                case Component c: c.gameObject.m_components.Remove(c); c.MarkDestroyed(); break;
                default: obj.MarkDestroyed(); break;
            }
        }
        /// <summary>
        /// allowDestroyingAssets is ignored, so assets are destroyed like scene objects; Unity
        /// refuses to destroy an asset unless it is true.
        /// </summary>
        public static void DestroyImmediate(Object? obj, bool allowDestroyingAssets = false) => Destroy(obj);
        /// <summary>
        /// Does nothing in this stub; Unity moves the object's root into a scene that survives
        /// scene loads.
        /// </summary>
        public static void DontDestroyOnLoad(Object target) { }

        internal virtual void MarkDestroyed()
        {
            if (m_destroyed) return;
            m_destroyed = true;
            Live.Remove(this);
            if (this is MonoBehaviour mb) mb.CallOnDisableAndDestroy();
        }

        /// <summary>
        /// sortMode is ignored and results come in creation order here; Unity sorts by instance ID
        /// when asked to.
        /// </summary>
        public static T[] FindObjectsByType<T>(FindObjectsSortMode sortMode) where T : Object => FindAll<T>(false).ToArray();
        public static T[] FindObjectsByType<T>(FindObjectsInactive inactive, FindObjectsSortMode sortMode) where T : Object =>
            FindAll<T>(inactive == FindObjectsInactive.Include).ToArray();
        public static T[] FindObjectsOfType<T>() where T : Object => FindAll<T>(false).ToArray();

        /// <summary>Scene objects of a type (not assets), active ones unless asked otherwise.</summary>
        internal static IEnumerable<T> FindAll<T>(bool includeInactive, bool includeAssets = false) where T : Object =>
            Live.OfType<T>().Where(o => o.IsFound(includeInactive, includeAssets)).ToList();

        private bool IsFound(bool includeInactive, bool includeAssets)
        {
            GameObject? go = this as GameObject ?? (this as Component)?.gameObject;
            if (go is null) return includeAssets;
            if (go.IsAsset) return includeAssets;
            return includeInactive || go.activeInHierarchy && (this is not Behaviour b || b.enabled);
        }

        public static T Instantiate<T>(T original) where T : Object => (T)CloneObject(original, null, null);
        public static T Instantiate<T>(T original, Transform? parent) where T : Object => (T)CloneObject(original, parent, null);
        /// <summary>
        /// The rotation is ignored and only the position is applied to the copy; Unity sets both.
        /// </summary>
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)CloneObject(original, null, position);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform? parent) where T : Object => (T)CloneObject(original, parent, position);

        private static Object CloneObject(Object original, Transform? parent, Vector3? position)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject? source = original as GameObject ?? (original as Component)?.gameObject;
            if (source is null)
            {
                Object copy = (Object)original.MemberwiseCloneObject();
                copy.name = original.name + "(Clone)";
                return copy;
            }

            var map = new Dictionary<object, object>();
            GameObject clone = source.CloneTree(map, parent);
            clone.name = source.name + "(Clone)";
            foreach (var pair in map)
                if (pair.Value is Component c) CopyFields(pair.Key, c, map);
            if (position.HasValue) clone.transform.position = position.Value;
            clone.WakeTree();
            return original is GameObject ? clone : (Object)map[original];
        }

        internal object MemberwiseCloneObject()
        {
            object copy = MemberwiseClone();
            Live.Add((Object)copy);
            return copy;
        }

        private static readonly HashSet<string> EngineFields = new() { "_id", "m_destroyed", "_gameObject", "m_awoken", "m_started", "m_enabled", "m_invokes", "m_coroutines", "_parent", "m_children" };

        /// <summary>
        /// Every instance field is copied here, whether public, private or non-serialized. Values
        /// nested deeper than four levels, values of System types such as dictionaries, and classes
        /// not marked serializable are shared by reference. Unity copies only serialized fields, so
        /// the other fields of its copy keep their initial values.
        /// </summary>
        private static void CopyFields(object from, object to, Dictionary<object, object> map)
        {
            for (Type? t = from.GetType(); t != null && t != typeof(object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (t.Assembly == typeof(Object).Assembly && EngineFields.Contains(f.Name)) continue;
                    if (f.FieldType == typeof(Transform) && t == typeof(Component)) continue;
                    f.SetValue(to, CopyValue(f.GetValue(from), map, 0));
                }
            }
        }

        private static object? CopyValue(object? value, Dictionary<object, object> map, int depth)
        {
            if (value == null || depth > 4) return value;
            if (value is Object o) return map.TryGetValue(o, out object? mapped) ? mapped : o;
            Type type = value.GetType();
            if (type.IsPrimitive || type.IsEnum || value is string || value is Delegate) return value;
            if (value is Array array)
            {
                Array copy = (Array)array.Clone();
                for (int i = 0; i < copy.Length; i++) copy.SetValue(CopyValue(array.GetValue(i), map, depth + 1), i);
                return copy;
            }
            if (value is IList list && type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var copy = (IList)Activator.CreateInstance(type)!;
                foreach (object? item in list) copy.Add(CopyValue(item, map, depth + 1));
                return copy;
            }
            if (type.IsClass && type.IsSerializable && !type.Namespace?.StartsWith("System") == true)
            {
                object copy = RuntimeHelpersClone(value);
                foreach (FieldInfo f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                    f.SetValue(copy, CopyValue(f.GetValue(value), map, depth + 1));
                return copy;
            }
            return value;
        }

        private static readonly MethodInfo MemberwiseCloneMethod = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic)!;
        private static object RuntimeHelpersClone(object value) => MemberwiseCloneMethod.Invoke(value, null)!;
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_components = new();
        private bool _activeSelf = true;

        public GameObject(string name) : this(name, Array.Empty<Type>()) { }

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            transform = components.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform();
            transform.Attach(this);
            m_components.Add(transform);
            foreach (Type type in components)
                if (type != typeof(Transform) && type != typeof(RectTransform)) AddComponent(type);
        }

        public Transform transform { get; private set; }
        public bool activeSelf => _activeSelf;
        public bool activeInHierarchy => _activeSelf && !IsAsset && (transform.parent is null || transform.parent.gameObject.activeInHierarchy);
        public int layer { get; set; }
        public string tag { get; set; } = "Untagged";

        /// <summary>Stand-in only: true for a prefab asset (from a bundle or the game's data), which is in no scene and never wakes.</summary>
        public bool IsAsset => m_isAsset || transform.parent is not null && transform.parent.gameObject.IsAsset;
        public bool m_isAsset;

        public void SetActive(bool value)
        {
            if (_activeSelf == value) return;
            bool wasActive = activeInHierarchy;
            _activeSelf = value;
            if (!wasActive && activeInHierarchy) WakeTree();
            else if (wasActive && !activeInHierarchy)
                foreach (MonoBehaviour mb in GetComponentsInChildren<MonoBehaviour>(true)) mb.CallMessage("OnDisable");
        }

        public Component AddComponent(Type type)
        {
            if (type == typeof(RectTransform) && transform is not RectTransform)
            {
                var rect = new RectTransform();
                transform.MoveTo(rect);
                rect.Attach(this);
                m_components[m_components.IndexOf(transform)] = rect;
                Live.Remove(transform);
                transform = rect;
                return rect;
            }
            var component = (Component)Activator.CreateInstance(type, true)!;
            component.Attach(this);
            m_components.Add(component);
            foreach (RequireComponent req in type.GetCustomAttributes<RequireComponent>(true))
                foreach (Type t in req.Types)
                    if (GetComponent(t) is null) AddComponent(t);
            if (activeInHierarchy && component is MonoBehaviour mb) mb.Wake();
            return component;
        }
        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component? GetComponent(Type type) => m_components.FirstOrDefault(c => type.IsInstanceOfType(c) && !c.m_destroyed);
        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T))!;
        public T[] GetComponents<T>() => m_components.Where(c => c is T && !c.m_destroyed).Cast<T>().ToArray();

        public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault()!;
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => DescendantsAndSelf(includeInactive).SelectMany(g => g.GetComponents<T>()).ToArray();
        /// <summary>
        /// includeInactive is ignored, so inactive objects up the chain are searched too; Unity
        /// skips inactive objects unless it is true.
        /// </summary>
        public T GetComponentInParent<T>(bool includeInactive = false)
        {
            for (Transform? t = transform; t is not null; t = t.parent)
            {
                T c = t.gameObject.GetComponent<T>();
                if (c != null && (c as Object) != null) return c;
            }
            return default!;
        }

        internal IEnumerable<GameObject> DescendantsAndSelf(bool includeInactive)
        {
            if (!includeInactive && !activeSelf) yield break;
            yield return this;
            foreach (Transform child in transform.m_children.ToList())
                foreach (GameObject g in child.gameObject.DescendantsAndSelf(includeInactive))
                    yield return g;
        }

        public static GameObject? Find(string name) =>
            FindAll<GameObject>(false).FirstOrDefault(g => g.name == name || g.HierarchyPath().EndsWith("/" + name) || g.HierarchyPath() == name);

        private string HierarchyPath() => transform.parent is null ? name : transform.parent.gameObject.HierarchyPath() + "/" + name;

        internal GameObject CloneTree(Dictionary<object, object> map, Transform? parent)
        {
            var clone = new GameObject(name, transform is RectTransform ? new[] { typeof(RectTransform) } : Array.Empty<Type>());
            clone._activeSelf = _activeSelf;
            clone.layer = layer;
            clone.tag = tag;
            map[this] = clone;
            map[transform] = clone.transform;
            clone.transform.CopyPlacement(transform);
            if (parent is not null) clone.transform.SetParent(parent, false);
            foreach (Component c in m_components)
            {
                if (c is Transform) continue;
                var copy = (Component)Activator.CreateInstance(c.GetType(), true)!;
                copy.Attach(clone);
                clone.m_components.Add(copy);
                map[c] = copy;
            }
            foreach (Transform child in transform.m_children) child.gameObject.CloneTree(map, clone.transform);
            return clone;
        }

        /// <summary>Runs Awake (and queues Start) on every behaviour of the tree that is now active.</summary>
        internal void WakeTree()
        {
            if (!activeInHierarchy) return;
            foreach (Component c in m_components.ToList())
                if (c is MonoBehaviour mb && !c.m_destroyed) mb.Wake();
            foreach (Transform child in transform.m_children.ToList()) child.gameObject.WakeTree();
        }

        internal void DestroyTree()
        {
            if (m_destroyed) return;
            transform.SetParent(null);
            DestroyRecursive();
        }

        private void DestroyRecursive()
        {
            foreach (Transform child in transform.m_children.ToList()) child.gameObject.DestroyRecursive();
            foreach (Component c in m_components.ToList()) c.MarkDestroyed();
            MarkDestroyed();
        }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type[] Types { get; }
        public RequireComponent(Type type) => Types = new[] { type };
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class DefaultExecutionOrder : Attribute
    {
        public int order { get; }
        public DefaultExecutionOrder(int order) => this.order = order;
    }

    public class Component : Object
    {
        private GameObject _gameObject = null!;
        internal void Attach(GameObject go) => _gameObject = go;

        public GameObject gameObject => _gameObject;
        public Transform transform => _gameObject.transform;
        public override string name { get => _gameObject?.name ?? ""; set { if (_gameObject != null) _gameObject.name = value; } }

        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => gameObject.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => gameObject.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>(bool includeInactive = false) => gameObject.GetComponentInParent<T>(includeInactive);
    }

    public class Behaviour : Component
    {
        internal bool m_enabled = true;
        public bool enabled
        {
            get => m_enabled;
            set
            {
                if (m_enabled == value) return;
                m_enabled = value;
                if (this is MonoBehaviour mb && gameObject.activeInHierarchy)
                {
                    if (value) mb.Wake();
                    mb.CallMessage(value ? "OnEnable" : "OnDisable");
                }
            }
        }
        public bool isActiveAndEnabled => m_enabled && gameObject.activeInHierarchy;
    }

    public class Transform : Component, IEnumerable
    {
        internal readonly List<Transform> m_children = new();
        private Transform? _parent;
        private Vector3 _localPosition;

        public Transform? parent { get => _parent; set => SetParent(value); }
        public int childCount => m_children.Count;
        public Transform GetChild(int index) => m_children[index];
        /// <summary>
        /// World position is only the sum of local offsets up the chain, and parent rotation and
        /// scale are not applied as they are in Unity. SetParent keeps the world position but not
        /// rotation or scale.
        /// </summary>
        public Vector3 position
        {
            get => _parent is null ? _localPosition : _parent.position + _localPosition;
            set => _localPosition = _parent is null ? value : value - _parent.position;
        }
        public Quaternion rotation { get; set; } = Quaternion.identity;
        public Quaternion localRotation { get; set; } = Quaternion.identity;
        public Vector3 localScale { get; set; } = Vector3.one;

        public void SetParent(Transform? newParent) => SetParent(newParent, true);
        public void SetParent(Transform? newParent, bool worldPositionStays)
        {
            Vector3 world = position;
            _parent?.m_children.Remove(this);
            _parent = newParent;
            newParent?.m_children.Add(this);
            if (worldPositionStays) position = world;
        }
        public void SetAsLastSibling() { if (_parent is null) return; _parent.m_children.Remove(this); _parent.m_children.Add(this); }
        public void SetAsFirstSibling() { if (_parent is null) return; _parent.m_children.Remove(this); _parent.m_children.Insert(0, this); }

        /// <summary>Finds a child by name, or by a path of names separated by '/'.</summary>
        public Transform? Find(string path)
        {
            Transform? current = this;
            foreach (string part in path.Split('/'))
            {
                current = current?.m_children.FirstOrDefault(c => c.name == part);
                if (current is null) return null;
            }
            return current;
        }

        public IEnumerator GetEnumerator() => m_children.ToList().GetEnumerator();

        internal void CopyPlacement(Transform from)
        {
            _localPosition = from._localPosition;
            rotation = from.rotation;
            localRotation = from.localRotation;
            localScale = from.localScale;
            if (this is RectTransform to && from is RectTransform rect) to.CopyRect(rect);
        }

        internal void MoveTo(Transform replacement)
        {
            replacement.CopyPlacement(this);
            if (_parent is not null) { int i = _parent.m_children.IndexOf(this); _parent.m_children[i] = replacement; replacement._parent = _parent; }
            foreach (Transform child in m_children) { child._parent = replacement; replacement.m_children.Add(child); }
            m_children.Clear();
        }
    }
}

namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        /// <summary>
        /// The object is created without calling Awake or OnEnable; Unity's CreateInstance calls
        /// both.
        /// </summary>
        public static T CreateInstance<T>() where T : ScriptableObject => (T)Activator.CreateInstance(typeof(T), true)!;
    }
}
