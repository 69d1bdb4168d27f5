// Stand-in for Unity (UnityEngine): the Ray value type. Written for this project; not Unity's code.
namespace UnityEngine
{
    public struct Ray
    {
        private readonly Vector3 m_Origin;
        private readonly Vector3 m_Direction;

        // Helpers for the rest of the stand-in; the direction is kept normalized.
        internal Ray(Vector3 origin, Vector3 direction)
        {
            m_Origin = origin;
            m_Direction = direction.normalized;
        }

        internal Vector3 origin => m_Origin;
        internal Vector3 direction => m_Direction;

        public override string ToString() => $"Origin: {m_Origin}, Dir: {m_Direction}";
    }
}
