/*
 * Flag bits for a directory browse dialog, combined with bitwise OR.
 */
namespace Obrotro.Win32.ObjectPicker;

using System;

[Flags]
internal enum Dsbi {
    None = 0,
    NoButtons = 0x00000001,
    NoLines = 0x00000002,
    NoLinesAtRoot = 0x00000004,
    CheckBoxes = 0x00000100,
    NoRoot = 0x00010000,
    IncludeHidden = 0x00020000,
    ExpandOnOpen = 0x00040000,
    /// <summary>
    /// Also carries the NoRoot bit, giving 0x00090000, so a test for NoRoot is true whenever
    /// EntireDirectory is set.
    /// </summary>
    EntireDirectory = 0x00080000 | NoRoot,
    ReturnFormat = 0x00100000,
    HasCredentials = 0x00200000,
    IgnoreTreatAsLeaf = 0x00400000,
    SimpleAuthenticate = 0x00800000,
    ReturnObjectClass = 0x01000000,
}
