// Stand-in for UnityEngine.GameObject (Unity engine): components, activation, tag and layer.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> ComponentList = new List<Component>();
        private bool _activeSelf = true;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            var t = new Transform();
            t.Attach(this);
            ComponentList.Add(t);
            EngineLoop.Register(this);
            foreach (Type type in components) AddComponent(type);
        }

        public Transform transform => (Transform)ComponentList[0];
        public GameObject gameObject => this;
        /// <summary>
        /// Any string is accepted here, while Unity throws when the tag is not defined in the
        /// project's tag list.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        public int layer { get; set; }
        public bool activeSelf => _activeSelf;
        public bool activeInHierarchy => _activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
        public bool isStatic { get; set; }
        internal bool IsAssetRoot;
        internal bool IsAsset => transform.root.gameObject.IsAssetRoot;
        public bool CompareTag(string t) => tag == t;

        /// <summary>Calls the method of that name on every script of the object, as SendMessage does.</summary>
        public void SendMessage(string methodName)
        {
            foreach (MonoBehaviour mb in GetComponents<MonoBehaviour>()) EngineLoop.Call(mb, methodName);
        }

        public void SetActive(bool value)
        {
            if (_activeSelf == value) return;
            bool was = activeInHierarchy;
            var before = was ? null : AllBehaviours().Where(b => !b.gameObject.activeInHierarchy).ToList();
            var stillActive = was ? AllBehaviours().Where(b => b.gameObject.activeInHierarchy).ToList() : null;
            _activeSelf = value;
            if (!was && activeInHierarchy)
                foreach (var b in before) if (b.gameObject.activeInHierarchy) EngineLoop.Activate(b);
            if (was && !activeInHierarchy)
                foreach (var b in stillActive) if (!b.gameObject.activeInHierarchy) EngineLoop.Deactivate(b);
        }

        private IEnumerable<MonoBehaviour> AllBehaviours() => GetComponentsInChildren<MonoBehaviour>(true);

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            if (type == typeof(RectTransform)) return RectTransform.Replace(this);
            var c = (Component)Activator.CreateInstance(type, true);
            SerializedFields.FillDefaults(c);
            c.Attach(this);
            ComponentList.Add(c);
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (Type need in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
                    if (need != null && GetComponent(need) == null && !need.IsAbstract) AddComponent(need);
            if (c is MonoBehaviour mb) EngineLoop.Added(mb);
            return c;
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public Component GetComponent(Type type) => ComponentList.FirstOrDefault(c => !c._destroyed && type.IsInstanceOfType(c));
        public bool TryGetComponent<T>(out T component) { component = GetComponent<T>(); return component != null; }
        public T[] GetComponents<T>() => ComponentList.Where(c => !c._destroyed).OfType<T>().ToArray();
        public void GetComponents<T>(List<T> results) { results.Clear(); results.AddRange(GetComponents<T>()); }
        public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            Collect(this, list, includeInactive);
            return list.ToArray();
        }
        private static void Collect<T>(GameObject go, List<T> list, bool includeInactive)
        {
            if (!includeInactive && !go.activeInHierarchy) return;
            list.AddRange(go.GetComponents<T>());
            foreach (Transform child in go.transform.Children.ToList()) Collect(child.gameObject, list, includeInactive);
        }
        public T GetComponentInParent<T>(bool includeInactive = false) => GetComponentsInParent<T>(includeInactive).FirstOrDefault();
        public T[] GetComponentsInParent<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            for (Transform t = transform; t != null; t = t.parent)
                if (includeInactive || t.gameObject.activeInHierarchy) list.AddRange(t.gameObject.GetComponents<T>());
            return list.ToArray();
        }

        /// <summary>
        /// Matches the object's own name only, while Unity also treats a name containing '/' as a
        /// path through the hierarchy.
        /// </summary>
        public static GameObject Find(string name) => EngineLoop.AllGameObjects().FirstOrDefault(g => g.name == name && g.activeInHierarchy);
        /// <summary>
        /// An undefined tag just gives null here, while Unity throws for a tag that is not defined.
        /// </summary>
        public static GameObject FindWithTag(string tag) => EngineLoop.AllGameObjects().FirstOrDefault(g => g.tag == tag && g.activeInHierarchy);
        /// <summary>
        /// Creates an object holding only its Transform, named after the primitive, while Unity's
        /// primitive also gets a mesh filter, a mesh renderer and a collider.
        /// </summary>
        public static GameObject CreatePrimitive(PrimitiveType type) => new GameObject(type.ToString());
    }

    public enum PrimitiveType { Sphere, Capsule, Cylinder, Cube, Plane, Quad }
}
