namespace com.obrotro.wing.core
{
    /// <summary>
    /// The Namespace prefixes for the core
    /// </summary>
    public static class NamespacePrefix
    {
        /// <summary>The root prefix</summary>
        public static readonly string OBROTRO = "Obrotro.";

        /// <summary>The root of the MPS namespace.</summary>
        public static readonly string MPS = OBROTRO + "MPS.";

        /// <summary>The root of the Folder namespace.</summary>
        public static readonly string FOLDER = OBROTRO + "Folder";
    }
}
