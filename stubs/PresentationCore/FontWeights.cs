// Stand-in for WPF's FontWeights (PresentationCore) where WPF is absent: the weights that view models
// name.
namespace System.Windows
{
    public static class FontWeights
    {
        public static FontWeight Normal
        {
            get { return new FontWeight(400); }
        }

        public static FontWeight SemiBold
        {
            get { return new FontWeight(600); }
        }

        public static FontWeight Bold
        {
            get { return new FontWeight(700); }
        }
    }
}
