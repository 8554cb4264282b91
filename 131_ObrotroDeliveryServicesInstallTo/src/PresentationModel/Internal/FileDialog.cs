/*
 * Extends the common-dialog adapter with the file-dialog surface shared by the open and save
 * dialogs. Every property and the FileOk event forward straight to the wrapped
 * Microsoft.Win32.FileDialog, so settings made here take effect on the next Invoke. Results are
 * read back from the wrapped dialog after it closes.
 */
using System.ComponentModel;
using Obrotro.DeliveryServices.Install.Tools.Shared.PresentationModel;
using Microsoft.Win32;
using Microsoft.Practices.Unity;

namespace Obrotro.DeliveryServices.Install.Tools.Shared.PresentationModel.Internal
{
    internal abstract class FileDialog<T> : CommonDialog<T>, IFileDialog where T : Microsoft.Win32.FileDialog
    {
        protected FileDialog(T dialog) : base(dialog)
        {
        }

        /// <summary>
        /// Handlers are attached to the wrapped dialog itself; setting Cancel in a handler keeps
        /// the dialog open instead of accepting the file.
        /// </summary>
        public event CancelEventHandler FileOk
        {
            add { Dialog.FileOk += value; }
            remove { Dialog.FileOk -= value; }
        }

        public bool AddExtension
        {
            get { return Dialog.AddExtension; }
            set { Dialog.AddExtension = value; }
        }

        public bool CheckFileExists
        {
            get { return Dialog.CheckFileExists; }
            set { Dialog.CheckFileExists = value; }
        }

        public bool CheckPathExists
        {
            get { return Dialog.CheckPathExists; }
            set { Dialog.CheckPathExists = value; }
        }

        public string DefaultExt
        {
            get { return Dialog.DefaultExt; }
            set { Dialog.DefaultExt = value; }
        }

        public bool DereferenceLinks
        {
            get { return Dialog.DereferenceLinks; }
            set { Dialog.DereferenceLinks = value; }
        }

        public string FileName
        {
            get { return Dialog.FileName; }
            set { Dialog.FileName = value; }
        }

        /// <summary>
        /// Read-only, since the selection comes from the dialog; with one file chosen it holds the
        /// same single path as FileName.
        /// </summary>
        public string[] FileNames
        {
            get { return Dialog.FileNames; }
        }

        public string Filter
        {
            get { return Dialog.Filter; }
            set { Dialog.Filter = value; }
        }

        /// <summary>
        /// One-based index into the pairs in Filter: with "Text|*.txt|All|*.*", a value of 2
        /// selects All.
        /// </summary>
        public int FilterIndex
        {
            get { return Dialog.FilterIndex; }
            set { Dialog.FilterIndex = value; }
        }

        public string InitialDirectory
        {
            get { return Dialog.InitialDirectory; }
            set { Dialog.InitialDirectory = value; }
        }

        public bool RestoreDirectory
        {
            get { return Dialog.RestoreDirectory; }
            set { Dialog.RestoreDirectory = value; }
        }

        /// <summary>
        /// The chosen file's name and extension without its directory.
        /// </summary>
        public string SafeFileName
        {
            get { return Dialog.SafeFileName; }
        }

        public string[] SafeFileNames
        {
            get { return Dialog.SafeFileNames; }
        }

        public string Title
        {
            get { return Dialog.Title; }
            set { Dialog.Title = value; }
        }

        public bool ValidateNames
        {
            get { return Dialog.ValidateNames; }
            set { Dialog.ValidateNames = value; }
        }
    }
}
