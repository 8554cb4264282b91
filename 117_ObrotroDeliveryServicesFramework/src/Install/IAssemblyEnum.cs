/*
 * A COM interface for walking assemblies one by one. GetNextAssembly returns each IAssemblyName,
 * Reset restarts the walk and Clone yields a second enumerator. Every result comes back as an
 * HRESULT int through PreserveSig.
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

    [ComImport, Guid("21b8916c-f28e-11d2-a473-00c04f8ef448"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    interface IAssemblyEnum
    {
        [PreserveSig]
        int GetNextAssembly(
            [In] IntPtr pvReserved,
            out IAssemblyName ppName,
            [In] Int32 flags);

        [PreserveSig]
        int Reset();

        [PreserveSig]
        int Clone(out IAssemblyEnum ppEnum);
    }
}
