// Stand-in for UnityEngine.GameObject: components, activation and prefab assets.
using System;
using System.Collections.Generic;
using System.Linq;
namespace UnityEngine
{
    public class GameObject : Object
    {
        internal List<Component> comps = new List<Component>();
        internal bool self = true, asset, keep;
        public Transform transform { get; }
        public int layer { get; set; }

        public GameObject(string name = "New Game Object")
        {
            this.name = name;
            transform = (Transform)Attach(typeof(Transform));
            EngineLoop.objects.Add(this);
        }

        // Stub extra: a prefab asset. It and its children are never active in the hierarchy; Instantiate's copies are.
        public static GameObject Prefab(string name) => new GameObject(name) { asset = true };

        public bool activeSelf => self;
        public bool activeInHierarchy => !destroyed && self && (transform.parent_ is null ? !asset : transform.parent_.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (self == value) return;
            self = value;
            Refresh();
        }

        internal void Refresh()
        {
            bool act = activeInHierarchy;
            foreach (var c in comps.ToArray())
            {
                c.Sync();
                if (!act && c is MonoBehaviour m) m.Halt();
            }
            foreach (var t in transform.children.ToArray()) t.gameObject.Refresh();
        }

        internal Component Attach(Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            c.gameObject = this;
            c.msgs = EngineLoop.Messages(type);
            comps.Add(c);
            if (c is Collider2D k) EngineLoop.colliders.Add(k);
            if (!(c is Transform)) EngineLoop.comps.Add(c);
            return c;
        }

        public Component AddComponent(Type type)
        {
            // Asking for the abstract Collider2D gives a BoxCollider2D here, while Unity can't add
            // an abstract component type.
            if (type == typeof(Collider2D)) type = typeof(BoxCollider2D);
            foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (var t in r.types)
                    if (GetComponent(t) is null) AddComponent(t);
            var c = Attach(type);
            c.Sync();
            return c;
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component GetComponent(Type type) => comps.FirstOrDefault(type.IsInstanceOfType);

        public T GetComponent<T>()
        {
            foreach (var c in comps) if (c is T t) return t;
            return default;
        }

        public T[] GetComponents<T>() => comps.OfType<T>().ToArray();

        public T GetComponentInChildren<T>()
        {
            if (!activeInHierarchy) return default;
            var t = GetComponent<T>();
            if (t != null) return t;
            foreach (var ch in transform.children)
                if ((t = ch.gameObject.GetComponentInChildren<T>()) != null) return t;
            return default;
        }

        public T GetComponentInParent<T>()
        {
            for (var p = transform; p is not null; p = p.parent_)
            {
                var t = p.gameObject.GetComponent<T>();
                if (t != null) return t;
            }
            return default;
        }
    }
}
