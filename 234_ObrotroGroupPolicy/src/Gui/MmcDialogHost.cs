using System;
using System.Windows;
using System.Windows.Forms;
using Obrotro.Windows;

namespace Obrotro.GroupPolicy.Gui
{
    /// <summary>
    /// Shows dialogs for views hosted in the management console: Windows Forms dialogs through
    /// the console, so they are modal to it; WPF windows and other components on their own.
    /// </summary>
    public class MmcDialogHost : IDialogHost
    {
        private readonly Microsoft.ManagementConsole.Advanced.Console _console;

        public MmcDialogHost(Microsoft.ManagementConsole.Advanced.Console console)
        {
            _console = console;
        }

        public bool ShowDialog(Window dialog)
        {
            return dialog.ShowDialog() == true;
        }

        public bool ShowDialog(Form dialog)
        {
            var result = _console.ShowDialog(dialog);
            return result == DialogResult.OK || result == DialogResult.Yes;
        }

        public bool ShowDialog(CommonDialog dialog)
        {
            return _console.ShowDialog(dialog) == DialogResult.OK;
        }

        public bool ShowDialog(IDialogHostComponent component)
        {
            return component.Show(IntPtr.Zero);
        }
    }
}
