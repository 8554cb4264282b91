using System.IO;
using System.Windows.Documents;
using System.Windows;

namespace Obrotro.Velbelia.UserInterface.Wpf
{
    /// <summary>
    /// Helper class for loading documents.
    /// </summary>
    public class DocumentHelper
    {
        /// <summary>
        /// Loads the document at the given path and returns it as a FlowDocument. 
        /// </summary>
        /// <param name="path">The path to the document to load.</param>
        /// <returns>The loaded FlowDocument.</returns>
        public static FlowDocument LoadDocument(string path)
        {
            // A missing or empty path returns an empty document rather than throwing; a file that
            // is not valid RTF still throws from Load.
            FlowDocument document = new FlowDocument();
            if (!string.IsNullOrEmpty(path) && File.Exists(path))
            {
                TextRange range = new TextRange(document.ContentStart, document.ContentEnd);                
                using(FileStream stream = File.Open(path, FileMode.Open, FileAccess.Read))
                {
                    range.Load(stream, DataFormats.Rtf);
                }
            }
            return document;
        }
    }
}
