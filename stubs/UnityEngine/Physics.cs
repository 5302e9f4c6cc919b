// Stand-in for the Unity engine (UnityEngine.Physics): overlap and ray queries, velocity moves and trigger-enter events.
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public struct Ray
    {
        private Vector3 m_Origin;
        private Vector3 m_Direction;

        public Ray(Vector3 origin, Vector3 direction)
        {
            m_Origin = origin;
            m_Direction = direction.normalized;
        }

        public Vector3 origin
        {
            get { return m_Origin; }
            set { m_Origin = value; }
        }

        public Vector3 direction
        {
            get { return m_Direction; }
            set { m_Direction = value.normalized; }
        }

        public Vector3 GetPoint(float distance)
        {
            return m_Origin + m_Direction * distance;
        }
    }

    public struct RaycastHit
    {
        public Collider collider { get; internal set; }

        public Vector3 point { get; internal set; }

        public float distance { get; internal set; }

        /// <summary>The hit body's transform, or the collider's when it has no Rigidbody (as in Unity).</summary>
        public Transform transform
        {
            get
            {
                if (collider == null)
                {
                    return null;
                }
                Rigidbody body = collider.attachedRigidbody;
                return body != null ? body.transform : collider.transform;
            }
        }
    }

    public static class Physics
    {
        public const int IgnoreRaycastLayer = 1 << 2;
        public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;
        public const int AllLayers = ~0;

        /// <summary>Colliders overlapping the sphere, triggers included; fills at most results.Length slots
        /// and leaves later slots as they were. With more hits than slots, which ones come back varies from
        /// query to query, as with Unity's broadphase (a leader's own followers do not hide everyone else).</summary>
        public static int OverlapSphereNonAlloc(Vector3 position, float radius, Collider[] results, int layerMask = AllLayers)
        {
            List<Collider> hits = new List<Collider>();
            foreach (Collider collider in PhysicsWorld.Colliders())
            {
                if (InMask(collider, layerMask) && collider.WorldShape().Distance(position) <= radius)
                {
                    hits.Add(collider);
                }
            }
            int count = Mathf.Min(hits.Count, results.Length);
            for (int i = 0; i < count; i++)
            {
                int pick = hits.Count > results.Length ? Random.Range(i, hits.Count) : i;
                results[i] = hits[pick];
                hits[pick] = hits[i];
            }
            return count;
        }

        /// <summary>The nearest collider the ray enters within maxDistance; colliders that hold the origin are not hit.</summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            hitInfo = new RaycastHit();
            float best = maxDistance;
            foreach (Collider collider in PhysicsWorld.Colliders())
            {
                float distance;
                if (InMask(collider, layerMask) && PhysicsWorld.Trace(collider.WorldShape(), ray, best, out distance))
                {
                    best = distance;
                    hitInfo.collider = collider;
                    hitInfo.distance = distance;
                    hitInfo.point = ray.GetPoint(distance);
                }
            }
            return hitInfo.collider != null;
        }

        private static bool InMask(Collider collider, int layerMask)
        {
            return (layerMask & (1 << collider.gameObject.layer)) != 0;
        }
    }

    /// <summary>The simulation: the frame's physics step and the shape tests behind the queries.</summary>
    internal static class PhysicsWorld
    {
        private static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>(new PairComparer());

#pragma warning disable CA2255
        [ModuleInitializer]
#pragma warning restore CA2255
        internal static void Initialize()
        {
            Engine.physicsStep = Step;
            Engine.onReset += touching.Clear;
        }

        /// <summary>Enabled colliders on active objects of the world (not prefab assets), in creation order.</summary>
        internal static List<Collider> Colliders()
        {
            Collider.all.RemoveAll(c => c.destroyed);
            List<Collider> live = new List<Collider>();
            foreach (Collider collider in Collider.all)
            {
                if (collider.enabled && collider.gameObject.IsLiveForQuery())
                {
                    live.Add(collider);
                }
            }
            return live;
        }

        /// <summary>Moves non-kinematic bodies by velocity, then sends OnTriggerEnter to both objects of every
        /// pair that starts overlapping, when one of the two is a trigger and one has a Rigidbody.</summary>
        private static void Step()
        {
            float deltaTime = Time.deltaTime;
            Rigidbody.all.RemoveAll(b => b.destroyed);
            foreach (Rigidbody body in Rigidbody.all.ToArray())
            {
                if (!body.isKinematic && body.gameObject.IsLiveForQuery())
                {
                    body.transform.position += body.velocity * deltaTime;
                }
            }

            List<Collider> colliders = Colliders();
            int count = colliders.Count;
            Rigidbody[] bodies = new Rigidbody[count];
            bool[] triggers = new bool[count];
            Shape[] shapes = new Shape[count];
            for (int i = 0; i < count; i++)
            {
                bodies[i] = colliders[i].attachedRigidbody;
                triggers[i] = colliders[i].isTrigger;
                shapes[i] = colliders[i].WorldShape();
            }

            HashSet<(Collider, Collider)> now = new HashSet<(Collider, Collider)>(new PairComparer());
            List<(Collider, Collider)> entered = new List<(Collider, Collider)>();
            for (int i = 0; i < count; i++)
            {
                Vector3 c = shapes[i].center;
                for (int j = i + 1; j < count; j++)
                {
                    // Colliders of one body never trigger each other (this also skips two without a body).
                    if ((!triggers[i] && !triggers[j]) || ReferenceEquals(bodies[i], bodies[j]))
                    {
                        continue;
                    }
                    float r = shapes[i].reach + shapes[j].reach;
                    float dx = c.x - shapes[j].center.x;
                    float dy = c.y - shapes[j].center.y;
                    float dz = c.z - shapes[j].center.z;
                    if (dx * dx + dy * dy + dz * dz > r * r || !Overlap(shapes[i], shapes[j]))
                    {
                        continue;
                    }
                    Collider a = colliders[i];
                    Collider b = colliders[j];
                    now.Add((a, b));
                    if (!touching.Contains((a, b)))
                    {
                        entered.Add((a, b));
                    }
                }
            }
            touching = now;

            foreach ((Collider a, Collider b) in entered)
            {
                if (a != null && b != null)
                {
                    a.gameObject.SendMessage("OnTriggerEnter", b, SendMessageOptions.DontRequireReceiver);
                    b.gameObject.SendMessage("OnTriggerEnter", a, SendMessageOptions.DontRequireReceiver);
                }
            }
        }

        /// <summary>Nearest points of the two cores by alternating projection (exact for convex cores once it
        /// settles), then compares their gap with the two radii.</summary>
        internal static bool Overlap(Shape a, Shape b)
        {
            Vector3 pa = a.center;
            Vector3 pb = b.Closest(pa);
            for (int k = 0; k < 32; k++)
            {
                Vector3 next = a.Closest(pb);
                bool settled = (next - pa).sqrMagnitude < 1e-12f;
                pa = next;
                pb = b.Closest(pa);
                if (settled)
                {
                    break;
                }
            }
            float r = a.radius + b.radius;
            return (pa - pb).sqrMagnitude <= r * r;
        }

        /// <summary>Sphere tracing: steps along the ray by the distance to the surface. The distance is convex
        /// along a line, so once it grows the ray has passed the shape.</summary>
        internal static bool Trace(Shape shape, Ray ray, float maxDistance, out float distance)
        {
            distance = 0f;
            float gap = shape.Distance(ray.origin);
            if (gap <= 0f)
            {
                return false;
            }
            for (int k = 0; k < 128; k++)
            {
                if (gap < 1e-4f)
                {
                    return true;
                }
                distance += gap;
                if (distance > maxDistance)
                {
                    return false;
                }
                float next = shape.Distance(ray.GetPoint(distance));
                if (next > gap)
                {
                    return false;
                }
                gap = next;
            }
            return false;
        }

        /// <summary>An unordered pair of colliders, by identity.</summary>
        private sealed class PairComparer : IEqualityComparer<(Collider, Collider)>
        {
            public bool Equals((Collider, Collider) x, (Collider, Collider) y)
            {
                return (ReferenceEquals(x.Item1, y.Item1) && ReferenceEquals(x.Item2, y.Item2))
                    || (ReferenceEquals(x.Item1, y.Item2) && ReferenceEquals(x.Item2, y.Item1));
            }

            public int GetHashCode((Collider, Collider) pair)
            {
                return RuntimeHelpers.GetHashCode(pair.Item1) ^ RuntimeHelpers.GetHashCode(pair.Item2);
            }
        }
    }
}
