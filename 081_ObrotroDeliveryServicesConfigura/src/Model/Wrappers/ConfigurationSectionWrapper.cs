/*
 * Exposes a ConfigurationSection as a container whose children are its properties, resolved by
 * name through ReflectionHelper. Each child value goes through ItemWrapperFactory, so an element
 * or collection property becomes a navigable node. Adding, removing and replacing children throw
 * NotSupportedException, and the node always reports having children.
 */
using System;
using System.Configuration;
using System.Reflection;
using Obrotro.DeliveryServices.ConfigurationProvider.Helpers;
using Obrotro.DeliveryServices.ConfigurationProvider.Helpers.Config;

namespace Obrotro.DeliveryServices.ConfigurationProvider.Model.Wrappers
{
    public class ConfigurationSectionWrapper : WrapperBase, IItemWrapper
    {
        public ConfigurationSectionWrapper(ConfigurationSection configurationSection, string name) : base(name)
        {

            ConfigurationSection = configurationSection;
        }

        public ConfigurationSection ConfigurationSection { get; private set; }

        #region IItemWrapper Members

        public bool IsItemContainer
        {
            get { return true; }
        }

        public void Remove(string name)
        {
            throw new NotSupportedException("Can not remove from Configuration Element Collection");            
        }

        public void AddNewItem(string name, object value)
        {
            throw new NotSupportedException();
        }

        public bool HasChildItems()
        {
            return true;
        }

        public IItemWrapper GetChildObject(string name)
        {
            PropertyInfo propertyInfo = ReflectionHelper.GetPropertyInfo(ConfigurationSection, name);

            if( propertyInfo != null)
            {
                object value = propertyInfo.GetValue(ConfigurationSection, null);
                // The child takes the property's declared name rather than the caller's spelling.
                IItemWrapper wrapper = ItemWrapperFactory.Create(value, propertyInfo.Name);
                return wrapper; 
            }

            return null;
        }

        public override object GetItem()
        {
            return ConfigurationSection;
        }

        public void SetItem(string name, object value)
        {
            throw new NotSupportedException();
        }

        #endregion IItemWrapper Members

        protected override bool IsChildItem(PropertyInfo propertyInfo)
        {
            // A null property yields false instead of a NullReferenceException on PropertyType.
            if (propertyInfo == null)
                return false;

            // Properties typed as ConfigurationElement subclasses, element collections included,
            // count as children.
            if (propertyInfo.PropertyType.IsSubclassOf(typeof(ConfigurationElement)))
                return true;

            if (propertyInfo.PropertyType.IsSubclassOf(typeof(ConfigurationElementCollection)))
                return true;

            return false;
        }
    }
}
