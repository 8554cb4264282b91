/*
 * Once SetSecureStream is called, Stream returns the SSL stream, while the factory still reaches
 * the raw connection through PlainStream. Stream is null until then.
 */
using System;
using System.IO;
using Utilities;

namespace com.obrotro.sdk.security
{
    /// <summary>
    /// A socket whose traffic runs through an SSL stream laid over the plain connection.
    /// </summary>
    internal class SslWingSocket : WingSocket
    {
        private Stream secureStream;

        public SslWingSocket(String host, int port, int connectTimeout)
            : base(host, port, connectTimeout)
        {
        }

        public Stream PlainStream
        {
            get { return base.Stream; }
        }

        public override Stream Stream
        {
            get { return secureStream; }
        }

        internal void SetSecureStream(Stream stream)
        {
            secureStream = stream;
        }

        public override void Close()
        {
            // Closes the secure stream first, then the base connection. The null check covers a
            // socket closed before the handshake.
            if (secureStream != null)
            {
                secureStream.Close();
            }
            base.Close();
        }
    }
}
