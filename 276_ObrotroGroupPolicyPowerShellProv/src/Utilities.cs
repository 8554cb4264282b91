using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Management.Automation;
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
        /// Converts a value from the shell to the given type; with no type the value stays as it is.
        /// </summary>
        public static object Convert(Type type, object value)
        {
            var baseObject = value is PSObject ? ((PSObject)value).BaseObject : value;
            if (type == null || (baseObject != null && type.IsInstanceOfType(baseObject)))
            {
                return baseObject;
            }

            return LanguagePrimitives.ConvertTo(baseObject, type);
        }

        public static T Convert<T>(object value)
        {
            return (T)Convert(typeof(T), value);
        }
    }
}
