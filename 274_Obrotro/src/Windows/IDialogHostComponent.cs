/*
 * A component that is shown against a native parent window handle and reports a bool.
 */
namespace Obrotro.Windows;

using System;

public interface IDialogHostComponent {
    bool Show(IntPtr parentHandle);
}
