namespace Obrotro.GroupPolicy.Schema
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;

    public partial class SimpleNumericEdit : UserControl
    {
        /// <summary>
        /// Initializes a new instance of the SimpleNumericEdit class.
        /// </summary>
        /// <param name="viewModel">The viewmodel being bound to this control.</param>
        public SimpleNumericEdit(SimpleNumericViewModel viewModel)
        {
            this.InitializeComponent();
            this.DataContext = viewModel;
        }

        /// <summary>
        /// Determine if the input character is valid. Handles masking out of unwanted input.
        /// </summary>
        /// <param name="sender">The TextBox where the input is taking place.</param>
        /// <param name="e">Details about the input.</param>
        private void textBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // The caret position matters because a minus sign is allowed only as the first
            // character.
            TextBox textBox = sender as TextBox;

            SimpleNumericViewModel.PreviewTextInput(textBox.CaretIndex, e);
        }

        /// <summary>
        /// Handles the use of CTRL-V pasting of any content into the control.
        /// </summary>
        /// <param name="sender">The TextBox where the paste is taking place.</param>
        /// <param name="e">Details about the paste.</param>
        private void PastingHandler(object sender, DataObjectPastingEventArgs e)
        {
            // Only string content can be pasted; anything else is rejected outright.
            if (e.DataObject.GetDataPresent(typeof(string)))
            {
                string text = (string)e.DataObject.GetData(typeof(string));
                // The pasted text is checked by itself, not merged with the box's current text.
                if (SimpleNumericViewModel.IsTextValid(text) == false)
                {
                    e.CancelCommand();
                }
            }
            else
            {
                e.CancelCommand();
            }
        }
    }
}
