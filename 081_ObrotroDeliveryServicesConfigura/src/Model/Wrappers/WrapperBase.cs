/*
 * Supplies reflection-based item behaviour for wrappers around configuration objects returned by
 * GetItem. The public instance properties of the wrapped object's runtime type are split by the
 * abstract IsChildItem. Those that pass it and carry a configuration attribute become child
 * wrappers through ItemWrapperFactory. Those that fail it but carry such an attribute are exposed
 * as named properties that can be read, set and cleared. Name lookups ignore case, and an
 * exception thrown by a property setter is rethrown without its reflection wrapper.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Obrotro.DeliveryServices.ConfigurationProvider.Exceptions;
using Obrotro.DeliveryServices.ConfigurationProvider.Helpers;

namespace Obrotro.DeliveryServices.ConfigurationProvider.Model.Wrappers
{
    public abstract class WrapperBase
    {
        public string Name { get; private set; }

        public abstract object GetItem();

        protected WrapperBase(string name)
        {
            Name = name;
        }
        
        /// <summary>
        /// A property counts as configuration-backed when ConfigurationHelper.GetConfigAttributes
        /// returns at least one attribute for it; child items and PS properties both require this.
        /// </summary>
        protected virtual bool HasConfigurationPropertyAttribute(PropertyInfo propertyInfo)
        {
            var hasAttribute =
                ConfigurationHelper.GetConfigAttributes(propertyInfo).Length > 0;
            return hasAttribute;
        }

        /// <summary>
        /// Gets the list of child items as IItemWrapper for the configuration object.
        /// </summary>
        public virtual List<IItemWrapper> GetChildren()
        {
            var childList = new List<IItemWrapper>();
            var propertyInfos = GetObjectPropertyInfos();
            foreach (var propertyInfo in propertyInfos)
            {
                if (IsChildItem(propertyInfo) && HasConfigurationPropertyAttribute(propertyInfo))
                {
                    // The child's current value is read from the wrapped item and passed to
                    // ItemWrapperFactory, with the property name as the child's name.
                    childList.Add(ItemWrapperFactory.Create(propertyInfo.GetValue(GetItem(), null), propertyInfo.Name));
                }
            }

            return childList;
        }

        public List<string> GetPSProperties()
        {
            var psPropertyInfos = new List<string>();
            var propertyInfos = GetObjectPropertyInfos();

            foreach (var propertyInfo in propertyInfos)
            {
                if (IsPSProperty(propertyInfo))
                {
                    psPropertyInfos.Add(propertyInfo.Name);
                }
            }

            return psPropertyInfos;
        }

        public virtual void ClearItem()
        {
            throw new NotSupportedException("Clear not supported");
        }

        /// <summary>
        /// Returns null both for an unknown name and for a property that is a child item or has no
        /// configuration attribute; callers cannot tell these cases apart.
        /// </summary>
        public virtual Property GetPSProperty(string propertyName)
        {
            var propertyInfo = GetItemPropertyInfo(propertyName);
            if (IsPSProperty(propertyInfo))
            {
                return new Property
                       {
                           Name = propertyInfo.Name,
                           Value = propertyInfo.GetValue(GetItem(), null)
                       };
            }
            return null;
        }

        /// <summary>
        /// For an enum-typed property, a string value is first converted with Enum.Parse, which is
        /// case-sensitive. For example, 'B' on an enum with member B is stored as that member. If
        /// parsing fails, the string is passed to SetValue unchanged. Values for non-enum
        /// properties, and non-string values for enum properties, go straight to SetValue.
        /// </summary>
        public virtual void SetPSProperty(string propertyName, object propertyValue)
        {
            var propertyInfo = GetItemPropertyInfo(propertyName);
            try
            {
                if (IsPSProperty(propertyInfo))
                {
                    // Check if Item's property type is Enum.
                    // If it is Enum then Enum.Parse the Value.
                    if (propertyInfo.PropertyType.IsEnum)
                    {
                        // If the property value type is string then parse the
                        // string as Enum, else set as original value.
                        if (propertyValue is string)
                        {
                            try
                            {
                                var value = Enum.Parse(propertyInfo.PropertyType, (string)propertyValue);
                                propertyInfo.SetValue(GetItem(), value, null);
                            }
                            catch
                            {
                                // If we fail to parse as Enum.
                                propertyInfo.SetValue(GetItem(), propertyValue, null);
                            }
                        }
                        else
                        {
                            propertyInfo.SetValue(GetItem(), propertyValue, null);
                        }
                    }
                    else
                    {
                        propertyInfo.SetValue(GetItem(), propertyValue, null);
                    }
                }
                else
                {
                    // Unknown names and properties that are not PS properties both end here; the
                    // handler below does not catch this exception.
                    throw new InvalidPSPropertyException(propertyName);
                }
            }
            catch (TargetInvocationException e)
            {
                // Reflection wraps an exception from the property setter in
                // TargetInvocationException, so the inner exception is rethrown to give callers
                // the setter's own error.
                if (e.InnerException != null)
                {
                    throw e.InnerException;
                }
                throw;
            }
        }

        /// <summary>
        /// Clearing writes the type's default through SetPSProperty, so the same PS-property checks
        /// apply. Existence is checked first, so an unknown name throws here rather than inside
        /// SetPSProperty.
        /// </summary>
        public virtual void ClearPSProperty(string propertyName)
        {
            var propertyInfo = GetItemPropertyInfo(propertyName);

            if (propertyInfo != null)
            {
                var pType = propertyInfo.PropertyType;
                var value = GetDefault(pType);
                SetPSProperty(propertyName, value);
            }
            else
            {
                throw new InvalidPSPropertyException(propertyName);
            }
        }

        private static object GetDefault(Type type)
        {
            // Value types get their zero-initialised instance, such as 0 for int or false for
            // bool; reference types get null.
            if (type.IsValueType)
                return Activator.CreateInstance(type);

            return null;
        }

        protected virtual bool IsPSProperty(PropertyInfo propertyInfo)
        {
            // Accepts null so the result of a failed GetItemPropertyInfo lookup can be passed
            // straight in.
            if (propertyInfo == null)
            {
                return false;
            }

            if (!IsChildItem(propertyInfo)
                && HasConfigurationPropertyAttribute(propertyInfo))
            {
                return true;
            }

            return false;
        }

        protected abstract bool IsChildItem(PropertyInfo propertyInfo);

        protected virtual PropertyInfo[] GetObjectPropertyInfos()
        {
            // Uses the runtime type of the wrapped item, so properties declared on a derived
            // configuration class are included.
            var objectType = GetItem().GetType();

            return objectType.GetProperties(BindingFlags.Public | BindingFlags.Instance);
        }

        protected virtual PropertyInfo GetItemPropertyInfo(string propertyName)
        {
            var objectType = GetItem().GetType();
            // The lookup ignores case and returns null when no public instance property matches.
            var propertyInfo = objectType.GetProperty(propertyName, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
            return propertyInfo;
        }
    }
}
