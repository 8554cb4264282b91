using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace Obrotro.DeliveryServices.Admin.Wing.Common.Dialogs
{
    public partial class EditServerFarmFormControl : Presentation.Dialogs.MMCOkCancelDialog<EditServerFarmViewModel>
    {
        /// <summary>
        /// ViewModel exists only after InitializeViewModel, so the Dispatcher assignment must
        /// follow it.
        /// </summary>
        public EditServerFarmFormControl()
        {
            InitializeComponent();
            InitializeViewModel();

            //required to ensure that items sourced in a CollectionViewSource
            //are sourced on the Dispatcher we will use this in the background thread
            ViewModel.Dispatcher = Dispatcher;
        }
    }
}
