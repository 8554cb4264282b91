/*
 * Declares a COM interface, bound by its Guid, for installing, querying and uninstalling
 * assemblies in the global assembly cache. Because of PreserveSig, each method returns the raw
 * HRESULT as an Int32 instead of throwing, so every caller must check the returned value.
 */
namespace Obrotro.DeliveryServices.Framework.Install
{
    #region Namespaces

    using System;
    using System.Runtime.InteropServices;
    using System.Security.Permissions;

    using Obrotro.DeliveryServices.Framework.Properties;

    using Trace = System.Diagnostics.Trace;
    #endregion

    /// <summary>
    /// A custom implementation of the IAssemblyCache interface which is used only to programmatically
    /// install and uninstall assemblies from the GAC.
    /// </summary>
    [ComImport, Guid("e707dcde-d1cd-11d2-bab9-00c04f8eceae"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    interface IAssemblyCache
    {
        /// <summary>
        /// The disposition out value reports how the uninstall ended, as one of the
        /// AssemblyCacheUninstallDisposition codes.
        /// </summary>
        [PreserveSig]
        Int32 UninstallAssembly(
            [In] Int32 flags,
            [In, MarshalAs(UnmanagedType.LPWStr)] String assemblyName,
            [In] InstallReference refData,
            out AssemblyCacheUninstallDisposition disposition);

        [PreserveSig]
        Int32 QueryAssemblyInfo(
            [In] Int32 flags,
            [In, MarshalAs(UnmanagedType.LPWStr)]String assemblyName,
            ref AssemblyInfo assemblyInfo);

        /// <summary>
        /// Both Reserved methods hold vtable slots. A ComImport interface maps calls by declaration
        /// order, so removing or reordering them would send calls to the wrong native function.
        /// </summary>
        [PreserveSig]
        Int32 Reserved(
            [In] Int32 flags,
            [In] IntPtr pvReserved,
            out Object ppAsmItem,
            [In, MarshalAs(UnmanagedType.LPWStr)] String assemblyName);

        [PreserveSig]
        Int32 Reserved(
            out Object ppAsmScavenger);

        [PreserveSig]
        Int32 InstallAssembly(
            [In] Int32 flags,
            [In, MarshalAs(UnmanagedType.LPWStr)] String assemblyFilePath,
            [In] InstallReference refData);
    }
}
