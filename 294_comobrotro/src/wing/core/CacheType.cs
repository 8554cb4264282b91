using System;

namespace com.obrotro.wing.core
{
    /// <summary>
    /// The caches that a Context offers: one for the user's session, one for the screen being
    /// built and one for a single operation.
    /// </summary>
    public sealed class CacheType
    {
        public static readonly CacheType SESSION = new CacheType("Session");
        public static readonly CacheType SCREEN = new CacheType("Screen");
        public static readonly CacheType OPERATION = new CacheType("Operation");

        private readonly string name;

        private CacheType(string name)
        {
            this.name = name;
        }

        public override string ToString()
        {
            return name;
        }

        /// <summary>
        /// The cache type of that name, in any case, or null for an unknown or null name.
        /// </summary>
        public static CacheType fromString(string name)
        {
            foreach (CacheType type in new[] { SESSION, SCREEN, OPERATION })
            {
                if (string.Equals(type.name, name, StringComparison.OrdinalIgnoreCase))
                {
                    return type;
                }
            }
            return null;
        }
    }
}
