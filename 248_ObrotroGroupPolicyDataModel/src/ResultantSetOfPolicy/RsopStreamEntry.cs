namespace Obrotro.GroupPolicy.DataModel.ResultantSetOfPolicy
{
    using System.IO;
    using ScriptingLib;

    /// <summary>
    /// Defines a private GPO that will be loaded for a RSoP operation.
    /// </summary>
    public class RsopStreamEntry
    {
        /// <summary>
        /// Gets or sets the stream that is our GPO.
        /// </summary>
        public Stream Stream { get; set; }

        /// <summary>
        /// Gets or sets the format for the stream.
        /// </summary>
        public GPFDocumentOptions DocumentType { get; set; }
    }
}
