using System;
using System.Runtime.InteropServices;
using System.Diagnostics.CodeAnalysis;

namespace Obrotro.Win32.ObjectPicker
{
    /// <summary>
    /// This structure brings information used to display the "directory objects" dialog box and directs Explorer's display of the namespace.
    /// On returning from this function, the structure receives information about the item that the user selected.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    [SuppressMessage("Microsoft.Design", "CA1049:TypesThatOwnNativeResourcesShouldBeDisposable", Justification = "Since this is a struct, it can't have a finalizer, so putting the dispose logic here still leaves a potential leak.  Instead this resource is cleaned up in DsSingleContainerBrowser.")]
    internal struct DsBrowseInfo
    {
        /// <summary>
        /// The size, in bytes, of the structure.
        /// </summary>
        public int StructSize;

        /// <summary>
        /// The window handle to the dialog box. This member may be <see cref="IntPtr.Zero"/>, but should be set to a valid handle if possible.
        /// </summary>
        public IntPtr DlgOwner;

        /// <summary>
        /// The address of a null-terminated string to use as the caption of the dialog box. If this parameter is <see langword="null"/>, a default caption is used.
        /// </summary>
        public string DlgCaption;

        /// <summary>
        /// The address of a null-terminated string to be displayed above the tree view control in the dialog box. This string can be used to specify instructions to the user.
        /// </summary>
        public string TreeViewTitle;
        
        /// <summary>
        /// The address of an item identifier list that specifies the root object.
        /// The calling application must free this item identifier list when it is no longer needed by calling the IMalloc::Free member function.
        /// </summary>
        public IntPtr RootPath;

        /// <summary>
        /// The path of the selected object.
        /// </summary>
        public string Path;

        /// <summary>
        /// The size, in WCHAR, of the buffer pointed to by <see cref="Path"/> member.
        /// </summary>
        public int PathSize;

        /// <summary>
        /// Flags that specify the options for the dialog box.
        /// </summary>
        public Dsbi Flags;

        /// <summary>
        /// The address of an application-defined filter callback function that is called for the object that opens the dialog box. The <see cref="Callback"/> member can be <see langword="null"/>.
        /// </summary>
        public BffCallback Callback;

        /// <summary>
        /// An application-defined value that the dialog box passes to the filter callback function, if one is specified.
        /// </summary>
        public IntPtr LParam;

        /// <summary>
        /// The format in which to return the object selected. 
        /// This member applies only if the dialog box is supposed to return something.
        /// </summary>
        public AdsFormat ReturnFormat;

        /// <summary>
        /// The logon name of the user whose credentials are specified in the <see cref="Password"/> member.
        /// </summary>
        public string UserName;

        /// <summary>The password of the user specified in <see cref="UserName"/>.</summary>
        public IntPtr Password;

        /// <summary>
        /// The object class to be selected and highlighted in the dialog box. 
        /// This member applies only if DSBI_HASCREDENTIALS is set.
        /// </summary>
        public string ObjectClass;

        /// <summary>
        /// The size, in WCHAR, of the buffer pointed to by <see cref="ObjectClass"/> member.
        /// </summary>
        public int ObjectClassSize;
    }
}
