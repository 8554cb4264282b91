using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Management.Automation;
using Obrotro.GroupPolicy.DataModel;
using Obrotro.GroupPolicy.PowerShellProvider.PathWalking;

namespace Obrotro.GroupPolicy.PowerShellProvider
{
    /// <summary>
    /// The steps that every part of the path walk shares: handing a node to the visitor, matching
    /// the next path element against a node's children, walking a child of unknown kind, and
    /// converting the values that come from the shell.
    /// </summary>
    internal static class Utilities
    {
        /// <summary>
        /// Hands the node at parentPath\name to the visitor: the model object for a walk after
        /// model objects, else the object the shell is shown.
        /// </summary>
        public static void Process<T, U>(string parentPath, string name, ModelVisitor visitor, T model, U external)
        {
            if (visitor.Target == ResolvePathTarget.ModelObject)
            {
                visitor.Process(parentPath, name, model);
            }
            else
            {
                visitor.Process(parentPath, name, external);
            }
        }

        /// <summary>
        /// As Process, with the object the shell is shown made only when it is needed.
        /// </summary>
        public static void Process<T>(string parentPath, string name, ModelVisitor visitor, T model, Func<PSObject> external)
        {
            if (visitor.Target == ResolvePathTarget.ModelObject)
            {
                visitor.Process(parentPath, name, model);
            }
            else
            {
                visitor.Process(parentPath, name, external());
            }
        }

        /// <summary>
        /// Takes the next element of the path and gives the values of the children whose names it
        /// matches (wildcards allowed, case ignored), except the hidden names. Before each value
        /// the rest of the path is laid out again, so every match walks the same remaining path.
        /// </summary>
        public static IEnumerable<T> Filter<T>(this Queue<string> path, IEnumerable<KeyValuePair<string, T>> items, params string[] hiddenNames)
        {
            var element = path.Dequeue();
            var rest = path.ToArray();
            var pattern = new WildcardPattern(element, WildcardOptions.IgnoreCase);
            var hidden = new HashSet<string>(hiddenNames ?? new string[0], StringComparer.CurrentCultureIgnoreCase);

            foreach (var item in items.ToArray())
            {
                if (item.Key == null || hidden.Contains(item.Key) || !pattern.IsMatch(item.Key))
                {
                    continue;
                }

                path.Clear();
                foreach (var next in rest)
                {
                    path.Enqueue(next);
                }

                yield return item.Value;
            }
        }

        /// <summary>
        /// Walks a child whose kind is known only now: a list or a dictionary by its entries,
        /// anything else by its properties.
        /// </summary>
        public static void ResolveUnknownObject(object value, object external, string parentPath, string name, Queue<string> path, ModelVisitor visitor)
        {
            var list = value as IList;
            if (list != null)
            {
                list.ResolvePath(parentPath, name, path, visitor);
                return;
            }

            var dictionary = value as IDictionary;
            if (dictionary != null)
            {
                dictionary.ResolvePath(parentPath, name, path, visitor);
                return;
            }

            SettingExtensions.ResolveSettingItem(value, external, parentPath, name, path, visitor);
        }

        /// <summary>
        /// Values of these types are leaves: they are shown as they are and not walked into.
        /// </summary>
        public static bool IsIgnoredType(this Type type)
        {
            return type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(decimal)
                || type == typeof(DateTime) || type == typeof(TimeSpan) || type == typeof(Guid);
        }

        /// <summary>
        /// The object as the shell sees it, with one more property whose value is read and written
        /// through the given functions.
        /// </summary>
        public static object AttachProperty<T>(this object obj, string name, Func<T> getter, Action<T> setter)
        {
            var rtn = new PSObject(obj);
            rtn.Properties.Add(new ActionProperty<T>(name, getter, setter));
            return rtn;
        }

        /// <summary>
        /// The object as the shell sees it, carrying the name it has in its parent.
        /// </summary>
        public static object CreateNamedObject(this object obj, string name)
        {
            var rtn = new PSObject(obj);
            if (rtn.Properties["Name"] == null)
            {
                rtn.Properties.Add(new PSNoteProperty("Name", name));
            }

            return rtn;
        }

        /// <summary>
        /// Converts a value from the shell to the given type; with no type the value stays as it
        /// is. An item of a drive of this provider (an object that carries its PSDrive and PSPath)
        /// converts to the model object at that path (a filter node to its filter). A value that
        /// does not convert gives null.
        /// </summary>
        public static object Convert(Type type, object value)
        {
            var item = value as PSObject;
            if (item != null)
            {
                var model = ModelObjectOf(item);
                if (model != null && (type == null || type.IsInstanceOfType(model)))
                {
                    return model;
                }

                value = item.BaseObject;
            }

            if (type == null || (value != null && type.IsInstanceOfType(value)))
            {
                return value;
            }

            object result;
            return LanguagePrimitives.TryConvertTo(value, type, CultureInfo.InvariantCulture, out result) ? result : null;
        }

        public static T Convert<T>(object value)
        {
            var result = Convert(typeof(T), value);
            if (result == null && typeof(T).IsValueType)
            {
                // Reports why the value does not convert.
                return (T)LanguagePrimitives.ConvertTo(value is PSObject ? ((PSObject)value).BaseObject : value, typeof(T), CultureInfo.InvariantCulture);
            }

            return (T)result;
        }

        /// <summary>
        /// The model object at the path of an item that this provider wrote, or null.
        /// </summary>
        private static object ModelObjectOf(PSObject item)
        {
            var drive = item.Properties["PSDrive"] == null ? null : item.Properties["PSDrive"].Value as DriveInfo;
            var path = item.Properties["PSPath"] == null ? null : item.Properties["PSPath"].Value as string;
            if (drive == null || path == null)
            {
                return null;
            }

            object model = null;
            var visitor = new ModelVisitor(ResolvePathTarget.ModelObject)
            {
                ReadOnly = true,
                FilterItems = false,
                DefaultHandler = (o, s) =>
                {
                    model = o;
                    return true;
                }
            };
            var providerPath = path.Substring(path.IndexOf("::", StringComparison.Ordinal) + 2);
            drive.ResolvePath(providerPath, visitor);

            var node = model as FilterNode;
            return node != null ? node.Filter : model;
        }
    }
}
