/*
 * Declares URI validation on a configuration property. Each read of ValidatorInstance builds a
 * UriValidator with the given schemes and copies AllowQuery, AllowFragment and AllowMissing onto
 * it.
 */
using System;
using System.Configuration;

namespace Obrotro.DeliveryServices.Configuration.Helpers
{
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]
    [CLSCompliant(false)]
    public sealed class UriValidatorAttribute : ConfigurationValidatorAttribute
    {
        readonly String[] allowedSchemes;

        public UriValidatorAttribute(params String[] schemesToAllow) : base(typeof (UriValidator))
        {
            this.allowedSchemes = schemesToAllow;
        }

        /// <summary>
        /// All three flags default to false here. An attribute that sets none of them therefore
        /// disallows query strings, fragments and missing values, unlike a UriValidator constructed
        /// directly.
        /// </summary>
        public Boolean AllowQuery { get; set; }

        public Boolean AllowFragment { get; set; }

        public Boolean AllowMissing { get; set; }

        public override ConfigurationValidatorBase ValidatorInstance
        {
            get
            {
                return new UriValidator(allowedSchemes){
                    AllowQuery = AllowQuery,
                    AllowFragment = AllowFragment,
                    AllowMissing = AllowMissing
                };
            }
        }
    }
}
