using System;

namespace PublicAPI.Utilities
{
    /// <summary>
    /// A character encoding was named that is not supported.
    /// </summary>
    public class UnsupportedEncodingException : Exception
    {
        public UnsupportedEncodingException(string encodingName)
            : base("Unsupported encoding: " + encodingName)
        {
        }
    }
}
