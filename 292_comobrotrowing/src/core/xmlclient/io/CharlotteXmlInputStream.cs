using System.IO;

namespace com.obrotro.wing.core.xmlclient.io
{
    /// <summary>
    /// The XML body of a response, read whole from the HTTP packet (all its chunks, or its
    /// content length) before the parser sees it; a connection that fails while the body is read
    /// raises its WireException here rather than inside the parser.
    /// </summary>
    public class CharlotteXmlInputStream : MemoryStream
    {
        public CharlotteXmlInputStream(HttpDataInputStream httpStream)
            : base(httpStream.readRestOfPacket(), false)
        {
        }
    }
}
