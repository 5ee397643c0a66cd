// Stand-in for Unity's 2D physics: box colliders placed by their transforms, exact casts and trigger pairs; no forces.
using System;
using System.Collections.Generic;
using System.Linq;
namespace UnityEngine
{
    public enum RigidbodyType2D { Dynamic, Kinematic, Static }

    public class Rigidbody2D : Component
    {
        public RigidbodyType2D bodyType;
    }

    public abstract class Collider2D : Behaviour
    {
        public bool isTrigger;
        public Vector2 offset;
        internal abstract Box Box { get; }

        public Rigidbody2D attachedRigidbody
        {
            get
            {
                for (var t = transform; t is not null; t = t.parent_)
                    if (t.GetComponent<Rigidbody2D>() is Rigidbody2D r && r) return r;
                return null;
            }
        }

        // Fills results with what this collider's box meets along direction (a zero direction: what it overlaps).
        public int Cast(Vector2 direction, RaycastHit2D[] results, float distance = float.PositiveInfinity)
        {
            var hits = Physics2D.Query(Box, null, direction, distance,
                c => c.gameObject != gameObject && (attachedRigidbody == null || c.attachedRigidbody != attachedRigidbody) && !Physics2D.Ignored(gameObject.layer, c.gameObject.layer));
            int n = Math.Min(hits.Length, results.Length);
            Array.Copy(hits, results, n);
            return n;
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;

        internal override Box Box
        {
            get
            {
                var t = transform;
                Vector3 s = t.lossyScale;
                Vector2 u = ((Vector2)(t.rotation * Vector3.right)).normalized;
                return new Box(t.Point(offset), new Vector2(size.x * s.x, size.y * s.y), u == Vector2.zero ? Vector2.right : u);
            }
        }
    }

    public struct RaycastHit2D
    {
        public Vector2 point, normal;
        public float distance, fraction;
        public Collider2D collider;
        /// <summary>
        /// Always the collider's own transform; Unity's RaycastHit2D.transform gives the attached
        /// Rigidbody2D's transform when there is one.
        /// </summary>
        public Transform transform => collider ? collider.transform : null;
        public static implicit operator bool(RaycastHit2D h) => h.collider;
    }

    public struct LayerMask
    {
        static readonly string[] names = { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI", null, null,
            null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null };
        public int value;
        public static implicit operator int(LayerMask m) => m.value;
        public static implicit operator LayerMask(int v) => new LayerMask { value = v };
        public static int NameToLayer(string name) => Array.IndexOf(names, name);
        public static int GetMask(params string[] layers) => layers.Select(NameToLayer).Where(l => l >= 0).Aggregate(0, (m, l) => m | 1 << l);
        // Stub extra: the project's layer names.
        public static void SetLayerName(int layer, string name) => names[layer] = name;
    }

    // An oriented box: centre, unit axes u and v = u turned 90°, half extents.
    internal struct Box
    {
        public Vector2 c, u, v;
        public float hx, hy;
        public Box(Vector2 c, Vector2 size, Vector2 u) { this.c = c; this.u = u; v = new Vector2(-u.y, u.x); hx = Math.Abs(size.x) / 2; hy = Math.Abs(size.y) / 2; }
        public void Project(Vector2 n, out float lo, out float hi)
        {
            float m = Vector2.Dot(c, n), r = hx * Math.Abs(Vector2.Dot(u, n)) + hy * Math.Abs(Vector2.Dot(v, n));
            lo = m - r; hi = m + r;
        }
        public Vector2 Local(Vector2 p) { p -= c; return new Vector2(Vector2.Dot(p, u), Vector2.Dot(p, v)); }
        public Vector2 World(Vector2 l) => c + u * l.x + v * l.y;
        public Vector2 Closest(Vector2 p) { var l = Local(p); return World(new Vector2(Mathf.Clamp(l.x, -hx, hx), Mathf.Clamp(l.y, -hy, hy))); }
        // The face normal nearest to a point inside.
        public Vector2 Face(Vector2 p)
        {
            var l = Local(p);
            return hx - Math.Abs(l.x) < hy - Math.Abs(l.y) ? u * Mathf.Sign(l.x) : v * Mathf.Sign(l.y);
        }
    }

    public static class Physics2D
    {
        // Overlaps shallower than this count as touching, so bodies resting on a surface slide along it.
        const float E = 1e-4f;
        static readonly int[] matrix = Enumerable.Repeat(-1, 32).ToArray();

        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true)
        {
            if (ignore) { matrix[layer1] &= ~(1 << layer2); matrix[layer2] &= ~(1 << layer1); }
            else { matrix[layer1] |= 1 << layer2; matrix[layer2] |= 1 << layer1; }
        }

        internal static bool Ignored(int a, int b) => (matrix[a] & 1 << b) == 0;

        public static RaycastHit2D BoxCast(Vector2 origin, Vector2 size, float angle, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = -5)
            => BoxCastAll(origin, size, angle, direction, distance, layerMask).FirstOrDefault();

        public static RaycastHit2D[] BoxCastAll(Vector2 origin, Vector2 size, float angle, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = -5)
        {
            float a = angle * Mathf.Deg2Rad;
            return Query(new Box(origin, size, new Vector2(MathF.Cos(a), MathF.Sin(a))), null, direction, distance, c => (layerMask & 1 << c.gameObject.layer) != 0);
        }

        public static RaycastHit2D CircleCast(Vector2 origin, float radius, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = -5)
            => Query(new Box(origin, Vector2.zero, Vector2.right), radius, direction, distance, c => (layerMask & 1 << c.gameObject.layer) != 0).FirstOrDefault();

