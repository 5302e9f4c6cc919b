// Stand-in for the Unity engine (UnityEngine.AI): a navigation mesh without obstacles, so every path is the straight line.
namespace UnityEngine.AI
{
    public enum NavMeshPathStatus
    {
        PathComplete = 0,
        PathPartial = 1,
        PathInvalid = 2
    }

    public sealed class NavMeshPath
    {
        private Vector3[] points = new Vector3[0];

        public NavMeshPath()
        {
            status = NavMeshPathStatus.PathInvalid;
        }

        /// <summary>A fresh copy on every read, as in Unity.</summary>
        public Vector3[] corners
        {
            get { return (Vector3[])points.Clone(); }
        }

        public NavMeshPathStatus status { get; internal set; }

        public void ClearCorners()
        {
            points = new Vector3[0];
        }

        internal void Set(Vector3[] newCorners, NavMeshPathStatus newStatus)
        {
            points = newCorners;
            status = newStatus;
        }
    }

    public static class NavMesh
    {
        public const int AllAreas = -1;

        /// <summary>The whole plane is walkable: the path runs straight from source to target.</summary>
        public static bool CalculatePath(Vector3 sourcePosition, Vector3 targetPosition, int areaMask, NavMeshPath path)
        {
            path.Set(new[] { sourcePosition, targetPosition }, NavMeshPathStatus.PathComplete);
            return true;
        }
    }
}
