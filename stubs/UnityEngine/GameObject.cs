// Stand-in for Unity's GameObject: components, hierarchy activation, tags and the static finders.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public sealed partial class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelfFlag = true;
        internal bool dontDestroyOnLoad;
        internal bool isAsset;
        internal string sceneName;
        string tagName = "Untagged";
        public int layer;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, new Type[0]) { }
        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            isAsset = StandIn.creatingAssets;
            sceneName = SceneManager.GetActiveScene().name;
            var t = components.Any(c => typeof(RectTransform).IsAssignableFrom(c)) ? new RectTransform() : new Transform();
            Attach(t);
            StandIn.Register(this);
            foreach (var c in components) if (!typeof(Transform).IsAssignableFrom(c)) AddComponent(c);
        }

        public Transform transform => (Transform)components[0];
        public GameObject gameObject => this;
        public Scene scene => new Scene(dontDestroyOnLoad ? "DontDestroyOnLoad" : sceneName);
        public string tag { get => tagName; set => tagName = value ?? "Untagged"; }
        /// <summary>
        /// A tag that is not defined just gives false here; Unity logs an error for it.
        /// </summary>
        public bool CompareTag(string tag) => tagName == tag;
        public bool activeSelf => activeSelfFlag;
        public EntityId GetEntityId() => new EntityId(GetInstanceID());
        public bool activeInHierarchy => !destroyed && activeSelfFlag && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        internal void Attach(Component c)
        {
            c.gameObject = this;
            components.Add(c);
            if (c is Transform tr) tr.owner = this;
        }

        public void SetActive(bool value)
        {
            if (activeSelfFlag == value) return;
            bool was = activeInHierarchy;
            activeSelfFlag = value;
            bool now = activeInHierarchy;
            if (was != now) StandIn.ActivationChanged(this, now);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            if (typeof(RectTransform).IsAssignableFrom(type) && !(transform is RectTransform))
            {
                var old = transform;
                var rt = new RectTransform();
                rt.CopyFrom(old);
                components[0] = rt;
                rt.gameObject = this; rt.owner = this;
                old.destroyed = true;
                return rt;
            }
            var c = (Component)Activator.CreateInstance(type, true);
            Serializer.InitSerializedFields(c);
            Attach(c);
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (var rt in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
                    if (rt != null && GetComponent(rt) == null && !rt.IsAbstract) AddComponent(rt);
            if (activeInHierarchy && !isAsset) StandIn.Awaken(c);
            return c;
        }

        public T GetComponent<T>() => transform.GetComponent<T>();
        public Component GetComponent(Type type) => transform.GetComponent(type);
        public bool TryGetComponent<T>(out T component) => transform.TryGetComponent(out component);
        public T[] GetComponents<T>() => transform.GetComponents<T>();
        public void GetComponents<T>(List<T> results) => transform.GetComponents(results);
        public Component[] GetComponents(Type type) => transform.GetComponents(type);
        public T GetComponentInChildren<T>(bool includeInactive = false) => transform.GetComponentInChildren<T>(includeInactive);
        public Component GetComponentInChildren(Type type, bool includeInactive = false) => transform.GetComponentInChildren(type, includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => transform.GetComponentsInChildren<T>(includeInactive);
        public void GetComponentsInChildren<T>(bool includeInactive, List<T> results) => transform.GetComponentsInChildren(includeInactive, results);
        public T GetComponentInParent<T>(bool includeInactive = false) => transform.GetComponentInParent<T>(includeInactive);
        public T[] GetComponentsInParent<T>(bool includeInactive = false) => transform.GetComponentsInParent<T>(includeInactive);

        internal override void DestroyNow()
        {
            if (destroyed) return;
            bool wasActive = activeInHierarchy;
            var t = transform;
            foreach (Transform child in t.Children.ToArray()) child.gameObject.DestroyNow();
            foreach (var c in components.ToArray().Reverse()) if (c != t) StandIn.DestroyComponent(c, wasActive);
            t.SetParentInternal(null);
            t.destroyed = true;
            destroyed = true;
            StandIn.Unregister(this);
        }

        public static GameObject Find(string name)
        {
            if (name.Contains("/"))
            {
                var parts = name.TrimStart('/').Split(new[] { '/' }, 2);
                foreach (var root in StandIn.LiveGameObjects().Where(g => g.transform.parent == null && g.name == parts[0] && g.activeInHierarchy))
                {
                    var t = root.transform.Find(parts[1]);
                    if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
                }
                return null;
            }
            return StandIn.LiveGameObjects().FirstOrDefault(g => g.name == name && g.activeInHierarchy);
        }
        /// <summary>
        /// A tag that is not defined gives null in this stub; Unity throws a UnityException.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag) => StandIn.LiveGameObjects().FirstOrDefault(g => g.tag == tag && g.activeInHierarchy);
    }

}
