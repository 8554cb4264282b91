/*
 * Wraps an integer MSI record handle with typed field getters and setters that call the MSI record
 * functions and raise a Win32Exception for any nonzero error code. A record made with a field
 * count owns its new handle. A record made from an existing handle owns it only if the caller says
 * so, and only an owned handle is closed with MsiCloseHandle. Dispose, Close and the finalizer all
 * run the same guarded close, which sets the handle to 0 and marks the record disposed. After
 * that, every field method throws ObjectDisposedException through CheckDisposed, while Handle and
 * FieldCount can still be read.
 */
namespace Obrotro.WindowsInstaller
{
    using System;
    using System.Text;
    using System.ComponentModel;
    using System.Runtime.InteropServices;

    //--------------------------------------------------
    // Record - wrapper for MSI record handle.
    public sealed class Record : IDisposable
    {
        //----------------------------------------------
        // constructor
        public Record(int fieldCount)
        {
            _handle = UnsafeNativeMethods.MsiCreateRecord(fieldCount);

            // A zero handle means MsiCreateRecord failed, and this is reported as Win32 error 8.
            if (_handle == 0)
            {
                throw new Win32Exception(8); // ERROR_NOT_ENOUGH_MEMORY
            }

            _fieldCount = fieldCount;
        }

        //--------------------------------------------------
        // constructor
        internal Record(int handle, bool takeOwnership)
        {
            _handle = handle;

            // With takeOwnership false, Dispose leaves the handle open for whoever owns it.
            _closeHandle = takeOwnership;

            _fieldCount = UnsafeNativeMethods.MsiRecordGetFieldCount(_handle);

            // MsiRecordGetFieldCount returns -1 for a handle that is not a record, and this is
            // reported as ERROR_INVALID_HANDLE.
            if (_fieldCount == -1)
            {
                throw new Win32Exception((int)UnsafeNativeMethods.ERROR.INVALID_HANDLE);
            }
        }

        //--------------------------------------------------
        // Finalizer
        ~Record()
        {
            // Runs only if Dispose was never called. The same path closes an owned handle.
            Dispose(false);
        }

        //--------------------------------------------------
        // [method] Close - useful when you want to avoid
        //                  implicit clean up semantics
        public void Close()
        {
            this.Dispose();
        }

        //--------------------------------------------------
        // [method] Dispose - for dispose pattern
        public void Dispose()
        {
            Dispose(true);
            // Dispose has already closed the handle, so the finalizer is suppressed.
            GC.SuppressFinalize(this);
        }

        //--------------------------------------------------
        // [properties] Handle
        public int Handle
        {
            get
            {
                // Reads 0 once the record has been disposed.
                return _handle;
            }
        }

        //--------------------------------------------------
        // [method] IsNull - wraps MsiRecordIsNull
        //                    -return true if field is null
        public bool IsNull(int fieldIndex)
        {
            this.CheckDisposed();
            return UnsafeNativeMethods.MsiRecordIsNull(_handle, fieldIndex);
        }

        //--------------------------------------------------
        // [method] GetInteger - wraps MsiRecordGetInteger
        public int GetIntegerValue(int fieldIndex)
        {
            this.CheckDisposed();

            // A null field throws InvalidOperationException here; use the overload with a default
            // to avoid this.
            if (UnsafeNativeMethods.MsiRecordIsNull(_handle, fieldIndex))
            {
                throw new InvalidOperationException();
            }

            int value = UnsafeNativeMethods.MsiRecordGetInteger(_handle, fieldIndex);

            // A non-null field can still give int.MinValue, for example a field that does not hold
            // an integer. That also throws.
            if (value == int.MinValue) // MSI_NULL_INTEGER
            {
                throw new InvalidOperationException();
            }

            return value;
        }

