/*
 * Exposes the extension assemblies through two views held by the container. ExtensionSchemas
 * yields a stream for each embedded .gpfx resource. ExtensionTypes lists exported types and picks
 * a user control type by name. Both resolve ExtensionAssemblies from the container each time they
 * are enumerated, so they use whatever instance is registered at that moment.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using Obrotro.GroupPolicy.Utilities;
using Microsoft.Practices.Unity;

namespace Obrotro.GroupPolicy.DataModel.ContainerData
{
    internal class ExtensionSchemas
        : IExtensionSchemas
    {
        private readonly IUnityContainer _container;

        internal ExtensionSchemas(IUnityContainer container)
        {
            _container = container;
        }

        #region IEnumerable<ComStream>

        /// <summary>
        /// An iterator, so nothing is resolved or read until enumeration starts. Resource names are
        /// matched by a case-insensitive .gpfx suffix, in assembly order and then manifest order.
        /// </summary>
        public IEnumerator<ComStream> GetEnumerator()
        {
            var asms = _container.Resolve<ExtensionAssemblies>();
            var resources = asms.SelectMany(asm => asm.GetManifestResourceNames(), (asm, resource) => new { asm, resource }).Where(a => a.resource.EndsWith(".gpfx", StringComparison.OrdinalIgnoreCase)).Select(a => new { resource = a.resource, asm = a.asm });

            foreach (var resource in resources)
            {
                Trace.WriteLine("Loading from " + resource.asm.FullName + ": " + resource.resource);

                // Each enumeration wraps fresh streams, so enumerating twice opens new ones.
                yield return new ComStream(resource.asm.GetManifestResourceStream(resource.resource));
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        #endregion
    }

    internal class ExtensionTypes
        : IExtensionTypes
    {
        private readonly IUnityContainer _container;

        internal ExtensionTypes(IUnityContainer container)
        {
            _container = container;
        }

        /// <summary>
        /// Lookup order: a null or empty name gives plain UserControl; then an exact
        /// case-insensitive full-name match; then a single prefix match. No prefix match falls back
        /// to UserControl, and several matches take the first. For example, "Ns.Foo" against
        /// Ns.FooA and Ns.FooB returns Ns.FooA.
        /// </summary>
        public Type FindUserControl(string typeName)
        {
            if (string.IsNullOrEmpty(typeName))
            {
                Trace.WriteLine("No type found in schema");
                // If the schema didn't specify a control, and this is not the
                // top-level category, then just return a user control.  In reality
                // this indicates a shareable category and part of the definition
                // is missing.
                return typeof(System.Windows.Controls.UserControl);
            }

            // These queries are deferred, so each Count, Any and First below walks the exported
            // types of the extension assemblies again.
            var userControlTypes
                = from t in this
                  where typeof(System.Windows.Controls.UserControl).IsAssignableFrom(t)
                  select t;

            var exactTypes
                = from t in userControlTypes
                  where typeName.Equals(t.FullName, StringComparison.OrdinalIgnoreCase)
                  select t;

            var exactMatch = exactTypes.FirstOrDefault();
            if (exactMatch != null)
            {
                Trace.WriteLine("Found exact match: " + exactMatch.FullName);
                return exactMatch;
            }

            var likelyTypes
                = from t in userControlTypes
                  where t.FullName.StartsWith(typeName, StringComparison.OrdinalIgnoreCase)
                  select t;

            if (likelyTypes.Count() == 1)
            {
                var likelyType = likelyTypes.First();
                Trace.WriteLine("Found single match: " + likelyType.FullName);
                return likelyType;
            }

            if (!likelyTypes.Any())
            {
                Trace.WriteLine("Could not find type matching: " + typeName);
                return typeof(System.Windows.Controls.UserControl);
            }

            var type = likelyTypes.First();
            Trace.WriteLine(string.Concat("Cannot distinguish between ", likelyTypes.Count(), " matches, using first match: ", type.FullName));
            return type;
        }

        public IEnumerator<Type> GetEnumerator()
        {
            // Types come in assembly order and then GetExportedTypes order, and this order decides
            // the first match in FindUserControl.
            return (from asm in _container.Resolve<ExtensionAssemblies>()
                    from t in asm.GetExportedTypes()
                    select t).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
