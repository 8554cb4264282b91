using System;

namespace com.obrotro.wing.core.xmlclient
{
    /// <summary>
    /// Identifier used in an identity.
    /// </summary>
    public class ID
    {
        /// <summary>
        /// Both values are plain settable strings with no checks, so either may be null.
        /// </summary>
        public String Type { get; set; }

        public String Value { get; set; }
    }
}
