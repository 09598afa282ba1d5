// Stand-in for Unity's physics, kept plain: every collider is a sphere sized from its object's
// scale (or its radius field). Triggers get OnTriggerEnter when they start to overlap another
// collider; CharacterController.Move moves the transform, stops at the solid colliders it runs
// into and reports the colliders it touches.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Collider : Behaviour
    {
        static int nextId;
        internal readonly int id = ++nextId;
        public bool isTrigger;
        /// <summary>Sphere radius in local units; 0 means half the object's size.</summary>
        public float radius;

        internal float WorldRadius
        {
            get
            {
                Vector3 s = transform.lossyScale;
                float size = System.Math.Max(System.Math.Abs(s.x), System.Math.Max(System.Math.Abs(s.y), System.Math.Abs(s.z)));
                return (radius > 0 ? radius : 0.5f) * size;
            }
        }
        internal bool Overlaps(Collider other) =>
            Vector3.Distance(transform.position, other.transform.position) < WorldRadius + other.WorldRadius;
    }

    public class SphereCollider : Collider { }

    public class CharacterController : Collider
    {
        Vector3 lastMoveEnd;
        bool movedDown;

        /// <summary>True when the last Move went down and something put the character back up, as a floor does.</summary>
        public bool isGrounded => movedDown && transform.position.y > lastMoveEnd.y + 1e-4f;

        /// <summary>
        /// Moves by motion; a solid collider stops the character at its surface (or where it already
        /// was, when they overlapped before), sliding round it, while a move apart stays free.
        /// </summary>
        public void Move(Vector3 motion)
        {
            Vector3 start = transform.position;
            transform.position += motion;
            movedDown = motion.y < 0;
            foreach (var other in Physics.LiveColliders())
                if (other != this && !other.isTrigger && !Physics.Ignored(this, other) && Overlaps(other))
                {
                    Vector3 away = transform.position - other.transform.position;
                    float reach = System.Math.Min(Vector3.Distance(start, other.transform.position), WorldRadius + other.WorldRadius);
                    if (away.magnitude < reach)
                        transform.position = other.transform.position + (away.magnitude > 0 ? away.normalized : -motion.normalized) * reach;
                    gameObject.SendMessage("OnControllerColliderHit", new ControllerColliderHit { collider = other });
                }
            lastMoveEnd = transform.position;
        }
    }

    public class ControllerColliderHit
    {
        public Collider collider;
    }

    public struct RaycastHit
    {
        public Collider collider;
        public Vector3 point;
        public float distance;
    }

    public static class Physics
    {
        static readonly HashSet<(int, int)> ignored = new HashSet<(int, int)>();
        static readonly HashSet<(int, int)> touching = new HashSet<(int, int)>();

        static (int, int) Key(Collider a, Collider b) => a.id < b.id ? (a.id, b.id) : (b.id, a.id);
        internal static bool Ignored(Collider a, Collider b) => ignored.Contains(Key(a, b));
        internal static List<Collider> LiveColliders() => Engine.SceneComponents().OfType<Collider>().Where(c => c.enabled).ToList();

        internal static void Clear()
        {
            ignored.Clear();
            touching.Clear();
        }

        public static void IgnoreCollision(Collider a, Collider b, bool ignore = true)
        {
            if (ignore) ignored.Add(Key(a, b)); else ignored.Remove(Key(a, b));
        }

        public static Collider[] OverlapSphere(Vector3 position, float radius) =>
            LiveColliders().Where(c => Vector3.Distance(c.transform.position, position) < c.WorldRadius + radius).ToArray();

        /// <summary>The nearest sphere along the ray; spheres that hold the origin are not hit.</summary>
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit)
        {
            hit = new RaycastHit { distance = float.MaxValue };
            Vector3 d = direction.normalized;
            foreach (var c in LiveColliders())
            {
                Vector3 toCenter = c.transform.position - origin;
                float r = c.WorldRadius;
                if (toCenter.magnitude <= r) continue;
                float along = Vector3.Dot(toCenter, d);
                float offSquared = toCenter.magnitude * toCenter.magnitude - along * along;
                if (along < 0 || offSquared > r * r) continue;
                float distance = along - (float)System.Math.Sqrt(r * r - offSquared);
                if (distance < hit.distance) hit = new RaycastHit { collider = c, point = origin + d * distance, distance = distance };
            }
            return hit.collider != null;
        }

        /// <summary>Sends OnTriggerEnter to both sides of every trigger pair that started to overlap this frame.</summary>
        internal static void CheckTriggers()
        {
            var live = LiveColliders();
            var now = new HashSet<(int, int)>();
            for (int i = 0; i < live.Count; i++)
                for (int j = i + 1; j < live.Count; j++)
                {
                    Collider a = live[i], b = live[j];
                    if (!(a.isTrigger || b.isTrigger) || a.gameObject == b.gameObject || Ignored(a, b) || !a.Overlaps(b)) continue;
                    now.Add(Key(a, b));
                    if (touching.Contains(Key(a, b))) continue;
                    if (a && b) a.gameObject.SendMessage("OnTriggerEnter", b);
                    if (a && b) b.gameObject.SendMessage("OnTriggerEnter", a);
                }
            touching.Clear();
            touching.UnionWith(now);
        }
    }
}
