/*
 * Unsigned option bits that match the uint flOptions field of the init block and combine by OR.
 */
namespace Obrotro.Win32.ObjectPicker {
    internal enum DsopInitInfoFlags : uint {
        Multiselect = 0x00000001,
        SkipTargetComputerDCCheck = 0x00000002
    }
}
