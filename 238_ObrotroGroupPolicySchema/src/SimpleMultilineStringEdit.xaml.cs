namespace Obrotro.GroupPolicy.Schema
{
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// The Edit view for a multiline SoC string.
    /// </summary>
    public partial class SimpleMultilineStringEdit : UserControl
    {
        /// <summary>
        /// Initializes a new instance of the SimpleMultilineStringEdit class.
        /// </summary>
        /// <param name="viewModel">The SimpleMultilineStringViewModel.</param>
        public SimpleMultilineStringEdit(SimpleMultilineStringViewModel viewModel)
        {
            // The view model becomes the DataContext, so the XAML bindings to Label and Text
            // resolve against it.
            this.InitializeComponent();
            this.DataContext = viewModel;
        }
    }
}
