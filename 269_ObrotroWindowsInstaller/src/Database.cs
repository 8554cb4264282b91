using System;

namespace Obrotro.WindowsInstaller
{
    /// <summary>
    /// Represents the Windows Installer database.
    /// </summary>
    public sealed class Database : IDisposable
    {
        /// <summary>
        /// Native database handle; 0 means nothing is open, both before a successful open and after
        /// disposal.
        /// </summary>
        private int _handle;
        /// <summary>
        /// Captured once at open time and not refreshed afterwards.
        /// </summary>
        private DatabaseState _state;
        /// <summary>
        /// Set by Dispose(bool) even when closing the handle fails, so every later call to
        /// CheckDisposed throws.
        /// </summary>
        private bool _disposed;

        /// <summary>
        /// Opens a database.
        /// </summary>
        /// <param name="filePath">The path of the database file.</param>
        /// <param name="openMode">The open mode.</param>
        /// <returns>A database.</returns>
        /// <exception cref="ArgumentNullException">The filePath parameter is a null reference.</exception>
        /// <exception cref="ArgumentException">The filePath parameter is an empty string.</exception>
        /// <exception cref="Win32Exception">An error occurred while accessing the API.</exception>
        public static Database Open(string filePath, DatabaseOpenMode openMode)
        {
            if (filePath == null)
                throw new ArgumentNullException("filePath");
            if (filePath.Length == 0)
                throw new ArgumentException(Properties.Resources.Exception_EmptyString("filePath"));

            // The private constructor leaves the handle at 0; InternalOpen fills it in, or
            // disposes the instance and rethrows, so a caller never receives a half-opened
            // database.
            Database database = new Database();
            database.InternalOpen(filePath, (IntPtr)openMode);
            return database;
        }

        /// <summary>
        /// Same argument rules as the two-argument overload, with an option to open the file as a
        /// patch.
        /// </summary>
        public static Database Open(string filePath, DatabaseOpenMode openMode, bool patchFile)
        {
            if (filePath == null)
                throw new ArgumentNullException("filePath");
            if (filePath.Length == 0)
                throw new ArgumentException(Properties.Resources.Exception_EmptyString("filePath"));

            // The patch-file option is added as an offset of 16 to the open mode value. For
            // example, a mode value of 1 becomes 17. Without the option the mode is passed
            // unchanged.
            IntPtr value = (patchFile ? (IntPtr)((int)openMode + 16) : (IntPtr)openMode);

            Database database = new Database();
            database.InternalOpen(filePath, value);
            return database;
        }

        /// <summary>
        /// Opens a transacted database.
        /// </summary>
        /// <param name="filePath">The path of the database file.</param>
        /// <param name="persistFilePath">The temporary file used for transactions.</param>
        /// <returns>A database.</returns>
        /// <exception cref="ArgumentNullException">The filePath or persistFilePath parameter is a null reference.</exception>
        /// <exception cref="ArgumentException">The filePath or persistFilePath parameter is an empty string.</exception>
        /// <exception cref="Win32Exception">An error occurred while accessing the API.</exception>
        public static Database Open(string filePath, string persistFilePath)
        {
            if (filePath == null)
                throw new ArgumentNullException("filePath");
            if (filePath.Length == 0)
                throw new ArgumentException(Properties.Resources.Exception_EmptyString("filePath"));
            if (persistFilePath == null)
                throw new ArgumentNullException("persistFilePath");
            if (persistFilePath.Length == 0)
                throw new ArgumentException(Properties.Resources.Exception_EmptyString("persistFilePath"));

            // The persist file path takes the place of the open mode. It is handed to the native
            // open call as a pointer to a Unicode string.
            IntPtr value = IntPtr.Zero;
            try
            {
                // The string is allocated in unmanaged memory so the native call receives a stable
                // pointer.
                value = System.Runtime.InteropServices.Marshal.StringToHGlobalUni(persistFilePath);

                Database database = new Database();
                database.InternalOpen(filePath, value);
                return database;
            }
            finally
            {
                // This runs on success and on failure. The pointer therefore only has to stay
                // valid for the duration of the InternalOpen call.
                if (value != IntPtr.Zero)
                {
                    System.Runtime.InteropServices.Marshal.FreeHGlobal(value);
                    value = IntPtr.Zero;
                }
            }
        }

        /// <summary>
        /// The handle is an unmanaged int, so the finalizer has to close it when Dispose was never
        /// called.
        /// </summary>
        ~Database()
        {
            Dispose(false);
        }

