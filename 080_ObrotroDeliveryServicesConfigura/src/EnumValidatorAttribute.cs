/*
 * Configuration validator attribute that checks a property against the member names of a given
 * enum type, handing out an EnumValidator built for that type.
 */
using System;
using System.Configuration;

namespace Obrotro.DeliveryServices.Configuration.Helpers
{
    /// <summary>
    /// A validator attribute that is tied to the enum type passed.
    /// 
    /// [EnumValidator(typeof(YourEnum))]
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]
    [CLSCompliant(false)]
    public sealed class EnumValidatorAttribute : ConfigurationValidatorAttribute
    {
        readonly Type enumType;

        public EnumValidatorAttribute(Type enumType) : base(typeof(EnumValidator))
        {
            // The argument is checked here, so a null or non-enum type fails when the attribute is
            // constructed rather than during validation.
            if (enumType == null) { throw new ArgumentNullException("enumType"); }
            if (!enumType.IsEnum) { throw new ArgumentOutOfRangeException("enumType"); }
            this.enumType = enumType;
        }

        public override ConfigurationValidatorBase ValidatorInstance
        {
            get
            {
                return new EnumValidator(enumType);
            }
        }
    }
}
