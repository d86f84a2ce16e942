// Stand-in for the Unity engine's object model: objects, components, the object tree with activation,
// and the lifecycle messages (Awake, OnEnable, Start, Update, OnDisable, OnDestroy) in Unity's order.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    /// <summary>
    /// Keeps the object tree in plain lists: each GameObject holds its components with its
    /// Transform first, a Transform lists its children, and root objects sit in their scene's roots
    /// list. Lifecycle messages, coroutines and activation changes all go through Engine.
    /// Instantiate clones a whole tree and then points its references at the copies, while Destroy
    /// tears a tree down at once.
    /// </summary>
    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    public class Object
    {
        private string objname = string.Empty;
        internal bool destroyed;

        public virtual string name { get { return objname; } set { objname = value; } }

        public static bool operator ==(Object x, Object y)
        {
            bool xnull = x is null || x.destroyed, ynull = y is null || y.destroyed;
            if (xnull || ynull) return xnull && ynull;
            return ReferenceEquals(x, y);
        }
        public static bool operator !=(Object x, Object y) { return !(x == y); }
        public override bool Equals(object other) { return other is Object o ? this == o : (other == null && destroyed); }
        public override int GetHashCode() { return base.GetHashCode(); }
        public override string ToString() { return name + " (" + GetType().Name + ")"; }

        internal Object ShallowCopy() { return (Object)MemberwiseClone(); }

        public static T Instantiate<T>(T original) where T : Object { return Instantiate(original, null); }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            if (source == null) return (T)original.ShallowCopy();
            var map = new Dictionary<Object, Object>();
            Engine.loading++;
            GameObject copy;
            try
            {
                copy = GameObject.CloneTree(source, map);
                foreach (var pair in map) Remap(pair.Value, map);
                copy.transform.SetParent(parent, false);
            }
            finally { Engine.EndLoading(); }
            return (T)map[original];
        }

        // Points every field of a copied component that referred into the original tree at the copy.
        private static void Remap(Object obj, Dictionary<Object, Object> map)
        {
            for (var type = obj.GetType(); type != typeof(Object) && type != null; type = type.BaseType)
            {
                foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    var value = field.GetValue(obj);
                    if (value is Object o && map.TryGetValue(o, out var mapped)) field.SetValue(obj, mapped);
                    else if (value is IList list && !(value is Array) && field.FieldType.IsGenericType
                        && typeof(Object).IsAssignableFrom(field.FieldType.GetGenericArguments()[0]))
                    {
                        var copy = (IList)Activator.CreateInstance(field.FieldType);
                        foreach (var item in list) copy.Add(item is Object io && map.TryGetValue(io, out var m) ? m : item);
                        field.SetValue(obj, copy);
                    }
                }
            }
        }

        /// <summary>
        /// Destruction happens immediately here, with OnDisable and OnDestroy sent during the call,
        /// whereas Unity defers it to the end of the current frame. Passing a Transform only marks
        /// it destroyed; Unity instead refuses to destroy a Transform and logs an error.
        /// </summary>
        public static void Destroy(Object obj)
        {
            if (obj == null) return;
            if (obj is GameObject go) go.DestroyTree();
            else if (obj is Component c && !(c is Transform)) c.gameObject.RemoveComponent(c);
            else obj.destroyed = true;
        }
    }

    public class Component : Object
    {
        internal GameObject owner;

        public GameObject gameObject { get { return owner; } }
        public Transform transform { get { return owner.transform; } }
        public override string name { get { return owner.name; } set { owner.name = value; } }

        public T GetComponent<T>() { return owner.GetComponent<T>(); }
        public T[] GetComponents<T>() { return owner.GetComponents<T>(); }
        public T GetComponentInChildren<T>() { return owner.GetComponentInChildren<T>(false); }
        public T GetComponentInChildren<T>(bool includeInactive) { return owner.GetComponentInChildren<T>(includeInactive); }
        public T[] GetComponentsInChildren<T>() { return owner.GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return owner.GetComponentsInChildren<T>(includeInactive); }

        // Engine-driven components (Animator, ParticleSystem) advance here once a frame.
        internal virtual void EngineUpdate() { }
        internal virtual void OnActivated() { }
    }

    public class Behaviour : Component
    {
        private bool isenabled = true;

        public bool enabled
        {
            get { return isenabled; }
            set
            {
                if (isenabled == value) return;
                isenabled = value;
                if (this is MonoBehaviour mb && mb.awoken && !destroyed && gameObject.activeInHierarchy)
                {
                    Engine.Message(mb, value ? "OnEnable" : "OnDisable");
                }
                else if (value && !(this is MonoBehaviour) && gameObject.activeInHierarchy) OnActivated();
            }
        }

        public bool isActiveAndEnabled { get { return isenabled && gameObject.activeInHierarchy; } }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            return Engine.StartCoroutine(this, routine);
        }

        public void StopCoroutine(IEnumerator routine) { Engine.StopCoroutine(this, routine); }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal SceneData scenedata;
        private bool activeself = true;

        public GameObject(string name)
        {
            this.name = name;
            var t = new Transform { owner = this };
            components.Add(t);
            scenedata = Engine.SceneForNewObjects();
            scenedata.roots.Add(this);
        }

        private GameObject(string name, bool attach)
        {
            this.name = name;
        }

        public Transform transform { get { return (Transform)components[0]; } }
        public bool activeSelf { get { return activeself; } }
        public bool activeInHierarchy
        {
            get
            {
                if (destroyed) return false;
                for (var t = transform; t != null; t = t.parent)
                {
                    if (!t.gameObject.activeself) return false;
                }
                return true;
            }
        }

        public void SetActive(bool value)
        {
            if (activeself == value || destroyed) return;
            bool was = activeInHierarchy;
            activeself = value;
            Engine.ActivationChanged(this, was);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            c.owner = this;
            components.Add(c);
            Engine.ComponentAdded(c);
            return c;
        }

        internal void RemoveComponent(Component c)
        {
            if (c is MonoBehaviour mb && mb.awoken)
            {
                if (mb.enabled && activeInHierarchy) Engine.Message(mb, "OnDisable");
                Engine.StopCoroutine(mb, null);
                Engine.Message(mb, "OnDestroy");
            }
            components.Remove(c);
            c.destroyed = true;
        }

        public T GetComponent<T>()
        {
            foreach (var c in components) if (c is T t && !c.destroyed) return t;
            return default(T);
        }

        public Component GetComponent(Type type)
        {
            return components.FirstOrDefault(c => type.IsInstanceOfType(c) && !c.destroyed);
        }

        public T[] GetComponents<T>() { return components.OfType<T>().ToArray(); }

        public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            return GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
        }

        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var result = new List<T>();
            Collect(this, includeInactive, result);
            return result.ToArray();
        }

        private static void Collect<T>(GameObject go, bool includeInactive, List<T> result)
        {
            if (!includeInactive && !go.activeInHierarchy) return;
            result.AddRange(go.components.OfType<T>());
            foreach (var child in go.transform.children.ToList()) Collect(child.gameObject, includeInactive, result);
        }

        public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }

        public void SendMessage(string methodName, object value, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            bool received = false;
            foreach (var mb in components.OfType<MonoBehaviour>().ToList())
            {
                if (!mb.destroyed && Engine.Message(mb, methodName, value)) received = true;
            }
            if (!received && options == SendMessageOptions.RequireReceiver)
            {
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
            }
        }

        internal static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
        {
            // The copy keeps the source name unchanged, whereas Unity appends "(Clone)" to the
            // name of the object returned by Instantiate.
            var copy = new GameObject(source.name, false) { activeself = source.activeself };
            map[source] = copy;
            copy.scenedata = Engine.SceneForNewObjects();
            foreach (var c in source.components)
            {
                // MemberwiseClone copies every field, private and non-serialized ones included,
                // and the copy shares any reference-typed value that Remap does not replace. Unity
                // copies only serialized data into the new instance.
                var cc = (Component)c.ShallowCopy();
                cc.owner = copy;
                if (cc is MonoBehaviour mb) { mb.awoken = false; mb.started = false; }
                if (cc is Transform t) t.children = new List<Transform>();
                copy.components.Add(cc);
                map[c] = cc;
            }
            copy.transform.parentT = null;
            copy.scenedata.roots.Add(copy);
            foreach (var child in source.transform.children)
            {
                var cchild = CloneTree(child.gameObject, map);
                cchild.transform.SetParent(copy.transform, false);
            }
            foreach (var c in copy.components) if (!(c is Transform)) Engine.ComponentAdded(c);
            return copy;
        }

        internal void DestroyTree()
        {
            if (destroyed) return;
            if (activeInHierarchy)
            {
                activeself = false;
                Engine.ActivationChanged(this, true);
            }
            foreach (var child in transform.children.ToList()) child.gameObject.DestroyTree();
            foreach (var mb in components.OfType<MonoBehaviour>().ToList())
            {
                if (mb.awoken) Engine.Message(mb, "OnDestroy");
            }
            foreach (var c in components) c.destroyed = true;
            transform.parent?.children.Remove(transform);
            scenedata?.roots.Remove(this);
            destroyed = true;
        }
    }

    public class Transform : Component, IEnumerable
    {
        internal Transform parentT;
        internal List<Transform> children = new List<Transform>();

        public Vector3 localPosition { get; set; }
        public Quaternion localRotation { get; set; } = Quaternion.identity;
        public Vector3 localScale { get; set; } = Vector3.one;

        public Vector3 position
        {
            // Position here is only the sum of the local offsets up the chain, ignoring the
            // parents' rotation and scale, whereas Unity applies the parents' full transform.
            get { return parentT == null ? localPosition : parentT.position + localPosition; }
            set { localPosition = parentT == null ? value : value - parentT.position; }
        }

        public Transform parent
        {
            get { return parentT; }
            set { SetParent(value, true); }
        }

        public Transform root { get { var t = this; while (t.parentT != null) t = t.parentT; return t; } }
        public int childCount { get { return children.Count; } }
        public Transform GetChild(int index) { return children[index]; }
        /// <summary>
        /// A root object always reports 0 here, whereas Unity gives its index among the scene's
        /// root objects.
        /// </summary>
        public int GetSiblingIndex() { return parentT == null ? 0 : parentT.children.IndexOf(this); }

        public void SetParent(Transform newparent) { SetParent(newparent, true); }

        public void SetParent(Transform newparent, bool worldPositionStays)
        {
            var world = position;
            bool was = gameObject.activeInHierarchy;
            if (parentT != null) parentT.children.Remove(this);
            else gameObject.scenedata?.roots.Remove(gameObject);
            parentT = newparent;
            if (newparent != null)
            {
                newparent.children.Add(this);
                gameObject.scenedata = newparent.gameObject.scenedata;
            }
            else
            {
                if (gameObject.scenedata == null || !gameObject.scenedata.loaded) gameObject.scenedata = Engine.SceneForNewObjects();
                gameObject.scenedata.roots.Add(gameObject);
            }
            if (worldPositionStays) position = world;
            Engine.ActivationChanged(gameObject, was);
        }

        public Transform Find(string path)
        {
            Transform t = this;
            foreach (var part in path.Split('/'))
            {
                t = t.children.FirstOrDefault(c => c.name == part);
                if (t == null) return null;
            }
            return t;
        }

        public bool IsChildOf(Transform other)
        {
            for (var t = this; t != null; t = t.parentT) if (t == other) return true;
            return false;
        }

        public IEnumerator GetEnumerator() { return children.ToList().GetEnumerator(); }
    }
}
