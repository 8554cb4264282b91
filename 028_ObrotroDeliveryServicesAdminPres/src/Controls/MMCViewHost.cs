namespace Obrotro.DeliveryServices.Admin.Presentation.Controls
{
    using System.Windows.Forms;
    using System.Windows.Forms.Integration;
    using Microsoft.ManagementConsole;

    /// <summary>
    /// The Windows Forms control that a form view shows for a WPF view: it makes the WPF control,
    /// fills itself with it, and passes the view on to it.
    /// </summary>
    /// <typeparam name="TView">The WPF control of the view.</typeparam>
    public class MMCViewHost<TView> : UserControl, IFormViewControl
        where TView : System.Windows.Controls.UserControl, IFormViewControl, new()
    {
        /// <summary>
        /// Gets the hosted WPF control, once the view has initialised this host.
        /// </summary>
        public TView View { get; private set; }

        public void Initialize(FormView view)
        {
            View = new TView();
            Controls.Add(new ElementHost { Dock = DockStyle.Fill, Child = View });
            View.Initialize(view);
        }
    }
}
