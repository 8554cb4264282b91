/*
 * Lets the path walker treat any IDictionary as a container whose keys are child names.
 * ResolvePath processes the dictionary itself when the path is used up. It then hands each
 * key-filtered value to Utilities.ResolveUnknownObject, together with an outward-facing object
 * built by ExternalObject. That object is either the value with an attached "Key" property or, for
 * null and ignored types, a DictionaryItem wrapper. Both find the key again by searching for the
 * value, so renaming a key removes the old entry and re-adds the value. The remaining helpers read
 * the generic key and value types and convert keys and values to them before storing.
 */
#region usings

using System;
using System.IO;
using System.Linq;
using System.Collections;
using System.Reflection;
using System.Collections.Generic;

using Obrotro.GroupPolicy.Utilities;

#endregion

namespace Obrotro.GroupPolicy.PowerShellProvider.PathWalking
{
    internal static class DictionaryExtensions
    {
        #region Methods

        public static void ResolvePath(this IDictionary dictionary, string parentPath, string name, Queue<string> path, ModelVisitor visitor)
        {
            string newParentPath = Path.Combine(parentPath, name);
            if (path.Count == 0)
            {
                // The dictionary is wrapped together with its name, so the visitor receives both.
                Utilities.Process<IDictionary, object>(parentPath, name, visitor, dictionary, new ObjectWrapper<string, IDictionary>(name, dictionary));
                if (!visitor.Recurse)
                {
                    return;
                }
                else
                {
                    // As in the category walk, a "*" segment is queued so every key is visited.
                    path.Enqueue("*");
                }
            }

            // Keys are matched on their string form, but the original key object is what the
            // filter returns and what indexes the dictionary.
            var items = dictionary.Keys.Cast<object>().Select(k => new KeyValuePair<string, object>(k.ToString(), k));
            foreach (object entry in Utilities.Filter<object>(path, items))
            {
                Utilities.ResolveUnknownObject(dictionary[entry], ExternalObject(dictionary, entry), newParentPath, entry.ToString(), path, visitor);
            }
        }

        public static object ExternalObject(this IDictionary dictionary, object key)
        {
            object child = dictionary[key];
            // Null values and ignored types get a DictionaryItem wrapper instead of an attached
            // property.
            if (child == null || Utilities.IsIgnoredType(child.GetType()))
            {
                var arguments = dictionary.GetType().GetGenericArguments();
                if (arguments.Length == 0)
                {
                    // A non-generic dictionary such as Hashtable has no generic arguments, so the
                    // wrapper falls back to DictionaryItem<object, object>.
                    arguments = new Type[] { typeof(object), typeof(object) };
                }
                var itemType = typeof(DictionaryItem<,>).MakeGenericType(arguments);
                // The constructor is internal, hence the NonPublic binding. Its second parameter
                // is the value type: for a Dictionary<int, string> it looks for (IDictionary,
                // string).
                var constructor = itemType.GetConstructor(BindingFlags.NonPublic | BindingFlags.Instance, null, new Type[] { typeof(IDictionary), arguments[1] }, null);
                return constructor.Invoke(new object[] { dictionary, child });
            }
            else
            {
                // The key is searched for by reference on each call rather than stored, so it
                // stays current after a rename. SingleOrDefault throws if two keys hold the same
                // value.
                Func<object> getKey = () => dictionary.Keys.Cast<object>().SingleOrDefault(k => dictionary[k] == child);
                Action<object> setKey = (newKey) =>
                {
                    var oldKey = getKey();
                    if (getKey() != null)
                    {
                        dictionary.Remove(oldKey);
                    }
                    dictionary[newKey] = child;
                };
                return child.AttachProperty("Key", getKey, setKey);
            }
        }

        public static bool ContainsKey(this IDictionary dictionary, object key)
        {
            Type keyType = dictionary.GetType().GetGenericArguments().FirstOrDefault();
            // The key is first converted to the dictionary's first generic argument, so it
            // compares against stored keys of that type.
            return dictionary.Contains(Utilities.Convert(keyType, key));
        }

        /// <summary>
        /// Looks up by reference, or by value for value types; Single throws when no key, or more
        /// than one key, holds the value.
        /// </summary>
        public static object KeyFor(this IDictionary dictionary, object child)
        {
            return dictionary.Keys.Cast<object>().Single(k => child is ValueType ? child.Equals(dictionary[k]) : dictionary[k] == child);
        }

        public static Type GetKeyType(this IDictionary dictionary)
        {
            // Non-generic dictionaries report object as both key type and value type.
            return dictionary.GetType().GetGenericArguments().ElementAtOrDefault(0) ?? typeof(object);
        }

        public static Type GetValueType(this IDictionary dictionary)
        {
            return dictionary.GetType().GetGenericArguments().ElementAtOrDefault(1) ?? typeof(object);
        }

        public static void ConvertAndAdd(this IDictionary dictionary, object key, object value)
        {
            key = Utilities.Convert(dictionary.GetKeyType(), key);
            value = Utilities.Convert(dictionary.GetValueType(), value);
            // The indexer adds a new entry or replaces an existing one.
            dictionary[key] = value;
        }

        #endregion
    }

    /// <summary>
    /// Stands in for a dictionary value, holding only the value and its dictionary; the key is
    /// recomputed from the value on demand.
    /// </summary>
    public class DictionaryItem
    {
        #region Fields

        internal IDictionary _dict;
        private object _item;

        #endregion

        #region Constructors

        internal DictionaryItem(IDictionary dict, object item)
        {
            _dict = dict;
            _item = item;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Found by KeyFor on each access.
        /// </summary>
        public object Key
        {
            get
            {
                return _dict.KeyFor(_item);
            }
            set
            {
                // Removing the entry and re-adding it moves the value under the new key, converted
                // to the key type.
                object oldKey = this.Key;
                if (oldKey != null)
                {
                    _dict.Remove(this.Key);
                }
                _dict.ConvertAndAdd(value, _item);
            }
        }

        public object Value
        {
            get
            {
                return _item;
            }
            set
            {
                // The key is read before the value changes, because KeyFor finds the key by
                // searching for the current value.
                object key = Key;
                _item = value;
                _dict.ConvertAndAdd(key, value);
            }
        }

        #endregion
    }

    /// <summary>
    /// Typed view created by ExternalObject; its casts rely on the stored key and value matching
    /// TKey and TValue.
    /// </summary>
    public class DictionaryItem<TKey, TValue> : DictionaryItem
    {
        #region Constructors

        internal DictionaryItem(IDictionary dict, TValue item) : base(dict, item) { }

        #endregion

        #region Properties

        public new TKey Key
        {
            get
            {
                return (TKey)base.Key;
            }
            set
            {
                base.Key = value;
            }
        }

        public new TValue Value
        {
            get
            {
                return (TValue)base.Value;
            }
            set
            {
                base.Value = value;
            }
        }

        #endregion
    }
}
