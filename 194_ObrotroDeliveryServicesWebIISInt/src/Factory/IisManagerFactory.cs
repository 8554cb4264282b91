/*
 * Creates the configured IIIManager implementation from an assembly path and a type name, which
 * the static constructor reads from platform properties on first use. Callers can overwrite
 * AssemblyPath and IisManagerType, and ResetDefaultImplementation restores the configured values.
 * Create hands both values to the generic factory and calls Reload on any manager that comes back.
 */
using Obrotro.DeliveryServices.CoreUtilities;
using Obrotro.DeliveryServices.Web.IISInterfaces.Diagnostics;

namespace Obrotro.DeliveryServices.Web.IISInterfaces.Factory
{
    public static class IisManagerFactory
    {
        private const string AssemblyPathPropertyName = "IISAssemblyPath";
        private const string IisManagerTypePropertyName = "IISManagerType";

        static IisManagerFactory()
        {
            ResetDefaultImplementation();
        }

        public static string AssemblyPath { get; set; }

        public static string IisManagerType { get; set; }

        public static IIISManager Create()
        {
            IisTracer.Tracer.WriteVerbose(string.Format("IisManagerFactory::Create Typename: {0} from assembly: {1}", IisManagerType, AssemblyPath));
            var factory = new Factory<IIISManager> { AssemblyPath = AssemblyPath, Typename = IisManagerType };
            // A null result is passed straight back to the caller without Reload.
            var ret = factory.Create(null);
            if (ret != null)
            {
                // Reload runs before the manager is returned, so callers need not call it
                // themselves.
                ret.Reload();
            }
            return ret;
        }

        public static void ResetDefaultImplementation()
        {
            // The as cast turns a missing or non-string property into null instead of throwing.
            AssemblyPath = StoreFrontRegistry.GetPlatformProperty(AssemblyPathPropertyName) as string;
            IisManagerType = StoreFrontRegistry.GetPlatformProperty(IisManagerTypePropertyName) as string;
        }
    }
}
