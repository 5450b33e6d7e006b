// Stand-in for the Unity engine's physics, plain: a Rigidbody moves by its velocity and gravity, and box and
// sphere colliders send OnTriggerEnter when two start to overlap and one of them has a Rigidbody.
// No collision response.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class Physics
    {
        static readonly Vector3 defaultGravity = new Vector3(0, -9.81f, 0);
        static HashSet<(Collider, Collider)> overlapping = new HashSet<(Collider, Collider)>();

        public static Vector3 gravity = defaultGravity;

        internal static void Reset()
        {
            gravity = defaultGravity;
            overlapping = new HashSet<(Collider, Collider)>();
        }

        internal static void Step(float dt)
        {
            List<Component> all = Host.AllComponents().ToList();
            foreach (Rigidbody rb in all.OfType<Rigidbody>())
            {
                if (rb.isKinematic || !rb.gameObject.activeInHierarchy)
                {
                    continue;
                }
                if (rb.useGravity)
                {
                    rb.velocity += gravity * dt;
                }
                rb.transform.position += rb.velocity * dt;
            }

            List<Collider> colliders = all.OfType<Collider>().Where(c => c.enabled && c.gameObject.activeInHierarchy).ToList();
            HashSet<(Collider, Collider)> now = new HashSet<(Collider, Collider)>();
            List<(Collider, Collider)> entered = new List<(Collider, Collider)>();
            for (int i = 0; i < colliders.Count; i++)
            {
                Collider a = colliders[i];
                Rigidbody ra = a.attachedRigidbody;
                if (ra == null)
                {
                    continue;
                }
                for (int j = 0; j < colliders.Count; j++)
                {
                    Collider b = colliders[j];
                    Rigidbody rbB = b.attachedRigidbody;
                    // Every overlapping pair counts here and isTrigger is never read, so two solid
                    // colliders also get OnTriggerEnter. Unity sends trigger messages only when
                    // one of the pair is a trigger, and reports other contacts as collisions.
                    if (i == j || ra == rbB || rbB != null && j < i || !a.Overlaps(b))
                    {
                        continue;
                    }
                    var pair = (a, b);
                    now.Add(pair);
                    if (!overlapping.Contains(pair))
                    {
                        entered.Add(pair);
                    }
                }
            }
            overlapping = now;
            foreach ((Collider a, Collider b) in entered)
            {
                Notify(a, b);
                Notify(b, a);
            }
        }

        static void Notify(Collider self, Collider other)
        {
            if (self.destroyed || other.destroyed)
            {
                return;
            }
            Host.SendTrigger(self.gameObject, other);
            Rigidbody rb = self.attachedRigidbody;
            if (rb != null && rb.gameObject != self.gameObject)
            {
                Host.SendTrigger(rb.gameObject, other);
            }
        }
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public bool useGravity = true;
        public bool isKinematic;
    }

    public class Collider : Behaviour
    {
        public bool isTrigger;

        public Rigidbody attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                {
                    Rigidbody rb = t.gameObject.GetComponent<Rigidbody>();
                    if (rb != null)
                    {
                        return rb;
                    }
                }
                return null;
            }
        }

        internal virtual void Bounds(out Vector3 min, out Vector3 max) { min = max = transform.position; }

        internal bool Overlaps(Collider other)
        {
            if (this is SphereCollider s)
            {
                return other is SphereCollider o
                    ? Vector3.Distance(s.WorldCenter, o.WorldCenter) <= s.WorldRadius + o.WorldRadius
                    : other.SphereOverlaps(s.WorldCenter, s.WorldRadius);
            }
            if (other is SphereCollider so)
            {
                return SphereOverlaps(so.WorldCenter, so.WorldRadius);
            }
            Bounds(out Vector3 amin, out Vector3 amax);
            other.Bounds(out Vector3 bmin, out Vector3 bmax);
            return amin.x <= bmax.x && amax.x >= bmin.x && amin.y <= bmax.y && amax.y >= bmin.y && amin.z <= bmax.z && amax.z >= bmin.z;
        }

        bool SphereOverlaps(Vector3 center, float radius)
        {
            Bounds(out Vector3 min, out Vector3 max);
            Vector3 closest = new Vector3(Mathf.Clamp(center.x, min.x, max.x), Mathf.Clamp(center.y, min.y, max.y), Mathf.Clamp(center.z, min.z, max.z));
            return Vector3.Distance(center, closest) <= radius;
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;

        internal override void Bounds(out Vector3 min, out Vector3 max)
        {
            Vector3 c = transform.TransformPoint(center);
            Vector3 s = transform.lossyScale;
            Vector3 half = new Vector3(Math.Abs(s.x * size.x), Math.Abs(s.y * size.y), Math.Abs(s.z * size.z)) / 2f;
            min = c - half;
            max = c + half;
        }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;

        internal Vector3 WorldCenter { get { return transform.TransformPoint(center); } }

        internal float WorldRadius
        {
            get
            {
                Vector3 s = transform.lossyScale;
                return radius * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z)));
            }
        }

        internal override void Bounds(out Vector3 min, out Vector3 max)
        {
            Vector3 r = Vector3.one * WorldRadius;
            min = WorldCenter - r;
            max = WorldCenter + r;
        }
    }
}
