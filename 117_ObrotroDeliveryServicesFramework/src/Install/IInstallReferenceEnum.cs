/*
 * A COM interface that yields install references one at a time through
 * GetNextInstallReferenceItem, each as an IInstallReferenceItem. PreserveSig returns HRESULT ints
 * for the caller to check.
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

    [ComImport, Guid("56b1a988-7c0c-4aa2-8639-c3eb5a90226f"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    interface IInstallReferenceEnum
    {
        [PreserveSig]
        int GetNextInstallReferenceItem(
            out IInstallReferenceItem ppRefItem,
            [In] Int32 flags,
            [In] IntPtr pvReserced);
    }
}
