using System;

namespace Obrotro.Win32.ObjectPicker
{
    /// <summary>
    /// Specifies flags that control the Directory Objects dialog box for picking directory service objects.
    /// </summary>
    [Flags]
    internal enum Dsbi
    {
        /// <summary>
        /// No flags set (0x00000000)
        /// </summary>
        None = 0,

        /// <summary>
        /// Buttons are not displayed next to tree expansion nodes (0x00000001)
        /// </summary>
        NoButtons = 1 << 0,

        /// <summary>
        /// Lines are not displayed to illustrate the hierarchies (0x00000002)
        /// </summary>
        NoLines = 1 << 1,

        /// <summary>
        /// Lines are not displayed to illustrate the hierarchies related to the root object
        /// </summary>
        NoLinesAtRoot = 1 << 2,

        /// <summary>
        /// Checkboxes are displayed next to the items in the tree. 
        /// If this flag is not present, the checkboxes are not displayed in the tree.
        /// 
        /// This flag is ignored on Microsoft Windows 95, Windows 98, Windows NT 4.0 with Internet Explorer 4.0, and earlier operating system versions.
        /// </summary>
        CheckBoxes = 1 << 8,

        /// <summary>
        /// The tree used to select the directory object does not display a root object (bit 0001 0000 0000 0000 0000)
        /// </summary>
        NoRoot = 1 << 16,

        /// <summary>
        /// Hidden directory objects are displayed. If this flag is not present, hidden directory objects are not displayed (bit 0010 0000 0000 0000 0000)
        /// </summary>
        IncludeHidden = 1 << 17,

        /// <summary>
        /// Automatically expand the root node (bit 0100 0000 0000 0000 0000)
        /// </summary>
        ExpandOnOpen = 1 << 18,

        /// <summary>
        /// If this flag is present, the tree uses the DSPROVIDER_ADVANCED value to browse the directory. 
        /// Otherwise, if this flag is not present or there is no provider registration, the tree uses the DSPROVIDER_UNIVERSAL value to browse the directory. 
        /// 
        /// This flag is ignored on Microsoft Windows 95, Windows 98, Windows NT 4.0 with Internet Explorer 5, and earlier operating system versions.
        /// (bit 1001 0000 0000 0000 0000)
        /// </summary>
        EntireDirectory = NoRoot | 1 << 19,

        /// <summary>
        /// Causes the struct member AdsPath to receive the ADSI path of the selected object. 
        /// 
        /// This flag is ignored on Windows 95, Windows 98, Windows NT 4.0 with Internet Explorer 5, and earlier operating system versions.
        /// The lpcwszClassName member does not receive the object class. To get the object class from the returned path, use the generic ADSI provider.
        /// (bit 0001 0000 0000 0000 0000 0000)
        /// </summary>
        ReturnFormat = 1 << 20,

        /// <summary>
        /// When pszCreds is NULL, the current thread Security context is used when the ADsOpenObject function is called internally by the dialog box. 
        /// 
        /// Setting this flag is ignored on Windows 95, Windows 98, Windows NT 4.0 with Internet Explorer 5, and earlier operating system versions.
        /// </summary>
        HasCredentials = 1 << 21,

        /// <summary>
        /// Indicates that properties designated by ADS_OBJECT_BOUND should not be considered when determining whether the target is identified and displayable as a leaf object in the dialog box
        /// 
        /// This flag is ignored on Windows 95, Windows 98, Windows NT 4.0 with Internet Explorer 5, and earlier operating system versions.
        /// (bit 0100 0000 0000 0000 0000 0000)
        /// </summary>
        IgnoreTreatAsLeaf = 1 << 22,

        /// <summary>
        /// Always display a logon dialog box to the user even if credentials are not needed; credentials can be passed in pCreds 
        /// (bit 1000 0000 0000 0000 0000 0000)
        /// </summary>
        SimpleAuthenticate = 1 << 23,

        /// <summary>
        /// The DSBITEM structure's pszObjectClass value should be filled in if possible, even if it wasn't originally in the DSBI_RETURNFORMAT. 
        /// Use DSBITEM mask bits to detect whether this is present as DsBrowseForContainer only fills out the fields specified in the mask. In the 
        /// case of DsBrowseForContainer, DSBI_RETURNFORMAT must be specified to make use of this flag. 
        /// (bit 0001 0000 0000 0000 0000 0000 0000)
        /// </summary>
        ReturnObjectClass = 1 << 24,
    }
}
