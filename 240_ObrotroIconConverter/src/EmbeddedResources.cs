/*
 * Reads the EmbeddedResourceAttribute on the enum field a value names and points it at the enum's
 * assembly, which GetResourceData searches.
 */
using System;

namespace Obrotro.IconConverter {
    /// <summary>
    /// Finds the embedded resource that an enum value names with EmbeddedResourceAttribute.
    /// </summary>
    public static class EmbeddedResources {
        public static EmbeddedResourceAttribute GetEmbeddedResource(Enum value) {
            if (value == null) throw new ArgumentNullException("value");
            var type = value.GetType();
            // A value whose text names no field, such as an undefined number, finds none and so
            // throws below.
            var field = type.GetField(value.ToString());
            var attribute = field == null ? null : (EmbeddedResourceAttribute)Attribute.GetCustomAttribute(field, typeof(EmbeddedResourceAttribute));
            if (attribute == null) {
                throw new ArgumentException(type.Name + "." + value + " names no embedded resource.", "value");
            }
            attribute.Assembly = type.Assembly;
            return attribute;
        }
    }
}
