// Stand-in for the scripting library's document information (ScriptingLib): the file that a
// document was last loaded from or saved to, empty for a stream.
namespace ScriptingLib
{
    public class GPFDocumentInformation : IGPFDocumentInformation
    {
        internal GPFDocumentInformation(string filePath)
        {
            FilePath = filePath ?? string.Empty;
        }

        public string FilePath { get; private set; }
    }
}
