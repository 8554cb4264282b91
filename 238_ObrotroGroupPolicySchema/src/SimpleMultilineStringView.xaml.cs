namespace Obrotro.GroupPolicy.Schema
{
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// The read-only view for a multiline SoC string.
    /// </summary>
    public partial class SimpleMultilineStringView : UserControl
    {
        /// <summary>
        /// Initializes a new instance of the SimpleMultilineStringView class.
        /// </summary>
        /// <param name="viewModel">The SimpleMultilineStringViewModel.</param>
        public SimpleMultilineStringView(SimpleMultilineStringViewModel viewModel)
        {
            // The view model is only read here, through the binding to Text.
            this.InitializeComponent();
            this.DataContext = viewModel;
        }
    }
}
