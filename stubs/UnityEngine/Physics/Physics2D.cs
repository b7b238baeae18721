// Stand-in for the Unity engine: 2D physics without a solver (bodies move by velocity, forces and gravity; boxes overlap; queries; contact messages).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Simulate steps every simulated body on an active object and places the bodies parents first.
    /// It then pairs colliders whose world boxes overlap and chooses Enter or Stay against the
    /// pairs kept from the last step, or Exit for pairs that ended. Messages are queued and sent
    /// only after the kept set is replaced, to the collider's object and also to its body's object
    /// when that differs. Each query rebuilds the filtered box list on every call, and ResetState
    /// clears ignored and touching pairs, gravity and layer names.
    /// </summary>
    public static class Physics2D
    {
        public static Vector2 gravity = new Vector2(0, -9.81f);
        // Everything but Ignore Raycast, the engine's default for queries.
        const int DefaultLayers = ~(1 << 2);
        static readonly HashSet<(Collider2D, Collider2D)> ignored = new HashSet<(Collider2D, Collider2D)>();
        // Ordered pairs (receiver, other) that touched at the last step.
        static HashSet<(Collider2D, Collider2D)> touching = new HashSet<(Collider2D, Collider2D)>();

        struct Shape
        {
            public Collider2D c;
            public Rigidbody2D rb;
            public Vector2 min, max;
        }

        // Colliders in the simulation: enabled, on an active object, on a simulated body if any.
        static List<Shape> Shapes(int layerMask)
        {
            var list = new List<Shape>();
            foreach (Collider2D c in Engine.All<Collider2D>())
            {
                if (!c.enabled || !c.gameObject.activeInHierarchy || (layerMask & (1 << c.gameObject.layer)) == 0)
                {
                    continue;
                }
                Rigidbody2D rb = c.attachedRigidbody;
                if (rb && !rb.simulated)
                {
                    continue;
                }
                c.GetBox(out Vector2 min, out Vector2 max);
                list.Add(new Shape { c = c, rb = rb, min = min, max = max });
            }
            return list;
        }

        public static Collider2D OverlapCircle(Vector2 point, float radius, int layerMask = DefaultLayers)
        {
            Collider2D[] all = OverlapCircleAll(point, radius, layerMask);
            // Gives whichever overlapping collider comes first in Engine.All's order, whereas
            // Unity picks the one with the lowest z position.
            return all.Length > 0 ? all[0] : null;
        }

        public static Collider2D[] OverlapCircleAll(Vector2 point, float radius, int layerMask = DefaultLayers)
        {
            var found = new List<Collider2D>();
            foreach (Shape s in Shapes(layerMask))
            {
                Vector2 near = new Vector2(Mathf.Clamp(point.x, s.min.x, s.max.x), Mathf.Clamp(point.y, s.min.y, s.max.y));
                if ((near - point).sqrMagnitude <= radius * radius)
                {
                    found.Add(s.c);
                }
            }
            return found.ToArray();
        }

        public static int OverlapCircleNonAlloc(Vector2 point, float radius, Collider2D[] results, int layerMask = DefaultLayers)
        {
            Collider2D[] all = OverlapCircleAll(point, radius, layerMask);
            int n = Math.Min(all.Length, results.Length);
            Array.Copy(all, results, n);
            return n;
        }

        // The box is turned by angle degrees; it is tested against each axis-aligned collider on the four separating axes.
        public static Collider2D[] OverlapBoxAll(Vector2 point, Vector2 size, float angle, int layerMask = DefaultLayers)
        {
            var found = new List<Collider2D>();
            float a = angle * Mathf.Deg2Rad, cos = Mathf.Abs(Mathf.Cos(a)), sin = Mathf.Abs(Mathf.Sin(a)), hx = size.x / 2, hy = size.y / 2;
            foreach (Shape s in Shapes(layerMask))
            {
                Vector2 e = (s.max - s.min) / 2, d = (s.min + s.max) / 2 - point;
                float du = Mathf.Abs(d.x * Mathf.Cos(a) + d.y * Mathf.Sin(a)), dv = Mathf.Abs(-d.x * Mathf.Sin(a) + d.y * Mathf.Cos(a));
                if (Mathf.Abs(d.x) <= e.x + cos * hx + sin * hy && Mathf.Abs(d.y) <= e.y + sin * hx + cos * hy
                    && du <= hx + cos * e.x + sin * e.y && dv <= hy + sin * e.x + cos * e.y)
                {
                    found.Add(s.c);
                }
            }
            return found.ToArray();
        }

        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = DefaultLayers)
        {
            RaycastHit2D[] hits = RaycastAll(origin, direction, distance, layerMask);
            return hits.Length > 0 ? hits[0] : default;
        }

        // Hits sorted by distance; a ray starting inside a collider hits it at the origin.
        public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = DefaultLayers)
        {
            Vector2 dir = direction.normalized;
            var hits = new List<RaycastHit2D>();
            foreach (Shape s in Shapes(layerMask))
            {
                float near = 0, far = distance;
                int axis = -1;
                if (Slab(origin.x, dir.x, s.min.x, s.max.x, 0, ref near, ref far, ref axis) && Slab(origin.y, dir.y, s.min.y, s.max.y, 1, ref near, ref far, ref axis))
                {
                    Vector2 normal = axis == 0 ? new Vector2(dir.x > 0 ? -1 : 1, 0) : axis == 1 ? new Vector2(0, dir.y > 0 ? -1 : 1) : -dir;
                    hits.Add(new RaycastHit2D { collider = s.c, point = origin + dir * near, normal = normal, distance = near });
                }
            }
            hits.Sort((x, y) => x.distance.CompareTo(y.distance));
            return hits.ToArray();
        }

        // Narrows [near, far] to where the ray is between lo and hi on one axis; axis records which side the ray entered by.
        static bool Slab(float o, float d, float lo, float hi, int index, ref float near, ref float far, ref int axis)
        {
            if (d == 0)
            {
                return o >= lo && o <= hi;
            }
            float t1 = (lo - o) / d, t2 = (hi - o) / d;
            if (t1 > t2)
            {
                (t1, t2) = (t2, t1);
            }
            if (t1 > near)
            {
                near = t1;
                axis = index;
            }
            far = Math.Min(far, t2);
            return near <= far;
        }

        public static RaycastHit2D Linecast(Vector2 start, Vector2 end, int layerMask = DefaultLayers)
        {
            return Raycast(start, end - start, (end - start).magnitude, layerMask);
        }

        public static RaycastHit2D[] LinecastAll(Vector2 start, Vector2 end, int layerMask = DefaultLayers)
        {
            return RaycastAll(start, end - start, (end - start).magnitude, layerMask);
        }

        public static void IgnoreCollision(Collider2D collider1, Collider2D collider2, bool ignore = true)
        {
            if (ignore)
            {
                ignored.Add((collider1, collider2));
                ignored.Add((collider2, collider1));
            }
            else
            {
                ignored.Remove((collider1, collider2));
                ignored.Remove((collider2, collider1));
            }
        }

        internal static int GetContacts(Collider2D collider, Collider2D[] results)
        {
            int n = 0;
            foreach (var (self, other) in touching)
            {
                if (self == collider && other && n < results.Length)
                {
                    results[n++] = other;
                }
            }
            return n;
        }

        /// <summary>
        /// Each body moves by its own velocity only; unlike Unity, bodies whose boxes overlap are
        /// reported in contact messages but never pushed apart, stopped or bounced, so velocities
        /// stay as Step left them.
        /// </summary>
        internal static void Simulate(float dt)
        {
            var bodies = new List<(int depth, Rigidbody2D rb)>();
            foreach (Rigidbody2D rb in Engine.All<Rigidbody2D>())
            {
                if (rb.simulated && rb.gameObject.activeInHierarchy)
                {
                    int depth = 0;
                    for (Transform t = rb.transform.parent; t; t = t.parent)
                    {
                        depth++;
                    }
                    bodies.Add((depth, rb));
                    rb.Step(dt);
                }
            }
            // Parents first: a dynamic body keeps its own world pose, a kinematic one is carried by its moved parent.
            bodies.Sort((x, y) => x.depth.CompareTo(y.depth));
            foreach (var b in bodies)
            {
                b.rb.Place();
            }
            FindContacts();
        }

        static void FindContacts()
        {
            List<Shape> shapes = Shapes(~0);
            shapes.Sort((x, y) => x.min.x.CompareTo(y.min.x));
            var now = new HashSet<(Collider2D, Collider2D)>();
            var sends = new List<(Collider2D self, string name, object arg)>();
            for (int i = 0; i < shapes.Count; i++)
            {
                Shape a = shapes[i];
                for (int j = i + 1; j < shapes.Count && shapes[j].min.x <= a.max.x; j++)
                {
                    Shape b = shapes[j];
                    bool trigger = a.c.isTrigger || b.c.isTrigger;
                    // Contacts need a body; two bodies without a dynamic one only meet as triggers.
                    if (a.max.y < b.min.y || b.max.y < a.min.y || !a.rb && !b.rb || a.rb == b.rb || ignored.Contains((a.c, b.c))
                        || !trigger && !Dynamic(a.rb) && !Dynamic(b.rb))
                    {
                        continue;
                    }
                    now.Add((a.c, b.c));
                    now.Add((b.c, a.c));
                    string phase = touching.Contains((a.c, b.c)) ? "Stay2D" : "Enter2D";
                    sends.Add((a.c, (trigger ? "OnTrigger" : "OnCollision") + phase, trigger ? (object)b.c : Collide(a, b)));
                    sends.Add((b.c, (trigger ? "OnTrigger" : "OnCollision") + phase, trigger ? (object)a.c : Collide(b, a)));
                }
            }
            foreach (var (self, other) in touching)
            {
                if (!now.Contains((self, other)))
                {
                    bool trigger = self.isTrigger || other.isTrigger;
                    sends.Add((self, trigger ? "OnTriggerExit2D" : "OnCollisionExit2D", trigger ? (object)other : new Collision2D { collider = other, rigidbody = other ? other.attachedRigidbody : null }));
                }
            }
            touching = now;
            foreach (var (self, name, arg) in sends)
            {
                if (self && self.gameObject.activeInHierarchy)
                {
                    self.gameObject.SendMessage(name, arg, SendMessageOptions.DontRequireReceiver);
                    Rigidbody2D rb = self.attachedRigidbody;
                    if (rb && rb.gameObject != self.gameObject)
                    {
                        rb.gameObject.SendMessage(name, arg, SendMessageOptions.DontRequireReceiver);
                    }
                }
            }
        }

        static bool Dynamic(Rigidbody2D rb)
        {
            return rb && !rb.isKinematic;
        }

        // The collision as the receiver sees it: one contact in the middle of the overlap, its normal along the shallower axis, away from the other.
        static Collision2D Collide(Shape self, Shape other)
        {
            Vector2 lo = new Vector2(Mathf.Max(self.min.x, other.min.x), Mathf.Max(self.min.y, other.min.y));
            Vector2 hi = new Vector2(Mathf.Min(self.max.x, other.max.x), Mathf.Min(self.max.y, other.max.y)), d = (self.min + self.max) - (other.min + other.max);
            Vector2 normal = hi.x - lo.x < hi.y - lo.y ? new Vector2(d.x < 0 ? -1 : 1, 0) : new Vector2(0, d.y < 0 ? -1 : 1);
            return new Collision2D
            {
                collider = other.c,
                rigidbody = other.rb,
                relativeVelocity = (self.rb ? self.rb.velocity : Vector2.zero) - (other.rb ? other.rb.velocity : Vector2.zero),
                contact = new ContactPoint2D { point = (lo + hi) / 2, normal = normal }
            };
        }

        internal static void ResetState()
        {
            ignored.Clear();
            touching.Clear();
            gravity = new Vector2(0, -9.81f);
            Physics.gravity = new Vector3(0, -9.81f, 0);
            LayerMask.ResetNames();
        }
    }
}
