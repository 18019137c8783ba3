// Stand-in for UnityEngine's 2D trigger physics: Collider2D shapes, Rigidbody2D, and OnTriggerEnter2D detection.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class Rigidbody2D : Component
    {
        public bool isKinematic;
    }

    public abstract class Collider2D : Behaviour
    {
        public bool isTrigger;
        public Vector2 offset;

        public Rigidbody2D attachedRigidbody
        {
            get
            {
                for (var t = transform; t != null; t = t.parent)
                    if (t.gameObject.GetComponent<Rigidbody2D>() is Rigidbody2D r) return r;
                return null;
            }
        }

        internal virtual bool Circle(out Vector2 center, out float radius) { center = default; radius = 0; return false; }
        internal virtual Vector2[] Polygon() => null;
        internal Vector2[] World(IEnumerable<Vector2> local) => local.Select(p => (Vector2)transform.TransformPoint(p + offset)).ToArray();
    }

    public sealed class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;

        internal override bool Circle(out Vector2 center, out float r)
        {
            var s = transform.lossyScale;
            center = transform.TransformPoint(offset);
            r = radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Abs(s.y));
            return true;
        }
    }

    public sealed class PolygonCollider2D : Collider2D
    {
        public Vector2[] points = new Vector2[0];
        internal override Vector2[] Polygon() => World(points);
    }

    public static partial class Engine
    {
        internal static readonly HashSet<(Collider2D, Collider2D)> overlaps = new HashSet<(Collider2D, Collider2D)>();

        // Pairs of enabled colliders (one a trigger, a Rigidbody2D on either side) that start to overlap get OnTriggerEnter2D.
        static void StepTriggers()
        {
            var cols = AllObjects.Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<Collider2D>()).Where(c => c.enabled && !c.destroyed).ToList();
            var bodies = cols.Select(c => c.attachedRigidbody).ToList();
            var now = new HashSet<(Collider2D, Collider2D)>();
            var entered = new List<(Collider2D, Collider2D)>();
            for (int i = 0; i < cols.Count; i++)
                for (int j = i + 1; j < cols.Count; j++)
                {
                    Collider2D a = cols[i], b = cols[j];
                    Rigidbody2D ra = bodies[i], rb = bodies[j];
                    if ((ra == null && rb == null) || ra == rb || !(a.isTrigger || b.isTrigger) || !Overlap(a, b)) continue;
                    now.Add((a, b));
                    now.Add((b, a));
                    if (!overlaps.Contains((a, b))) entered.Add((a, b));
                }
            // Only OnTriggerEnter2D is ever sent; a pair that stops overlapping just drops out of
            // the set, unlike Unity, which also sends OnTriggerStay2D and OnTriggerExit2D.
            overlaps.Clear();
            overlaps.UnionWith(now);
            foreach (var (a, b) in entered)
            {
                Notify(a, b);
                Notify(b, a);
            }
        }

        static void Notify(Collider2D self, Collider2D other)
        {
            if (self.destroyed) return;
            var targets = new List<GameObject> { self.gameObject };
            var rb = self.attachedRigidbody;
            if (rb != null && rb.gameObject != self.gameObject) targets.Add(rb.gameObject);
            foreach (var g in targets)
                foreach (var m in g.GetComponents<MonoBehaviour>()) Send(m, "OnTriggerEnter2D", other);
        }

        static bool Overlap(Collider2D a, Collider2D b)
        {
            bool ca = a.Circle(out var pa, out var ra), cb = b.Circle(out var pb, out var rb);
            if (ca && cb) return (pa - pb).sqrMagnitude <= (ra + rb) * (ra + rb);
            if (ca) return CirclePolygon(pa, ra, b.Polygon());
            if (cb) return CirclePolygon(pb, rb, a.Polygon());
            var (p, q) = (a.Polygon(), b.Polygon());
            // The separating-axis test is exact only for convex point lists, so a concave
            // PolygonCollider2D can report an overlap in its hollow, unlike Unity, which splits
            // concave shapes into convex parts.
            return p.Length > 0 && q.Length > 0 && !Separated(p, q) && !Separated(q, p);
        }

        static bool CirclePolygon(Vector2 c, float r, Vector2[] p)
        {
            if (p.Length == 0) return false;
            if (Inside(c, p)) return true;
            for (int i = 0; i < p.Length; i++)
            {
                Vector2 s = p[i], d = p[(i + 1) % p.Length] - s;
                var t = d.sqrMagnitude > 0 ? Mathf.Clamp01(Vector2.Dot(c - s, d) / d.sqrMagnitude) : 0;
                if ((s + d * t - c).sqrMagnitude <= r * r) return true;
            }
            return false;
        }

        static bool Inside(Vector2 c, Vector2[] p)
        {
            var inside = false;
            for (int i = 0, j = p.Length - 1; i < p.Length; j = i++)
                if ((p[i].y > c.y) != (p[j].y > c.y) && c.x < (p[j].x - p[i].x) * (c.y - p[i].y) / (p[j].y - p[i].y) + p[i].x)
                    inside = !inside;
            return inside;
        }

        // Separating axis test along the edge normals of a (convex polygons).
        static bool Separated(Vector2[] a, Vector2[] b)
        {
            for (int i = 0; i < a.Length; i++)
            {
                var e = a[(i + 1) % a.Length] - a[i];
                var n = new Vector2(-e.y, e.x);
                float minA = float.MaxValue, maxA = float.MinValue, minB = float.MaxValue, maxB = float.MinValue;
                foreach (var v in a) { var d = Vector2.Dot(v, n); minA = Mathf.Min(minA, d); maxA = Mathf.Max(maxA, d); }
                foreach (var v in b) { var d = Vector2.Dot(v, n); minB = Mathf.Min(minB, d); maxB = Mathf.Max(maxB, d); }
                if (maxA < minB || maxB < minA) return true;
            }
            return false;
        }
    }
}
