using System.Windows;
using System.Windows.Forms;

namespace Obrotro.Windows
{
    /// <summary>
    /// Defines the interface any object that wants to host dialogs must implement.
    /// </summary>
    public interface IDialogHost
    {
        /// <summary>
        /// Invokes the desired dialog.
        /// </summary>
        /// <param name="dialog">The dialog to display on the stack.</param>
        /// <returns><see langword="true"/> if <paramref name="dialog"/> was accepted by the user; 
        /// otherwise, <see langword="false"/>.</returns>
        bool ShowDialog(Window dialog);

        /// <summary>
        /// Invokes the desired dialog.
        /// </summary>
        /// <param name="dialog">The dialog to display on the stack.</param>
        /// <returns><see langword="true"/> if <paramref name="dialog"/> was accepted by the user; 
        /// otherwise, <see langword="false"/>.</returns>
        bool ShowDialog(Form dialog);

        /// <summary>
        /// Invokes the desired dialog.
        /// </summary>
        /// <param name="dialog">The dialog to display on the stack.</param>
        /// <returns><see langword="true"/> if <paramref name="dialog"/> was accepted by the user; 
        /// otherwise, <see langword="false"/>.</returns>
        bool ShowDialog(CommonDialog dialog);

        /// <summary>
        /// Invokes the desired dialog.
        /// </summary>
        /// <param name="component">The component to display on the stack.</param>
        /// <returns><see langword="true"/> if <paramref name="component"/> was accepted by the user; 
        /// otherwise, <see langword="false"/>.</returns>
        bool ShowDialog(IDialogHostComponent component);
    }
}
