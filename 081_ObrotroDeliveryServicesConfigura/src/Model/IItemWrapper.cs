/*
 * A uniform view over one node of the configuration tree: its container flag, its name, child
 * lookup and listing, adding, replacing and removing children, and access to named properties as
 * Property pairs. The shown implementations wrap section groups, sections, elements, element
 * collections and plain values. Each of them throws NotSupportedException for the operations it
 * does not allow.
 */
using System;
using System.Collections.Generic;
using Obrotro.DeliveryServices.ConfigurationProvider.Helpers.Config;
using Obrotro.DeliveryServices.ConfigurationProvider.Model.Wrappers;

namespace Obrotro.DeliveryServices.ConfigurationProvider.Model
{
    public interface IItemWrapper
    {
        bool IsItemContainer
        {
            get;
        }
        
        string Name { get; }
        IItemWrapper GetChildObject(string name);
        Object GetItem();
        void SetItem(string name, Object value);
        void AddNewItem(string name, Object value);
        void Remove(string name);
        bool HasChildItems();
        void ClearItem();
        List<IItemWrapper> GetChildren();
        List<string> GetPSProperties();
        Property GetPSProperty(string propertyName);
        void SetPSProperty(string propertyName, object propertyValue);
        void ClearPSProperty(string propertyName);
        
    }
}
