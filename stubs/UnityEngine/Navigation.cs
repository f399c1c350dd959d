// Stand-in for the Unity engine: navigation with no baked mesh (everywhere is walkable); an agent walks straight to its destination at its speed each frame.
using System.Collections.Generic;

namespace UnityEngine
{
    public struct NavMeshHit
    {
        public Vector3 position { get; internal set; }

        /// <summary>Whether a walkable point was found.</summary>
        public bool hit { get; internal set; }
    }

    public sealed class NavMeshPath
    {
        internal readonly List<Vector3> m_corners = new List<Vector3>();
    }

    public static class NavMesh
    {
        /// <summary>With no baked mesh every point is walkable, so the nearest walkable point is the point itself.</summary>
        public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask)
        {
            hit = new NavMeshHit { position = sourcePosition, hit = true };
            return true;
        }
    }

    /// <summary>
    /// Walks its object along its path's corners at m_speed units a second (a scene may set it),
    /// turning to face the way it walks while updateRotation is on. Stop halts it where it is;
    /// Resume walks on.
    /// </summary>
    public sealed class NavMeshAgent : Behaviour
    {
        [SerializeField] private float m_speed = 3.5f;
        [SerializeField] private bool m_updateRotation = true;

        private readonly List<Vector3> m_corners = new List<Vector3>();
        private bool m_stopped;

        public bool updateRotation
        {
            get { return m_updateRotation; }
            set { m_updateRotation = value; }
        }

        /// <summary>How far the agent still has to walk along its path (0 when it has none).</summary>
        public float remainingDistance
        {
            get
            {
                float distance = 0f;
                Vector3 from = transform.position;
                foreach (Vector3 corner in m_corners)
                {
                    distance += Vector3.Distance(from, corner);
                    from = corner;
                }
                return distance;
            }
        }

        /// <summary>Moves the agent to the position at once and drops its path.</summary>
        public bool Warp(Vector3 newPosition)
        {
            transform.position = newPosition;
            m_corners.Clear();
            return true;
        }

        public void Stop()
        {
            m_stopped = true;
        }

        public void Resume()
        {
            m_stopped = false;
        }

        /// <summary>Everywhere is walkable, so the path is the straight line to the target.</summary>
        public bool CalculatePath(Vector3 targetPosition, NavMeshPath path)
        {
            path.m_corners.Clear();
            path.m_corners.Add(transform.position);
            path.m_corners.Add(targetPosition);
            return true;
        }

        public bool SetPath(NavMeshPath path)
        {
            m_corners.Clear();
            m_corners.AddRange(path.m_corners);
            return true;
        }

        private void Update()
        {
            float step = m_speed * Time.deltaTime;
            while (!m_stopped && step > 0f && m_corners.Count > 0)
            {
                Vector3 position = transform.position;
                Vector3 corner = m_corners[0];
                float distance = Vector3.Distance(position, corner);
                if (m_updateRotation && distance > 1e-4f)
                {
                    Vector3 heading = corner - position;
                    heading.y = 0f;
                    if (heading.sqrMagnitude > 1e-8f)
                    {
                        transform.rotation = Quaternion.LookRotation(heading, Vector3.up);
                    }
                }
                if (distance <= step)
                {
                    transform.position = corner;
                    m_corners.RemoveAt(0);
                    step -= distance;
                }
                else
                {
                    transform.position = Vector3.MoveTowards(position, corner, step);
                    step = 0f;
                }
            }
        }
    }
}
