/*
 * Bit flags, each a distinct power of two, so options combine with bitwise OR.
 */
namespace Obrotro.Win32.ObjectPicker;

using System;

[Flags]
internal enum DSQueryInitParamsFlags
{
    NOSAVE = 1,
    SAVELOCATION = 2,
    SHOWHIDDENOBJECTS = 4,
    ENABLEADMINFEATURES = 8,
    ENABLEADVANCEDFEATURES = 16,
    HASCREDENTIALS = 32,
    NOCHOOSECOLUMNS = 64,
}
