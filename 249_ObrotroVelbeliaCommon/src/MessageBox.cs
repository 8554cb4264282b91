using System;

namespace Obrotro.Velbelia.Common
{
    /// <summary>Message box category settings.</summary>
    public enum MessageBoxCategory
    {
        /// <summary>Informational message.</summary>
        Information = 0,

        /// <summary>Warning message.</summary>
        Warning = 1,

        /// <summary>Error message.</summary>
        Error = 2
    }

    /// <summary>Message box result options.</summary>
    public enum MessageBoxResult
    {
        /// <summary>Yes.</summary>
        Yes = 0,

        /// <summary>No.</summary>
        No = 1,

        /// <summary>OK.</summary>
        OK = 2
    }

    /// <summary>Message box button settings.</summary>
    public enum MessageBoxType
    {
        /// <summary>Yes or No.</summary>
        YesNo = 0,

        /// <summary>OK.</summary>
        OK = 1
    }

    /// <summary>
    /// <para>Console message box.</para>
    /// <para>
    /// Provides a wrapper around System.Windows.Forms.MessageBox, resulting in
    /// Velbelia messages suitable for production environments.
    /// </para>
    /// </summary>
    public class MessageBox
    {
        #region Public Constructors

        /// <summary>Create a console MessageBox instance</summary>
        public MessageBox()
        {
            ButtonType = MessageBoxType.OK;
            Category = MessageBoxCategory.Information;
            Message = string.Empty;
            // Silent defaults to true, so a freshly constructed instance never shows a dialog;
            // Show only logs and returns the default result until Silent is set to false.
            Silent = true;
            Title = string.Empty;
        }

        #endregion Public Constructors

        #region Public Properties

        /// <summary>
        /// Option button settings for a message box.
        /// Either OK, or Yes and No
        /// </summary>
        public MessageBoxType ButtonType { get; set; }

        /// <summary>Category of the MessageBox message to create.</summary>
        public MessageBoxCategory Category { get; set; }

        /// <summary>Text to display on the MessageBox.</summary>
        public string Message { get; set; }

        /// <summary>Display the message box if set to false.</summary>
        public bool Silent { get; set; }

        /// <summary>Title of the MessageBox message.</summary>
        public string Title { get; set; }

        #endregion Public Properties

        #region Public Methods

        /// <summary>Show a MessageBox with OK or Yes and No options.</summary>
        /// <returns>The clicked option, or the default for the button type when silent</returns>
        public MessageBoxResult Show()
        {
            // The default depends on ButtonType: Yes for YesNo and OK for OK, so a silent Yes/No
            // prompt counts as agreement.
            return (Show(DefaultResult()));
        }

        /// <summary>Show a MessageBox with OK or Yes and No options.</summary>
        /// <returns>The clicked option, or the given default result when silent</returns>
        public MessageBoxResult Show(MessageBoxResult defaultResult)
        {
            // When silent, the caller's defaultResult is returned and logged unchanged, even if it
            // does not match the button type, for example No with OK buttons.
            var result = defaultResult;
            if (!Silent)
            {
                // This blocks the calling thread until the user closes the dialog, so the log
                // entry is only written after an answer is given.
                var diagResult =
                    System.Windows.Forms.MessageBox.Show(Message,
                        Title,
                        MessageBoxTypeToButtons(ButtonType),
                        MessageBoxCategoryToIcon(Category));
                result = DialogResultToMessageBoxResult(diagResult);
            }

            // The log entry is written whether or not the dialog was shown, so silent runs still
            // record the answer that was assumed.
            VelbeliaLog.Instance.Write(MessageBoxCategoryToLogCategory(Category),
                "VELBELIA message box. Title: {0}. Message: {1}. Result: {2}",
                Title,
                Message,
                result.ToString());
            return (result);
        }

        private MessageBoxResult DefaultResult()
        {
            switch (ButtonType)
            {
                case MessageBoxType.YesNo:
                    return MessageBoxResult.Yes;
                case MessageBoxType.OK:
                    return MessageBoxResult.OK;
                // An out-of-range ButtonType falls back to OK, which matches the OK buttons that
                // MessageBoxTypeToButtons picks for the same value.
                default:
                    return MessageBoxResult.OK;
            }
        }

        private static System.Windows.Forms.MessageBoxButtons
            MessageBoxTypeToButtons(MessageBoxType ButtonType)
        {
            switch (ButtonType)
            {
                case MessageBoxType.OK:
                    return System.Windows.Forms.MessageBoxButtons.OK;

                case MessageBoxType.YesNo:
                    return System.Windows.Forms.MessageBoxButtons.YesNo;

                default:
                    return System.Windows.Forms.MessageBoxButtons.OK;
            }
        }

        private static System.Windows.Forms.MessageBoxIcon
            MessageBoxCategoryToIcon(MessageBoxCategory Category)
        {
            switch (Category)
            {
                case MessageBoxCategory.Information:
                    return System.Windows.Forms.MessageBoxIcon.Asterisk;

                case MessageBoxCategory.Warning:
                    return System.Windows.Forms.MessageBoxIcon.Exclamation;

                case MessageBoxCategory.Error:
                    return System.Windows.Forms.MessageBoxIcon.Hand;

                default:
                    return System.Windows.Forms.MessageBoxIcon.Asterisk;
            }
        }

        private static LogCategory MessageBoxCategoryToLogCategory(MessageBoxCategory Category)
        {
            switch (Category)
            {
                case MessageBoxCategory.Information:
                    return LogCategory.Information;

                case MessageBoxCategory.Warning:
                    return LogCategory.Warning;

                case MessageBoxCategory.Error:
                    return LogCategory.Error;

                // Unknown categories are logged as errors, while MessageBoxCategoryToIcon shows
                // them with the information icon, so the icon and the log level can differ for
                // out-of-range values.
                default:
                    return LogCategory.Error;
            }
        }

        private static MessageBoxResult
            DialogResultToMessageBoxResult(System.Windows.Forms.DialogResult diagResult)
        {
            switch (diagResult)
            {
                case System.Windows.Forms.DialogResult.OK:
                    return MessageBoxResult.OK;

                case System.Windows.Forms.DialogResult.Yes:
                    return MessageBoxResult.Yes;

                case System.Windows.Forms.DialogResult.No:
                    return MessageBoxResult.No;

                // Any dialog result other than OK, Yes or No falls back to OK, which callers
                // checking for Yes or No will treat as neither.
                default:
                    return MessageBoxResult.OK;
            }
        }

        #endregion Public Methods
    }
}
