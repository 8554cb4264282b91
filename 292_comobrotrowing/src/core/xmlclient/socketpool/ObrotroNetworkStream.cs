using System;
using System.Diagnostics;
using System.IO;
using System.Net.Sockets;
using Obrotro.DeliveryServices.WingImpl.Adaptors;

namespace com.obrotro.wing.core.xmlclient.socketpool
{
    /// <summary>
    /// A Network stream that dies gracefully soon as the socket is replaced due to network issues
    /// </summary>
    [DebuggerDisplay("ObrotroNetworkStream {GetHashCode(),nq}")]
    internal class ObrotroNetworkStream : NetworkStream
    {
        private Stream inStream;
        private readonly SocketPool socketPool;
        private const int NewSocketRetries = 2;
        private readonly ObrotroPooledSocket socket;

        /// <summary>
        /// Deriving from NetworkStream, but returns local members for Read/Write and all other values
        /// </summary>
        /// <param name="socketPool"></param>
        /// <param name="socket"></param>
        /// <param name="inStream"></param>
        public ObrotroNetworkStream(SocketPool socketPool, ObrotroPooledSocket socket, Stream inStream)
            : base(socket.UnderlyingNetSocket, false)
        {
            this.socket = socket;
            this.inStream = inStream;
            this.socketPool = socketPool;
        }

        #region NetworkStream Methods
        
       

        #region Overriden Methods
        /// <summary>
        /// Read bytes from the stream.
        /// Only local members are used for operation.
        /// </summary>
        /// <param name="b">uint8 array into which bytes are to be read</param>
        /// <param name="off">zero-referenced position of the start of read</param>
        /// <param name="len">length of read</param>
        /// <returns>number of bytes actually read. 0 indicates end of stream</returns>
        /// <remarks>
        /// This is implemented using only local methods. Any calls to the parent member will fail. This
        /// implementation allows for seamless switch of the TCP socket behind the scenes, without affecting
        /// code depending on this stream.
        /// </remarks>
        public override int Read(byte[] b, int off, int len)
        {
            try
            {
                // Reads are never retried: the socket is swapped for a fresh one so later calls on
                // this same stream object work, but the caller still gets the exception because
                // any bytes already consumed are lost.
                return inStream.Read(b, off, len);
            }
            catch (IOException e)
            {
                WingTraceHelper.SocketPoolTracer.WriteWarning("read: IOException={0}", e);
                socketPool.replaceSocket(socket, socket.SocketConnectionTimeout);
                throw;
            }
        }

        /// <summary>
        /// Write bytes to stream.
        /// Only local members are used for operation.
        /// </summary>
        /// <param name="b">byte array from which bytes are to be written</param>
        /// <param name="off">zero-referenced position of the start of write</param>
        /// <param name="len">length of write</param>
        public override void Write(byte[] b, int off, int len)
        {
            // Up to NewSocketRetries replacements: with 2, the write is attempted at most three
            // times before the IOException is passed on.
            bool success = false; // sentry
            int retries = 0;

            while (!success)
            {
                try
                {
                    inStream.Write(b, off, len);
                    success = true;
                }
                catch (IOException e)
                {
                    WingTraceHelper.SocketPoolTracer.WriteError("write: IOException={0}", e);
                    // The post-increment compares the old count, so the throw happens on the third
                    // failure, once two replacements have been tried.
                    if (retries++ >= NewSocketRetries)
                        throw;

                    // Replacing the socket calls Merge on this stream, so the next loop pass
                    // writes to the new connection.
                    socketPool.replaceSocket(socket, socket.SocketConnectionTimeout);
                }
            }
        }

        /// <summary>
        /// Close the Stream
        /// </summary>
        /// <remarks>
        /// Overridden to allow for graceful death. Nobody who asks for this socket can close the network stream.
        /// </remarks>
        public override void Close()
        {
            // The current inner stream is only flushed, never closed; the base NetworkStream was built without
            // socket ownership, so the pooled socket itself stays open.
            Flush();
        }

        /// <summary>
        /// Flush the stream. Does not affect its parent (cosmetic override) for future compatibility.
        /// </summary>
        /// <remarks>
        /// Overridden to allow for graceful death. Nobody who asks for this socket will flush the network stream to anything. It'll be gone anyway.
        /// In case of error, the socket is anyway reset, without affecting people using it.
        /// </remarks>
        public override void Flush()
        {
            bool success = false; // sentry
            int retries = 0;

            while (!success)
            {
                try
                {
                    inStream.Flush();
                    success = true;
                }
                catch (IOException e)
                {
                    WingTraceHelper.SocketPoolTracer.WriteError("flush: IOException={0}", e);
                    // Same limit as Write, counted differently: retries is raised after the check,
                    // giving at most three flush attempts.
                    if (retries >= NewSocketRetries)
                        throw;

                    retries++;
                    socketPool.replaceSocket(socket, socket.SocketConnectionTimeout);
                }
            }
        }
        #endregion

        #region Unsupported Methods

        /// <summary>
        /// Unsupported
        /// </summary>
        /// <param name="offset"></param>
        /// <param name="origin"></param>
        /// <returns></returns>
        public override long Seek(long offset, SeekOrigin origin)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Unsupported
        /// </summary>
        /// <param name="value"></param>
        public override void SetLength(long value)
        {
            throw new NotSupportedException();
        }

        #endregion

        #region Properties

        /// <summary>
        /// Hardcoded returning true. Overrides whatever the current stream does.
        /// </summary>
        public override bool CanRead
        {
            get { return true; }
        }

        /// <summary>
        /// Hardcoded returning false. Overrides whatever the current stream does.
        /// </summary>
        public override bool CanSeek
        {
            get { return false; }
        }

        /// <summary>
        /// Hardcoded returning true. Overrides whatever the current stream does.
        /// </summary>
        public override bool CanWrite
        {
            get { return true; }
        }

        /// <summary>
        /// Unsupported
        /// </summary>
        public override long Length
        {
            get { throw new NotSupportedException(); }
        }

        /// <summary>
        /// Unsupported
        /// </summary>
        public override long Position
        {
            get
            {
                throw new NotSupportedException();
            }
            set
            {
                throw new NotSupportedException();
            }
        }

        /// <summary>
        /// Called when the pool swaps connections. Later reads, writes and flushes go to the new
        /// stream, while the base NetworkStream still refers to the socket given at construction.
        /// </summary>
        internal void Merge(Stream value)
        {
            inStream = value;
        }
        #endregion
        #endregion
    }
}
