/*
 * Builds the shared Unity container for the data model, lazily and under a lock. Setup runs in two
 * stages. RegisterBaseContainer registers constructors, filter types, extension assemblies and the
 * schema engine. RegisterSchemaData then loads the embedded schemas through those registrations
 * and registers enum maps, setting definitions, category trees and attribute types derived from
 * them.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Obrotro.GroupPolicy.Filters;
using Obrotro.GroupPolicy.Utilities;
using Microsoft.Practices.Unity;
using ScriptingLib;

namespace Obrotro.GroupPolicy.DataModel.ContainerData
{
    internal static class GpoModelContainer
    {
        private static readonly object _lock = new object();
        /// <summary>
        /// RegisterBaseContainer assigns this field, not GetContainer. A caller that runs
        /// RegisterBaseContainer on its own container therefore makes GetContainer return that
        /// container and skip the default setup.
        /// </summary>
        private static IUnityContainer _container = null;

        public static IUnityContainer GetContainer()
        {
            lock (_lock)
            {
                if (_container == null)
                {
                    RegisterBaseContainer(new UnityContainer());
                    // Passing _container works because RegisterBaseContainer has just assigned it.
                    RegisterSchemaData(_container);
                }

                return _container;
            }
        }

        internal static void RegisterBaseContainer(IUnityContainer container)
        {
            RegisterConstructors(container);
            RegisterFilters(container);
            RegisterAssemblies(container);
            RegisterGpf(container);

            _container = container;
        }

        internal static void RegisterSchemaData(IUnityContainer container)
        {
            // Resolved before the try so the catch block can dump the engine's log. The bare throw
            // then rethrows the original exception with its stack.
            IGPF gpf = container.Resolve<IGPF>();
            // For testing scenarios, the container might already know about
            // customized overrides to the standard extension schemas.

            using (var com = new ComDisposer())
            {
                try
                {
                    IGPFSchema[] allSchemas = LoadSchemas(container, com);

                    // This nugget of type information, derived from the schemas,
                    // is critical.  It controls path-to-type inference, so that
                    // when we load a parent path out of a real .pol file, we can
                    // represent it in a powershell-natural typed format.
                    RegisterEnumTypes(container, allSchemas);

                    // SettingDefinitions and CategoryTrees receive the container itself. They are
                    // therefore built only after the enum registrations, and CategoryTrees only
                    // after SettingDefinitions is registered.
                    container.RegisterInstance<SettingDefinitions>(new SettingDefinitions(container, allSchemas));
                    container.RegisterInstance<CategoryTrees>(new CategoryTrees(container));
                    container.RegisterInstance<AttributeTypes>(new AttributeTypes(allSchemas));
                }
                catch (System.Exception)
                {
                    Log.Dump(com.Add(gpf.Log), "LoadSchemas");
                    throw;
                }
            }
        }

        private static void RegisterGpf(IUnityContainer container)
        {
            // A single engine instance, set up with fixed naming and identifier strings, is
            // returned by each Resolve<IGPF> on this container.
            var gpf = new GPFClass();
            gpf.Company = "Obrotro";
            gpf.Product = "GroupPolicy";
            gpf.Namespace = "Obrotro.Policy.Templates";
            gpf.GPClientExtensionId = "{0D0C7034-2EBD-4A87-A9B9-9015E3F2E6E0}";
            gpf.GPEditExtensionId = "{015F9736-7663-4CA9-B32D-7DDDA0F0E2FB}";
            container.RegisterInstance<IGPF>(gpf);
        }

        private static IGPFSchema[] LoadSchemas(IUnityContainer container, ComDisposer com)
        {
            var gpf = container.Resolve<IGPF>();
            var schemaStreams = container.Resolve<IExtensionSchemas>();
            // ToArray runs the ExtensionSchemas iterator here, opening one stream per .gpfx
            // resource. The returned COM sequence is unwrapped through the disposer passed in by
            // the caller.
            var sequence = gpf.LoadSchemas(schemaStreams.ToArray());

            return com.Unwrap<IGPFSchema>(sequence).ToArray();
        }

        private static void RegisterEnumTypes(IUnityContainer container, IGPFSchema[] allSchemas)
        {
            var enummap = new EnumerationMap(container.Resolve<IExtensionTypes>(), allSchemas, container.Resolve<IExtensionResources>());
            container.RegisterInstance<EnumerationMap>(enummap);

            // Each map entry becomes an IDictionary registration named by its key, so
            // Resolve<IDictionary>(key) finds it.
            foreach (var type in enummap)
                container.RegisterInstance<IDictionary>(type.Key, type.Value);
        }

        private static ExtensionAssemblies RegisterAssemblies(IUnityContainer container)
        {
            var asms = ExtensionAssemblies.Assemblies;
            container.RegisterInstance<ExtensionAssemblies>(asms);
            // ExtensionTypes and ExtensionSchemas keep the container and resolve the assemblies
            // only when enumerated, while ExtensionResources receives the list directly.
            container.RegisterInstance<IExtensionTypes>(new ExtensionTypes(container));
            container.RegisterInstance<IExtensionSchemas>(new ExtensionSchemas(container));
            container.RegisterInstance<IExtensionResources>(new ExtensionResources(asms));

            return asms;
        }

        private static void RegisterFilters(IUnityContainer container)
        {
            var filterTypes = new FilterTypes();
            container.RegisterInstance<FilterTypes>(filterTypes);

            foreach (var filterType in container.Resolve<FilterTypes>())
                container.RegisterType(typeof(IFilter), filterType.Key, filterType.Value.Name.ToUpperInvariant());
        }

        /// <summary>
        /// For every class that needs an internal constructor, register the type
        /// and the name of that constructor.  This provides an abstraction over
        /// the internals of Unity.
        /// </summary>
        private static void RegisterConstructors(IUnityContainer container)
        {
            // An empty InjectionConstructor makes Unity call the parameterless constructor instead
            // of the one with the most parameters.
            container.RegisterType<IDictionary<string, object>, Dictionary<string, object>>(
                new InjectionConstructor());
            container.RegisterType<Utilities.Transactions.TransactionalCollection<string>>(
                new InjectionConstructor());

            InjectionInternalConstructor.ConfigureContainer(container);
        }
    }
}