        /// <summary>
        /// Closes the database.
        /// </summary>
        public void Close()
        {
            // Close and Dispose are the same operation, and calling either a second time does
            // nothing.
            Dispose();
        }

        /// <summary>
        /// Disposes the database.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            // After an explicit dispose the handle is already closed, so the finalizer has no work
            // left.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Gets the database handle.
        /// </summary>
        public int Handle
        {
            // Returns 0 once the database is disposed. Objects that keep this value, such as a
            // merge or reference database passed in elsewhere, must not outlive this instance.
            get { return _handle; }
        }

        /// <summary>
        /// Applies a transform to the database.
        /// </summary>
        /// <param name="transformFilePath">The transform's storage file path.</param>
        /// <param name="errorConditions">The error conditions for which to ignore failure.</param>
        /// <remarks>This should only be called on databases opened as transacted or direct but not read-only.</remarks>
        public void ApplyTransform(string transformFilePath, TransformError errorConditions)
        {
            if (transformFilePath == null)
                throw new ArgumentNullException("transformFilePath");
            if (transformFilePath.Length == 0)
                throw new ArgumentException(Properties.Resources.Exception_EmptyString("transformFilePath"));

            // Arguments are validated first, so a null or empty path throws ArgumentException even
            // on a disposed instance.
            CheckDisposed();

            int err = UnsafeNativeMethods.MsiDatabaseApplyTransform(_handle, transformFilePath, (int)errorConditions);
            if (err != (int)UnsafeNativeMethods.ERROR.SUCCESS)
                throw new System.ComponentModel.Win32Exception(err);
        }

        /// <summary>
        /// Creates a summary information stream.
        /// </summary>
        /// <param name="referenceDatabase">The reference database.</param>
        /// <param name="transformFilePath">The path of the transform.</param>
        /// <param name="errorConditions">The transform error conditions.</param>
        /// <param name="validation">The transform validation conditions.</param>
        /// <exception cref="Win32Exception">An error occurred while accessing the API.</exception>
        public void CreateTransformSummaryInformation(Database referenceDatabase, string transformFilePath, TransformError errorConditions, TransformValidate validation)
        {
            if (referenceDatabase == null)
                throw new ArgumentNullException("referenceDatabase");
            if (transformFilePath == null)
                throw new ArgumentNullException("transformFilePath");
            if (transformFilePath.Length == 0)
                throw new ArgumentException(Properties.Resources.Exception_EmptyString("transformFilePath"));

            CheckDisposed();

            // The reference database's handle is passed without checking whether that instance is
            // disposed.
            int err = UnsafeNativeMethods.MsiCreateTransformSummaryInfo(_handle, referenceDatabase.Handle, transformFilePath, (int)errorConditions, (int)validation);
            if (err != (int)UnsafeNativeMethods.ERROR.SUCCESS)
                throw new System.ComponentModel.Win32Exception(err);
        }

        /// <summary>
        /// Exports a table from the database.
        /// </summary>
        /// <param name="tableName">The name of the table to export; '_Storages' and '_Streams' are acceptable values.</param>
        /// <param name="folderPath">The folder to export the table into.</param>
        /// <param name="fileName">The filename to assign to the table.</param>
        /// <exception cref="ArgumentNullException">The tableName, folderPath, or fileName parameter is a null reference.</exception>
        /// <exception cref="ArgumentException">The tableName, folderPath, or fileName parameter is an empty string.</exception>
        /// <exception cref="Win32Exception">An error occurred while accessing the API.</exception>
        public void Export(string tableName, string folderPath, string fileName)
        {
            if (tableName == null)
                throw new ArgumentNullException("tableName");
            if (tableName.Length == 0)
                throw new ArgumentException(Properties.Resources.Exception_EmptyString("tableName"));
            if (folderPath == null)
                throw new ArgumentNullException("folderPath");
            if (folderPath.Length == 0)
                throw new ArgumentException(Properties.Resources.Exception_EmptyString("folderPath"));
            if (fileName == null)
                throw new ArgumentNullException("fileName");
            if (fileName.Length == 0)
                throw new ArgumentException(Properties.Resources.Exception_EmptyString("fileName"));

            CheckDisposed();

            int err = UnsafeNativeMethods.MsiDatabaseExport(_handle, tableName, folderPath, fileName);
            if (err != (int)UnsafeNativeMethods.ERROR.SUCCESS)
                throw new System.ComponentModel.Win32Exception(err);
        }

