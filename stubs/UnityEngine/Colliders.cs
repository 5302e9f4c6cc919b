// Stand-in for the Unity engine (UnityEngine physics): sphere and box colliders as world-space shapes.
using System.Collections.Generic;

namespace UnityEngine
{
    public abstract class Collider : Component
    {
        // Every collider ever made (prefab assets and clones too); the physics keeps the live ones.
        internal static readonly List<Collider> all = new List<Collider>();

        [SerializeField] private bool m_Enabled = true;
        [SerializeField] private bool m_IsTrigger;

        protected Collider()
        {
            all.Add(this);
        }

        public bool enabled
        {
            get { return m_Enabled; }
            set { m_Enabled = value; }
        }

        public bool isTrigger
        {
            get { return m_IsTrigger; }
            set { m_IsTrigger = value; }
        }

        public Rigidbody attachedRigidbody
        {
            get { return GetComponentInParent<Rigidbody>(); }
        }

        /// <summary>The collider in world space now (position, rotation and lossyScale of its transform).</summary>
        internal abstract Shape WorldShape();
    }

    public class SphereCollider : Collider
    {
        [SerializeField] private Vector3 m_Center;
        [SerializeField] private float m_Radius = 0.5f;

        public Vector3 center
        {
            get { return m_Center; }
            set { m_Center = value; }
        }

        public float radius
        {
            get { return m_Radius; }
            set { m_Radius = value; }
        }

        /// <summary>The radius scales with the largest axis of lossyScale.</summary>
        internal override Shape WorldShape()
        {
            Vector3 s = transform.lossyScale;
            float scale = Mathf.Max(Mathf.Abs(s.x), Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z)));
            return Shape.Sphere(Shape.ToWorld(transform, s, m_Center), m_Radius * scale);
        }
    }

    public class BoxCollider : Collider
    {
        [SerializeField] private Vector3 m_Center;
        [SerializeField] private Vector3 m_Size = Vector3.one;

        public Vector3 center
        {
            get { return m_Center; }
            set { m_Center = value; }
        }

        public Vector3 size
        {
            get { return m_Size; }
            set { m_Size = value; }
        }

        internal override Shape WorldShape()
        {
            Vector3 s = transform.lossyScale;
            Vector3 half = new Vector3(Mathf.Abs(m_Size.x * s.x), Mathf.Abs(m_Size.y * s.y), Mathf.Abs(m_Size.z * s.z)) * 0.5f;
            return Shape.Box(Shape.ToWorld(transform, s, m_Center), transform.rotation, half);
        }
    }

    /// <summary>
    /// A world-space shape: a convex core (a point, or an oriented box) grown by a radius.
    /// </summary>
    internal struct Shape
    {
        internal Vector3 center;
        internal float radius;
        internal bool isBox;
        internal Vector3 axisX;
        internal Vector3 axisY;
        internal Vector3 axisZ;
        internal Vector3 half;
        // Radius of a sphere around center that holds the whole shape.
        internal float reach;

        internal static Vector3 ToWorld(Transform t, Vector3 lossyScale, Vector3 local)
        {
            if (local == Vector3.zero)
            {
                return t.position;
            }
            return t.position + t.rotation * new Vector3(local.x * lossyScale.x, local.y * lossyScale.y, local.z * lossyScale.z);
        }

        internal static Shape Sphere(Vector3 center, float radius)
        {
            return new Shape { center = center, radius = radius, reach = radius };
        }

        internal static Shape Box(Vector3 center, Quaternion rotation, Vector3 half)
        {
            return new Shape
            {
                center = center,
                isBox = true,
                axisX = rotation * Vector3.right,
                axisY = rotation * Vector3.up,
                axisZ = rotation * Vector3.forward,
                half = half,
                reach = half.magnitude
            };
        }

        /// <summary>The point of the core nearest to p (a box clamps p along each of its axes).</summary>
        internal Vector3 Closest(Vector3 p)
        {
            if (!isBox)
            {
                return center;
            }
            Vector3 d = p - center;
            return center + axisX * Mathf.Clamp(Vector3.Dot(d, axisX), -half.x, half.x)
                          + axisY * Mathf.Clamp(Vector3.Dot(d, axisY), -half.y, half.y)
                          + axisZ * Mathf.Clamp(Vector3.Dot(d, axisZ), -half.z, half.z);
        }

        /// <summary>Distance from p to the surface (zero or less inside).</summary>
        internal float Distance(Vector3 p)
        {
            return (p - Closest(p)).magnitude - radius;
        }
    }
}
