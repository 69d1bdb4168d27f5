// Stand-in for Unity (UnityEngine): the LayerMask value type. Written for this project; not Unity's code.
namespace UnityEngine
{
    public struct LayerMask
    {
        private int m_Mask;

        public static implicit operator int(LayerMask mask) => mask.m_Mask;

        // Host-side: lets a host or test set a LayerMask field from a bit mask, as Unity allows.
        public static implicit operator LayerMask(int intVal) => new LayerMask { m_Mask = intVal };

        public override bool Equals(object obj) => obj is LayerMask m && m.m_Mask == m_Mask;
        public override int GetHashCode() => m_Mask;
        public override string ToString() => m_Mask.ToString(System.Globalization.CultureInfo.InvariantCulture);
    }
}
