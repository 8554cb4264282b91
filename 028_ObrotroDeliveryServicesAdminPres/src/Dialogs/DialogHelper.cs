namespace Obrotro.DeliveryServices.Admin.Presentation.Dialogs
{
    using System;
    using System.Runtime.InteropServices;

    /// <summary>
    /// The Windows calls that the dialog hosts make to find a window's owner.
    /// </summary>
    internal static class DialogHelper
    {
        [DllImport("user32.dll", EntryPoint = "GetWindowLong")]
        internal static extern IntPtr GetWindowLong(HandleRef hWnd, int index);
    }
}
