using System;
using System.Collections.Generic;
using Obrotro.DeliveryServices.CoreUtilities;

namespace com.obrotro.wing.types
{
    /// <summary>
    /// Represents how a multi farm authentication request should be processed.
    /// - Any - succeed if atleast one farm authentication requests is successful
    /// - Primary - use the primary farm authentication identity in place of the secondary farm's authentication identity
    /// - All - all farm authentication requests need to be successful
    /// </summary>
    public class MultiFarmAuthMode
    {
        /// <summary>
        /// Declared before the constants so that it exists when their constructors register into
        /// it.
        /// </summary>
        private static readonly Dictionary<string, MultiFarmAuthMode> ALL_INSTANCES = new Dictionary<string, MultiFarmAuthMode>();

        public static readonly MultiFarmAuthMode ANY = new MultiFarmAuthMode("Any");
        public static readonly MultiFarmAuthMode PRIMARY = new MultiFarmAuthMode("Primary");
        public static readonly MultiFarmAuthMode ALL = new MultiFarmAuthMode("All");

        /// <summary>
        /// The name of the mode.
        /// </summary>
        public string Type { get; private set; }

        /// <summary>
		/// Public constructor
		/// </summary>
        public MultiFarmAuthMode(string type)
        {
            this.Type = type;
            // The constructor is public, so any new instance registers itself and replaces an
            // existing mode with the same lower-cased name in fromString lookups.
            ALL_INSTANCES[type.ToLower()] = this;
        }

        public override String ToString()
        {
            return Type;
        }

        public static MultiFarmAuthMode fromString(String str)
        {
            // Lookup ignores case; an unknown name gives null, and a null str throws.
            return ALL_INSTANCES.GetOrDefault(str.ToLower());
        }
    }
}
