using System;

namespace Obrotro.Windows
{
    /// <summary>
    /// Defines the interface for a component that may be hosted in <see cref="IDialogHost"/> object.
    /// </summary>
    public interface IDialogHostComponent
    {
        /// <summary>
        /// Gets whether or not the component completed successfully, 
        /// in that it was able to do everything the user wanted it 
        /// to do.
        /// </summary>
        /// <param name="parentHandle">The window handle of the dialog in which the component appears.</param>
        bool Show(IntPtr parentHandle);
    }
}
