/*
 * Lets code that holds an extension object read its kind from metadata, through the ExtensionType
 * given in an ExtensionInfoAttribute on its class. A class without the attribute reports
 * ExtensionType.None.
 */
using System;

namespace Obrotro.Velbelia.Common
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public sealed class ExtensionInfoAttribute : Attribute
    {
        public ExtensionInfoAttribute(ExtensionType extensionType)
        {
            ExtensionType = extensionType;
        }

        public ExtensionType ExtensionType { get; private set; }
    }

    public static class ExtensionAttributeReader
    {   
        public static ExtensionType GetExtensionType(object extension)
        {
            Type type = extension.GetType();
            // Passing false skips inherited attributes, so a subclass of a marked class reports
            // None unless it carries its own attribute. AllowMultiple is false, so the first entry
            // is the only one.
            object[] attributes = type.GetCustomAttributes(typeof(ExtensionInfoAttribute), false);

            if (attributes != null && attributes.Length > 0)
            {
                ExtensionInfoAttribute tai = (ExtensionInfoAttribute)attributes[0];
                return tai.ExtensionType;
            }

            return ExtensionType.None;
        }
    }
}
