// Stand-in for Unity's 2D physics components: colliders and the rigidbody keep their settings. Nothing
// moves by physics; the one step each frame (before Update, as Unity's) finds the trigger overlaps: an
// active collider with a Rigidbody2D on its object or above it against any other active collider, one of
// the two a trigger, circles and boxes at their transforms' position and scale (rotation ignored), and
// sends OnTriggerEnter2D, OnTriggerStay2D and OnTriggerExit2D to the scripts of both objects.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Collider2D : Behaviour
    {
        [field: SerializeField] public bool isTrigger { get; set; }
        [field: SerializeField] public Vector2 offset { get; set; }
    }

    public sealed class BoxCollider2D : Collider2D
    {
        [field: SerializeField] public Vector2 size { get; set; } = Vector2.one;
    }

    public sealed class CircleCollider2D : Collider2D
    {
        [field: SerializeField] public float radius { get; set; } = 0.5f;
    }

    public sealed class Rigidbody2D : Component
    {
        [field: SerializeField] public bool isKinematic { get; set; }
    }

    internal static class TriggerStep
    {
        static HashSet<(Collider2D, Collider2D)> touching = new HashSet<(Collider2D, Collider2D)>();

        internal static void Reset() => touching.Clear();

        internal static void Step(List<GameObject> objects)
        {
            var all = objects.Where(g => !g.destroyed && !g.asset && g.activeInHierarchy)
                .SelectMany(g => g.components.OfType<Collider2D>()).Where(c => c.enabled).ToList();
            var now = new HashSet<(Collider2D, Collider2D)>();
            foreach (var a in all)
            {
                var body = Body(a);
                if (body == null) continue;
                foreach (var b in all)
                {
                    if (a == b || !a.isTrigger && !b.isTrigger) continue;
                    var other = Body(b);
                    if (other == body || other != null && a.GetInstanceID() > b.GetInstanceID()) continue;
                    if (Overlap(a, b)) now.Add((a, b));
                }
            }
            var before = touching;
            touching = now;
            foreach (var p in now) Send(p, before.Contains(p) ? "OnTriggerStay2D" : "OnTriggerEnter2D");
            foreach (var p in before) if (!now.Contains(p)) Send(p, "OnTriggerExit2D");
        }

        static Rigidbody2D Body(Collider2D c)
        {
            for (var t = c.transform; t != null; t = t.parent)
            {
                var rb = t.gameObject.components.OfType<Rigidbody2D>().FirstOrDefault();
                if (rb != null) return rb;
            }
            return null;
        }

        static void Send((Collider2D a, Collider2D b) p, string message)
        {
            To(p.a, p.b, message);
            To(p.b, p.a, message);
        }

        static void To(Collider2D self, Collider2D other, string message)
        {
            if (self.destroyed || self.gameObject.destroyed) return;
            foreach (var mb in self.gameObject.components.OfType<MonoBehaviour>().ToArray())
                if (!mb.destroyed) Engine.Send(mb, message, new object[] { other });
        }

        static (Vector2 center, Vector2 half, float radius) Shape(Collider2D c)
        {
            var s = c.transform.lossyScale;
            var scale = new Vector2(Mathf.Abs(s.x), Mathf.Abs(s.y));
            var center = (Vector2)c.transform.position + Vector2.Scale(c.offset, scale);
            if (c is CircleCollider2D circle) return (center, default, circle.radius * Mathf.Max(scale.x, scale.y));
            var size = c is BoxCollider2D box ? box.size : Vector2.zero;
            // Any collider other than a box or a circle counts as a point at its centre. In Unity,
            // polygon, edge and capsule colliders have shapes of their own.
            return (center, Vector2.Scale(size, scale) / 2, -1);
        }

        static bool Overlap(Collider2D a, Collider2D b)
        {
            var (ca, ha, ra) = Shape(a);
            var (cb, hb, rb) = Shape(b);
            if (ra >= 0 && rb >= 0) return (ca - cb).magnitude <= ra + rb;
            if (ra < 0 && rb < 0) return Mathf.Abs(ca.x - cb.x) <= ha.x + hb.x && Mathf.Abs(ca.y - cb.y) <= ha.y + hb.y;
            var (circle, r, boxCenter, half) = ra >= 0 ? (ca, ra, cb, hb) : (cb, rb, ca, ha);
            var nearest = new Vector2(Mathf.Clamp(circle.x, boxCenter.x - half.x, boxCenter.x + half.x), Mathf.Clamp(circle.y, boxCenter.y - half.y, boxCenter.y + half.y));
            return (circle - nearest).magnitude <= r;
        }
    }
}
