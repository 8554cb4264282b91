/*
 * Exposes a single ConfigurationElement as a read-only container node. A child is looked up by
 * property name through ReflectionHelper, and the property's value is wrapped through
 * ItemWrapperFactory under the property's own declared name. Adding, removing and replacing
 * children all throw NotSupportedException. The node always reports having children, even when it
 * has no child-typed properties.
 */
using System;
using System.Configuration;
using System.Reflection;
using System.Web.Configuration;
using Obrotro.DeliveryServices.ConfigurationProvider.Helpers;
using Obrotro.DeliveryServices.ConfigurationProvider.Helpers.Config;

namespace Obrotro.DeliveryServices.ConfigurationProvider.Model.Wrappers
{
    public class ConfigurationElementWrapper : WrapperBase, IItemWrapper
    {
        public ConfigurationElementWrapper(ConfigurationElement element, string name)
            :base(name)
        {
            ConfigurationElement = element;
        }

        public ConfigurationElement ConfigurationElement { get; private set; }

        #region IItemWrapper Members

        public bool IsItemContainer
        {
            get { return true; }
        }

        public IItemWrapper GetChildObject(string name)
        {
            PropertyInfo propertyInfo = ReflectionHelper.GetPropertyInfo(ConfigurationElement, name);

            if (propertyInfo != null)
            { 
                object value = propertyInfo.GetValue(ConfigurationElement, null);
                // The wrapper is named by propertyInfo.Name, not by the requested name, so the
                // child keeps the property's declared spelling.
                return ItemWrapperFactory.Create(value, propertyInfo.Name);
            }

            return null;
        }

        public void Remove(string name)
        {
            throw new NotSupportedException();
        }

        public void AddNewItem(string name, object value)
        {
            throw new NotSupportedException();
        }

        public bool HasChildItems()
        {
            return true;
        }

        public override object GetItem()
        {
            return ConfigurationElement;
        }
       
        public void SetItem(string name, object value)
        {
            throw new NotSupportedException();
        }

        #endregion IItemWrapper Members


        protected override bool IsChildItem(PropertyInfo propertyInfo)
        {
            // Only properties typed as a class derived from ConfigurationElement count as
            // children; this includes collections, since they derive from it too.
            return propertyInfo.PropertyType.IsSubclassOf(typeof (ConfigurationElement));
        }
    }
}
