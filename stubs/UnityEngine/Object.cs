// Stand-in for UnityEngine.Object: destroyed objects equal null; Destroy, Instantiate, FindObjectOfType.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;
        public virtual string name { get; set; }

        public static bool operator ==(Object a, Object b) => (a is null || a.destroyed) ? (b is null || b.destroyed) : ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !(o is null) && !o.destroyed;
        public override bool Equals(object o) => o is null ? destroyed : ReferenceEquals(this, o);
        public override int GetHashCode() => base.GetHashCode();
        public override string ToString() => $"{name} ({GetType().Name})";

        public static void Destroy(Object obj, float t = 0)
        {
            if (obj) EngineLoop.destroys.Add((obj, Time.time + t));
        }

        public static void DestroyImmediate(Object obj) => EngineLoop.Kill(obj);

        public static void DontDestroyOnLoad(Object obj)
        {
            var g = obj as GameObject ?? (obj as Component)?.gameObject;
            // Marks the root of the object's hierarchy. Unity keeps only root objects across loads
            // and warns when it is given a child.
            if (g) g.transform.root.gameObject.keep = true;
        }

        public static T FindObjectOfType<T>()
        {
            foreach (var g in EngineLoop.objects)
                if (g.activeInHierarchy)
                    foreach (var c in g.comps)
                        if (c is T t) return t;
            return default;
        }

        public static T[] FindObjectsOfType<T>() where T : Object
            => EngineLoop.objects.Where(g => g.activeInHierarchy).SelectMany(g => g.comps.OfType<T>()).ToArray();

        public static T Instantiate<T>(T original) where T : Object
        {
            var g = original as GameObject ?? (original as Component)?.gameObject;
            // A shallow copy that keeps the original's name and every field, private ones
            // included; Unity names the copy with a (Clone) suffix.
            if (g is null) return (T)original.MemberwiseClone();
            var t = g.transform;
            return Instantiate(original, t.position, t.rotation);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            var g = original as GameObject ?? (original as Component)?.gameObject;
            if (g is null) return (T)original.MemberwiseClone();
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            var copy = Clone(g, null, map);
            copy.name = g.name + "(Clone)";
            copy.transform.localPosition = position;
            copy.transform.localRotation = rotation;
            foreach (var (from, to) in map.ToArray())
                if (from is Component c && !(c is Transform)) CopyFields(c, (Component)to, map);
            copy.asset = false;
            copy.Refresh();
            return (T)map[original];
        }

        static GameObject Clone(GameObject g, Transform parent, Dictionary<Object, Object> map)
        {
            var c = new GameObject(g.name) { layer = g.layer, self = g.self, asset = parent is null };
            var t = c.transform;
            map[g] = c;
            map[g.transform] = t;
            t.localPosition = g.transform.localPosition;
            t.localRotation = g.transform.localRotation;
            t.localScale = g.transform.localScale;
            if (parent) { t.parent_ = parent; parent.children.Add(t); }
            foreach (var k in g.comps)
                if (!(k is Transform)) map[k] = c.Attach(k.GetType());
            foreach (var ch in g.transform.children) Clone(ch.gameObject, t, map);
            return c;
        }

        static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
        {
            var engine = typeof(Object).Assembly;
            for (var t = from.GetType(); t != typeof(Behaviour) && t != typeof(Component) && t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsInitOnly && Serialized(f.FieldType)
                        && (f.IsPublic || t.Assembly == engine || f.IsDefined(typeof(SerializeField), true)))
                        f.SetValue(to, Remap(f.GetValue(from), map));
            if (from is Behaviour b) ((Behaviour)to).on = b.on;
        }

        static bool Serialized(Type t) => t.IsValueType || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || t.IsArray
            || t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);

        static object Remap(object v, Dictionary<Object, Object> map)
        {
            switch (v)
            {
                case Object o: return map.TryGetValue(o, out var r) ? r : o;
                case Array a:
                    var na = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++) na.SetValue(Remap(a.GetValue(i), map), i);
                    return na;
                case IList l:
                    var nl = (IList)Activator.CreateInstance(l.GetType());
                    foreach (var e in l) nl.Add(Remap(e, map));
                    return nl;
                default: return v;
            }
        }
    }
}
