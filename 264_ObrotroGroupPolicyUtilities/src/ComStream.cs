/*
 * Adapts a .NET Stream to the COM IStream interface so native code can read and write it. Read,
 * Write, Seek, SetSize and Stat pass to the wrapped stream and report counts or positions through
 * the optional out pointers, skipping any pointer that is zero. CopyTo reads one block and writes
 * it into the target IStream. Commit, Revert, locking and cloning throw NotSupportedException.
 * Disposing the adapter disposes the wrapped stream.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Runtime.InteropServices.ComTypes;

namespace Obrotro.GroupPolicy.Utilities
{
    [SuppressMessage("Microsoft.Naming", "CA1711:IdentifiersShouldNotHaveIncorrectSuffix")]
    public class ComStream : IStream, IDisposable
    {
        private const Int32 STGTY_STREAM = 2;

        private const Int32 STGM_READWRITE = 2;
        private const Int32 STGM_READ = 0;

        private Stream _stream;

        public ComStream(Stream stream)
        {
            if (stream == null)
            {
                throw new ArgumentNullException("stream");
            }

            this._stream = stream;
        }

        public void Read(byte[] pv, int cb, IntPtr pcbRead)
        {
            // A single read fills the buffer from offset 0; a short read is reported through
            // pcbRead rather than retried, and the count is 0 at end of stream.
            int read = _stream.Read(pv, 0, cb);
            if (pcbRead != IntPtr.Zero)
            {
                System.Runtime.InteropServices.Marshal.WriteInt32(pcbRead, read);
            }
        }

        public void Seek(long dlibMove, int dwOrigin, IntPtr plibNewPosition)
        {
            // The cast works because the IStream origin codes 0, 1 and 2 match SeekOrigin Begin,
            // Current and End.
            long position = _stream.Seek(dlibMove, (SeekOrigin)dwOrigin);
            if (plibNewPosition != IntPtr.Zero)
            {
                System.Runtime.InteropServices.Marshal.WriteIntPtr(plibNewPosition, new IntPtr(position));
            }
        }

        public void CopyTo(IStream pstm, long cb, IntPtr pcbRead, IntPtr pcbWritten)
        {
            // The whole requested count is buffered in one array and read once; only the bytes
            // actually read are written, and the target fills pcbWritten itself.
            byte[] readArray = new byte[cb];
            int copied = _stream.Read(readArray, 0, (int)cb);
            if (pcbRead != IntPtr.Zero)
            {
                System.Runtime.InteropServices.Marshal.WriteInt32(pcbRead, copied);
            }
            pstm.Write(readArray, copied, pcbWritten);
        }

        public void Write(byte[] pv, int cb, IntPtr pcbWritten)
        {
            // The written count is measured as the change in position: a Position of 10 before
            // writing 5 bytes ends at 15, so 5 is reported.
            long beginning = _stream.Position;
            _stream.Write(pv, 0, cb);
            if (pcbWritten != IntPtr.Zero)
            {
                System.Runtime.InteropServices.Marshal.WriteIntPtr(pcbWritten, new IntPtr(_stream.Position - beginning));
            }
        }

        public void SetSize(long libNewSize)
        {
            // Truncates or extends through SetLength, which throws if the stream cannot change its
            // length.
            _stream.SetLength(libNewSize);
        }

        public void Stat(out STATSTG pstatstg, int grfStatFlag)
        {
            // Only the type, size and mode are filled in; the name and times stay at their
            // defaults, so grfStatFlag changes nothing.
            pstatstg = new System.Runtime.InteropServices.ComTypes.STATSTG();
            pstatstg.type = STGTY_STREAM;
            pstatstg.cbSize = _stream.Length;
            pstatstg.grfMode = _stream.CanWrite ? STGM_READWRITE : STGM_READ;
        }

        public void Clone(out IStream ppstm)
        {
            throw new NotSupportedException();
        }

        public void Commit(int grfCommitFlags)
        {
            throw new NotSupportedException();
        }

        public void LockRegion(long libOffset, long cb, int dwLockType)
        {
            throw new NotSupportedException();
        }

        public void UnlockRegion(long libOffset, long cb, int dwLockType)
        {
            throw new NotSupportedException();
        }

        public void Revert()
        {
            throw new NotSupportedException();
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                _stream.Dispose();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
