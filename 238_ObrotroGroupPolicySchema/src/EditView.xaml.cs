using System.Windows.Controls;

namespace Obrotro.GroupPolicy.Schema
{
    /// <summary>
    /// Interaction logic for EditView.xaml.
    /// </summary>
    public partial class SimpleStringEdit : UserControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SimpleStringEdit"/> class. 
        /// </summary>
        public SimpleStringEdit(SimpleStringViewModel viewModel)
        {
            // InitializeComponent must run before the data context is set, because it creates the
            // bound TextBox. Each keystroke then writes Value through to the setting object.
            InitializeComponent();
            ViewModel = viewModel;
            DataContext = ViewModel;
        }

        /// <summary>
        /// Gets or sets ViewModel is the ViewModel bound to this View.
        /// </summary>
        public SimpleStringViewModel ViewModel { get; set; }
    }
}
