namespace Obrotro.GroupPolicy.Schema
{
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// The read-only view for a SoC multiple text string setting.
    /// </summary>
    public partial class SimpleMultiStringView : UserControl
    {
        /// <summary>
        /// Initializes a new instance of the SimpleMultiStringView class.
        /// </summary>
        /// <param name="viewModel">The SimpleMultiStringViewModel to be bound to the Read-Only View.</param>
        public SimpleMultiStringView(SimpleMultiStringViewModel viewModel)
        {
            // The read-only view binds to StringListView, the joined form of the list.
            this.InitializeComponent();
            this.DataContext = viewModel;
        }
    }
}
