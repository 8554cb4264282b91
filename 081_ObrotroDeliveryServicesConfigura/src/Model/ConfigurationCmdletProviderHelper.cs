/*
 * Turns provider operations on a path into calls on the item wrappers that an IDriveWrapper
 * resolves. Every public method except GetWriteablePSObject starts by calling drive.GetObject.
 * Property reads, writes and clears, child listing and clearing an item resolve the path itself.
 * Adding, replacing and removing an item resolve the parent path and pass the last path segment as
 * the item name. Incoming PSObject values are unwrapped to their base object before a wrapper sees
 * them, and children come back as PSWriteableObject records holding the object, its full path and
 * a container flag.
 */
using System.Collections.ObjectModel;
using System.Diagnostics;
using Obrotro.DeliveryServices.ConfigurationProvider.Model.Wrappers;
using System.Management.Automation;
using System.Collections.Generic;

namespace Obrotro.DeliveryServices.ConfigurationProvider.Model
{
    public class ConfigurationCmdletProviderHelper
    {
        /// <summary>
        /// Name of the note property that GetWriteablePSObject adds to each returned item; its
        /// value is the list of the item's property names.
        /// </summary>
        private const string PropertiesPropertyName = "Property";

        /// <summary>
        /// Builds a PSObject with one note property per requested name, so the result always has
        /// exactly as many entries as names were asked for. A name the wrapper cannot resolve still
        /// gets an entry, with a null value, and adds a warning naming it and the path, so the
        /// caller can report misses separately from the values.
        /// </summary>
        public static PSObject GetProperties(IDriveWrapper drive, string path,
           Collection<string> providerPropertyNames, out IList<string> warnings)
        {
            var wrapper = drive.GetObject(path);
            warnings = new List<string>();

            Collection<string> propertyNames;
            // An empty request means every property the wrapper lists through GetPSProperties; for
            // example, no names on an item exposing two properties yields two note properties.
            if (providerPropertyNames.Count == 0)
            {
                propertyNames = new Collection<string>(wrapper.GetPSProperties());
            }
            else
            {
                propertyNames = providerPropertyNames;
            }

            var psObject = new PSObject();

            foreach (var name in propertyNames)
            {
                var property = wrapper.GetPSProperty(name);
                if (property != null)
                {
                    // The wrapper's reported name is used rather than the requested one, so the
                    // casing can differ when the wrapper matches names ignoring case, as
                    // WrapperBase does.
                    psObject.Properties.Add(new PSNoteProperty(property.Name, property.Value));
                }
                else
                {
                    psObject.Properties.Add(new PSNoteProperty(name, null));
                    warnings.Add(string.Format("Property name '{0}' doesn't exist for the item at path '{1}'", name, path));
                }
            }

            return psObject;
        }

        /// <summary>
        /// Writes the properties of the incoming PSObject one at a time in enumeration order; an
        /// exception from one write stops the rest, leaving earlier writes in place.
        /// </summary>
        public static void SetProperties(IDriveWrapper drive, string path, PSObject propertyValue)
        {
            var wrapper = drive.GetObject(path);
            foreach (var property in propertyValue.Properties)
            {
                SetPropertyValue(wrapper, property);
            }
        }

        private static void SetPropertyValue(IItemWrapper itemWrapper, PSPropertyInfo propertyInfo)
        {
            var value = propertyInfo.Value as PSObject;
            object val;
            if (value != null) // If input value is a PSObject, unwrap the base object before setting.
            {
                val = value.BaseObject;
            }
            else
            {
                val = propertyInfo.Value;
            }

            // The trace shows the value after unwrapping, which is the value passed to the
            // wrapper.
            Trace.WriteLine(string.Format("Setting property : {0} to {1}", propertyInfo.Name, val));

            itemWrapper.SetPSProperty(propertyInfo.Name, val);
        }

        /// <summary>
        /// Each named property is cleared in turn on the same wrapper; what clearing means is up to
        /// the wrapper's ClearPSProperty.
        /// </summary>
        public static void ClearProperties(IDriveWrapper drive, string path, Collection<string> propertyToClear)
        {
            var wrapper = drive.GetObject(path);

            foreach (var prop in propertyToClear)
            {
                Trace.WriteLine(string.Format("Clearing property : {0} ", prop));

                wrapper.ClearPSProperty(prop);
            }
        }

