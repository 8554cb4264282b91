using Obrotro.DeliveryServices.WingImpl.Adaptors;
using com.obrotro.wing.util;

namespace com.obrotro.wing.core.xmlclient.io
{

    /// <summary>
    /// Parses the status line and headers of one response. For status 200 it also tells the input
    /// stream how to read the body. Other statuses leave the stream in its header state, so reading
    /// a body afterwards throws InternalException.
    /// </summary>
    public class HttpResponsePacket : HttpPacket
    {
        /// <summary>
        /// Easy way to check for unset.
        /// </summary>
        public static readonly uint INVALID_CONTENT_LENGTH = 0xffffffff;

        /// <summary>
        /// Stream to read the response from.
        /// </summary>
        private readonly HttpDataInputStream inStream;

        /// <summary>
        /// Completes reason for the response status being what it is.
        /// </summary>
        protected string reasonPhrase;

        /// <summary>
        /// Transfer encoding of the response message.
        /// </summary>
        protected string transferCoding;
        
        /// <summary>
        /// Whether or not to close the connection.
        /// </summary>
        protected bool closeConnection;

        /// <summary>
        /// Base constructor.
        /// </summary>
        /// <param name="inStream">Stream to read from/parse response from.</param>
        public HttpResponsePacket(HttpDataInputStream inStream)
        {
            this.inStream = inStream;
            // Stored as -1 in the int field. readAsciiInt never yields a negative value, so a
            // parsed Content-Length cannot collide with this marker.
            this.contentLength = (int)INVALID_CONTENT_LENGTH;
        }

        /// <summary>
        /// Verify that the packet is HTTP headers formatted correctly.
        /// </summary>
        public void processHeaders()
        {
            // Parse the initial http request header
            verifyHttpVersionString();
            // Version numbers and status are digit runs. A missing number parses as 0 rather than
            // failing.
            versionMajor = inStream.readAsciiInt();
            verifyNext('.');
            versionMinor = inStream.readAsciiInt();
            verifyNext(' ');
            Status = inStream.readAsciiInt();
            verifyNext(' ');
            // The reason phrase runs to the CR, which stays peeked. verifyNext reads through
            // readArray, which takes that peeked byte first.
            reasonPhrase = inStream.readAsciiStringToNewlinePeek();
            verifyNext(HTTP_CRLF);

            // Do the reasonable thing and try to keep things alive.
            closeConnection = false;

            // Now continue parsing the other HTTP stuff - until we reach a CRLF unadorned with a header name.
            while (inStream.peekByte() != '\r')
            {
                // A header name runs up to the first colon. Leading spaces and tabs of the value
                // are then skipped.
                string headerName = inStream.readAsciiStringToColonPeek();
                verifyNext(':');
                advanceWhiteSpace();

                // Handle each of the kinds we know about
                if (Strings.EqualsIgnoreCase(headerName, HTTP_HEADER_CONTENTTYPE))
                {
                    contentType = inStream.readAsciiStringToNewlinePeek();
                }
                else if (Strings.EqualsIgnoreCase(headerName, HTTP_HEADER_CONTENTLENGTH))
                {
                    // Only digits are read, and CRLF must follow directly, so trailing blanks
                    // after the number fail the check.
                    contentLength = inStream.readAsciiInt();
                }
                else if (Strings.EqualsIgnoreCase(headerName, HTTP_HEADER_TRANSFERCODING) || Strings.EqualsIgnoreCase(headerName, HTTP_HEADER_TRANSFERENCODING))
                {
                    transferCoding = inStream.readAsciiStringToNewlinePeek();
                }
                else if (Strings.EqualsIgnoreCase(headerName, HTTP_HEADER_CONNECTION))
                {
                    string connectionHeaderValue = inStream.readAsciiStringToNewlinePeek();
                    // Any value except Close, in any case, keeps the connection. If a header
                    // repeats, the last one wins.
                    closeConnection = Strings.EqualsIgnoreCase(connectionHeaderValue, HTTP_CLOSE);
                }
                else
                {
                    // Have to skip the rest of the line
                    inStream.readAsciiStringToNewlinePeek();
                }

                verifyNext(HTTP_CRLF);
            }
            // This is the empty line ending the headers. After it the stream sits at the first
            // body byte.
            verifyNext(HTTP_CRLF);

            // We expect chunking packets, so turn it on
            if (Status == HTTP_STATUS_OK)
            {
                // Chunked wins when both framing headers are present. A 200 with neither is
                // rejected, because the body length would be unknown.
                if( transferCoding != null && Strings.EqualsIgnoreCase(transferCoding, HTTP_TRANSFERCODING_CHUNKED) )
                    inStream.setChunking(true, 0);
                else if (contentLength != (int)INVALID_CONTENT_LENGTH)
                    inStream.setChunking(false, contentLength);
                else
                    throw new com.obrotro.wing.core.xmlclient.types.WireException(com.obrotro.wing.core.xmlclient.types.WireException.ErrorId_BadHTTPSyntax);
            }
        }