        /// <summary>
        /// Generates a transform by comparing the current database to a reference database.
        /// </summary>
        /// <param name="referenceDatabase">The reference database.</param>
        /// <param name="transformFilePath">The output path of the transform.</param>
        /// <exception cref="ArgumentNullException">The referenceDatabase or transformFilePath parameter is a null reference.</exception>
        /// <exception cref="ArgumentException">The referenceDatabase or transformFilePath parameter is an empty string.</exception>
        /// <exception cref="Win32Exception">An error occurred while accessing the API.</exception>
        public void GenerateTransform(Database referenceDatabase, string transformFilePath)
        {
            if (referenceDatabase == null)
                throw new ArgumentNullException("referenceDatabase");
            if (transformFilePath == null)
                throw new ArgumentNullException("transformFilePath");
            if (transformFilePath.Length == 0)
                throw new ArgumentException(Properties.Resources.Exception_EmptyString("transformFilePath"));

            CheckDisposed();

            // The two trailing zeros are reserved arguments of the native call.
            int err = UnsafeNativeMethods.MsiDatabaseGenerateTransform(_handle, referenceDatabase.Handle, transformFilePath, 0, 0);
            if (err != (int)UnsafeNativeMethods.ERROR.SUCCESS)
                throw new System.ComponentModel.Win32Exception(err);
        }

        /// <summary>
        /// Gets the database state.
        /// </summary>
        public DatabaseState State
        {
            get { return _state; }
        }

        /// <summary>
        /// Gets the primary keys from the specified table.
        /// </summary>
        /// <param name="tableName">The table name from which to get the keys.</param>
        /// <returns>A string array of primary keys.</returns>
        /// <exception cref="ArgumentNullException">The tableName parameter is a null reference.</exception>
        /// <exception cref="ArgumentException">The tableName parameter is an empty string.</exception>
        /// <exception cref="ObjectDisposedException">This object has been disposed.</exception>
        /// <exception cref="Win32Exception">An error occurred while accessing the API.</exception>
        public string[] GetPrimaryKeys(string tableName)
        {
            if (tableName == null)
                throw new ArgumentNullException("tableName");
            if (tableName.Length == 0)
                throw new ArgumentException(Properties.Resources.Exception_EmptyString("tableName"));

            CheckDisposed();

            int handle = 0;
            try
            {
                int err = UnsafeNativeMethods.MsiDatabaseGetPrimaryKeys(_handle, tableName, out handle);
                if (err != (int)UnsafeNativeMethods.ERROR.SUCCESS)
                    throw new System.ComponentModel.Win32Exception(err);

                // The record is told it does not own the handle, so only the finally block below
                // closes it, and it does so exactly once.
                using (Record record = new Record(handle, /*ownsHandle*/false))
                    return record.ToStringArray(1);
            }
            finally
            {
                // This is reached on success and on failure alike. A handle of 0 means the native
                // call never produced one.
                if (handle != 0)
                {
                    // A failed close is only traced; throwing here would hide the original
                    // exception or the result.
                    if (UnsafeNativeMethods.MsiCloseHandle(handle) != (int)UnsafeNativeMethods.ERROR.SUCCESS)
                        LocalTrace.WriteLine("MsiCloseHandle Failed");
                    handle = 0;
                }
            }
        }

        /// <summary>
        /// Imports a table into the database.
        /// </summary>
        /// <param name="folderPath">The folder containing the table to merge.</param>
        /// <param name="fileName">The name of the table to merge.</param>
        /// <exception cref="ArgumentNullException">The folderPath or fileName parameter is a null reference.</exception>
        /// <exception cref="ArgumentException">The folderPath or fileName parameter is an empty string.</exception>
        /// <exception cref="ObjectDisposedException">This object has been disposed.</exception>
        /// <exception cref="Win32Exception">An error occurred while accessing the API.</exception>
        public void Import(string folderPath, string fileName)
        {
            if (folderPath == null)
                throw new ArgumentNullException("folderPath");
            if (folderPath.Length == 0)
                throw new ArgumentException(Properties.Resources.Exception_EmptyString("folderPath"));
            if (fileName == null)
                throw new ArgumentNullException("fileName");
            if (fileName.Length == 0)
                throw new ArgumentException(Properties.Resources.Exception_EmptyString("fileName"));

            CheckDisposed();

            int err = UnsafeNativeMethods.MsiDatabaseImport(_handle, folderPath, fileName);
            if (err != (int)UnsafeNativeMethods.ERROR.SUCCESS)
                throw new System.ComponentModel.Win32Exception(err);
        }