        /// <summary>
        /// Each child becomes a full PSWriteableObject, with its path built from this path and the
        /// child's name through MakePath.
        /// </summary>
        public static IList<PSWriteableObject> GetChildItems(IDriveWrapper drive, string path)
        {
            var childItems = new List<PSWriteableObject>();

            var wrapper = drive.GetObject(path);
            var children = wrapper.GetChildren();
            foreach (var child in children)
            {
                var childItem = GetWriteablePSObject(child, Helpers.MakePath(path, child.Name));
                childItems.Add(childItem);
            }

            return childItems;
        }

        /// <summary>
        /// A lighter form of GetChildItems: Object is just the child's name and IsContainer is
        /// always false, whatever the child is.
        /// </summary>
        public static IList<PSWriteableObject> GetChildItemNames(IDriveWrapper drive, string path)
        {
            var childItems = new List<PSWriteableObject>();

            var wrapper = drive.GetObject(path);
            var children = wrapper.GetChildren();
            foreach (var child in children)
            {
                var childItem = new PSWriteableObject
                {
                    IsContainer = false,
                    Object = child.Name,
                    Path = Helpers.MakePath(path, child.Name)
                };

                childItems.Add(childItem);
            }

            return childItems;
        }

         /// <summary>
         /// When the wrapped item is enumerable, the PSObject wraps the wrapper itself instead of
         /// the item. Otherwise it wraps the item. Either way the Property note property listing
         /// the item's property names is added before the record is built.
         /// </summary>
         public static PSWriteableObject GetWriteablePSObject(IItemWrapper itemWrapper, string path)
        {
            PSObject childItem;

            if (itemWrapper.GetItem() is System.Collections.IEnumerable)
            {
                childItem = new PSObject(itemWrapper);
            }
            else
            {
                childItem = new PSObject(itemWrapper.GetItem());
            }

            SetupPSObjectProperties(childItem, itemWrapper);

            return new PSWriteableObject
                       {
                           Object = childItem,
                           Path = path,
                           IsContainer = itemWrapper.IsItemContainer
                       };
        }

        private static void SetupPSObjectProperties(PSObject psObject, IItemWrapper itemWrapper)
        {
            psObject.Properties.Add(new PSNoteProperty(PropertiesPropertyName, itemWrapper.GetPSProperties()));
        }

        /// <summary>
        /// Example: with root 'X:\' and path 'X:\a\b', GetParentPath gives 'X:\a' and GetChildName
        /// gives 'b', so the wrapper for 'X:\a' is asked to add 'b'.
        /// </summary>
        public static void AddChildItem(IDriveWrapper drive, string path, object newItemValue)
        {
            var value = Helpers.GetParentPath(path, drive.Root);
            var name = Helpers.GetChildName(path);

            Trace.WriteLine(string.Format("Parent Path: {0}, Child Name: {1}", value, name));

            var wrapper = drive.GetObject(value);

            newItemValue = UnwrapIfPSObject(newItemValue);

            wrapper.AddNewItem(name, newItemValue);
        }

        /// <summary>
        /// Removal is done by the parent wrapper, which gets the last path segment as the name of
        /// the child to remove.
        /// </summary>
        public static void RemoveItem(IDriveWrapper drive, string path, bool recurse)
        {
            string parentPath = Helpers.GetParentPath(path, drive.Root);
            string childName = Helpers.GetChildName(path);

            IItemWrapper wrapper = drive.GetObject(parentPath);
            wrapper.Remove(childName);
        }

        /// <summary>
        /// Unlike removal and replacement, clearing acts on the wrapper for the path itself, not on
        /// its parent.
        /// </summary>
        public static void ClearItem(IDriveWrapper drive, string path)
        {
            var wrapper = drive.GetObject(path);
            wrapper.ClearItem();
        }

        /// <summary>
        /// As with AddChildItem, the value goes to the parent wrapper under the last path segment,
        /// so replacing an item is done through its container.
        /// </summary>
        public static void SetItem(IDriveWrapper drive, string path, object value)
        {
            var parentPath = Helpers.GetParentPath(path, drive.Root);
            var name = Helpers.GetChildName(path);

            var wrapper = drive.GetObject(parentPath);
            
            value = UnwrapIfPSObject(value);

            wrapper.SetItem(name, value);
        }

        /// <summary>
        /// Values that are not PSObject, including null, are returned unchanged.
        /// </summary>
        private static object UnwrapIfPSObject(object value)
        {
            if (value is PSObject)
            {
                value = ((PSObject) value).BaseObject;
            }
            return value;
        }
    }
}
