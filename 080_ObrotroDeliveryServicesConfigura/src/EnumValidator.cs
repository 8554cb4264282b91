using System;
using System.Configuration;

namespace Obrotro.DeliveryServices.Configuration.Helpers
{
    /// <summary>
    /// An enum validator which should be used with an EnumValidatorAttribute on the property
    /// called as:
    /// 
    /// [EnumValidator(typeof(YourEnum))]
    /// 
    /// </summary>
    public class EnumValidator : AllowedStringsBaseValidator
    {
        readonly Type enumType;

        /// <summary>
        /// Accepts the enum's member names case sensitively.
        /// </summary>
        public EnumValidator(Type enumType) : base(true, Enum.GetNames(enumType))
        {
            this.enumType = enumType;
        }

        public override Boolean CanValidate(Type type)
        {
            // Accepts both the enum type and its string form.
            return (type == enumType) || (base.CanValidate(type));
        }

        public override void Validate(Object value)
        {
            // A value already of the enum type passes without checks; a null value throws here.
            if (enumType != value.GetType())
                base.Validate(value);
        }
    }
}
