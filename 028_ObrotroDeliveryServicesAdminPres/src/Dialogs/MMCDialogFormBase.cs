namespace Obrotro.DeliveryServices.Admin.Presentation.Dialogs
{
    using System.Windows.Forms;

    /// <summary>
    /// The Windows Forms dialog that hosts a console dialog body, whatever its view model: what
    /// the console shows and code that only shows a dialog takes.
    /// </summary>
    public class MMCDialogFormBase : Form
    {
    }
}
