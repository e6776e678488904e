// Stand-in for the Unity engine: RaycastHit (no physics runs; NGUI's raycast stand-in builds a hit on the
// collider of Host.pointerTarget).
namespace UnityEngine
{
    public struct RaycastHit
    {
        Collider m_Collider;
        Vector3 m_Point;
        Vector3 m_Normal;
        float m_Distance;

        public RaycastHit(Collider collider)
        {
            m_Collider = collider;
            m_Point = collider != null ? collider.transform.position : Vector3.zero;
            m_Normal = Vector3.back;
            m_Distance = 0f;
        }

        public Collider collider { get { return m_Collider; } }
        public Vector3 point { get { return m_Point; } set { m_Point = value; } }
        public Vector3 normal { get { return m_Normal; } set { m_Normal = value; } }
        public float distance { get { return m_Distance; } set { m_Distance = value; } }
        public Transform transform { get { return m_Collider != null ? m_Collider.transform : null; } }
        public Rigidbody rigidbody { get { return m_Collider != null ? m_Collider.attachedRigidbody : null; } }
    }
}
