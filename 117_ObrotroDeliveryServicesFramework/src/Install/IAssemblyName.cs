/*
 * A COM interface over a single assembly name, with raw HRESULT returns through PreserveSig. The
 * buffer methods pass a size both ways: GetDisplayName and GetName take a StringBuilder and a ref
 * character count, and GetProperty takes a ref byte count, each passed in and back out.
 */
namespace Obrotro.DeliveryServices.Framework.Install
{
    #region Namespaces

    using System;
    using System.Runtime.InteropServices;
    using System.Security.Permissions;
    using System.Text;

    using Obrotro.DeliveryServices.Framework.Properties;

    using Trace = System.Diagnostics.Trace;
    #endregion

    [ComImport, Guid("CD193BC0-B4BC-11d2-9833-00C04FC31D2E"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    interface IAssemblyName
    {
        [PreserveSig]
        int SetProperty(
            [In] Int32 PropertyId,
            [In] IntPtr pvProperty,
            [In] Int32 cbProperty);

        [PreserveSig]
        int GetProperty(
            [In] Int32 PropertyId,
            [In] IntPtr pvProperty,
            [In, Out] ref Int32 pcbProperty);

        [PreserveSig]
        int Finalize();

        /// <summary>
        /// displayFlags is a plain Int32, so AssemblyNameDisplayFlags values need a cast before
        /// they are passed here.
        /// </summary>
        [PreserveSig]
        int GetDisplayName(
            [In, Out] StringBuilder pDisplayName,
            [In, Out] ref Int32 pccDisplayName,
            [In] Int32 displayFlags);

        /// <summary>
        /// This placeholder keeps its vtable slot, because COM methods are matched by declaration
        /// order and not by name.
        /// </summary>
        [PreserveSig]
        int Reserved(
            ref Guid guid,
            [In] Object punkReserved1,
            [In] Object punkReserved2,
            [In] String opaqueString,
            [In] Int64 llFlags,
            [In] IntPtr pvReserved,
            [In] Int32 cbReserved,
            out IntPtr ppv);

        [PreserveSig]
        int GetName(
            [In, Out] ref Int32 pccBuffer,
            [In, Out] StringBuilder pwzName);

        /// <summary>
        /// The version comes back as two Int32 halves.
        /// </summary>
        [PreserveSig]
        int GetVersion(
            [Out] out Int32 versionHi,
            [Out] out Int32 versionLow);

        [PreserveSig]
        int IsEqual(
            [In] IAssemblyName pAsmName,
            [In] Int32 cmpFlags);

        [PreserveSig]
        int Clone(out IAssemblyName pAsmName);
    }
}
