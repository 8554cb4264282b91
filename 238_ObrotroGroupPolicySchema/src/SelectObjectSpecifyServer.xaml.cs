/*
 * Window wrapping a view model built from a script; after the dialog closes, callers read that
 * view model's Items.
 */
using System.Collections.ObjectModel;
using System.Windows;

namespace Obrotro.GroupPolicy.Schema
{
    public partial class SelectObjectSpecifyServer: Window
    {
        public SelectObjectSpecifyServer(string script)
        {
            InitializeComponent();
            // The view model ends the dialog by passing a result that is assigned to DialogResult.
            DataContext = _viewModel = new SelectObjectSpecifyServerViewModel(script, result => DialogResult = result);
        }

        public ObservableCollection<object> Items
        {
            get { return _viewModel.Items; }
        }

        protected override void OnSourceInitialized(System.EventArgs e)
        {
            base.OnSourceInitialized(e);

            // Unless placed manually, a negative position such as Left = -40 is clamped to 0.
            if (WindowStartupLocation != WindowStartupLocation.Manual)
            {
                if (Left < 0)
                    Left = 0;

                if (Top < 0)
                    Top = 0;
            }
        }

        private SelectObjectSpecifyServerViewModel _viewModel;
    }
}
