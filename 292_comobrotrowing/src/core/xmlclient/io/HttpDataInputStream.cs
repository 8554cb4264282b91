using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using Obrotro.DeliveryServices.WingImpl.Adaptors;

namespace com.obrotro.wing.core.xmlclient.io
{

    /// <summary>
    /// Reads one HTTP response. Headers are parsed byte by byte with a one-byte lookahead. The body
    /// is then read either as one fixed-length block or as chunks. The state only moves forward, so
    /// an instance serves exactly one body.
    /// </summary>
    public class HttpDataInputStream
    {

        /// <summary>
        /// States for the packet - http until we've finished reading the headers
        ///  content when we've read the whole packet length or just read the first chunk
        ///  ContentChunked if we are chunking
        ///  ContentRead if we have read the last piece of the packet (zero length).
        ///  Finished if we're completely done reading the packet
        /// </summary>
        private enum PacketState
        {
            HTTP,
            CONTENT,
            CONTENT_READ,
            CONTENT_CHUNKED,
            FINISHED
        };

        /// <summary>
        /// Input stream to read from.
        /// </summary>
        private readonly Stream inStream = null;

        // Input stream reading state variables
        private bool havePeeked = false;
        private byte peekValue;

        /// <summary>
        /// Whether to use an SSL input stream.
        /// </summary>
        private readonly bool bSsl;
        
        /// <summary>
        /// The first doRead clears this whether or not it succeeds. Only a failure on that very
        /// first read is reported as an SSL read error.
        /// </summary>
        private bool bFirstRead = true;

        /// <summary>
        /// Current state of the packet.
        /// </summary>
        private PacketState packetState = PacketState.HTTP;

        /// <summary>
        /// If chunking is not enabled this specifies the content length.
        /// </summary>
        private int contentLengthIfNotChunked = 0;

        /// <summary>
        /// Largest buffer allocated before the corresponding data has been received; larger reads grow the buffer as data arrives.
        /// </summary>
        private const int readBlockSize = 8192;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="inStream">Input stream to read from.</param>
        public HttpDataInputStream(Stream inStream, bool bSsl)
        {
            this.inStream = inStream;
            this.bSsl = bSsl;
        }

        /// <summary>
        /// Sets whether we must read content using chunking or using the default HTTP mechanisms.
        /// </summary>
        /// <param name="isChunked"></param>
        /// <param name="contentLengthIfNotChunkedValue"></param>
        public void setChunking( bool isChunked, int contentLengthIfNotChunkedValue )
        {
            // We can only set this one time.
            if (packetState != PacketState.HTTP)
                throw new com.obrotro.wing.core.xmlclient.types.InternalException(com.obrotro.wing.core.xmlclient.types.InternalException.ErrorId_InternalError);
            if (isChunked)
            {
                packetState = PacketState.CONTENT_CHUNKED;
            }
            else
            {
                packetState = PacketState.CONTENT;
                // The length is not checked here. A negative value is rejected by readArray when
                // the body is read.
                contentLengthIfNotChunked = contentLengthIfNotChunkedValue;
            }
        }

        /// <summary>
        /// Read the next packet chunk from the stream. Returns null if we're at the end of the packet.
        /// </summary>
        /// <returns>Bytes read into a byte array.</returns>
        public byte[] readNextChunk()
        {
            switch (packetState)
            {
                case PacketState.HTTP:
                    throw new com.obrotro.wing.core.xmlclient.types.InternalException(com.obrotro.wing.core.xmlclient.types.InternalException.ErrorId_InternalError);
                // A fixed-length body comes back as one array, and the next call returns null. A
                // zero length gives an empty array first, not null.
                case PacketState.CONTENT: // We've already read the entire packet. Change state and return it.
                    packetState = PacketState.CONTENT_READ;
                    return readArray(contentLengthIfNotChunked); // Read the entire packet.
                case PacketState.CONTENT_READ: // To indicate last chunk of packet has already been read.
                    packetState = PacketState.FINISHED;
                    return null;
                case PacketState.CONTENT_CHUNKED:
                    // Read the chunk header - packet length in hex followed by \r\n
                    string packetLength = readAsciiStringToNewlinePeek();
                    // The size line is read up to the CR, which is left peeked. readByte consumes
                    // that peeked CR first and then must see LF.
                    if (readByte() != 13 || readByte() != 10)
                        throw new com.obrotro.wing.core.xmlclient.types.WireException(com.obrotro.wing.core.xmlclient.types.WireException.ErrorId_BadHTTPSyntax);

                    // The packet length is in hex ascii - map to an int.
                    int contentChunkLength = ParseHexInt(packetLength);

                    // Length will be 0 if this is the last chunk - return null and change state.
                    if (contentChunkLength == 0)
                    {
                        // A zero-size chunk ends the body. The next call returns null again and
                        // moves to FINISHED.
                        packetState = PacketState.CONTENT_READ;
                        return null;
                    }
                    else
                    {
                        // Read the packet
                        byte[] ret = readArray(contentChunkLength);

                        // Then check we have \r\n again
                        if (readByte() != 13 || readByte() != 10)
                            throw new com.obrotro.wing.core.xmlclient.types.WireException(com.obrotro.wing.core.xmlclient.types.WireException.ErrorId_BadHTTPSyntax);

                        // Return.
                        return ret;
                    }
                case PacketState.FINISHED:
                default:
                    throw new com.obrotro.wing.core.xmlclient.types.InternalException(com.obrotro.wing.core.xmlclient.types.InternalException.ErrorId_InternalError);
            }
        }

