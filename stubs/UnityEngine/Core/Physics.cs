// Stand-in for Unity's physics: plain AABB/sphere overlaps, velocity integration that stops against solid colliders, trigger and collision messages (3D and 2D).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum ForceMode { Force = 0, Impulse = 1, VelocityChange = 2, Acceleration = 5 }
    public enum ForceMode2D { Force = 0, Impulse = 1 }
    public enum RigidbodyType2D { Dynamic = 0, Kinematic = 1, Static = 2 }
    [Flags]
    public enum RigidbodyConstraints { None = 0, FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8, FreezeRotationX = 16, FreezeRotationY = 32, FreezeRotationZ = 64, FreezePosition = 14, FreezeRotation = 112, FreezeAll = 126 }
    [Flags]
    public enum RigidbodyConstraints2D { None = 0, FreezePositionX = 1, FreezePositionY = 2, FreezeRotation = 4, FreezePosition = 3, FreezeAll = 7 }

    public static class Physics
    {
        public static Vector3 gravity { get; set; } = new Vector3(0, -9.81f, 0);
        static readonly Dictionary<(int, int), Contact> contacts = new Dictionary<(int, int), Contact>();

        class Contact { public Component a, b; public bool trigger; }

        internal static void Reset()
        {
            gravity = new Vector3(0, -9.81f, 0);
            Physics2D.gravity = new Vector2(0, -9.81f);
            contacts.Clear();
        }

        // One fixed step: move bodies, then send Enter/Stay/Exit for overlapping pairs.
        internal static void Step(float dt)
        {
            var all = Engine.AllObjects(false).ToList();
            var cols3 = all.SelectMany(g => g.components.OfType<Collider>()).Where(c => c.enabled).ToList();
            var cols2 = all.SelectMany(g => g.components.OfType<Collider2D>()).Where(c => c.enabled).ToList();
            foreach (var rb in all.SelectMany(g => g.components.OfType<Rigidbody>()).ToList())
            {
                if (rb.destroyed || rb.isKinematic) { rb.pending = Vector3.zero; continue; }
                // Only translation is simulated here: drag, angularVelocity and rotation are not
                // applied, unlike Unity.
                var v = rb.velocity + rb.pending;
                rb.pending = Vector3.zero;
                if (rb.useGravity) v += gravity * dt;
                var c = rb.constraints;
                if ((c & RigidbodyConstraints.FreezePositionX) != 0) v.x = 0;
                if ((c & RigidbodyConstraints.FreezePositionY) != 0) v.y = 0;
                if ((c & RigidbodyConstraints.FreezePositionZ) != 0) v.z = 0;
                // Blocking uses each collider's axis-aligned bounds, so spheres and capsules block
                // as boxes. Only the moving body stops, and the collider it meets is never pushed,
                // unlike in Unity.
                rb.velocity = Move(rb, rb.transform, v, dt, 3, cols3.Where(x => x.attachedRigidbody == rb).Select(x => (Component)x), cols3.Where(x => x.attachedRigidbody != rb).Select(x => (Component)x));
            }
            foreach (var rb in all.SelectMany(g => g.components.OfType<Rigidbody2D>()).ToList())
            {
                if (rb.destroyed || !rb.simulated || rb.bodyType == RigidbodyType2D.Static) { rb.pending = Vector2.zero; continue; }
                var v = rb.velocity + rb.pending;
                rb.pending = Vector2.zero;
                if (rb.bodyType == RigidbodyType2D.Dynamic) v += Physics2D.gravity * rb.gravityScale * dt;
                if ((rb.constraints & RigidbodyConstraints2D.FreezePositionX) != 0) v.x = 0;
                if ((rb.constraints & RigidbodyConstraints2D.FreezePositionY) != 0) v.y = 0;
                rb.velocity = Move(rb, rb.transform, v, dt, 2, cols2.Where(x => x.attachedRigidbody == rb).Select(x => (Component)x), cols2.Where(x => x.attachedRigidbody != rb).Select(x => (Component)x));
            }
            var seen = new HashSet<(int, int)>();
            Pairs(cols3.Cast<Component>().ToList(), seen);
            Pairs(cols2.Cast<Component>().ToList(), seen);
            foreach (var key in contacts.Keys.Where(k => !seen.Contains(k)).ToList())
            {
                var ct = contacts[key];
                contacts.Remove(key);
                if (Object.Alive(ct.a) && Object.Alive(ct.b)) Send(ct.a, ct.b, ct.trigger, "Exit");
            }
        }

        // Moves axis by axis; an axis whose move would enter a solid collider stops at its face and loses its velocity.
        static Vector3 Move(Component body, Transform t, Vector3 v, float dt, int dims, IEnumerable<Component> own, IEnumerable<Component> others)
        {
            var mine = own.Where(c => !IsTrigger(c)).ToList();
            var solids = others.Where(c => !IsTrigger(c)).ToList();
            for (int axis = 0; axis < dims; axis++)
            {
                float d = v[axis] * dt;
                if (d == 0) continue;
                float allowed = d;
                foreach (var m in mine)
                {
                    var mb = BoundsOf(m);
                    foreach (var s in solids)
                    {
                        var sb = BoundsOf(s);
                        if (!OverlapOthers(mb, sb, axis, dims)) continue;
                        // A collider that already overlaps a solid on this axis is neither blocked
                        // nor pushed out, whereas Unity separates overlapping bodies.
                        if (d > 0 && mb.max[axis] <= sb.min[axis] + 1e-4f) allowed = Math.Min(allowed, Math.Max(0, sb.min[axis] - mb.max[axis]));
                        if (d < 0 && mb.min[axis] >= sb.max[axis] - 1e-4f) allowed = Math.Max(allowed, Math.Min(0, sb.max[axis] - mb.min[axis]));
                    }
                }
                var p = t.position;
                p[axis] += allowed;
                t.position = p;
                if (allowed != d) v[axis] = 0;
            }
            return v;
        }

        static bool OverlapOthers(Bounds a, Bounds b, int axis, int dims)
        {
            for (int i = 0; i < dims; i++)
                if (i != axis && (a.max[i] <= b.min[i] + 1e-4f || a.min[i] >= b.max[i] - 1e-4f)) return false;
            return true;
        }

        static void Pairs(List<Component> cols, HashSet<(int, int)> seen)
        {
            for (int i = 0; i < cols.Count; i++)
                for (int j = i + 1; j < cols.Count; j++)
                {
                    Component a = cols[i], b = cols[j];
                    if (a.destroyed || b.destroyed) continue;
                    var ra = Body(a); var rb = Body(b);
                    if (ra == null && rb == null || ra != null && ra == rb) continue;
                    // Messages go to any pair with a rigidbody, kinematic ones included, while
                    // Unity sends no collision messages between two kinematic bodies or between a
                    // kinematic body and a static collider.
                    bool trigger = IsTrigger(a) || IsTrigger(b);
                    if (!Overlap(a, b, trigger ? 0f : 0.005f)) continue;
                    var key = a.id < b.id ? (a.id, b.id) : (b.id, a.id);
                    seen.Add(key);
                    if (contacts.TryGetValue(key, out var ct)) Send(ct.a, ct.b, ct.trigger, "Stay");
                    else { contacts[key] = new Contact { a = a, b = b, trigger = trigger }; Send(a, b, trigger, "Enter"); }
                }
        }

        static void Send(Component a, Component b, bool trigger, string phase)
        {
            bool is2D = a is Collider2D;
            string msg = (trigger ? "OnTrigger" : "OnCollision") + phase + (is2D ? "2D" : "");
            foreach (var (self, other) in new[] { (a, b), (b, a) })
            {
                if (!Object.Alive(self) || !Object.Alive(other) || !self.gameObject.activeInHierarchy) continue;
                object arg = trigger ? other : is2D ? (object)new Collision2D(self, other) : new Collision(self, other);
                var targets = new List<GameObject> { self.gameObject };
                var body = Body(self);
                if (body != null && body.gameObject != self.gameObject) targets.Add(body.gameObject);
                foreach (var g in targets)
                    foreach (var mb in g.components.OfType<MonoBehaviour>().ToArray())
                        if (!mb.destroyed) Engine.Call(mb, msg, arg);
            }
        }

        internal static Component Body(Component c) => c is Collider c3 ? c3.attachedRigidbody : (Component)((Collider2D)c).attachedRigidbody;
        static bool IsTrigger(Component c) => c is Collider c3 ? c3.isTrigger : ((Collider2D)c).isTrigger;
        internal static Bounds BoundsOf(Component c) => c is Collider c3 ? c3.bounds : ((Collider2D)c).bounds;

        static bool Overlap(Component a, Component b, float tolerance)
        {
            if (a is SphereCollider sa && b is SphereCollider sb)
                return Vector3.Distance(sa.bounds.center, sb.bounds.center) < sa.WorldRadius + sb.WorldRadius + tolerance;
            if (a is CircleCollider2D ca && b is CircleCollider2D cb)
                return Vector2.Distance(ca.bounds.center, cb.bounds.center) < ca.WorldRadius + cb.WorldRadius + tolerance;
            Bounds x = BoundsOf(a), y = BoundsOf(b);
            int dims = a is Collider2D ? 2 : 3;
            for (int i = 0; i < dims; i++)
                if (x.max[i] < y.min[i] - tolerance || x.min[i] > y.max[i] + tolerance || (tolerance == 0 && (x.max[i] == y.min[i] || x.min[i] == y.max[i]))) return false;
            return true;
        }

        // Normal pointing from the other collider towards this one, along the axis of least penetration.
        internal static Vector3 Normal(Component self, Component other)
        {
            Bounds a = BoundsOf(self), b = BoundsOf(other);
            if (self is SphereCollider && other is SphereCollider || self is CircleCollider2D && other is CircleCollider2D) return (a.center - b.center).normalized;
            int dims = self is Collider2D ? 2 : 3, best = 0;
            float bestPen = float.MaxValue;
            for (int i = 0; i < dims; i++)
            {
                float pen = Math.Min(a.max[i], b.max[i]) - Math.Max(a.min[i], b.min[i]);
                if (pen < bestPen) { bestPen = pen; best = i; }
            }
            var n = Vector3.zero;
            n[best] = a.center[best] >= b.center[best] ? 1 : -1;
            return n;
        }

        internal static Bounds BoxBounds(Transform t, Vector3 center, Vector3 size)
        {
            var s = t.lossyScale;
            var e = new Vector3(Math.Abs(size.x * s.x), Math.Abs(size.y * s.y), Math.Abs(size.z * s.z)) * 0.5f;
            var r = t.rotation;
            Vector3 ax = r * Vector3.right, ay = r * Vector3.up, az = r * Vector3.forward;
            var ext = new Vector3(
                Math.Abs(ax.x) * e.x + Math.Abs(ay.x) * e.y + Math.Abs(az.x) * e.z,
                Math.Abs(ax.y) * e.x + Math.Abs(ay.y) * e.y + Math.Abs(az.y) * e.z,
                Math.Abs(ax.z) * e.x + Math.Abs(ay.z) * e.y + Math.Abs(az.z) * e.z);
            return new Bounds(t.TransformPoint(center), ext * 2f);
        }
        internal static float MaxScale(Transform t) { var s = t.lossyScale; return Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z))); }
    }

    public static class Physics2D
    {
        public static Vector2 gravity { get; set; } = new Vector2(0, -9.81f);
    }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }
        public Rigidbody attachedRigidbody => go?.GetComponentInParent<Rigidbody>(true);
        public virtual Bounds bounds => Physics.BoxBounds(transform, Vector3.zero, Vector3.one);
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;
        public override Bounds bounds => Physics.BoxBounds(transform, center, size);
    }

    public class SphereCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        internal float WorldRadius => radius * Physics.MaxScale(transform);
        public override Bounds bounds => new Bounds(transform.TransformPoint(center), Vector3.one * WorldRadius * 2f);
    }

    public class CapsuleCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2f;
        /// <summary>
        /// Approximated here by a box 2×radius wide and at least that tall along local Y, so the
        /// rounded ends count as square corners.
        /// </summary>
        public override Bounds bounds => Physics.BoxBounds(transform, center, new Vector3(radius * 2, Math.Max(height, radius * 2), radius * 2));
    }

    /// <summary>
    /// Bounds fall back to a unit box on the transform, and no mesh shape is used, unlike Unity's
    /// MeshCollider.
    /// </summary>
    public class MeshCollider : Collider
    {
        public bool convex { get; set; }
    }

    public class Collider2D : Behaviour
    {
        public bool isTrigger { get; set; }
        public Vector2 offset { get; set; }
        public Rigidbody2D attachedRigidbody => go?.GetComponentInParent<Rigidbody2D>(true);
        public virtual Bounds bounds => Physics.BoxBounds(transform, offset, new Vector3(1, 1, 0));
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = Vector2.one;
        public override Bounds bounds => Physics.BoxBounds(transform, offset, new Vector3(size.x, size.y, 0));
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius { get; set; } = 0.5f;
        internal float WorldRadius => radius * Math.Max(Math.Abs(transform.lossyScale.x), Math.Abs(transform.lossyScale.y));
        public override Bounds bounds => new Bounds(transform.TransformPoint(offset), new Vector3(WorldRadius * 2f, WorldRadius * 2f, 0));
    }

    public class Rigidbody : Component
    {
        [NonSerialized] internal Vector3 pending;
        public Vector3 velocity { get; set; }
        public Vector3 angularVelocity { get; set; }
        public float mass { get; set; } = 1f;
        public float drag { get; set; }
        public float angularDrag { get; set; } = 0.05f;
        public bool useGravity { get; set; } = true;
        public bool isKinematic { get; set; }
        public bool freezeRotation { get; set; }
        public RigidbodyConstraints constraints { get; set; }
        public Vector3 position { get => transform.position; set => transform.position = value; }
        public Quaternion rotation { get => transform.rotation; set => transform.rotation = value; }
        /// <summary>
        /// Moves the transform at once, whereas Unity applies MovePosition during the next physics
        /// step.
        /// </summary>
        public void MovePosition(Vector3 position) => transform.position = position;
        public void MoveRotation(Quaternion rotation) => transform.rotation = rotation;
        public void AddForce(Vector3 force) => AddForce(force, ForceMode.Force);
        public void AddForce(Vector3 force, ForceMode mode)
        {
            switch (mode)
            {
                case ForceMode.Force: pending += force / mass * Time.fixedDeltaTime; break;
                case ForceMode.Acceleration: pending += force * Time.fixedDeltaTime; break;
                case ForceMode.Impulse: pending += force / mass; break;
                default: pending += force; break;
            }
        }
        public void AddForce(float x, float y, float z) => AddForce(new Vector3(x, y, z));
        /// <summary>
        /// Empty here, so torque has no effect, and WakeUp below is empty too.
        /// </summary>
        public void AddTorque(Vector3 torque) { }
        public void Sleep() { velocity = Vector3.zero; }
        public void WakeUp() { }
    }

    public class Rigidbody2D : Component
    {
        [NonSerialized] internal Vector2 pending;
        public Vector2 velocity { get; set; }
        public float angularVelocity { get; set; }
        public float mass { get; set; } = 1f;
        public float gravityScale { get; set; } = 1f;
        public RigidbodyType2D bodyType { get; set; } = RigidbodyType2D.Dynamic;
        public bool isKinematic { get => bodyType == RigidbodyType2D.Kinematic; set => bodyType = value ? RigidbodyType2D.Kinematic : RigidbodyType2D.Dynamic; }
        public bool simulated { get; set; } = true;
        public bool freezeRotation { get; set; }
        public RigidbodyConstraints2D constraints { get; set; }
        public Vector2 position { get => transform.position; set => transform.position = new Vector3(value.x, value.y, transform.position.z); }
        public void MovePosition(Vector2 position) => this.position = position;
        public void AddForce(Vector2 force) => AddForce(force, ForceMode2D.Force);
        public void AddForce(Vector2 force, ForceMode2D mode) => pending += mode == ForceMode2D.Impulse ? force / mass : force / mass * Time.fixedDeltaTime;
    }

    public struct ContactPoint
    {
        public Vector3 point { get; internal set; }
        public Vector3 normal { get; internal set; }
        public Collider thisCollider { get; internal set; }
        public Collider otherCollider { get; internal set; }
    }

    public struct ContactPoint2D
    {
        public Vector2 point { get; internal set; }
        public Vector2 normal { get; internal set; }
        public Collider2D collider { get; internal set; }
        public Collider2D otherCollider { get; internal set; }
    }

    public class Collision
    {
        internal Collision(Component self, Component other)
        {
            collider = (Collider)other;
            rigidbody = collider.attachedRigidbody;
            var b = Physics.BoundsOf(self);
            var n = Physics.Normal(self, other);
            // Only one contact is built, at this collider's bounds center moved back along the
            // normal by its extents. For example, center (0,1,0), extents 0.5 and normal (0,1,0)
            // give (0,0.5,0), whereas Unity reports the actual contact points.
            contacts = new[] { new ContactPoint { normal = n, point = b.center - Vector3.Scale(n, b.extents), thisCollider = (Collider)self, otherCollider = collider } };
            var own = ((Collider)self).attachedRigidbody;
            relativeVelocity = (rigidbody?.velocity ?? Vector3.zero) - (own?.velocity ?? Vector3.zero);
        }
        public Collider collider { get; }
        public Rigidbody rigidbody { get; }
        public GameObject gameObject => rigidbody != null ? rigidbody.gameObject : collider.gameObject;
        public Transform transform => gameObject.transform;
        public ContactPoint[] contacts { get; }
        public int contactCount => contacts.Length;
        public ContactPoint GetContact(int index) => contacts[index];
        public Vector3 relativeVelocity { get; }
    }

    public class Collision2D
    {
        internal Collision2D(Component self, Component other)
        {
            collider = (Collider2D)other;
            otherCollider = (Collider2D)self;
            rigidbody = collider.attachedRigidbody;
            otherRigidbody = otherCollider.attachedRigidbody;
            var b = Physics.BoundsOf(self);
            Vector2 n = Physics.Normal(self, other);
            contacts = new[] { new ContactPoint2D { normal = n, point = (Vector2)b.center - Vector2.Scale(n, b.extents), collider = collider, otherCollider = otherCollider } };
            relativeVelocity = (rigidbody?.velocity ?? Vector2.zero) - (otherRigidbody?.velocity ?? Vector2.zero);
        }
        public Collider2D collider { get; }
        public Collider2D otherCollider { get; }
        public Rigidbody2D rigidbody { get; }
        public Rigidbody2D otherRigidbody { get; }
        public GameObject gameObject => rigidbody != null ? rigidbody.gameObject : collider.gameObject;
        public Transform transform => gameObject.transform;
        public ContactPoint2D[] contacts { get; }
        public int contactCount => contacts.Length;
        public ContactPoint2D GetContact(int index) => contacts[index];
        public Vector2 relativeVelocity { get; }
    }
}
