/*
 * Has one ShowDialog overload for each dialog kind: a WPF window, a WinForms form, a common
 * dialog, or a host component. Each overload returns a bool.
 */
namespace Obrotro.Windows;

using System.Windows.Forms;

public interface IDialogHost {
    bool ShowDialog(System.Windows.Window dialog);

    bool ShowDialog(Form dialog);

    bool ShowDialog(CommonDialog dialog);

    bool ShowDialog(IDialogHostComponent component);
}
