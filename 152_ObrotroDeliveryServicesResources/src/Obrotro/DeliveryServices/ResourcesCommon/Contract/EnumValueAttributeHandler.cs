using System;
using Obrotro.DeliveryServices.ResourcesCommon.Contract.DataTransferObjects.ResourceSerialization;

namespace Obrotro.DeliveryServices.ResourcesCommon.Contract
{
    /// <summary>
    /// Implementation of IAttributeValueHandler which converts enum values
    /// to and from their lower-case names.
    /// </summary>
    public class EnumValueAttributeHandler : IAttributeValueHandler
    {
        /// <summary>
        /// The enum type whose member names are written and read; every value passed to ToString
        /// must be of this type.
        /// </summary>
        private readonly Type enumType;

        public EnumValueAttributeHandler(Type enumType)
        {
            this.enumType = enumType;
        }

        /// <summary>
        /// To the string.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <returns></returns>
        public string ToString(object value)
        {
            // Writes the member name in lower case, so a member named Pooled is written as
            // "pooled"; the value must be a defined member of enumType.
            return Enum.GetName(enumType, value).ToLower();
        }

        /// <summary>
        /// Froms the string.
        /// </summary>
        /// <param name="stringValue">The string value.</param>
        /// <returns></returns>
        public object FromString(string stringValue)
        {
            // Parsing ignores case, so the lower-case text written above reads back as the same
            // member; text naming no member throws ArgumentException.
            return Enum.Parse(enumType, stringValue, true);
        }
    }
}
