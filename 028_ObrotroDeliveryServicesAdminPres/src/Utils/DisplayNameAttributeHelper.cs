/*
 * Builds the list of properties to display for an object from the display-name attributes on its
 * public properties. Properties whose attribute has a display order are sorted by that order and
 * placed first. Those without an order follow in the order reflection returns them.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using Obrotro.DeliveryServices.Admin.Presentation.Attributes;

namespace Obrotro.DeliveryServices.Admin.Presentation.Utils
{
    /// <summary>
    /// Provides utils methods for <see cref="LocalizedDisplayNameAttribute "/>
    /// </summary>
    internal static class DisplayNameAttributeHelper
    {
        /// <summary>
        /// Returns the display properties based on the <see cref="LocalizedDisplayNameAttribute"/> values associated with the item's properties.  The display order is taken into account.
        /// </summary>
        /// <param name="item">item</param>
        /// <returns></returns>
        public static List<DisplayProperty> GetDisplayProperties(object item)
        {
            List<DisplayProperty> unordered = new List<DisplayProperty>();
            // Keyed by display order, so its values come out in ascending order. Add throws
            // ArgumentException if two properties share the same order.
            SortedDictionary<int, DisplayProperty> ordered = new SortedDictionary<int, DisplayProperty>();

            // Item must not be null. Every public property is checked, and a property with several
            // display-name attributes yields one entry for each.
            foreach (PropertyInfo propertyInfo in item.GetType().GetProperties())
            {
                object[] attributes = propertyInfo.GetCustomAttributes(true);

                foreach (object attribute in attributes)
                {
                    if (attribute is DisplayNameAttribute)
                    {
                        string displayName = ((DisplayNameAttribute)attribute).DisplayName;
                        // A plain DisplayNameAttribute gets -1. A LocalizedDisplayNameAttribute
                        // whose DisplayOrder is -1 is also treated as unordered.
                        int displayOrder = GetDisplayOrder((DisplayNameAttribute)attribute);
                        if (displayOrder == -1)
                        {
                            unordered.Add(new DisplayProperty(propertyInfo, displayName));
                        }
                        else
                        {
                            ordered.Add(displayOrder, new DisplayProperty(propertyInfo, displayName));
                        }
                    }
                }
            }
            
            List<DisplayProperty> results = new List<DisplayProperty>();
            // Example: orders 2 and 0 plus one unordered property give the order-0 property, then
            // order 2, then the unordered one.
            results.AddRange(ordered.Values);
            results.AddRange(unordered);
            return results;
        }

        private static int GetDisplayOrder(DisplayNameAttribute attribute)
        {
            if (attribute is LocalizedDisplayNameAttribute)
            {
                return (attribute as LocalizedDisplayNameAttribute).DisplayOrder;
            }
            return -1;
        }
    }
}
