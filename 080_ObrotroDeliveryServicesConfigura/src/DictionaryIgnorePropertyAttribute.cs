/*
 * Marker attribute: DictionaryProviderHelper.GetDictionary skips any property that carries it,
 * before it even checks for a configuration attribute.
 */
using System;

namespace Obrotro.DeliveryServices.Configuration.Helpers
{
    [AttributeUsage(AttributeTargets.Property, Inherited = false, AllowMultiple = false)]
    public sealed class DictionaryIgnorePropertyAttribute : Attribute
    {
        #region Constructors

        public DictionaryIgnorePropertyAttribute()
        {
        }

        #endregion
    }
}
