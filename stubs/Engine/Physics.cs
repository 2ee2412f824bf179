// Stand-in for the Unity engine's physics (Rigidbody, Collider, SphereCollider, BoxCollider, joints,
// Physics casts, Collision). Unity's physics engine is not rebuilt: bodies do not move or fall by
// themselves. Forces change velocities as Unity documents ForceMode; each step applies drag and reports
// contacts (OnCollisionEnter/Exit, OnTriggerEnter/Exit) from where the colliders stand.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum ForceMode { Force = 0, Impulse = 1, VelocityChange = 2, Acceleration = 5 }

    public class Rigidbody : Component
    {
        public float mass = 1f;
        public float drag;
        public float angularDrag = 0.05f;
        public float maxAngularVelocity = 7f;
        public Vector3 velocity;
        public Vector3 angularVelocity;

        public Vector3 position { get => transform.position; set => transform.position = value; }

        Vector3 Change(Vector3 f, ForceMode mode)
        {
            switch (mode)
            {
                case ForceMode.Force: return f * Time.fixedDeltaTime / mass;
                case ForceMode.Acceleration: return f * Time.fixedDeltaTime;
                case ForceMode.Impulse: return f / mass;
                default: return f;
            }
        }

        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force) => velocity += Change(force, mode);
        public void AddForce(float x, float y, float z, ForceMode mode = ForceMode.Force) => AddForce(new Vector3(x, y, z), mode);
        /// <summary>
        /// Force and Impulse torques are divided by mass here. Unity divides by the body's inertia
        /// tensor, so the same torque turns bodies of other shapes at other rates.
        /// </summary>
        public void AddTorque(Vector3 torque, ForceMode mode = ForceMode.Force) => angularVelocity += Change(torque, mode);
        public void AddRelativeTorque(Vector3 torque, ForceMode mode = ForceMode.Force) => AddTorque(transform.rotation * torque, mode);
        public void AddRelativeTorque(float x, float y, float z, ForceMode mode = ForceMode.Force) => AddRelativeTorque(new Vector3(x, y, z), mode);

        // A force off the centre also turns the body: torque = r x F.
        public void AddForceAtPosition(Vector3 force, Vector3 point, ForceMode mode = ForceMode.Force)
        {
            AddForce(force, mode);
            // The lever arm is measured from the transform's position, while Unity measures it
            // from the body's centre of mass.
            AddTorque(Vector3.Cross(point - transform.position, force), mode);
        }

        // Unity's explosion: full force at the centre falling to none at the radius, along the line
        // from the centre, with upwardsModifier moving the centre down.
        public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius, float upwardsModifier = 0f, ForceMode mode = ForceMode.Force)
        {
            Vector3 centre = explosionPosition - Vector3.up * upwardsModifier;
            Vector3 d = transform.position - centre;
            float dist = d.magnitude;
            // With a radius of zero, any body not exactly at the centre gets nothing here. Unity
            // documents that a zero radius applies the full force at any distance.
            if (dist > explosionRadius) return;
            float scale = explosionRadius > 0 ? 1f - dist / explosionRadius : 1f;
            AddForce((dist > 0 ? d / dist : Vector3.up) * explosionForce * scale, mode);
        }

        internal void Step(float dt)
        {
            velocity *= Mathf.Clamp01(1f - drag * dt);
            angularVelocity *= Mathf.Clamp01(1f - angularDrag * dt);
            if (angularVelocity.magnitude > maxAngularVelocity) angularVelocity = angularVelocity.normalized * maxAngularVelocity;
        }
    }

    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;
        public Rigidbody attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t; t = t.parent)
                {
                    var rb = t.GetComponent<Rigidbody>();
                    if (rb) return rb;
                }
                return null;
            }
        }
        internal virtual Vector3 Center => transform.position;
        // The point of this collider nearest to p (p itself when inside).
        internal virtual Vector3 Closest(Vector3 p) => Center;
        // Distance along the ray to this collider grown by radius; null when missed or started inside.
        internal virtual float? Cast(Ray ray, float radius) => null;
    }

    public class SphereCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;
        internal override Vector3 Center => transform.TransformPoint(center);
        internal float WorldRadius
        {
            get { Vector3 s = transform.lossyScale; return radius * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z))); }
        }
        internal override Vector3 Closest(Vector3 p)
        {
            Vector3 d = p - Center;
            return d.magnitude <= WorldRadius ? p : Center + d.normalized * WorldRadius;
        }
        internal override float? Cast(Ray ray, float castRadius)
        {
            float r = WorldRadius + castRadius;
            Vector3 oc = ray.origin - Center;
            if (oc.sqrMagnitude <= r * r) return null;
            float b = Vector3.Dot(oc, ray.direction), c = oc.sqrMagnitude - r * r, disc = b * b - c;
            if (disc < 0) return null;
            float t = -b - (float)Math.Sqrt(disc);
            return t >= 0 ? t : (float?)null;
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;
        internal override Vector3 Center => transform.TransformPoint(center);
        Vector3 Half => Vector3.Scale(size, transform.lossyScale) * 0.5f;
        Vector3 ToLocal(Vector3 p) => Quaternion.Inverse(transform.rotation) * (p - Center);

        internal override Vector3 Closest(Vector3 p)
        {
            Vector3 l = ToLocal(p), h = Half;
            l = new Vector3(Mathf.Clamp(l.x, -Math.Abs(h.x), Math.Abs(h.x)), Mathf.Clamp(l.y, -Math.Abs(h.y), Math.Abs(h.y)), Mathf.Clamp(l.z, -Math.Abs(h.z), Math.Abs(h.z)));
            return Center + transform.rotation * l;
        }

        // Slabs of the box grown by the cast radius on each side.
        internal override float? Cast(Ray ray, float radius)
        {
            Vector3 o = ToLocal(ray.origin), d = Quaternion.Inverse(transform.rotation) * ray.direction, h = Half;
            float[] oo = { o.x, o.y, o.z }, dd = { d.x, d.y, d.z }, hh = { Math.Abs(h.x) + radius, Math.Abs(h.y) + radius, Math.Abs(h.z) + radius };
            if (Math.Abs(oo[0]) <= hh[0] && Math.Abs(oo[1]) <= hh[1] && Math.Abs(oo[2]) <= hh[2]) return null;
            float tmin = 0, tmax = float.MaxValue;
            for (int i = 0; i < 3; i++)
            {
                if (Math.Abs(dd[i]) < 1e-8f) { if (Math.Abs(oo[i]) > hh[i]) return null; continue; }
                float t1 = (-hh[i] - oo[i]) / dd[i], t2 = (hh[i] - oo[i]) / dd[i];
                tmin = Math.Max(tmin, Math.Min(t1, t2));
                tmax = Math.Min(tmax, Math.Max(t1, t2));
                if (tmin > tmax) return null;
            }
            return tmin;
        }
    }

    public struct Ray
    {
        public Vector3 origin, direction;
        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
        public Vector3 GetPoint(float distance) => origin + direction * distance;
    }

    public struct RaycastHit
    {
        public Vector3 point;
        public float distance;
        public Collider collider;
        public Transform transform => collider ? collider.transform : null;
        public Rigidbody rigidbody => collider ? collider.attachedRigidbody : null;
    }

    public struct ContactPoint
    {
        public Vector3 point;
        public Collider thisCollider, otherCollider;
    }

    public class Collision
    {
        public Collider collider { get; internal set; }
        public GameObject gameObject => collider.gameObject;
        public Transform transform => collider.transform;
        public Rigidbody rigidbody => collider.attachedRigidbody;
        public ContactPoint[] contacts { get; internal set; }
        public Vector3 relativeVelocity { get; internal set; }
    }

    public struct JointDrive
    {
        public float positionSpring, positionDamper, maximumForce;
    }

    // Joints are kept as data: nothing is solved.
    public class Joint : Component
    {
        public Rigidbody connectedBody;
        public float breakForce = float.PositiveInfinity;
        public float breakTorque = float.PositiveInfinity;
    }
    public class FixedJoint : Joint { }
    public class ConfigurableJoint : Joint
    {
        public JointDrive slerpDrive;
        public Quaternion targetRotation = Quaternion.identity;
    }

    public static class Physics
    {
        public static Vector3 gravity = new Vector3(0, -9.81f, 0);
        public const int DefaultRaycastLayers = ~(1 << 2);
        static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

        internal static void Reset()
        {
            gravity = new Vector3(0, -9.81f, 0);
            touching.Clear();
        }

        static Collider[] Live() => Object.FindObjectsOfType<Collider>().Where(c => c.enabled).ToArray();

        static bool Cast(Ray ray, float radius, out RaycastHit hit, float maxDistance, int layerMask)
        {
            hit = default;
            float best = float.MaxValue;
            foreach (Collider c in Live())
            {
                // Triggers are always skipped here. Unity's casts hit triggers by default, since
                // Physics.queriesHitTriggers starts out true.
                if ((layerMask & 1 << c.gameObject.layer) == 0 || c.isTrigger) continue;
                float? t = c.Cast(ray, radius);
                if (t == null || t.Value > maxDistance || t.Value >= best) continue;
                best = t.Value;
                Vector3 at = ray.GetPoint(t.Value);
                hit = new RaycastHit { collider = c, distance = t.Value, point = radius > 0 ? c.Closest(at) : at };
            }
            return hit.collider != null;
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers) =>
            Cast(ray, 0f, out hitInfo, maxDistance, layerMask);
        public static bool SphereCast(Ray ray, float radius, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers) =>
            Cast(ray, radius, out _, maxDistance, layerMask);
        public static bool SphereCast(Ray ray, float radius, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers) =>
            Cast(ray, radius, out hitInfo, maxDistance, layerMask);

        static bool Overlap(Collider a, Collider b, out Vector3 point)
        {
            if (a is SphereCollider sa) { point = b.Closest(sa.Center); return (point - sa.Center).magnitude <= sa.WorldRadius; }
            if (b is SphereCollider sb) { point = a.Closest(sb.Center); return (point - sb.Center).magnitude <= sb.WorldRadius; }
            // two boxes: the point of one nearest the other's centre lies in the other
            point = a.Closest(b.Center);
            if ((b.Closest(point) - point).sqrMagnitude < 1e-8f) return true;
            point = b.Closest(a.Center);
            return (a.Closest(point) - point).sqrMagnitude < 1e-8f;
        }

        // After each FixedUpdate: bodies lose speed to drag, and new and ended contacts are reported.
        internal static void Step()
        {
            foreach (Rigidbody rb in Object.FindObjectsOfType<Rigidbody>()) rb.Step(Time.fixedDeltaTime);
            Collider[] all = Live();
            var bodies = all.Select(c => c.attachedRigidbody).ToArray();
            var now = new HashSet<(Collider, Collider)>();
            var enter = new List<(Collider, Collider, Vector3)>();
            for (int i = 0; i < all.Length; i++)
                for (int j = i + 1; j < all.Length; j++)
                {
                    if (!bodies[i] && !bodies[j] || bodies[i] == bodies[j]) continue;
                    if (!Overlap(all[i], all[j], out Vector3 point)) continue;
                    now.Add((all[i], all[j]));
                    if (!touching.Contains((all[i], all[j]))) enter.Add((all[i], all[j], point));
                }
            var exit = touching.Where(p => !now.Contains(p)).ToList();
            touching = now;
            foreach (var (a, b, point) in enter) Report(a, b, point, true);
            foreach (var (a, b) in exit) Report(a, b, Vector3.zero, false);
        }

        static void Report(Collider a, Collider b, Vector3 point, bool enter)
        {
            bool trigger = a.isTrigger || b.isTrigger;
            // Only Enter and Exit are reported. Unity also sends OnCollisionStay and OnTriggerStay
            // on each step while a pair keeps touching.
            string message = (trigger ? "OnTrigger" : "OnCollision") + (enter ? "Enter" : "Exit");
            Deliver(a, b, point, message, trigger);
            Deliver(b, a, point, message, trigger);
        }

        static void Deliver(Collider self, Collider other, Vector3 point, string message, bool trigger)
        {
            if (!self || !other) return;
            Rigidbody mine = self.attachedRigidbody, theirs = other.attachedRigidbody;
            object arg = other;
            if (!trigger)
                arg = new Collision
                {
                    collider = other,
                    contacts = new[] { new ContactPoint { point = point, thisCollider = self, otherCollider = other } },
                    relativeVelocity = (theirs ? theirs.velocity : Vector3.zero) - (mine ? mine.velocity : Vector3.zero)
                };
            var targets = new List<GameObject> { self.gameObject };
            if (mine && mine.gameObject != self.gameObject) targets.Add(mine.gameObject);
            foreach (GameObject go in targets)
                if (go.activeInHierarchy)
                    foreach (Component c in go.GetComponents<MonoBehaviour>()) EngineHost.Send(c, message, arg);
        }
    }
}
