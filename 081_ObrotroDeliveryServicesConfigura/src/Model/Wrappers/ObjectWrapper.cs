/*
 * Wraps a plain value as a leaf node. It reports no children, returns null for any child lookup,
 * and throws NotSupportedException for every add, remove or replace.
 */
using System;
using System.Configuration;
using System.Reflection;
using Obrotro.DeliveryServices.ConfigurationProvider.Helpers.Config;

namespace Obrotro.DeliveryServices.ConfigurationProvider.Model.Wrappers
{
    public class ObjectWrapper : WrapperBase, IItemWrapper
    {

        public ObjectWrapper(Object obj, string name) : base(name)
        {
            Object = obj;
        }

        public Object Object { get; private set; }

        #region IItemWrapper Members
        public bool IsItemContainer
        {
            // False marks the node as a leaf, unlike every other shown wrapper, which reports
            // true.
            get { return false; }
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
            return false;
        }

        public IItemWrapper GetChildObject(string name)
        {
           // Null, not an exception, signals that a leaf has no child with any name.
           return null;
        }

        public override object GetItem()
        {
            return Object;
        }

        public void SetItem(string name, object value)
        {
            throw new NotSupportedException();
        }

        #endregion IItemWrapper Members

        /// <summary>
        /// No property of a plain value is treated as a child.
        /// </summary>
        protected override bool IsChildItem(PropertyInfo propertyInfo)
        {
            return false;
        }
    }
}
