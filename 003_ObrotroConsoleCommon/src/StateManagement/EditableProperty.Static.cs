using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Obrotro.Console.Common.StateManagement
{
    /// <summary>
    /// Static helper methods for easier editable property handling.
    /// </summary>
    public static class EditablePropertyUtil
    {
        /// <summary>
        /// Matching is by simple interface name, so an interface of the same name in another
        /// namespace also matches.
        /// </summary>
        private static readonly string CommitableInterfaceName = typeof(ICommitableObject).Name;
        /// <summary>
        /// Keyed by runtime type, shared by all callers, and entries are never removed.
        /// </summary>
        private static readonly Dictionary<Type, IEnumerable<PropertyInfo>> commitablesByType = new Dictionary<Type, IEnumerable<PropertyInfo>>();

        /// <summary>
        /// Given instances containing a set of ICommitableObject properties, return a dictionary of the editable changes in descriptive text format.
        /// </summary>
        /// <param name="instance">The instance containing the editable changes.</param>
        /// <returns>A dictionary containing the properties that were changed and the new value.</returns>
        public static IDictionary<string, string> GetEditablePropertyChanges(object instance)
        {
            if (instance == null)
            {
                throw new ArgumentNullException("instance");
            }

            var commitableType = instance.GetType();

            var commitables = RetrieveCommitableProperties(commitableType);

            var propertyChanges = new Dictionary<string, string>();

            foreach (var commitableInterface in commitables)
            {
                // Each matching property must hold a non-null value, or the next call throws
                // NullReferenceException.
                var commitableProperty = (ICommitableObject)commitableInterface.GetValue(instance, null);
                var updatedValue = commitableProperty.GetUpdatedValue();

                // Every commitable property is listed, changed or not, and a null editable value
                // is recorded as null rather than omitted.
                propertyChanges.Add(commitableInterface.Name, updatedValue == null ? null : updatedValue.ToString());
            }

            return propertyChanges;
        }

        /// <summary>
        /// Given an instance containing a set of ICommitableObject properties, get whether or not the set of properties is in a stale (not committed) state.
        /// </summary>
        /// <param name="commitableObject">The object containing the ICommitableObject properties.</param>
        /// <returns>If the object is stale, otherwise false.</returns>
        public static bool PerformIsStaleCheck(ICommitableObject commitableObject)
        {
            if (commitableObject == null)
            {
                throw new ArgumentNullException("commitableObject");
            }

            var commitableType = commitableObject.GetType();

            var commitables = RetrieveCommitableProperties(commitableType);

            var isStale = false;

            // Stops at the first stale property found.
            foreach (var commitableProperty in commitables.Select(commitableInterface => (ICommitableObject)commitableInterface.GetValue(commitableObject, null)))
            {
                if (commitableProperty.IsStale)
                {
                    isStale = true;
                    break;
                }
            }

            return isStale;
        }

        /// <summary>
        /// Given an instance containing a set of ICommitableObject properties, perform end edit on all of the properties.
        /// </summary>
        /// <param name="instance">The instance containing the editable changes.</param>
        public static void PerformEndEdit(object instance)
        {
            if (instance == null)
            {
                throw new ArgumentNullException("instance");
            }

            var commitableType = instance.GetType();

            var commitables = RetrieveCommitableProperties(commitableType);

            foreach (var commitableInterface in commitables)
            {
                var commitableProperty = (ICommitableObject)commitableInterface.GetValue(instance, null);
                // There is no rollback: if one EndEdit throws, properties already processed stay
                // committed and the rest are skipped.
                commitableProperty.EndEdit();
            }
        }

        /// <summary>
        /// Given an instance containing a set of ICommitableObject properties, perform cancel edit on all of the properties.
        /// </summary>
        /// <param name="instance">The instance containing the editable changes.</param>
        public static void PerformCancelEdit(object instance)
        {
            if (instance == null)
            {
                throw new ArgumentNullException("instance");
            }

            var commitableType = instance.GetType();

            var commitables = RetrieveCommitableProperties(commitableType);

            foreach (var commitableInterface in commitables)
            {
                var commitableProperty = (ICommitableObject)commitableInterface.GetValue(instance, null);
                commitableProperty.CancelEdit();
            }
        }

        // Since this information will never change for a given instance, get it once and cache it.
        private static IEnumerable<PropertyInfo> RetrieveCommitableProperties(Type commitableType)
        {
            IEnumerable<PropertyInfo> commitables;
            if (!commitablesByType.TryGetValue(commitableType, out commitables))
            {
                // Only public properties are considered. The stored sequence is a deferred query,
                // so GetProperties runs again each time it is enumerated.
                commitables = commitableType.GetProperties().Where(p => p.PropertyType.GetInterface(CommitableInterfaceName) != null);
                commitablesByType.Add(commitableType, commitables);
            }
            return commitables;
        }
    }
}
