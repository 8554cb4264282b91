/*
 * Reads and writes the enumeration result type as a named attribute on a resources DTO. The
 * attribute key is the same string that BaseResourcesXmlComponent maps to an
 * EnumValueAttributeHandler.
 */
using System;
using Obrotro.DeliveryServices.ResourcesCommon.Contract.DataTransferObjects;
using Obrotro.DeliveryServices.ResourcesCommon.Contract.DataTransferObjects.ResourceSerialization;
using Obrotro.DeliveryServices.CoreUtilities;


namespace Obrotro.DeliveryServices.ResourcesCommon.Contract.DataTransferObjects
{
    /// <summary>
    /// Attribute extensions which are commonly shared between rade and raps
    /// </summary>
    public static class BaseResourcesAttributeExtensions
    {
        public static readonly string EnumerationAttribute = "enumeration";
        
        /// <summary>
        /// The object from GetOrDefault is cast to the nullable enum. A null yields null, and a
        /// stored value of any other type throws InvalidCastException.
        /// </summary>
        public static EnumerationResultTypeDto? GetEnumerationResultType(this ResourcesDto resourcesDto)
        {
            return (EnumerationResultTypeDto?) resourcesDto.Attributes.GetOrDefault(EnumerationAttribute);
        }

        public static void SetEnumerationResultType(this ResourcesDto resourcesDto, EnumerationResultTypeDto? value)
        {
            resourcesDto.Attributes[EnumerationAttribute] = value;
        }
    }
}
