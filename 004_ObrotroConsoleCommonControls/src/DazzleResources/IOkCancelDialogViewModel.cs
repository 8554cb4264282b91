using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Forms;

namespace Obrotro.Console.CommonControls.DazzleResources
{
    /// <summary>
    /// View model for a dialog window with Ok and Cancel buttons.
    /// </summary>
    public interface IOkCancelDialogViewModel
    {
        #region Fields

        string OkText { get; }

        string CancelText { get; }

        ICommand OkCommand { get; }

        ICommand CancelCommand { get; }

        /// <see cref="System.Windows.Visibility"/>
        Visibility CancelButtonVisibility { get; }

        /// <see cref="System.Windows.Visibility"/>
        Visibility OkButtonVisibility { get; }

        /// <summary>
        /// Is the Cancel button enabled or not?
        /// </summary>
        bool CancelButtonEnabled { get; }

        /// <summary>
        /// Is the OK button enabled or not?
        /// </summary>
        bool OkButtonEnabled { get; }

        /// <summary>
        /// The view's Window is a Windows Forms Form, while the button visibility properties use
        /// the WPF Visibility type.
        /// </summary>
        IMmcDialogView View { get; }
        #endregion

        #region Functions

        /// <summary>
        /// Takes the Windows Forms DialogResult, the same enum as IMmcDialogView.DialogResult. It
        /// is not a WPF type, even though both System.Windows and System.Windows.Forms are imported
        /// here.
        /// </summary>
        void Close(DialogResult dialogResult);

        #endregion

        /// <summary>
        /// Title shown on the Dialog.
        /// </summary>
        string Title { get; }

        /// <summary>
        /// Description shown on the dialog
        /// </summary>
        string Description { get; }

        /// <summary>
        /// Window title to use (could be different from Title).
        /// </summary>
        string WindowTitle { get; }

        /// <summary>
        /// Command wired to a Hyperlink in the Description, which will take
        /// the user to the settings info page.
        /// </summary>
        ICommand DescriptionUrlCommand { get; }
    }
}
