// Stands in for the engine's physics: a plain 2D stepper (x, y and a turn about z) with gravity,
// forces, axis-aligned box colliders, overlap queries and simple contacts that bounce a little and
// slow by friction, sending OnCollisionEnter/Exit. Not the engine's solver; joints are data only.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ForceMode { Force, Impulse, Acceleration }

    public struct Bounds
    {
        public Vector3 center, extents;
        public Bounds(Vector3 center, Vector3 size) { this.center = center; extents = size * 0.5f; }
        public Vector3 size { get { return extents * 2; } }
        public Vector3 min { get { return center - extents; } }
        public Vector3 max { get { return center + extents; } }
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
        // Radians per second; only z is used.
        public Vector3 angularVelocity;
        public float mass = 1;
        public bool isKinematic;
        public Vector3 centerOfMass;

        // Velocity changes from forces added since the last step.
        internal Vector3 PendingVelocity;
        internal float PendingSpin;

        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            AddForceAtPosition(force, WorldCenterOfMass, mode);
        }

        public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode = ForceMode.Force)
        {
            if (isKinematic) return;
            var k = mode == ForceMode.Force || mode == ForceMode.Acceleration ? Time.fixedDeltaTime : 1f;
            if (mode == ForceMode.Force || mode == ForceMode.Impulse) k /= mass;
            PendingVelocity += force * k;

            // Inertia per unit mass of the box collider, as a solid rectangle.
            var col = GetComponent<Collider>();
            var size = col == null ? Vector3.one : col.bounds.size;
            var inertia = Math.Max((size.x * size.x + size.y * size.y) / 12f, 0.01f);
            var r = position - WorldCenterOfMass;
            PendingSpin += (r.x * force.y - r.y * force.x) * k / inertia;
        }

        internal Vector3 WorldCenterOfMass
        {
            get { return transform.TransformPoint(centerOfMass); }
        }
    }

    public class Collider : Component
    {
        public Rigidbody attachedRigidbody { get { return GetComponentInParent<Rigidbody>(); } }

        // The world box around the collider, turned with its transform.
        public Bounds bounds
        {
            get
            {
                // A plain Collider counts as a unit box.
                var box = this as BoxCollider;
                var size = Vector3.Scale(box == null ? Vector3.one : box.size, transform.lossyScale);
                var z = transform.eulerAngles.z * Mathf.Deg2Rad;
                var cos = Math.Abs(Mathf.Cos(z));
                var sin = Math.Abs(Mathf.Sin(z));
                size = new Vector3(cos * Math.Abs(size.x) + sin * Math.Abs(size.y), sin * Math.Abs(size.x) + cos * Math.Abs(size.y), Math.Abs(size.z));
                return new Bounds(transform.TransformPoint(box == null ? Vector3.zero : box.center), size);
            }
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;
    }

    public struct ContactPoint
    {
        public Vector3 point;
    }

    public class Collision
    {
        public Vector3 relativeVelocity;
        public ContactPoint[] contacts;
        public Collider collider;
        public GameObject gameObject;
    }

    public struct JointSpring
    {
        public float spring;
        public float damper;
        public float targetPosition;
    }

    // Joints hold their settings only; they hold no bodies together.
    public class Joint : Component
    {
        public Vector3 anchor;
        public Rigidbody connectedBody;
        public float breakForce = float.PositiveInfinity;
        public float breakTorque = float.PositiveInfinity;
    }

    public class FixedJoint : Joint { }

    public class HingeJoint : Joint
    {
        public bool useSpring;
        public JointSpring spring;

        // The z angle of this body relative to the connected body (or the world), -180..180.
        public float angle
        {
            get
            {
                var a = transform.eulerAngles.z;
                if (connectedBody != null) a -= connectedBody.transform.eulerAngles.z;
                a %= 360;
                if (a > 180) a -= 360;
                if (a < -180) a += 360;
                return a;
            }
        }
    }

    public static class Physics
    {
        public static Vector3 gravity = new Vector3(0, -9.81f, 0);

        private const float Bounce = 0.2f;
        private const float Friction = 0.5f;
        // Slower hits do not bounce.
        private const float BounceSpeed = 2f;
        // A body this slow on a support stops.
        private const float RestSpeed = 0.5f;
        private const float SpinFriction = 0.9f;
        private const float MaxSpin = 7f;
        // Boxes this close still touch, so a resting body does not flicker between Enter and Exit.
        private const float Skin = 0.01f;

        private static List<Collider[]> _touching = new List<Collider[]>();

        public static Collider[] OverlapSphere(Vector3 position, float radius)
        {
            var found = new List<Collider>();
            foreach (var c in Object.FindObjectsOfType<Collider>())
            {
                var b = c.bounds;
                var dx = Math.Max(Math.Abs(position.x - b.center.x) - b.extents.x, 0);
                var dy = Math.Max(Math.Abs(position.y - b.center.y) - b.extents.y, 0);
                if (dx * dx + dy * dy <= radius * radius) found.Add(c);
            }
            return found.ToArray();
        }

        internal static void Step(float dt)
        {
            // Parents are placed first, so a body nested under another ends where it should.
            var bodies = Object.FindObjectsOfType<Rigidbody>();
            var depths = new int[bodies.Length];
            for (var i = 0; i < bodies.Length; i++)
                for (var t = bodies[i].transform; t.parent != null; t = t.parent) depths[i]++;
            Array.Sort(depths, bodies);

            // Where each body was, before any is moved: its center of mass, its origin from there, its turn.
            var mass = new Vector3[bodies.Length];
            var arm = new Vector3[bodies.Length];
            var turn = new float[bodies.Length];
            for (var i = 0; i < bodies.Length; i++)
            {
                mass[i] = bodies[i].WorldCenterOfMass;
                arm[i] = bodies[i].transform.position - mass[i];
                turn[i] = bodies[i].transform.eulerAngles.z;
            }

            for (var i = 0; i < bodies.Length; i++)
            {
                var b = bodies[i];
                var dv = b.PendingVelocity;
                var spin = b.PendingSpin;
                b.PendingVelocity = Vector3.zero;
                b.PendingSpin = 0;
                if (b.isKinematic) continue;

                b.velocity += gravity * dt + dv;
                b.angularVelocity.z = Mathf.Clamp(b.angularVelocity.z + spin, -MaxSpin, MaxSpin);
                // The body turns about its center of mass.
                var dz = b.angularVelocity.z * dt * Mathf.Rad2Deg;
                b.transform.position = mass[i] + b.velocity * dt + Transform.Turn(arm[i], dz);
                var e = b.transform.eulerAngles;
                e.z = turn[i] + dz;
                b.transform.eulerAngles = e;
            }

            Contacts();
        }

        private static bool Moves(Rigidbody b) { return b != null && !b.isKinematic; }

        private static Vector3 Velocity(Rigidbody b) { return Moves(b) ? b.velocity : Vector3.zero; }

        private static bool Has(List<Collider[]> pairs, Collider a, Collider b)
        {
            foreach (var p in pairs)
                if ((object)p[0] == a && (object)p[1] == b) return true;
            return false;
        }

        // As in the engine, bodies joined by a joint do not collide with each other.
        private static bool Joined(Rigidbody a, Rigidbody b)
        {
            if (a == null || b == null) return false;
            if (a == b) return true;
            foreach (var joint in a.GetComponents<Joint>()) if (joint.connectedBody == b) return true;
            foreach (var joint in b.GetComponents<Joint>()) if (joint.connectedBody == a) return true;
            return false;
        }

        private static void Contacts()
        {
            var cols = Object.FindObjectsOfType<Collider>();
            var boxes = new Bounds[cols.Length];
            var rbs = new Rigidbody[cols.Length];
            for (var i = 0; i < cols.Length; i++)
            {
                boxes[i] = cols[i].bounds;
                rbs[i] = cols[i].attachedRigidbody;
            }

            var touching = new List<Collider[]>();
            var sends = new List<KeyValuePair<Collider, Collision>>();
            for (var i = 0; i < cols.Length; i++)
            for (var j = i + 1; j < cols.Length; j++)
            {
                Rigidbody ra = rbs[i], rb = rbs[j];
                if (!Moves(ra) && !Moves(rb) || Joined(ra, rb)) continue;
                var d = boxes[i].center - boxes[j].center;
                var px = boxes[i].extents.x + boxes[j].extents.x - Math.Abs(d.x);
                var py = boxes[i].extents.y + boxes[j].extents.y - Math.Abs(d.y);
                if (px < -Skin || py < -Skin) continue;

                touching.Add(new[] { cols[i], cols[j] });
                var rel = Velocity(ra) - Velocity(rb);
                // The normal points from j to i, along the axis of least penetration.
                var n = px < py ? new Vector3(Mathf.Sign(d.x), 0, 0) : new Vector3(0, Mathf.Sign(d.y), 0);
                // Each side takes its share of the push and of the velocity change by inverse mass.
                var wa = Moves(ra) ? 1 / ra.mass : 0;
                var wb = Moves(rb) ? 1 / rb.mass : 0;
                wa /= wa + wb;
                wb = 1 - wa;

                var depth = Math.Min(px, py);
                if (depth > 0)
                {
                    Push(ra, n * (depth * wa), boxes, rbs);
                    Push(rb, n * (-depth * wb), boxes, rbs);
                }

                var vn = Vector3.Dot(rel, n);
                if (vn < 0)
                {
                    var change = -vn * (vn < -BounceSpeed ? 1 + Bounce : 1);
                    var tangent = rel - n * vn;
                    var slide = tangent.magnitude;
                    var dv = n * change;
                    if (slide > 0) dv -= tangent * (Math.Min(slide, Friction * change) / slide);
                    if (Moves(ra)) { ra.velocity += dv * wa; ra.angularVelocity *= SpinFriction; }
                    if (Moves(rb)) { rb.velocity -= dv * wb; rb.angularVelocity *= SpinFriction; }
                }
                Settle(ra, rb, n.y);
                Settle(rb, ra, -n.y);

                if (Has(_touching, cols[i], cols[j])) continue;
                // The contact point is the middle of the boxes' overlap.
                var lo = boxes[i].min - boxes[j].min;
                var hi = boxes[i].max - boxes[j].max;
                var point = (boxes[i].min + boxes[j].min + boxes[i].max + boxes[j].max + Abs(lo) - Abs(hi)) * 0.25f;
                sends.Add(Hit(cols[i], cols[j], rel, new[] { new ContactPoint { point = point } }));
                sends.Add(Hit(cols[j], cols[i], -rel, new[] { new ContactPoint { point = point } }));
            }
            var enters = sends.Count;
            foreach (var pair in _touching)
            {
                if (Has(touching, pair[0], pair[1])) continue;
                sends.Add(Hit(pair[0], pair[1], Vector3.zero, new ContactPoint[0]));
                sends.Add(Hit(pair[1], pair[0], Vector3.zero, new ContactPoint[0]));
            }
            _touching = touching;

            for (var i = 0; i < sends.Count; i++)
            {
                var self = sends[i].Key;
                if (self == null || !self.gameObject.activeInHierarchy) continue;
                var message = i < enters ? "OnCollisionEnter" : "OnCollisionExit";
                self.gameObject.SendMessage(message, sends[i].Value);
                // The body's own object hears about hits on colliders in its children too.
                var body = self.attachedRigidbody;
                if (body != null && body.gameObject != self.gameObject) body.gameObject.SendMessage(message, sends[i].Value);
            }
        }

        private static Vector3 Abs(Vector3 v) { return new Vector3(Math.Abs(v.x), Math.Abs(v.y), Math.Abs(v.z)); }

        private static KeyValuePair<Collider, Collision> Hit(Collider self, Collider other, Vector3 rel, ContactPoint[] contacts)
        {
            var c = new Collision { relativeVelocity = rel, contacts = contacts, collider = other, gameObject = other.gameObject };
            return new KeyValuePair<Collider, Collision>(self, c);
        }

        // Moves a body and the boxes of its colliders.
        private static void Push(Rigidbody b, Vector3 by, Bounds[] boxes, Rigidbody[] rbs)
        {
            if (!Moves(b)) return;
            b.transform.position += by;
            for (var i = 0; i < boxes.Length; i++)
                if (rbs[i] == b) boxes[i].center += by;
        }

        // A slow body resting on a support (the normal points up to it) stops.
        private static void Settle(Rigidbody b, Rigidbody support, float up)
        {
            if (!Moves(b) || up < 0.5f || (b.velocity - Velocity(support)).magnitude > RestSpeed) return;
            b.velocity = Velocity(support);
            b.angularVelocity = Vector3.zero;
        }
    }
}