        //--------------------------------------------------
        // [method] GetInteger - wraps MsiRecordGetInteger
        public int GetIntegerValue(int fieldIndex, int defaultValue)
        {
            this.CheckDisposed();

            // Nothing is checked for null first: any result of int.MinValue, null field included,
            // gives defaultValue.
            int value = UnsafeNativeMethods.MsiRecordGetInteger(_handle, fieldIndex);

            if (value == int.MinValue) // MSI_NULL_INTEGER
            {
                return defaultValue;
            }

            return value;
        }

        //--------------------------------------------------
        // [method] GetString - wraps MsiRecordGetString
        public string GetStringValue(int fieldIndex)
        {
            this.CheckDisposed();

            if (UnsafeNativeMethods.MsiRecordIsNull(_handle, fieldIndex))
            {
                throw new InvalidOperationException();
            }

            // The size leaves out the terminator. For the text "abc", dataSize is 3 and the buffer
            // gets 4.
            int dataSize = UnsafeNativeMethods.MsiRecordDataSize(_handle, fieldIndex);

            if (dataSize == 0)
            {
                return string.Empty; // empty string
            }

            dataSize++; // add space for a null terminator
            
            StringBuilder resultValue = new StringBuilder(dataSize);

            int error = UnsafeNativeMethods.MsiRecordGetString(_handle, fieldIndex, resultValue, ref dataSize);

            // If MSI reports more data, dataSize now holds the size it needs. One retry is made
            // with that size plus one, and a second failure is thrown.
            if (error == (int)UnsafeNativeMethods.ERROR.MORE_DATA)
            {
                dataSize++; // add space for a null terminator
                resultValue = new StringBuilder(dataSize);
                error = UnsafeNativeMethods.MsiRecordGetString(_handle, fieldIndex, resultValue, ref dataSize);
            }

            if (error != 0) // ERROR_SUCCESS
            {
                throw new Win32Exception(error);
            }

            return resultValue.ToString();
        }

        //--------------------------------------------------
        // [method] GetString - wraps MsiRecordGetString
        public string GetStringValue(int fieldIndex, string defaultValue)
        {
            this.CheckDisposed();

            // A null field gives defaultValue. Any other field goes through the throwing overload,
            // including its Win32Exception on a read error.
            if (UnsafeNativeMethods.MsiRecordIsNull(_handle, fieldIndex))
            {
                return defaultValue;
            }

            return GetStringValue(fieldIndex);
        }

        //--------------------------------------------------
        // [method] ReadStream - wraps MsiRecordReadStream
        public int ReadStream(int fieldIndex, byte[] buffer, int offset, int count)
        {
            if (buffer == null)
            {
                throw new ArgumentNullException("buffer");
            }

            this.CheckDisposed();

            IntPtr intPtr = IntPtr.Zero;

            try
            {
                // With count 0 no unmanaged buffer is allocated. MSI is passed a zero pointer and
                // nothing is copied back.
                bool result = (buffer != null) && (count != 0);

                if (result)
                {
                    intPtr = Marshal.AllocHGlobal(count);
                }

                // Goes in as the buffer capacity and comes back as the number of bytes MSI wrote,
                // which is also the return value.
                int intBytesCopied = count;
                int error = UnsafeNativeMethods.MsiRecordReadStream(_handle, fieldIndex, intPtr, ref intBytesCopied);

                if (error != 0) // ERROR_SUCCESS
                {
                    throw new Win32Exception(error);
                }

                if (result)
                {
                    // Bytes land at buffer[offset] onward. The caller must leave room for
                    // intBytesCopied bytes after offset.
                    Marshal.Copy(intPtr, buffer, offset, intBytesCopied);
                }

                return intBytesCopied;
            }
            finally
            {
                // The unmanaged buffer is freed even when the read or the copy throws.
                if (intPtr != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(intPtr);
                    intPtr = IntPtr.Zero;
                }
            }
        }

