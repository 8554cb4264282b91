/*
 * Gathers the members that open and save dialogs share, so that code can set a dialog's filter,
 * paths and checks, show it, and read back the chosen names without depending on one dialog type.
 */
using System.ComponentModel;

namespace Obrotro.DeliveryServices.Install.Tools.Shared.PresentationModel
{
    /// <summary>
    /// Settings and results shared by the open and save dialogs.
    /// </summary>
    public interface IFileDialog
    {
        /// <summary>
        /// CancelEventHandler passes a CancelEventArgs, whose Cancel lets a handler turn down the
        /// chosen file.
        /// </summary>
        event CancelEventHandler FileOk;
        bool AddExtension { get; set; }
        bool CheckFileExists { get; set; }
        bool CheckPathExists { get; set; }
        string DefaultExt { get; set; }
        bool DereferenceLinks { get; set; }
        string FileName { get; set; }
        string[] FileNames { get; }
        string Filter { get; set; }
        int FilterIndex { get; set; }
        string InitialDirectory { get; set; }
        bool RestoreDirectory { get; set; }
        string SafeFileName { get; }
        string[] SafeFileNames { get; }
        string Title { get; set; }
        bool ValidateNames { get; set; }
    }
}
