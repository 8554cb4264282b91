// Stand-in for WPF's FontWeight (PresentationCore) where WPF is absent: view models hold font weights,
// so their types load and compare; a weight is its OpenType number (400 normal, 700 bold).
namespace System.Windows
{
    public struct FontWeight
    {
        private readonly int weight;

        internal FontWeight(int weight)
        {
            this.weight = weight;
        }

        public static bool operator ==(FontWeight left, FontWeight right)
        {
            return left.weight == right.weight;
        }

        public static bool operator !=(FontWeight left, FontWeight right)
        {
            return left.weight != right.weight;
        }

        public override bool Equals(object obj)
        {
            return obj is FontWeight && ((FontWeight)obj).weight == weight;
        }

        public override int GetHashCode()
        {
            return weight;
        }
    }
}
