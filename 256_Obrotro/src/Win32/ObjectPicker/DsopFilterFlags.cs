using System.Runtime.InteropServices;

namespace Obrotro.Win32.ObjectPicker
{
    /// <summary>
    /// The filter for the DSOP_FILTER_FLAGS structure modifies the object types that are displayed in the dialog box. 
    /// The client of the object picker assigns one or more values from the DSOP_DOWNLEVEL_FILTER_FLAGS enumerated type to the flDownlevel member of the DSOP_FILTER_FLAGS structure to define the downlevel object display filter.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
    internal struct DsopFilterFlags
    {
        /// <summary>
        /// Field order and types must match the native layout, because the struct is marshalled
        /// sequentially. Reordering these fields corrupts the data passed to the dialog.
        /// </summary>
        public Dsop_UPLEVEL_FILTER_FLAGS Uplevel;
        public uint flDownlevel;
    }
}