        /// <summary>
        /// Verify that the version information is HTTP.
        /// </summary>
        private void verifyHttpVersionString()
        {
            // HTTP_VERSION_STRING packets sometimes start with \r\n (for example, if there is a 100 status message)
            // Others start with HTTP_VERSION_STRING

            string s;
            // A response after a 100 Continue can start with a leftover blank line, which is
            // skipped here. Otherwise these two bytes are the start of "HTTP/", and only three
            // more are read.
            byte[] nextBytes = inStream.readArray(2);

            if (nextBytes[0] == '\r' && nextBytes[1] == '\n')
            {
                nextBytes = inStream.readArray(HTTP_VERSION_STRING.Length);
                s = System.Text.Encoding.ASCII.GetString(nextBytes);
            }
            else
            {
                byte[] lastBytes = inStream.readArray(HTTP_VERSION_STRING.Length - 2);


                System.Collections.Generic.List<byte> all = new System.Collections.Generic.List<byte>(nextBytes);
                all.AddRange(lastBytes);

                s = System.Text.Encoding.ASCII.GetString(all.ToArray());
            }

            // The comparison ignores case, so "http/" is accepted.
            if (!Strings.EqualsIgnoreCase(HTTP_VERSION_STRING, s))
                throw new com.obrotro.wing.core.xmlclient.types.WireException(com.obrotro.wing.core.xmlclient.types.WireException.ErrorId_BadHTTPSyntax);
        }

        /// <summary>
        /// Verify that the string is next.
        /// </summary>
        /// <param name="str">String to expect.</param>
        private void verifyNext(string str)
        {
            // Read the specified length of bytes from the underlying stream.
            byte[] nextBytes = inStream.readArray(str.Length);

            // Map them to a string.
            string s = System.Text.Encoding.ASCII.GetString(nextBytes);

            // Do the strings match
            if (!Strings.EqualsIgnoreCase(str, s))
                throw new com.obrotro.wing.core.xmlclient.types.WireException(com.obrotro.wing.core.xmlclient.types.WireException.ErrorId_BadHTTPSyntax);
        }

        /// <summary>
        /// Expect a certain character.
        /// </summary>
        /// <param name="c">Character to expect.</param>
        private void verifyNext(char c)
        {
            byte b = inStream.readByte();
            if (b != (byte)c)
                throw new com.obrotro.wing.core.xmlclient.types.WireException(com.obrotro.wing.core.xmlclient.types.WireException.ErrorId_BadHTTPSyntax);
        }

        /// <summary>
        /// Move past whitespace in the parse.
        /// </summary>
        private void advanceWhiteSpace()
        {
            // While we are reading in white space characters, ignore them.
            while (true)
            {
                byte s = inStream.peekByte();
                // Only spaces and tabs are skipped. The first other byte stays peeked for the
                // value reader.
                if (s != ' ' && s != '\t')
                    break;
                inStream.readByte();
            }
        }

        /// <summary>
        /// Get the current packet status - HTTP_STATUS_CONTINUE or HTTP_STATUS_OK.
        /// </summary>
        public int Status { get; private set; }

        /// <summary>
        /// Determine if the packet is a HTTP_STATUS_CONTINUE (100) packet.
        /// </summary>
        /// <returns>Whether the packet is a status 100.</returns>
        public bool isStatusContinue()
        {
            return Status == HTTP_STATUS_CONTINUE;
        }

        /// <summary>
        /// Determine if the packet is a HTTP_STATUS_OK (200) packet.
        /// </summary>
        /// <returns>Whether the packet is a status 200.</returns>
        public bool isStatusOK()
        {
            return Status == HTTP_STATUS_OK;
        }

        /// <summary>
        /// Get the reason phrase for the response.
        /// </summary>
        public string getReasonPhrase()
        {
            return reasonPhrase;
        }

        /// <summary>
        /// Get the content type.
        /// </summary>
        public string getContentType()
        {
            return contentType;
        }

        /// <summary>
        /// Get the packet content length.
        /// </summary>
        public int getContentLength()
        {
            return contentLength;
        }

        /// <summary>
        /// Determine if the connection should be closed following this packet.
        /// </summary>
        public bool getCloseConnection()
        {
            return closeConnection;
        }
    }
}
