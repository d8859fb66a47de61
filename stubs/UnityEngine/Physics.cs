// Stand-in for the Unity engine (UnityEngine.Physics, Collider, SphereCollider, RaycastHit, Rigidbody, ForceMode): sphere colliders only, trigger messages, plain rigidbody values.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ForceMode
    {
        /// <summary>
        /// Only Impulse exists here; Unity's ForceMode also has Force, Acceleration and
        /// VelocityChange.
        /// </summary>
        Impulse = 1
    }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }

        // The collider as a sphere in world space; false for shapes this stand-in does not have.
        internal virtual bool WorldSphere(out Vector3 center, out float radius)
        {
            center = Vector3.zero;
            radius = 0f;
            return false;
        }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center { get; set; } = Vector3.zero;
        public float radius { get; set; } = 0.5f;

        // The radius grows with the largest absolute component of the lossy scale.
        internal override bool WorldSphere(out Vector3 worldCenter, out float worldRadius)
        {
            Transform t = transform;
            Vector3 s = t.lossyScale;
            worldCenter = t.TransformPoint(center);
            worldRadius = radius * System.Math.Max(System.Math.Abs(s.x), System.Math.Max(System.Math.Abs(s.y), System.Math.Abs(s.z)));
            return true;
        }
    }

    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
        public Vector3 point { get; internal set; }
        public float distance { get; internal set; }

        public Transform transform
        {
            get { return collider == null ? null : collider.transform; }
        }
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity { get; set; } = Vector3.zero;
        public Vector3 angularVelocity { get; set; } = Vector3.zero;
        /// <summary>
        /// Mass is fixed at 1 and read-only in this stub, while Unity's Rigidbody.mass can be set.
        /// </summary>
        public float mass { get; } = 1f;

        // Only the velocity changes: nothing is simulated.
        public void AddForce(Vector3 force, ForceMode mode)
        {
            // The mode is ignored and the whole force divided by mass is added to the velocity at
            // once, as an impulse; in Unity the Force and Acceleration modes act over the fixed
            // time step and VelocityChange ignores mass.
            velocity = velocity + force / mass;
        }

        public void AddRelativeForce(Vector3 force, ForceMode mode)
        {
            AddForce(transform.rotation * force, mode);
        }
    }

    public static class Physics
    {
        // The overlapping pairs (by instance id) of the last step, to tell OnTriggerEnter from OnTriggerStay.
        static HashSet<long> touching = new HashSet<long>();

        // Enabled colliders on active scene objects whose layer is in the mask, the nearest one hit by the ray.
        // A ray that starts inside a sphere does not hit it.
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = new RaycastHit();
            float length = direction.magnitude;
            if (length == 0f)
            {
                return false;
            }
            Vector3 d = direction / length;
            bool found = false;
            float best = maxDistance;
            foreach (Collider c in Colliders(layerMask))
            {
                Vector3 center;
                float radius;
                c.WorldSphere(out center, out radius);
                Vector3 m = origin - center;
                float c2 = Vector3.Dot(m, m) - radius * radius;
                if (c2 <= 0f)
                {
                    continue;
                }
                float b = Vector3.Dot(m, d);
                float disc = b * b - c2;
                if (b > 0f || disc < 0f)
                {
                    continue;
                }
                float t = -b - (float)System.Math.Sqrt(disc);
                if (t <= best)
                {
                    best = t;
                    found = true;
                    hitInfo = new RaycastHit { collider = c, point = origin + d * t, distance = t };
                }
            }
            return found;
        }

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask)
        {
            List<Collider> found = new List<Collider>();
            foreach (Collider c in Colliders(layerMask))
            {
                Vector3 center;
                float r;
                c.WorldSphere(out center, out r);
                if (Vector3.Distance(position, center) <= radius + r)
                {
                    found.Add(c);
                }
            }
            return found.ToArray();
        }

        static List<Collider> Colliders(int layerMask)
        {
            List<Collider> list = new List<Collider>();
            Vector3 center;
            float radius;
            foreach (GameObject go in Engine.objects)
            {
                if (go.destroyed || go.IsPrefab || !go.activeInHierarchy || (layerMask & (1 << go.layer)) == 0)
                {
                    continue;
                }
                foreach (Component comp in go.components)
                {
                    Collider c = comp as Collider;
                    if (!ReferenceEquals(c, null) && !c.destroyed && c.enabled && c.WorldSphere(out center, out radius))
                    {
                        list.Add(c);
                    }
                }
            }
            return list;
        }

        // One physics step: OnTriggerEnter on the first step of an overlap, OnTriggerStay on later ones, sent to
        // every MonoBehaviour on both sides of each overlapping pair where at least one collider is a trigger.
        internal static void Step()
        {
            // Unlike Unity, these trigger messages need no Rigidbody on either collider, and when
            // an overlap ends no OnTriggerExit is sent; the pair is simply left out of the
            // touching set.
            List<Collider> all = Colliders(~0);
            List<Vector3> centers = new List<Vector3>();
            List<float> radii = new List<float>();
            foreach (Collider c in all)
            {
                Vector3 center;
                float radius;
                c.WorldSphere(out center, out radius);
                centers.Add(center);
                radii.Add(radius);
            }
            HashSet<long> now = new HashSet<long>();
            List<Collider[]> pairs = new List<Collider[]>();
            List<bool> entered = new List<bool>();
            for (int i = 0; i < all.Count; i++)
            {
                for (int j = i + 1; j < all.Count; j++)
                {
                    Collider a = all[i];
                    Collider b = all[j];
                    if (!a.isTrigger && !b.isTrigger || ReferenceEquals(a.gameObject, b.gameObject))
                    {
                        continue;
                    }
                    if (Vector3.Distance(centers[i], centers[j]) > radii[i] + radii[j])
                    {
                        continue;
                    }
                    long key = a.id < b.id ? ((long)a.id << 32) | (uint)b.id : ((long)b.id << 32) | (uint)a.id;
                    now.Add(key);
                    pairs.Add(new Collider[] { a, b });
                    entered.Add(!touching.Contains(key));
                }
            }
            touching = now;
            for (int i = 0; i < pairs.Count; i++)
            {
                int message = entered[i] ? Messages.OnTriggerEnter : Messages.OnTriggerStay;
                Send(pairs[i][0], pairs[i][1], message);
                Send(pairs[i][1], pairs[i][0], message);
            }
        }

        static void Send(Collider to, Collider other, int message)
        {
            if (to.destroyed || !to.gameObject.activeInHierarchy)
            {
                return;
            }
            foreach (Component c in to.gameObject.components.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (!ReferenceEquals(mb, null) && mb.awoken && !mb.destroyed)
                {
                    Messages.Send(mb, message, other);
                }
            }
        }

        internal static void Clear()
        {
            touching = new HashSet<long>();
        }
    }
}
