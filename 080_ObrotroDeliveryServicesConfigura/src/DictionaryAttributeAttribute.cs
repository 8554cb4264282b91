/*
 * Gives a property the key name that DictionaryProviderHelper uses in place of the configuration
 * property name. It also sets whether an empty array value is still emitted; by default it is not.
 */
using System;

namespace Obrotro.DeliveryServices.Configuration.Helpers
{
    [AttributeUsage(AttributeTargets.Property, Inherited = false, AllowMultiple = false)]
    public sealed class DictionaryAttributeAttribute : Attribute
    {
        public DictionaryAttributeAttribute(String name)
        {
            Name = name;
            IncludeIfEmpty = false;
        }

        public String Name { get; private set; }

        public Boolean IncludeIfEmpty { get; set; }
    }
}
