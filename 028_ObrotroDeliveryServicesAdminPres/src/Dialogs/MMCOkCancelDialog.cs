namespace Obrotro.DeliveryServices.Admin.Presentation.Dialogs
{
    using Obrotro.Console.CommonControls.DazzleResources;
    using Obrotro.DeliveryServices.Admin.Utils;

    /// <summary>
    /// An OK/Cancel dialog body whose view model is typed; the XAML dialogs derive from it and the
    /// MMC dialog host shows them.
    /// </summary>
    /// <typeparam name="TViewModel">The dialog's view model.</typeparam>
    public class MMCOkCancelDialog<TViewModel> : OkCancelDialog
        where TViewModel : class, IOkCancelDialogViewModel
    {
        /// <summary>
        /// Gets or sets the view model, which is the dialog's data context.
        /// </summary>
        public new TViewModel ViewModel
        {
            get { return DataContext as TViewModel; }
            set { DataContext = value; }
        }

        /// <summary>
        /// Makes the view model from the container.
        /// </summary>
        protected void InitializeViewModel()
        {
            ViewModel = IoC.Resolve<TViewModel>();
        }
    }
}