        /// <summary>
        /// Determines whether or not a table persists in the database.
        /// </summary>
        /// <param name="tableName">The table name to query.</param>
        /// <exception cref="ArgumentNullException">The tableName parameter is a null reference</exception>
        /// <exception cref="ArgumentException">The tableName parameter is an empty string.</exception>
        /// <exception cref="ObjectDisposedException">This object has been disposed.</exception>
        /// <exception cref="Win32Exception">An error occurred while accessing the API.</exception>
        /// <returns>The condition telling whether the table persists.</returns>
        public Condition IsTablePersistent(string tableName)
        {
            if (tableName == null)
                throw new ArgumentNullException("tableName");
            if (tableName.Length == 0)
                throw new ArgumentException(Properties.Resources.Exception_EmptyString("tableName"));

            CheckDisposed();

            // The native call reports failure through its return value rather than through an
            // error code.
            UnsafeNativeMethods.MSICONDITION value = UnsafeNativeMethods.MsiDatabaseIsTablePersistent(_handle, tableName);
            if (value == UnsafeNativeMethods.MSICONDITION.MSICONDITION_ERROR)
                throw new System.ComponentModel.Win32Exception((int)UnsafeNativeMethods.ERROR.INVALID_HANDLE);
            else
                return (Condition)value;
        }

        /// <summary>
        /// Merges a database into the current database.
        /// </summary>
        /// <param name="mergeDatabase">The current or reference database database that is merged into the current database.</param>
        /// <param name="tableName">The name of the error table where conflicts are stored.</param>
        /// <exception cref="ArgumentNullException">The mergeDatabase or tableName parameter is a null reference.</exception>
        /// <exception cref="ArgumentException">The mergeDatabase or tableName parameter is an empty string.</exception>
        /// <exception cref="ObjectDisposedException">This object has been disposed.</exception>
        /// <exception cref="Win32Exception">An error occurred while accessing the API.</exception>
        public void Merge(Database mergeDatabase, string tableName)
        {
            if (mergeDatabase == null)
                throw new ArgumentNullException("mergeDatabase");
            if (tableName == null)
                throw new ArgumentNullException("tableName");
            if (tableName.Length == 0)
                throw new ArgumentException(Properties.Resources.Exception_EmptyString("tableName"));

            CheckDisposed();

            // The merge database is only read through its handle. Conflicts are written to the
            // named error table of this database.
            int err = UnsafeNativeMethods.MsiDatabaseMerge(_handle, mergeDatabase.Handle, tableName);
            if (err != (int)UnsafeNativeMethods.ERROR.SUCCESS)
                throw new System.ComponentModel.Win32Exception(err);
        }

        /// <summary>
        /// Opens the summary information of a database.
        /// </summary>
        /// <param name="writable"><code>true</code> to open the summary information in a writable state.</param>
        /// <exception cref="ObjectDisposedException">This object has been disposed.</exception>
        /// <exception cref="Win32Exception">An error occurred while accessing the API.</exception>
        /// <returns>Summary information.</returns>
        public SummaryInformation OpenSummaryInformation(bool writable)
        {
            CheckDisposed();

            int summary = 0;
            try
            {
                // The last value is the update count. 0 opens the stream read-only, while
                // Int32.MaxValue asks for the largest count for writing. No file path is passed,
                // so the stream comes from this open database.
                int err = UnsafeNativeMethods.MsiGetSummaryInformation(_handle, null, writable ? Int32.MaxValue : 0, out summary);
                if (err != (int)UnsafeNativeMethods.ERROR.SUCCESS)
                    throw new System.ComponentModel.Win32Exception(err);

                // On success the new SummaryInformation takes over the handle, so it is not closed
                // here.
                return new SummaryInformation(summary);
            }
            catch (Exception)
            {
                // The handle is closed only when the call or the wrapper construction failed, so
                // nothing is left open and nothing is closed twice.
                if (summary != 0)
                {
                    if (UnsafeNativeMethods.MsiCloseHandle(summary) != (int)UnsafeNativeMethods.ERROR.SUCCESS)
                        LocalTrace.WriteLine("MsiCloseHandle Failed");
                    summary = 0;
                }
                throw;
            }
        }

