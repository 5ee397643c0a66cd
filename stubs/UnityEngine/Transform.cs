// Stand-in for UnityEngine.Transform: hierarchy and local/world placement.
using System.Collections.Generic;
using System.Linq;
using System.Collections;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Transform parent_;
        internal List<Transform> children = new List<Transform>();
        public Vector3 localPosition { get; set; }
        public Quaternion localRotation { get; set; } = Quaternion.identity;
        public Vector3 localScale { get; set; } = Vector3.one;

        // Local point to world.
        internal Vector3 Point(Vector3 p)
        {
            var v = localPosition + localRotation * Vector3.Scale(localScale, p);
            return parent_ is null ? v : parent_.Point(v);
        }

        // World point to local.
        internal Vector3 Local(Vector3 w)
        {
            var p = Quaternion.Inverse(localRotation) * ((parent_ is null ? w : parent_.Local(w)) - localPosition);
            return new Vector3(Div(p.x, localScale.x), Div(p.y, localScale.y), Div(p.z, localScale.z));
        }

        static float Div(float a, float b) => b == 0 ? 0 : a / b;

        public Vector3 position
        {
            get => parent_ is null ? localPosition : parent_.Point(localPosition);
            set => localPosition = parent_ is null ? value : parent_.Local(value);
        }

        public Quaternion rotation
        {
            get => parent_ is null ? localRotation : parent_.rotation * localRotation;
            set => localRotation = parent_ is null ? value : Quaternion.Inverse(parent_.rotation) * value;
        }

        internal Vector3 lossyScale => parent_ is null ? localScale : Vector3.Scale(parent_.lossyScale, localScale);
        public Vector3 localEulerAngles { get => localRotation.eulerAngles; set => localRotation = Quaternion.Euler(value); }
        public Vector3 right => rotation * Vector3.right;
        internal Transform root => parent_ is null ? this : parent_.root;

        /// <summary>
        /// Read-only here; Unity's parent also has a setter, which works like SetParent and keeps
        /// the world placement.
        /// </summary>
        public Transform parent => parent_;

        public void SetParent(Transform p)
        {
            Vector3 pos = position, scale = lossyScale;
            Quaternion rot = rotation;
            parent_?.children.Remove(this);
            parent_ = p;
            p?.children.Add(this);
            position = pos;
            rotation = rot;
            var ps = p is null ? Vector3.one : p.lossyScale;
            localScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
            gameObject.Refresh();
        }

        public void Translate(Vector3 translation) => position += rotation * translation;

        public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();
    }
}
