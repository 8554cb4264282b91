using System;
using System.Windows.Forms;

namespace Obrotro.Console.CommonControls.DazzleResources
{
    /// <summary>
    /// View interface for a dialog window in a UI workflow.
    /// </summary>
    public interface IMmcDialogView
    {
        /// <see cref="System.Windows.Forms.Form.DialogResult"/>
        DialogResult DialogResult { get; set; }

        /// <see cref="System.Windows.Forms.Form"/>
        Form Window { get; }

        /// <see cref="System.Windows.Forms.Form.Close"/>
        void Close();
    }
}