        private static int ParseHexInt(string hexIntString)
        {
            try
            {
                // Hex digits in either case are accepted, e.g. "1a" gives 26. Anything else on the
                // size line, such as an extension after ';', becomes BadHTTPSyntax, as does an
                // overflow past eight digits. Eight digits with the top bit set, e.g. "FFFFFFFF",
                // parse as negative (-1), and readArray then rejects them.
                return Int32.Parse(hexIntString, NumberStyles.HexNumber);
            }
            catch (Exception e)
            {
                WingTraceHelper.Tracer.WriteError("readNextChunk: exception={0}", e);
                throw new com.obrotro.wing.core.xmlclient.types.WireException(com.obrotro.wing.core.xmlclient.types.WireException.ErrorId_BadHTTPSyntax);
            }
        }

        /// <summary>
        /// Read the rest of the chunks, returning them as a contiguous block of bytes. Use if you won't need chunking information.
        /// </summary>
        /// <returns>The remainder of the packet as a contiguous block of bytes.</returns>
        public byte[] readRestOfPacket()
        {
            // Read all of the chunks and store them correctly
            List<byte[]> allList = new List<byte[]>();
            // Consumes every remaining chunk. The state ends at CONTENT_READ after a chunked body
            // and at FINISHED after a fixed-length one. A body with no data gives an empty array,
            // never null.
            int totalLength = 0;
            for (byte[] chunk = readNextChunk(); chunk != null; chunk = readNextChunk())
            {
                totalLength += chunk.Length;
                allList.Add(chunk);
            }

            // Merge the chunks
            byte[] all = new byte[totalLength];
            int curIndex = 0;
            foreach (byte[] chunk in allList)
            {
                Array.Copy(chunk, 0, all, curIndex, chunk.Length);
                curIndex += chunk.Length;
            }

            // Return
            return all;
        }

        /// <summary>
        /// Read some data from the stream.
        /// </summary>
        /// <param name="buffer">Buffer to store the data in.</param>
        /// <param name="offset">Offset in the buffer to start at.</param>
        /// <param name="length">Number of bytes to read.</param>
        private void doRead(byte[] buffer, int offset, int length)
        {
            
            // Read the data from the input stream
            try
            {
                int curIndex = offset;
                while (length > 0)
                {
                    // Stream.Read may return fewer bytes than requested, so this loops until the
                    // count is met. A return of 0 means the stream ended before the bytes arrived.
                    int numItemsRead = inStream.Read(buffer, curIndex, length);
                    if (numItemsRead == 0)
                        throw new com.obrotro.wing.core.xmlclient.types.WireException(com.obrotro.wing.core.xmlclient.types.WireException.ErrorId_PrematurePacketEnd);
                    length -= numItemsRead;
                    curIndex += numItemsRead;
                }
            }
            catch (System.IO.IOException e)
            {
                WingTraceHelper.NetworkTracer.WriteError("doRead: exception={0}", e);

                if (bFirstRead && bSsl)
                    throw new com.obrotro.wing.core.xmlclient.types.WireException(com.obrotro.wing.core.xmlclient.types.WireException.ErrorId_ServerReadErrorSsl, new object[] { e.Message });
                else
                    throw new com.obrotro.wing.core.xmlclient.types.WireException(com.obrotro.wing.core.xmlclient.types.WireException.ErrorId_ServerReadError, new object[] { e.Message });
            }
            finally
            {
                bFirstRead = false;
            }

        }

        /// <summary>
        /// Get a byte from the stream.
        /// </summary>
        /// <returns></returns>
        public byte readByte()
        {
            // Just return byte if we've peeked it.
            byte b;
            // A pending peeked byte is always returned before anything new is read, so every read
            // path sees bytes in stream order.
            if (havePeeked)
            {
                b = peekValue;
                havePeeked = false;
            }
            else
            {
                // Otherwise read it in.
                byte[] arrayWithTempByteInIt = new byte[1];
                doRead(arrayWithTempByteInIt, 0, 1);
                b = arrayWithTempByteInIt[0];
            }

            // Return.
            return b;
        }

