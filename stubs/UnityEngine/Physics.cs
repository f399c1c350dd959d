// Stand-in for the Unity engine: colliders that keep whether they are enabled; no physics is simulated, so no collision ever happens.
namespace UnityEngine
{
    public class Collider : Component
    {
        [SerializeField] private bool m_enabled = true;

        public bool enabled
        {
            get { return m_enabled; }
            set { m_enabled = value; }
        }
    }

    /// <summary>What OnCollisionEnter would be told; nothing collides here, so none is ever made.</summary>
    public class Collision
    {
    }
}