        // Hits of a box, or a circle of the given radius at the box's centre, swept along direction; sorted by distance.
        internal static RaycastHit2D[] Query(Box a, float? radius, Vector2 direction, float distance, Func<Collider2D, bool> filter)
        {
            var d = distance > 0 ? direction.normalized : Vector2.zero;
            float max = d == Vector2.zero ? 0 : distance;
            var hits = new List<RaycastHit2D>();
            foreach (var c in EngineLoop.colliders)
            {
                if (!c.live || !filter(c)) continue;
                var b = c.Box;
                float t; Vector2 n;
                if (!(radius is float r ? Circle(a.c, r, b, d, max, out t, out n) : Sweep(a, b, d, max, out t, out n))) continue;
                var at = a.c + d * t;
                hits.Add(new RaycastHit2D { collider = c, distance = t, fraction = max > 0 && max < float.PositiveInfinity ? t / max : 0, normal = n, point = b.Closest(at) });
            }
            return hits.OrderBy(h => h.distance).ToArray();
        }

        internal static bool Overlap(Box a, Box b) => Sweep(a, b, Vector2.zero, 0, out _, out _);

        // Separating axes over the path: the box meets b where it overlaps it by more than E on all four axes.
        static bool Sweep(Box a, Box b, Vector2 d, float max, out float t, out Vector2 n)
        {
            float lo = float.NegativeInfinity, hi = float.PositiveInfinity, enter = float.NegativeInfinity, pen = float.PositiveInfinity;
            Vector2 first = Vector2.zero, least = Vector2.zero;
            t = 0; n = Vector2.zero;
            foreach (var axis in new[] { a.u, a.v, b.u, b.v })
            {
                a.Project(axis, out float a0, out float a1);
                b.Project(axis, out float b0, out float b1);
                float s = Vector2.Dot(d, axis);
                if (a1 - b0 < pen) { pen = a1 - b0; least = -axis; }
                if (b1 - a0 < pen) { pen = b1 - a0; least = axis; }
                if (Math.Abs(s) < 1e-7f)
                {
                    if (a1 - b0 <= E || b1 - a0 <= E) return false;
                    continue;
                }
                float t1 = (b0 + E - a1) / s, t2 = (b1 - E - a0) / s;
                lo = Math.Max(lo, Math.Min(t1, t2));
                hi = Math.Min(hi, Math.Max(t1, t2));
                float e = s > 0 ? (b0 - a1) / s : (b1 - a0) / s;
                if (e > enter) { enter = e; first = s > 0 ? -axis : axis; }
            }
            if (lo >= hi || hi <= 0 || lo > max) return false;
            if (lo <= 0) { n = least; return true; }
            t = Math.Max(enter, 0);
            n = first;
            return true;
        }

        // A circle swept against box b: the centre's path through b grown by the radius (a rounded box).
        static bool Circle(Vector2 o, float r, Box b, Vector2 d, float max, out float t, out Vector2 n)
        {
            var p = b.Local(o);
            var dl = new Vector2(Vector2.Dot(d, b.u), Vector2.Dot(d, b.v));
            var (lo, hi) = Rounded(p, dl, b.hx, b.hy, Math.Max(r - E, 0));
            t = 0; n = Vector2.zero;
            if (lo >= hi || hi <= 0 || lo > max) return false;
            if (lo > 0) t = Math.Max(Rounded(p, dl, b.hx, b.hy, r).lo, 0);
            var at = o + d * t;
            var q = b.Closest(at);
            n = (at - q).sqrMagnitude > 1e-12f ? (at - q).normalized : b.Face(at);
            return true;
        }

        static (float lo, float hi) Rounded(Vector2 p, Vector2 d, float hx, float hy, float r)
        {
            float lo = float.PositiveInfinity, hi = float.NegativeInfinity;
            void Join((float lo, float hi) s) { if (s.lo < s.hi) { lo = Math.Min(lo, s.lo); hi = Math.Max(hi, s.hi); } }
            Join(Slab(p, d, hx + r, hy));
            Join(Slab(p, d, hx, hy + r));
            foreach (var q in new[] { new Vector2(hx, hy), new Vector2(-hx, hy), new Vector2(hx, -hy), new Vector2(-hx, -hy) })
            {
                var f = p - q;
                float c = f.sqrMagnitude - r * r;
                if (d == Vector2.zero) { if (c < 0) Join((float.NegativeInfinity, float.PositiveInfinity)); continue; }
                float k = Vector2.Dot(f, d), disc = k * k - c;
                if (disc > 0) Join((-k - MathF.Sqrt(disc), -k + MathF.Sqrt(disc)));
            }
            return (lo, hi);
        }

        static (float, float) Slab(Vector2 p, Vector2 d, float ex, float ey)
        {
            float lo = float.NegativeInfinity, hi = float.PositiveInfinity;
            for (int i = 0; i < 2; i++)
            {
                float pi = i == 0 ? p.x : p.y, di = i == 0 ? d.x : d.y, e = i == 0 ? ex : ey;
                if (Math.Abs(di) < 1e-7f) { if (Math.Abs(pi) >= e) return (0, 0); continue; }
                float t1 = (-e - pi) / di, t2 = (e - pi) / di;
                lo = Math.Max(lo, Math.Min(t1, t2));
                hi = Math.Min(hi, Math.Max(t1, t2));
            }
            return (lo, hi);
        }
    }
}