        /// <summary>
        /// Peek at a byte from the stream without removing it from the stream.
        /// </summary>
        /// <returns>The byte read.</returns>
        public byte peekByte()
        {
            // Just return value if we've already peeked
            if (havePeeked)
                return peekValue;

            // Otherwise read byte, indicate we've peeked, and return it.
            peekValue = readByte();
            // There is only one byte of lookahead. Peeking again returns the same byte until it is
            // read.
            havePeeked = true;
            return peekValue;
        }

        /// <summary>
        /// Internal method doing most of the work for the various peeking methods.
        /// </summary>
        /// <param name="term">Terminator character, not included int he returned string.</param>
        /// <returns>Ascii String reading up until the terminator.</returns>
        private string readAsciiStringToTerminatorPeek(byte term)
        {
            // Read the bytes until we hit the terminator.
            StringBuilder stringBuilder = new StringBuilder();
            // The terminator stays peeked and is not consumed, so callers must read it next. Each
            // byte maps straight to the char with the same code. If the terminator never comes,
            // reading continues until the stream ends and doRead throws.
            for (byte b = peekByte(); b != term; b = peekByte())
            {
                // Just need to make sure they are read from the stream, not only peeked - that way we won't read into the packet insides.
                readByte();
                stringBuilder.Append((char)b);
            }

            // Return the string.
            return stringBuilder.ToString();
        }

        /// <summary>
        /// Read the stream up to a newline, without removing the newline from the underlying stream.
        /// </summary>
        /// <returns>An ascii string.</returns>
        public string readAsciiStringToNewlinePeek()
        {
            // Construct the string.
            string buffer = readAsciiStringToTerminatorPeek((byte)'\r');

            // Return the string buffer.
            return buffer;
        }

        /// <summary>
        /// Read the stream up to a colon, without removing the colon.
        /// </summary>
        /// <returns>An ascii string - the colon is not included in the string.</returns>
        public string readAsciiStringToColonPeek()
        {
            // Construct the string.
            string buffer = readAsciiStringToTerminatorPeek((byte)'\x3a');

            // Return the string buffer.
            return buffer;
        }

        /// <summary>
        /// Read a specified length into an array.
        /// </summary>
        /// <param name="len">Length to create</param>
        public byte[] readArray(int len)
        {
            // Rejects negative lengths, including a chunk size that parsed as negative.
            if (len < 0)
                throw new com.obrotro.wing.core.xmlclient.types.WireException(com.obrotro.wing.core.xmlclient.types.WireException.ErrorId_BadHTTPSyntax);

            // Construct the array. It grows as data is received rather than being sized from the announced length up front.
            byte[] bytes = new byte[Math.Min(len, readBlockSize)];
            // Starts at no more than 8192 bytes and doubles only when full, so an announced length
            // is never allocated before data backs it. For len 20000 the sizes are 8192, then
            // 16384, then 20000.
            int filled = 0;

            // If it's a zero length package just return an empty array. If we have peeked, ignore that and read in the first bit.
            if (havePeeked && len != 0)
            {
                // A pending peeked byte belongs at the front of this array. It must be taken
                // first, or it would end up behind the newly read bytes.
                bytes[0] = readByte();
                filled = 1;
            }

            while (filled < len)
            {
                if (filled == bytes.Length)
                    Array.Resize(ref bytes, (int)Math.Min(len, (long)bytes.Length * 2));
                // doRead fills exactly the requested count or throws, so filled can safely advance
                // by toRead.
                int toRead = bytes.Length - filled;
                doRead(bytes, filled, toRead);
                filled += toRead;
            }

            // Return the array.
            return bytes;
        }

        /// <summary>
        /// Read ascii encoded integers from the stream and turn them into an actual int.
        /// </summary>
        public int readAsciiInt()
        {
            // Read chars while they are digits
            StringBuilder intStringBuilder = new StringBuilder();
            char c;
            // Only ASCII digits are taken, and the first non-digit stays peeked. No digits gives
            // 0, so a missing number looks the same as "0". Too many digits for an int make
            // int.Parse throw OverflowException.
            for (c = (char)peekByte(); '0' <= c && c <= '9'; c = (char)peekByte())
            {
                readByte();
                intStringBuilder.Append(c);
            }

            //Initialize return value to 0
            int num = 0;
            // Convert string to int
            String intstring = intStringBuilder.ToString();
            if (intstring.Length != 0)
                num = int.Parse(intstring);
            //Return converted int
            return num;
        }
    }
}
