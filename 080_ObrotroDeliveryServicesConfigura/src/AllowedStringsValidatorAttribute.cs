/*
 * Lets a configuration property declare the strings it accepts; the runtime reads
 * ValidatorInstance to get an AllowedStringsBaseValidator built from those strings and the
 * CaseSensitive flag.
 */
using System;
using System.Configuration;

namespace Obrotro.DeliveryServices.Configuration.Helpers
{
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]
    [CLSCompliant(false)]
    public sealed class AllowedStringsValidatorAttribute : ConfigurationValidatorAttribute
    {
        readonly String[] allowedStrings;

        public AllowedStringsValidatorAttribute(params String[] stringsToAllow) : base(typeof (AllowedStringsBaseValidator))
        {
            // At least one allowed string is required, so null or an empty list throws at
            // attribute construction.
            if ((stringsToAllow == null) || (stringsToAllow.Length == 0))
                throw new ArgumentOutOfRangeException("stringsToAllow");
            allowedStrings = stringsToAllow;
            CaseSensitive = true;
        }

        public Boolean CaseSensitive { get; set; }

        /// <summary>
        /// A new validator is built on each read, so it sees any CaseSensitive value set after
        /// construction; the default is true.
        /// </summary>
        public override ConfigurationValidatorBase ValidatorInstance
        {
            get { return new AllowedStringsBaseValidator(CaseSensitive, allowedStrings); }
        }
    }
}
