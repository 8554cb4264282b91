using System;

namespace Obrotro.WindowsInstaller
{
    /// <summary>
    /// Provides the data to MessageBox events.
    /// </summary>
    public sealed class InstallerMessageBoxEventArgs : InstallerEventArgs
    {
        private string _text;
        private InstallMessageBoxButtons _buttons;
        private InstallMessageBoxIcon _icon;
        private InstallMessageBoxDefaultButton _defaultButton;
        private InstallMessageBoxOptions _options;
        /// <summary>
        /// Defaults to OK, so if no handler sets a result the message box counts as answered with
        /// OK.
        /// </summary>
        private InstallMessageBoxResult _result = InstallMessageBoxResult.OK;

        /// <summary>
        /// Initializes a new instance of the <see cref="InstallerMessageBoxEventArgs"/> class.
        /// </summary>
        /// <param name="text">The text.</param>
        /// <param name="buttons">The message box buttons and push buttons.</param>
        /// <param name="icon">The message box icon.</param>
        /// <param name="defaultButton">The message box default button.</param>
        /// <param name="options">The message box buttons and icon options.</param>
        public InstallerMessageBoxEventArgs(string text, InstallMessageBoxButtons buttons, InstallMessageBoxIcon icon, InstallMessageBoxDefaultButton defaultButton, InstallMessageBoxOptions options)
        {
            // Only the text is validated. The button, icon, default-button and option values are
            // stored unchecked.
            if (text == null)
                throw new ArgumentNullException("text");
            if (text.Length == 0)
                throw new ArgumentException(Properties.Resources.Exception_EmptyString("text"));

            _text = text;
            _buttons = buttons;
            _icon = icon;
            _defaultButton = defaultButton;
            _options = options;
        }

        /// <summary>
        /// Gets the text to display within the Message Box.
        /// </summary>
        public string Text
        {
            get { return _text; }
        }

        /// <summary>
        /// Gets the message box buttons and push buttons.
        /// </summary>
        public InstallMessageBoxButtons Buttons
        {
            get { return _buttons; }
        }

        /// <summary>
        /// Gets the message box icon.
        /// </summary>
        public InstallMessageBoxIcon Icon
        {
            get { return _icon; }
        }

        /// <summary>
        /// Gets the message box default button.
        /// </summary>
        public InstallMessageBoxDefaultButton DefaultButton
        {
            get { return _defaultButton; }
        }

        /// <summary>
        /// Gets the message box buttons and icon options.
        /// </summary>
        public InstallMessageBoxOptions Options
        {
            get { return _options; }
        }

        /// <summary>
        /// Gets or sets the result.
        /// </summary>
        public InstallMessageBoxResult Result
        {
            get { return _result; }
            // Settable so the event handler can report which button was chosen back to the code
            // that raised the event.
            set { _result = value; }
        }
    }
}
