using System;
using Obrotro.DeliveryServices.WingImpl.Adaptors;

namespace com.obrotro.wing.core.xmlclient.io
{
    /// <summary>
    /// Collects all output in memory. Nothing reaches the socket until flush, which sends the whole
    /// buffer in one Write call.
    /// </summary>
    public class HttpDataOutputStream
    {
        private readonly System.IO.Stream outStream;

        /// <summary>
        ///  Internal buffer to store bytes that will be written to the outputstream. 
        ///  Since a lot of strings are written a byte at a time that way we don't need to push out separate packets for each character.
        /// </summary>
        private byte[] buffer = new byte[defaultInitialBufferSize];

        /// <summary>
        /// Default initial buffer size.
        /// </summary>
        private const int defaultInitialBufferSize = 2048;

        /// <summary>
        /// Current position in the buffer.
        /// </summary>
        private int bufferPos = 0;

        /// <summary>
        /// Only the first flush maps an SSL failure to the SSL error id. After that, every write
        /// failure is ServerWriteError.
        /// </summary>
        private bool bFirstWrite = true;

        public HttpDataOutputStream(System.IO.Stream outStream)
        {
            this.outStream = outStream;
        }

        /// <summary>
        /// Flush the output stream.
        /// </summary>
        public void flush()
        {
            // Must do this in a finally block to ensure bFirstWrite gets reset correctly. 
            // If an internal error is thrown before here, bFirstWrite doesn't matter anyway and continues to be true.
            try
            {
                // Write the current buffer contents and then nullify that buffer.
                try
                {
                    outStream.Write(buffer, 0, bufferPos);
                }
                catch (com.obrotro.sdk.security.exceptions.SslException e)
                {
                    WingTraceHelper.NetworkTracer.WriteError("flush: exception={0}", e);
                    
                    // Distinguish between errors writing during establishing the outgoing connection and actually writing data using it.
                    if (bFirstWrite)
                    {
                        com.obrotro.wing.core.xmlclient.types.WireException myWireE = new com.obrotro.wing.core.xmlclient.types.WireException(com.obrotro.wing.core.xmlclient.types.WireException.ErrorId_SslErrorGeneralError) { RootCause = e, RootCauseMessage = e.getLocalizedMessage() };
                        throw myWireE;
                    }

                    throw new com.obrotro.wing.core.xmlclient.types.WireException(com.obrotro.wing.core.xmlclient.types.WireException.ErrorId_ServerWriteError, new object[] { e.getLocalizedMessage() });
                }
                catch (System.IO.IOException e)
                {
                    WingTraceHelper.NetworkTracer.WriteError("flush: exception={0}", e);
                    
                    throw new com.obrotro.wing.core.xmlclient.types.WireException(com.obrotro.wing.core.xmlclient.types.WireException.ErrorId_ServerWriteError, new object[] { e.Message });
                }
            }
            finally
            {
                bFirstWrite = false;
            }

            // Reached only when the write succeeded. After a failure the buffered bytes stay in
            // place.
            bufferPos = 0;
        }

        /// <summary>
        /// Write an array of bytes.
        /// </summary>
        /// <param name="b">Bytes to write.</param>
        public void writeArray(byte[] b)
        {
            CheckBuffer(b.Length);
            Array.Copy(b, 0, buffer, bufferPos, b.Length);
            bufferPos += b.Length;
        }

        /// <summary>
        /// Write an ascii string, mapped to a byte array.
        /// </summary>
        /// <param name="s">String to write.</param>
        public void writeAsciiString(String s)
        {
            // Encoding.ASCII turns every non-ASCII character into '?', so header values must
            // already be ASCII.
            writeArray(System.Text.Encoding.ASCII.GetBytes(s));
        }

        // Ensure the capacity of the buffer is at least this many bytes.
        private void CheckBuffer(int len)
        {
            // There is enough space left in the buffer
            if (buffer.Length - bufferPos >= len)
                return;

            // We need to expand it
            int newsize = buffer.Length * 2; // Double each time for efficiency
            // Doubles until the free space fits the request. Example: a 2048-byte buffer with 2000
            // used and 5000 requested tries 4096 (too small), then takes 8192. The buffer never
            // shrinks.
            while (newsize - bufferPos < len)
                newsize *= 2;
            byte[] newbuf = new byte[newsize];

            // Copy the old buffer into the start of the new buffer
            Array.Copy(buffer, 0, newbuf, 0, bufferPos);

            // The new buffer becomes the stream's buffer
            buffer = newbuf;
        }
    }
}