        /// <summary>
        /// Opens a view on the database.
        /// </summary>
        /// <param name="query">The SQL query.</param>
        /// <returns>A view.</returns>
        /// <exception cref="ArgumentNullException">The query parameter is a null reference.</exception>
        /// <exception cref="ArgumentException">The query parameter is an empty string.</exception>
        /// <exception cref="ObjectDisposedException">This object has been disposed.</exception>
        /// <exception cref="Win32Exception">An error occurred while accessing the API.</exception>
        public View OpenView(string query)
        {
            if (query == null)
                throw new ArgumentNullException("query");
            if (query.Length == 0)
                throw new ArgumentException(Properties.Resources.Exception_EmptyString("query"));

            CheckDisposed();

            int viewHandle = 0;
            try
            {
                int err = UnsafeNativeMethods.MsiDatabaseOpenView(_handle, query, out viewHandle);
                if (err != (int)UnsafeNativeMethods.ERROR.SUCCESS)
                    throw new System.ComponentModel.Win32Exception(err);

                // On success the View takes over the handle. The catch below only closes it when
                // this step or the native call failed.
                return new View(viewHandle);
            }
            catch (Exception)
            {
                if (viewHandle != 0)
                {
                    if (UnsafeNativeMethods.MsiCloseHandle(viewHandle) != (int)UnsafeNativeMethods.ERROR.SUCCESS)
                        LocalTrace.WriteLine("MsiCloseHandle Failed");
                    viewHandle = 0;
                }
                throw;
            }
        }

        /// <summary>
        /// Saves all changes to the database.
        /// </summary>
        /// <remarks>This applies only when opened in a transacted mode.</remarks>
        public void Commit()
        {
            CheckDisposed();

            // The native call decides how a database that was not opened in a transacted mode is
            // handled; the result is only turned into an exception here.
            int err = UnsafeNativeMethods.MsiDatabaseCommit(_handle);
            if (err != (int)UnsafeNativeMethods.ERROR.SUCCESS)
                throw new System.ComponentModel.Win32Exception(err);
        }

        /// <summary>
        /// Instances are created only by the static Open methods, which always go through
        /// InternalOpen.
        /// </summary>
        private Database()
        {
        }

        /// <summary>
        /// The persist argument is either an open mode value or a pointer to the persist file path,
        /// depending on the overload that called it.
        /// </summary>
        private void InternalOpen(string filePath, IntPtr persist)
        {
            try
            {
                // The handle is written straight into the field so that Dispose can close it if a
                // later step fails.
                int err = UnsafeNativeMethods.MsiOpenDatabase(filePath, persist, out _handle);
                if (err != (int)UnsafeNativeMethods.ERROR.SUCCESS)
                    throw new System.ComponentModel.Win32Exception(err);

                // The state is read immediately after opening. A failure here still leaves an open
                // handle, which the catch block releases.
                UnsafeNativeMethods.MSIDBSTATE value = UnsafeNativeMethods.MsiGetDatabaseState(_handle);
                if (value == UnsafeNativeMethods.MSIDBSTATE.MSIDBSTATE_ERROR)
                    throw new System.ComponentModel.Win32Exception((int)UnsafeNativeMethods.ERROR.INVALID_HANDLE);
                else
                    _state = (DatabaseState)value;
            }
            catch (Exception)
            {
                // Dispose closes any handle already obtained and marks the instance disposed
                // before the exception reaches the caller.
                Dispose();
                throw;
            }
        }

        /// <summary>
        /// The same cleanup runs from Dispose and from the finalizer. Only the unmanaged handle is
        /// released, so the disposing flag is not needed.
        /// </summary>
        private void Dispose(bool disposing)
        {
            // Makes repeated Close, Dispose or finalizer calls harmless.
            if (_disposed)
                return;

            try
            {
                // Exceptions from closing are swallowed and traced, so disposal never throws,
                // including on the finalizer thread.
                try
                {
                    if (_handle != 0)
                    {
                        if (UnsafeNativeMethods.MsiCloseHandle(_handle) != (int)UnsafeNativeMethods.ERROR.SUCCESS)
                            LocalTrace.WriteLine("MsiCloseHandle Failed");
                    }
                }
                catch (Exception exception)
                {
                    LocalTrace.WriteLine(exception.ToString());
                }
            }
            finally
            {
                // This runs even if closing threw, so the instance always ends up disposed with a
                // zero handle.
                _handle = 0;
                _disposed = true;
            }
        }

        /// <summary>
        /// Called by every public operation after argument validation and before any native call.
        /// </summary>
        private void CheckDisposed()
        {
            if (_disposed)
                throw new ObjectDisposedException(this.GetType().Name);
        }
    }
}
