using System;

namespace Obrotro.Win32.ObjectPicker
{
    /// <summary>
    /// Defines initialization settings for the dialog box.
    /// </summary>
    [Flags]
    internal enum DSQueryInitParamsFlags
    {
        /// <summary>
        /// Do not use saved locations or column settings.
        /// </summary>
        NOSAVE = 0x01,
        /// <summary>
        /// Use the last saved query location and display columns.
        /// </summary>
        SAVELOCATION = 0x02,

        /// <summary>
        /// Show hidden objects in the dialog box.
        /// </summary>
        SHOWHIDDENOBJECTS = 0x04,

        /// <summary>
        /// Show administrative objects in the dialog box.
        /// </summary>
        ENABLEADMINFEATURES = 0x08,

        /// <summary>
        /// Show advanced objects in the dialog box.
        /// </summary>
        ENABLEADVANCEDFEATURES = 0x10,

        /// <summary>
        /// Use credentials object supplied in pCredsbuffer .
        /// </summary>
        HASCREDENTIALS = 0x20,

        /// <summary>
        /// Disable "Choose Columns..."
        /// </summary>
        NOCHOOSECOLUMNS = 0x40,
    }
}
