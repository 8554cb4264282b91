namespace Obrotro.GroupPolicy.Schema
{
    using System.Windows;
    using System.Windows.Controls;

    public partial class SimpleNumericView : UserControl
    {
        /// <summary>
        /// Initializes a new instance of the SimpleNumericView class.
        /// </summary>
        /// <param name="viewModel">The viewmodel being bound to this control.</param>
        public SimpleNumericView(SimpleNumericViewModel viewModel)
        {
            // FormattedValue is computed on each read, so this view shows the value from when the
            // binding last updated.
            this.InitializeComponent();
            this.DataContext = viewModel;
        }
    }
}
