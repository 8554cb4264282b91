/*
 * Open-file flavour of the file-dialog adapter, adding the multi-select and read-only options and
 * the stream openers of the wrapped Microsoft.Win32.OpenFileDialog.
 */
using System.IO;
using Obrotro.DeliveryServices.Install.Tools.Shared.PresentationModel;
using Microsoft.Win32;

namespace Obrotro.DeliveryServices.Install.Tools.Shared.PresentationModel.Internal
{
    internal sealed class OpenFileDialog : FileDialog<Microsoft.Win32.OpenFileDialog>, IOpenFileDialog
    {
        public OpenFileDialog()
            : base(new Microsoft.Win32.OpenFileDialog())
        {
        }

        public bool Multiselect
        {
            get { return Dialog.Multiselect; }
            set { Dialog.Multiselect = value; }
        }

        public bool ReadOnlyChecked
        {
            get { return Dialog.ReadOnlyChecked; }
            set { Dialog.ReadOnlyChecked = value; }
        }

        public bool ShowReadOnly
        {
            get { return Dialog.ShowReadOnly; }
            set { Dialog.ShowReadOnly = value; }
        }

        /// <summary>
        /// Opens the selected file read-only; the caller owns the returned stream and must dispose
        /// it.
        /// </summary>
        public Stream OpenFile()
        {
            return Dialog.OpenFile();
        }

        public Stream[] OpenFiles()
        {
            // Returns one stream per selected file, each owned by the caller.
            return Dialog.OpenFiles();
        }
    }
}
