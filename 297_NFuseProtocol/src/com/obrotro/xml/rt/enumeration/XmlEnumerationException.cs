namespace com.obrotro.xml.rt.enumeration {
    using System;

    /// <summary>
    /// A message could not be walked as XmlElements, for example because a field could not be read.
    /// </summary>
    public class XmlEnumerationException : Exception {
        public XmlEnumerationException(string message, Exception cause) : base(message, cause) {
        }
    }
}
