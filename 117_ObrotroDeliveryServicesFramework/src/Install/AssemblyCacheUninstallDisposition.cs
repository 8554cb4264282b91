/*
 * Outcome codes returned through the out parameter of IAssemblyCache.UninstallAssembly. Unknown is
 * 0, and the rest count up from 1 in declared order.
 */
namespace Obrotro.DeliveryServices.Framework.Install
{
    #region Namespaces

    using System.Security.Permissions;

    using Obrotro.DeliveryServices.Framework.Properties;

    using Trace = System.Diagnostics.Trace;
    #endregion

    public enum AssemblyCacheUninstallDisposition
    {
        Unknown = 0,
        Uninstalled,
        StillInUse,
        AlreadyUninstalled,
        DeletePending,
        HasInstallReference,
        ReferenceNotFound
    }
}
