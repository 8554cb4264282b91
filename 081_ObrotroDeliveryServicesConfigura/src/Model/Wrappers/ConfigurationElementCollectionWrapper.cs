/*
 * Exposes a ConfigurationElementCollection as a tree node whose children are its elements, reached
 * through the collection's protected Base* methods by reflection. Whether the collection is
 * ordered is decided once, at construction. That flag then routes every lookup, listing, add and
 * remove either to the position-based path, where child names are zero-based index strings, or to
 * the key-based path, where child names are element keys matched case-insensitively. Each mutating
 * entry point first rejects read-only collections. Exceptions thrown inside reflected calls are
 * unwrapped, so callers see the collection's own error. Children are wrapped through
 * ItemWrapperFactory, so nested collections and elements get their matching wrapper types.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Reflection;
using Obrotro.DeliveryServices.ConfigurationProvider.Helpers;
using Obrotro.DeliveryServices.ConfigurationProvider.Helpers.Config;

namespace Obrotro.DeliveryServices.ConfigurationProvider.Model.Wrappers
{
    public class ConfigurationElementCollectionWrapper : WrapperBase, IItemWrapper
    {
        /// <summary>
        /// IsOrdered is computed here only, so the chosen addressing mode stays fixed for the life
        /// of the wrapper.
        /// </summary>
        public ConfigurationElementCollectionWrapper(ConfigurationElementCollection configurationElementCollection, string name)
            : base(name)
        {
            ConfigurationElementCollection = configurationElementCollection;
            IsOrdered = ConfigurationHelper.IsOrderedCollection(configurationElementCollection);
        }

        /// <summary>
        /// When true, children are named by position ("0", "1", ...); when false, they are named by
        /// element key.
        /// </summary>
        public bool IsOrdered { get; private set; }

        public ConfigurationElementCollection ConfigurationElementCollection { get; private set; }

        #region IItemWrapper Members

        public bool IsItemContainer
        {
            get { return true; }
        }

        public override Object GetItem()
        {
            return ConfigurationElementCollection;
        }

        /// <summary>
        /// The read-only check runs before the reflected BaseClear, so a locked collection fails
        /// with "Collection is read only." and never reaches the collection itself.
        /// </summary>
        public override void ClearItem()
        {
            CheckCollectionCanBeModified();
            MethodInfo method = GetClearMethod();
            if (method != null)
            {
                InvokeMethod(method);
            }
            else
                throw new NotSupportedException("Remove not supported.");
        }

        /// <summary>
        /// Any element at all counts as a child, so an empty collection reports no children.
        /// </summary>
        public bool HasChildItems()
        {
            return ConfigurationElementCollection.Count > 0;
        }

        /// <summary>
        /// IsSubclassOf is false for the type itself, so only properties typed as a class derived
        /// from ConfigurationElement count as children.
        /// </summary>
        protected override bool IsChildItem(PropertyInfo propertyInfo)
        {
            if (propertyInfo.PropertyType.IsSubclassOf(typeof(ConfigurationElement)))
                return true;
            return false;
        }

        #endregion IItemWrapper Members

        /// <summary>
        /// For an ordered collection the name must parse as an integer index; otherwise it is
        /// passed to BaseRemove as the key.
        /// </summary>
        public void Remove(string name)
        {
            CheckCollectionCanBeModified();

            if (IsOrdered)
                RemoveByIndex(name);
            else
                RemoveElementByKey(name);
        }

        /// <summary>
        /// For an ordered collection the name is the insert position; otherwise it becomes the new
        /// element's key.
        /// </summary>
        public void AddNewItem(string name, Object value)
        {
            CheckCollectionCanBeModified();

            if (IsOrdered)
                AddNewIndexedItem(name, value);
            else
                AddNewKeyedItem(name, value);
        }

        /// <summary>
        /// Child names match what GetChildObject accepts: index strings for ordered collections and
        /// keys for keyed ones.
        /// </summary>
        public override List<IItemWrapper> GetChildren()
        {
            if (!IsOrdered)
                return GetChildrenByKey();

            return GetChildrenByIndex();
        }

        public IItemWrapper GetChildObject(string name)
        {
            if (!IsOrdered)
                return GetChildObjectByKey(name);

            return GetChildObjectByIndex(name);
        }

        /// <summary>
        /// Replacing works as remove-then-add. Removing first keeps AddNewKeyedItem's duplicate-key
        /// check from failing on the old element. For an ordered collection, the new element goes
        /// back in at the same index.
        /// </summary>
        public void SetItem(string name, object value)
        {
            ConfigurationElement element = value as ConfigurationElement;
            if (element == null)
            {
                throw new ApplicationException("Type must be ConfigurationElement or subclass.");
            }

            if (ItemExists(name))
            {
                Remove(name);
            }

            if (IsOrdered)
                AddNewIndexedItem(name, value);
            else
                AddNewKeyedItem(name, value);
        }

        //////////////////////////
        // Indexed Access
        //////////////////////////


        private IItemWrapper GetChildObjectByIndex(string name)
        {
            // Int32.Parse throws FormatException for a non-numeric name such as "abc" and
            // OverflowException for values outside the Int32 range.
            int index = Int32.Parse(name);
            return GetItemAtIndex(index);
        }

        private void AddNewIndexedItem(string name, object value)
        {
            int index = Int32.Parse(name);
            // A null value yields a fresh element from the collection's CreateNewElement.
            ConfigurationElement element = GetOrCreateChildElement(value);
            AddElement(element, index);
        }

        private void RemoveByIndex(string name)
        {
            // The parse happens only after BaseRemoveAt is found, so a missing method reports
            // NotSupportedException even for a bad name.
            MethodInfo method = GetRemoveAtMethod();
            if (method != null)
            {
                int index = Int32.Parse(name);
                InvokeMethod(method, index);
            }
            else
                throw new NotSupportedException("Collection does not support indexed remove");
        }

        /// <summary>
        /// Names follow enumeration order. Three elements give "0", "1" and "2", the same names
        /// GetItemAtIndex assigns.
        /// </summary>
        private List<IItemWrapper> GetChildrenByIndex()
        {
            List<IItemWrapper> results = new List<IItemWrapper>();
            int index = 0;
            foreach (ConfigurationElement element in ConfigurationElementCollection)
            {
                results.Add(ItemWrapperFactory.Create(element, index.ToString()));
                index++;
            }
            return results;
        }

        private IItemWrapper GetChildObjectByKey(string name)
        {
            // A key property on the elements is preferred. Without one, the search falls back to
            // the collection's GetElementKey.
            PropertyInfo keyPropertyInfo = ConfigurationHelper.GetKeyProperty(ConfigurationElementCollection);
            if (keyPropertyInfo != null)
                return GetItemByKeyProperty(keyPropertyInfo, name);

            return GetItemUsingCollection(name);
        }

        private List<IItemWrapper> GetChildrenByKey()
        {
            // The list returned by the base class is kept, and one wrapper per element is appended
            // to it. The key property and GetElementKey are looked up once, before the loop.
            List<IItemWrapper> results = base.GetChildren();
            PropertyInfo keyPropertyInfo = ConfigurationHelper.GetKeyProperty(ConfigurationElementCollection);
            MethodInfo method = GetGetElementKeyMethod();

            string key;
            foreach (ConfigurationElement element in ConfigurationElementCollection)
            {
                if( keyPropertyInfo != null)  
                    key = keyPropertyInfo.GetValue(element,null) as string;
                else if( method != null )
                    key = InvokeMethod(method, element) as string;
                else
                    throw new NotSupportedException("Collection must have a key.");

                // With "as string", a key that is not a string becomes a null name for that child.
                results.Add(ItemWrapperFactory.Create(element, key));
            }
            return results;
        }

        /// <summary>
        /// A case-insensitive match counts as a duplicate, so adding "Foo" fails when "foo" exists.
        /// The key property, when present, is set to the name before BaseAdd, so the collection
        /// files the element under that name.
        /// </summary>
        private void AddNewKeyedItem(string name, Object value)
        {
            IItemWrapper item = GetChildObjectByKey(name);
            if (item != null)
                throw new ConfigurationErrorsException("An element already exists with that key");

            ConfigurationElement element = GetOrCreateChildElement(value);
            SetElementKeyValue(name, element);

            AddElement(element);
        }

        private void RemoveElementByKey(string name)
        {
            PropertyInfo keyPropertyInfo = ConfigurationHelper.GetKeyProperty(ConfigurationElementCollection);
            MethodInfo method = GetRemoveMethod();
            // The name string itself is the key object handed to BaseRemove.
            if (method != null)
                InvokeMethod(method, new object[] {name});
            else
                throw new NotSupportedException("Remove not supported.");

        }

        /////////////////////////
        // Helper functions
        /////////////////////////

        protected void CheckCollectionCanBeModified()
        {
            // IsReadOnly reflects the collection's lock state, so every mutating path calls this
            // before touching the collection.
            if (ConfigurationElementCollection.IsReadOnly())
                throw new NotSupportedException("Collection is read only.");
        }

        /// <summary>
        /// Any value that is not a ConfigurationElement is rejected after the null case, so only
        /// null triggers creation of a default element.
        /// </summary>
        protected ConfigurationElement GetOrCreateChildElement(object value)
        {
            if (value == null)                
                value = CreateCollectionElement();

            ConfigurationElement element = value as ConfigurationElement;
            if (element == null)
                throw new ApplicationException("Type must be ConfigurationElement or subclass.");

            return element;
        }

        /// <summary>
        /// CreateNewElement is protected and abstract on ConfigurationElementCollection, so it is
        /// located on the runtime type and invoked on this instance.
        /// </summary>
        protected Object CreateCollectionElement()
        {
            MethodInfo method = GetCreateNewElementMethodInfo();

            if (method != null)
                return InvokeMethod(method);

            throw new NotSupportedException("CreateNewElement supported.");
        }

        protected static void SetElementKey(ConfigurationElement element, string name)
        {
            PropertyInfo keyPropertyInfo = ConfigurationHelper.GetKeyProperty(element);
            if (keyPropertyInfo != null)
                keyPropertyInfo.SetValue(element, name, null);
        }

        /// <summary>
        /// Elements without a key property are left unchanged, and the collection then derives the
        /// key from the element itself.
        /// </summary>
        protected static void SetElementKeyValue(string name, ConfigurationElement element)
        {
            PropertyInfo keyPropertyInfo = ConfigurationHelper.GetKeyProperty(element);
            if (keyPropertyInfo != null)
                keyPropertyInfo.SetValue(element, name, null);
        }

        /// <summary>
        /// Existence goes through GetChildObject, so for ordered collections a name that parses but
        /// lies outside 0..Count-1 returns false rather than throwing.
        /// </summary>
        protected bool ItemExists(string name)
        {
            IItemWrapper item = GetChildObject(name);
            return item != null;
        }

        protected void AddElement(ConfigurationElement element)
        {
            MethodInfo method = GetAddMethod();
            if (method != null)
                InvokeMethod(method, element);
            else
                throw new NotSupportedException("Add not supported.");
        }

        protected void AddElement(ConfigurationElement element, int index)
        {
            MethodInfo method = GetAddAtMethod();
            if (method != null)
            {
                // Count itself is allowed, which appends. With Count 3, index 3 inserts at the
                // end, while 4 or -1 throws ConfigurationErrorsException.
                if (index < 0 || ConfigurationElementCollection.Count < index)
                    throw new ConfigurationErrorsException( string.Format("Index {0} is out of range", index));

                InvokeMethod(method, index, element);
            }
            else
                throw new NotSupportedException("Add at specific index not supported.");
        }

        /// <summary>
        /// An out-of-range index yields null instead of an exception. With Count 3, index 3 returns
        /// null. NotSupportedException is reserved for collections without BaseGet(int).
        /// </summary>
        protected IItemWrapper GetItemAtIndex(int index)
        {
            MethodInfo method = GetGetAtMethod();
            if (method != null)
            {
                if (index >= 0 && index < ConfigurationElementCollection.Count)
                {
                    object element = InvokeMethod(method, index);
                    return ItemWrapperFactory.Create(element, index.ToString());
                }
                return null;
            }
            
            throw new NotSupportedException("Collection does not support indexed access");
        }

        /// <summary>
        /// Elements whose key property is not a string are skipped. The wrapper takes the stored
        /// key, so asking for "FOO" returns a child named "foo".
        /// </summary>
        protected IItemWrapper GetItemByKeyProperty(PropertyInfo keyPropertyInfo, string name)
        {
            // find by key property
            foreach (ConfigurationElement element in ConfigurationElementCollection)
            {
                string key = keyPropertyInfo.GetValue(element, null) as string;
                if (key != null && key.Equals(name, StringComparison.OrdinalIgnoreCase))
                    return (ItemWrapperFactory.Create(element, key));
            }
            return null;
        }

        /// <summary>
        /// Returns null when GetElementKey is absent or nothing matches. Empty or null keys never
        /// match.
        /// </summary>
        protected IItemWrapper GetItemUsingCollection(string name)
        { 
            // find using element keys from collection
            MethodInfo method = GetGetElementKeyMethod();
            if (method != null)
            {
                foreach (ConfigurationElement element in ConfigurationElementCollection)
                {
                    string key = InvokeMethod(method, element) as string;
                    if (!String.IsNullOrEmpty(key) && key.Equals(name, StringComparison.OrdinalIgnoreCase))
                        return ItemWrapperFactory.Create(element, key);
                }
            }
            
            return null;
        }

        /// <summary>
        /// Every reflected call targets the wrapped collection instance, and args must match the
        /// parameter list picked by the corresponding Get*Method.
        /// </summary>
        protected object InvokeMethod(MethodInfo method, params object[] args)
        {
            try
            {
                return method.Invoke(ConfigurationElementCollection, args);
            }
            catch (TargetInvocationException ex)
            {
                Exception invocationException = ex;
                // Walks down nested TargetInvocationExceptions to the innermost wrapper so that
                // its real cause can be rethrown.
                while ((invocationException.InnerException != null) && (invocationException.InnerException is TargetInvocationException))
                {
                    invocationException = invocationException.InnerException;
                }
                // throw the innerexception otherwise PowerShell will display two error messages for the same issue.
                if ((invocationException is TargetInvocationException) && (invocationException.InnerException != null))
                {
                    throw invocationException.InnerException;
                }
                throw invocationException;
            }
        }

        /// <summary>
        /// Each lookup names an exact parameter list. This separates the overloads, for example
        /// BaseAdd(int, ConfigurationElement) from BaseAdd(ConfigurationElement), and returns null
        /// when that signature is absent.
        /// </summary>
        protected MethodInfo GetGetAtMethod()
        {
            BindingFlags flags = GetNonPublicBindingFlags();
            Type collectionType = ConfigurationElementCollection.GetType();
            return collectionType.GetMethod("BaseGet", flags, null, new Type[] { typeof(Int32) }, new ParameterModifier[0]);
        }

        protected MethodInfo GetAddAtMethod()
        {
            BindingFlags flags = GetNonPublicBindingFlags();
            Type collectionType = ConfigurationElementCollection.GetType();
            return collectionType.GetMethod("BaseAdd", flags, null,
                        new Type[] { typeof(Int32), typeof(ConfigurationElement) },
                        new ParameterModifier[0]);
        }

        protected MethodInfo GetRemoveAtMethod()
        {
            BindingFlags flags = GetNonPublicBindingFlags();
            Type collectionType = ConfigurationElementCollection.GetType();
            return collectionType.GetMethod("BaseRemoveAt", flags, null, 
                        new Type[] { typeof(int) }, 
                        new ParameterModifier[0]);
        }

        protected MethodInfo GetGetElementKeyMethod()
        {
            BindingFlags flags = GetNonPublicBindingFlags();
            Type collectionType = ConfigurationElementCollection.GetType();
            return collectionType.GetMethod("GetElementKey", flags, null, 
                        new Type[] { typeof(ConfigurationElement) }, 
                        new ParameterModifier[0]);
        }

        protected MethodInfo GetAddMethod()
        {
            BindingFlags flags = GetNonPublicBindingFlags();
            Type collectionType = ConfigurationElementCollection.GetType();
            return collectionType.GetMethod("BaseAdd", flags, null, 
                        new Type[] { typeof(ConfigurationElement) }, 
                        new ParameterModifier[0]);
        }    

        protected MethodInfo GetRemoveMethod()
        {
            BindingFlags flags = GetNonPublicBindingFlags();
            Type collectionType = ConfigurationElementCollection.GetType();
            return collectionType.GetMethod("BaseRemove", flags, null, 
                        new Type[] { typeof(object) }, 
                        new ParameterModifier[0]);
        }

        protected MethodInfo GetClearMethod()
        {
            BindingFlags flags = GetNonPublicBindingFlags();
            Type collectionType = ConfigurationElementCollection.GetType();
            return collectionType.GetMethod("BaseClear", flags, null,
                        new Type[] {},
                        new ParameterModifier[0]);
        }

        protected MethodInfo GetCreateNewElementMethodInfo()
        {
            BindingFlags flags = GetNonPublicBindingFlags();
            Type collectionType = ConfigurationElementCollection.GetType();
            return collectionType.GetMethod("CreateNewElement", flags, null,
                        new Type[] { },
                        new ParameterModifier[0]);
        }

        /// <summary>
        /// Instance and NonPublic are needed because the Base* methods, GetElementKey and
        /// CreateNewElement are protected instance members.
        /// </summary>
        protected static BindingFlags GetNonPublicBindingFlags()
        {
            return BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.FlattenHierarchy;
        }
    }
}
