using System;
using System.Runtime.InteropServices;

namespace Obrotro.Win32.ObjectPicker
{
    /// <summary>
    /// The information about the object the user has selected in the dialog box.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
    internal struct DSSelection
    {
        /// <summary>
        /// A <see langword="string"/> that contains the name of the selected object.
        /// </summary>
        [MarshalAs(UnmanagedType.LPWStr)]
        public string pwzName;

        /// <summary>
        /// A <see langword="string"/> that contains the ADSI path for the object, including the OLE DS provider and the server name to bind with.
        /// </summary>
        [MarshalAs(UnmanagedType.LPWStr)]
        public string pwzADsPath;

        /// <summary>
        /// A <see langword="string"/> that contains the object class of the object.
        /// </summary>
        [MarshalAs(UnmanagedType.LPWStr)]
        public string pwzClass;

        /// <summary>
        /// A <see langword="string"/> that contains the user principal name (UPN) for object, if it has one.
        /// </summary>
        [MarshalAs(UnmanagedType.LPWStr)]
        public string pwzUPN;

        /// <summary>
        /// An array of VARIANT structures that contains all the requested and fetched attributes for the object. If no attributes were requested, it can be <see langword="null"/>.
        /// Each attribute is provided in clpASF clipboard format if it is present. 
        /// </summary>
        public IntPtr pvarFetchedAttributes;

        /// <summary>
        /// Specifies the location of the object.
        /// </summary>
        public uint flScopeType;
    }
}
