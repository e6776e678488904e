// Stand-in for the Unity engine: RaycastHit (no physics runs; NGUI's raycast stand-in builds a hit on the
// collider of Host.pointerTarget).
namespace UnityEngine
{
    public struct RaycastHit
    {
        Collider m_Collider;

        public RaycastHit(Collider collider) { m_Collider = collider; }

        public Collider collider { get { return m_Collider; } }
    }
}
