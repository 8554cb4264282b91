using System.Windows.Controls;

namespace Obrotro.GroupPolicy.Schema
{
    /// <summary>
    /// Interaction logic for View.xaml.
    /// </summary>
    public partial class SimpleStringView : UserControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SimpleStringView"/> class.
        /// </summary>
        public SimpleStringView(SimpleStringViewModel viewModel)
        {
            // The TextBlock binds to FormattedValue once the data context is set. No change
            // notification is raised for that name, so the text shows what it was when first read.
            InitializeComponent();
            ViewModel = viewModel;
            DataContext = ViewModel;
        }

        /// <summary>
        /// Gets or sets ViewModel is the ViewModel bound to this View.
        /// </summary>
        private SimpleStringViewModel ViewModel { get; set; }
    }
}
