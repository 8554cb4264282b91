/*
 * Save-file flavour of the file-dialog adapter, adding the create and overwrite prompts and the
 * stream opener of the wrapped Microsoft.Win32.SaveFileDialog.
 */
using System.IO;
using Microsoft.Win32;
using Obrotro.DeliveryServices.Install.Tools.Shared.PresentationModel;

namespace Obrotro.DeliveryServices.Install.Tools.Shared.PresentationModel.Internal
{
    internal sealed class SaveFileDialog : FileDialog<Microsoft.Win32.SaveFileDialog>, ISaveFileDialog
    {
        public SaveFileDialog()
            : base(new Microsoft.Win32.SaveFileDialog())
        {
        }

        public bool CreatePrompt
        {
            get { return Dialog.CreatePrompt; }
            set { Dialog.CreatePrompt = value; }
        }

        public bool OverwritePrompt
        {
            get { return Dialog.OverwritePrompt; }
            set { Dialog.OverwritePrompt = value; }
        }

        /// <summary>
        /// Opens the chosen file for writing; the caller owns the returned stream and must dispose
        /// it.
        /// </summary>
        public Stream OpenFile()
        {
            return Dialog.OpenFile();
        }
    }
}
