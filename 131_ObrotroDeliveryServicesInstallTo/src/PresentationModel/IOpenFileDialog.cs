/*
 * Open-file dialog contract: streams for one or several chosen files, plus multiselect and
 * read-only checkbox settings.
 */
using System.IO;

namespace Obrotro.DeliveryServices.Install.Tools.Shared.PresentationModel
{
    public interface IOpenFileDialog : IFileDialog, ICommonDialog, ISyncInvoker
    {
        Stream OpenFile();
        Stream[] OpenFiles();
        bool Multiselect { get; set; }
        bool ReadOnlyChecked { get; set; }
        bool ShowReadOnly { get; set; }
    }
}
