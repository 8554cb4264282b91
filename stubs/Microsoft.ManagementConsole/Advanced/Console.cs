// Stand-in for the management console host's console object (Microsoft.ManagementConsole.Advanced):
// it shows a snap-in's Windows Forms dialogs modal to the console; here there is no console window,
// so they are shown on their own.
using System.Windows.Forms;

namespace Microsoft.ManagementConsole.Advanced
{
    public class Console
    {
        public DialogResult ShowDialog(Form form)
        {
            return form.ShowDialog();
        }

        public DialogResult ShowDialog(CommonDialog dialog)
        {
            return dialog.ShowDialog();
        }
    }
}
