/*
 * Generic base for typed configuration element collections. Elements of TElement are created with
 * their parameterless constructor and keyed by the property whose ConfigurationPropertyAttribute
 * has IsKey set. That key property is found once per closed generic type by reflection, then read
 * whenever the base collection asks for an element key. Typed Add, Remove, Clear and positional
 * access forward to the protected Base* methods. The dictionary variant flattens itself through
 * DictionaryProviderHelper.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Configuration;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using Obrotro.DeliveryServices.Configuration.Helpers;
using Obrotro.DeliveryServices.Configuration.Interfaces;
using Obrotro.DeliveryServices.Configuration.Properties;

namespace Obrotro.DeliveryServices.Configuration.Abstractions
{
    public abstract class ConfigurationElementCollection<TKey, TElement> : ConfigurationElementCollection where TElement : ConfigurationElement, new()
    {
        #region Static

        /// <summary>
        /// Static per closed generic type, so each TElement is scanned only once. It is null when
        /// no property is marked IsKey, and the error is only raised when a key is first needed.
        /// </summary>
        private static readonly PropertyInfo keyProperty = FindKeyProperty(typeof (TElement));

        protected static PropertyInfo FindKeyProperty(Type elementType)
        {
            // If several properties are marked IsKey, the first one returned by GetProperties is
            // used.
            return elementType.GetProperties().FirstOrDefault(IsKeyProperty);
        }

        protected virtual TKey GetElementKey(TElement element)
        {
            if (keyProperty == null)
            {
                Trace.TraceError("{0} has no property marked IsKey, unable to find key property", typeof (TElement).FullName);
                throw new Exception(string.Format(Resources.NoPropertyIsKeyFormat, typeof (TElement).FullName));
            }
            // The unboxing cast throws InvalidCastException when TKey differs from the key
            // property's type.
            return (TKey) keyProperty.GetValue(element, null);
        }

        private static Boolean IsKeyProperty(PropertyInfo propertyInfo)
        {
            var isKey = (from ConfigurationPropertyAttribute attribute in
                             GetCustomAttributes<ConfigurationPropertyAttribute>(propertyInfo, false)
                         where attribute.IsKey
                         select attribute).Any();
            return isKey;
        }

        private static IEnumerable<T> GetCustomAttributes<T>(ICustomAttributeProvider attributeProvider, Boolean inherit)
        {
            return attributeProvider.GetCustomAttributes(typeof (T), inherit).Cast<T>();
        }

        #endregion

        #region Overrides of ConfigurationElementCollection

        protected override Object GetElementKey(ConfigurationElement element)
        {
            // Any element that is not a TElement makes this cast throw.
            return GetElementKey((TElement) element);
        }

        protected override ConfigurationElement CreateNewElement()
        {
            return new TElement();
        }

        /// <summary>
        /// Always returns false, so the collection never reports itself read-only to the Base*
        /// mutators below.
        /// </summary>
        public override Boolean IsReadOnly()
        {
            return false;
        }

        #endregion

        #region Public members

        public new void Clear()
        {
            BaseClear();
        }

        public void Add(TElement element)
        {
            BaseAdd(element);
        }

        public void Remove(TKey key)
        {
            BaseRemove(key);
        }

        /// <summary>
        /// The index is a position, not a key; BaseGet throws for an index outside the collection.
        /// </summary>
        public new TElement this[Int32 index]
        {
            get { return (TElement) BaseGet(index); }
        }

        #endregion

        #region Public methods

        public ReadOnlyCollection<TElement> Entries()
        {
            // The array is a snapshot, so elements added later do not appear in the returned
            // collection.
            return new ReadOnlyCollection<TElement>(this.Cast<TElement>().ToArray());
        }

        #endregion
    }

    public abstract class DictionaryConfigurationElementCollection<TKey, TElement> : ConfigurationElementCollection<TKey, TElement>, IDictionaryProvider where TElement : ConfigurationElement, new()
    {
        #region Implementation of IDictionaryProvider

        /// <summary>
        /// Return a dictionary of the items in the collection
        /// </summary>
        /// <returns>Dictionary of items</returns>
        public IDictionary<string, string> ToDictionary()
        {
            // Reflects over the collection object's own properties, not over its elements.
            return DictionaryProviderHelper.GetDictionary(this);
        }

        #endregion
    }
}