        //--------------------------------------------------
        // [method] SetInteger - wraps MsiRecordSetInteger
        public void SetIntegerValue(int fieldIndex, int fieldValue)
        {
            this.CheckDisposed();

            int error = UnsafeNativeMethods.MsiRecordSetInteger(_handle, fieldIndex, fieldValue);

            if (error != 0) // ERROR_SUCCESS
            {
                throw new Win32Exception(error);
            }
        }

        //--------------------------------------------------
        // [method] SetStream - wraps MsiRecordSetStream
        public void SetStream(int fieldIndex, string filePath)
        {
            this.CheckDisposed();

            int error = UnsafeNativeMethods.MsiRecordSetStream(_handle, fieldIndex, filePath);

            if (error != 0) // ERROR_SUCCESS
            {
                throw new Win32Exception(error);
            }
        }

        //--------------------------------------------------
        // [method] SetString - wraps MsiRecordSetString
        public void SetStringValue(int fieldIndex, string fieldValue)
        {
            this.CheckDisposed();

            int error = UnsafeNativeMethods.MsiRecordSetString(_handle, fieldIndex, fieldValue);

            if (error != 0) // ERROR_SUCCESS
            {
                throw new Win32Exception(error);
            }
        }

        //--------------------------------------------------
        // [method] GetDataSize - wraps MsiRecordDataSize
        public int GetDataSize(int fieldIndex)
        {
            this.CheckDisposed();
            // Returns MSI's value as is. No null check and no error conversion are done here.
            return UnsafeNativeMethods.MsiRecordDataSize(_handle, fieldIndex);
        }

        //--------------------------------------------------
        // [method] ClearData - wraps MsiRecordClearData
        public void ClearData()
        {
            this.CheckDisposed();
            // Clears every field's value but not the handle, so the record stays usable.
            int error = UnsafeNativeMethods.MsiRecordClearData(_handle);

            if (error != 0) // ERROR_SUCCESS
            {
                throw new Win32Exception(error);
            }
        }

        //--------------------------------------------------
        // [properties] FieldCount
        public int FieldCount
        {
            get
            {
                // Set once by the constructor. For a wrapped handle it comes from
                // MsiRecordGetFieldCount, and it is not refreshed.
                return _fieldCount;
            }
        }

        internal string[] ToStringArray(int startIndex)
        {
            // Covers fields startIndex through FieldCount inclusive. For example, FieldCount 3
            // with startIndex 1 gives 3 entries (fields 1, 2 and 3), and startIndex 0 gives 4.
            // Null fields become empty strings.
            int length = this.FieldCount + 1 - startIndex;
            string[] array = new string[length];

            for (int i = 0; i < length; i++)
            {
                int index = i + startIndex;
                array[i] = this.IsNull(index) ? string.Empty : this.GetStringValue(index);
            }

            return array;
        }

        // [method] Dispose
        private void Dispose(bool disposing)
        {
            // Safe to call more than once. A failed close is only traced, and the finally block
            // marks the record disposed even if the close threw.
            if (_disposed)
            {
                return;
            }

            try
            {
                if (_closeHandle && _handle != 0)
                {
                    if (UnsafeNativeMethods.MsiCloseHandle(_handle) != 0) // ERROR_SUCCESS
                    {
                        LocalTrace.WriteLine("MsiCloseHandle Failed");
                    }
                }
            }
            catch (Exception e)
            {
                LocalTrace.WriteLine(e.ToString());
            }
            finally
            {
                _handle = 0;
                _closeHandle = false;
                _disposed = true;
            }
        }

        // [method] CheckDisposed
        private void CheckDisposed()
        {
            if (_disposed)
            {
                // The message names the type, Record.
                throw new ObjectDisposedException(this.GetType().Name);
            }
        }

        // --------- ivars -----------------
        private int  _handle;
        /// <summary>
        /// Not reset by Dispose, so FieldCount keeps its last value after disposal.
        /// </summary>
        private int  _fieldCount;
        private bool _disposed;
        /// <summary>
        /// Defaults to true, so records made by the public constructor close their own handle.
        /// </summary>
        private bool _closeHandle = true;
    }
}
