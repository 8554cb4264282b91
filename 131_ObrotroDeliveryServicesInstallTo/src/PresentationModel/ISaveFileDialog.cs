/*
 * Save-file dialog contract: a stream for the chosen file plus create and overwrite prompt flags.
 */
using System;
using System.IO;

namespace Obrotro.DeliveryServices.Install.Tools.Shared.PresentationModel
{
    public interface ISaveFileDialog : IFileDialog, ICommonDialog, ISyncInvoker
    {
        Stream OpenFile();
        Boolean CreatePrompt { get; set; }
        Boolean OverwritePrompt { get; set; }
    }
}
