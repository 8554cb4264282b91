/*
 * Enumerations for the button sets a message box can show, the answer a user gave, and its icon.
 */
namespace Obrotro.Velbelia.Common
{
    public enum VelbeliaMessageBoxType
    {
        OK,
        OKCancel,
        YesNo,
        YesNoCancel
    }

    public enum VelbeliaMessageBoxResult
    {
        None,
        OK,
        Cancel,
        Yes,
        No
    }

    public enum VelbeliaMessageBoxIcon
    {
        Information,
        Warning,
        Error
    }
}
