/*
 * Represents the two hash algorithms available for ICA file signing as immutable named singletons,
 * which fromString produces from configuration text.
 */
using com.obrotro.wing.util;

namespace com.obrotro.wi.types
{
    public sealed class IcaFileSigningHashAlgorithm
    {
        public static readonly IcaFileSigningHashAlgorithm SHA1 = new IcaFileSigningHashAlgorithm("SHA1");
        public static readonly IcaFileSigningHashAlgorithm SHA256 = new IcaFileSigningHashAlgorithm("SHA256");

        /// <summary>
        /// No Equals override exists, so instances compare by reference; this holds up because
        /// fromString hands back the shared SHA1 and SHA256 objects.
        /// </summary>
        private readonly string name;

        private IcaFileSigningHashAlgorithm(string name)
        {
            this.name = name;
        }

        public override string ToString()
        {
            return name;
        }

        /// <summary>
        /// Compares the input with SHA1 and then SHA256 through Strings.EqualsIgnoreCase; any other
        /// text returns null.
        /// </summary>
        public static IcaFileSigningHashAlgorithm fromString(string str)
        {
            if (Strings.EqualsIgnoreCase(SHA1.ToString(), str))
            {
                return SHA1;
            }
            if (Strings.EqualsIgnoreCase(SHA256.ToString(), str))
            {
                return SHA256;
            }
            return null;
        }

    }
}
