// Stand-in for the Unity engine (UnityEngine.Rigidbody): a body the physics step moves by its velocity.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Rigidbody : Component
    {
        // Every body ever made (prefab assets and clones too); the physics step moves the live ones.
        internal static readonly List<Rigidbody> all = new List<Rigidbody>();

        [SerializeField] private bool m_IsKinematic;

        private Vector3 m_Velocity;

        public Rigidbody()
        {
            all.Add(this);
        }

        /// <summary>World units per second; the physics step moves a non-kinematic body by it each frame.</summary>
        public Vector3 velocity
        {
            get { return m_Velocity; }
            set { m_Velocity = value; }
        }

        /// <summary>A kinematic body is moved only by its transform; the step leaves it alone.</summary>
        public bool isKinematic
        {
            get { return m_IsKinematic; }
            set { m_IsKinematic = value; }
        }
    }
}
