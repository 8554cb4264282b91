/*
 * A COM interface for a single install reference. GetReference returns its data as a raw IntPtr,
 * which the caller must marshal into a managed structure itself.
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

    [ComImport, Guid("582dac66-e678-449f-aba6-6faaec8a9394"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    interface IInstallReferenceItem
    {
        [PreserveSig]
        int GetReference(
            out IntPtr pRefData,
            [In] Int32 flags,
            [In] IntPtr pvReserced);
    }
}
