/*
 * Wraps Windows Installer native calls in managed types. SummaryInformation reads and writes a
 * package's summary properties through one MSI handle, checking each property id against a fixed
 * type table first. View runs a query and returns the fetched rows as an enumerable of Record
 * objects. SummaryInformation and View each own an integer MSI handle, turn non-success return
 * codes into Win32Exception, and close the handle at most once, either in Dispose or in the
 * finalizer, logging a failed close rather than throwing. The enums and string constants name
 * installer options, properties and levels for callers and for IMsiProvider implementations.
 */
using System;
using System.ComponentModel;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Runtime.InteropServices;
using T = System.Runtime.InteropServices.ComTypes;

namespace Obrotro.WindowsInstaller
{
    /// <summary>
    /// Values are set explicitly and listed out of numeric order, so moving a member does not
    /// change the number it stands for.
    /// </summary>
    public enum DatabaseOpenMode
    {
        Create = 3,
        CreateDirect = 4,
        OpenRead = 0,
        OpenReadWrite = 1,
        OpenReadWriteDirect = 2,
    }

    /// <summary>
    /// Both values are explicit, so Read stays 0 and Write stays 1 whatever the member order.
    /// </summary>
    public enum DatabaseState
    {
        Read = 0,
        Write = 1,
    }

    /// <summary>
    /// Members are single bits that combine by bitwise OR; for example AddExistingRow |
    /// UpdateMissingRow gives 17, and each condition is tested by masking that bit.
    /// </summary>
    [Flags]
    public enum TransformError
    {
        AddExistingRow = 1,
        DeleteMissingRow = 2,
        AddExistingTable = 4,
        DeleteMissingTable = 8,
        UpdateMissingRow = 16,
        ChangeCodePage = 32,
        ViewTransform = 256,
    }

    /// <summary>
    /// Three-state result: None is a distinct value 2 beside False and True, so a result of this
    /// type cannot be treated as a bool.
    /// </summary>
    public enum Condition
    {
        False = 0,
        True = 1,
        None = 2,
    }

    /// <summary>
    /// Single-bit flags that may be combined; Append | FlushEachLine is 3.
    /// </summary>
    [Flags]
    public enum InstallLogAttributes
    {
        Append = 1,
        FlushEachLine = 2,
    }

    /// <summary>
    /// Button sets take the low values 0 to 5, which leaves the higher bits free for
    /// InstallMessageBoxDefaultButton and InstallMessageBoxOptions.
    /// </summary>
    public enum InstallMessageBoxButtons
    {
        OK = 0,
        OKCancel = 1,
        AbortRetryIgnore = 2,
        YesNoCancel = 3,
        YesNo = 4,
        RetryCancel = 5,
    }

    /// <summary>
    /// Values are multiples of 256, so they sit above the button values 0 to 5 and the two can be
    /// OR'd into one value without overlap; for example YesNo | Button2 gives 260.
    /// </summary>
    public enum InstallMessageBoxDefaultButton
    {
        Button1 = 0,
        Button2 = 256,
        Button3 = 512,
    }

    /// <summary>
    /// These bits lie above both the button values and the default-button values, so all three
    /// enums can share one combined value.
    /// </summary>
    [Flags]
    public enum InstallMessageBoxOptions
    {
        RightAlign = 524288,
        RtlReading = 1048576,
    }

    /// <summary>
    /// MSI Database Summary Information
    /// </summary>
    public sealed class SummaryInformation : IDisposable
    {
        /// <summary>
        /// _handle is the summary handle this object closes in Dispose and is set to 0 afterwards,
        /// so Handle then returns 0. _propertyCount is read once in the constructor and is not
        /// refreshed by later SetPropertyValue calls.
        /// </summary>
        int _handle;
        int _propertyCount;
        bool _disposed;

        #region Constructor and Destructor

        /// <summary>
        /// Takes over the given handle and queries its property count straight away; a non-zero
        /// return code surfaces as a Win32Exception built from that code.
        /// </summary>
        internal SummaryInformation(int handle)
        {
            this._handle = handle;

            int err = UnsafeNativeMethods.MsiSummaryInfoGetPropertyCount(this._handle, out this._propertyCount);
            if (err != (int)Win32ErrorCode.Success)
            {
                throw new Win32Exception(err);
            }
        }

        /// <summary>
        /// Destructor for SummaryInformation
        /// </summary>
        ~SummaryInformation()
        {
            // The finalizer takes the same path as Dispose. Dispose(bool) does not test disposing,
            // so the MSI handle is closed even when the caller never disposes.
            Dispose(false);
        }
        #endregion Constructor and Destructor

        #region Privates and Helpers

        /// <summary>
        /// Check whether the given property matches the property type enum for the given propertyId or not.
        /// </summary>
        /// <param name="propertyId"></param>
        /// <param name="propertyType"></param>
        /// <returns>true if the propertyId has the given propertyType as property value data type or false otherwise.</returns>
        static bool CheckPropertyIdAndType(SummaryPropertyId propertyId, UnsafeNativeMethods.VARENUM propertyType)
        {
            // Looks up the expected variant type in the static PropertyDataTypes table, which has
            // 17 entries. An id with no entry yields false, so every getter and setter rejects it
            // with ArgumentOutOfRangeException before the native handle is used.
            UnsafeNativeMethods.VARENUM iDDataType;
            if (!SummaryInformation.PropertyDataTypes.TryGetValue(propertyId, out iDDataType))
            {
                return false;
            }
            if (propertyType != iDDataType)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Releases the unmanaged resources used by the SummaryInformation object and
        /// optionally releases the managed resources.
        /// </summary>
        /// <param name="disposing">true to release both managed and unmanaged resources;
        /// false to release only unmanaged resources.</param>
        void Dispose(bool disposing)
        {
            // Repeated Dispose calls return here, so the handle is closed at most once.
            if (this._disposed)
            {
                return;
            }
            // Close failures are logged, not thrown, because this runs from both Dispose and the
            // finalizer. The finally block still zeroes the handle and marks the object disposed.
            try
            {
                // release MSI handle
                if (this._handle != 0)
                {
                    if (UnsafeNativeMethods.MsiCloseHandle(this._handle) != (int)Win32ErrorCode.Success)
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
                this._handle = 0;
                this._disposed = true;
            }
        }

        /// <summary>
        /// Check whether the class is disposed or not ad throws an exception
        /// </summary>
        void CheckDisposed()
        {
            if (this._disposed)
            {
                throw new ObjectDisposedException(this.GetType().Name);
            }
        }
        #endregion Privates and Helpers

        #region Public APIs

        /// <summary>
        /// Closes the summary information object and releases its MSI handle
        /// </summary>
        public void Close()
        {
            Dispose();
        }

        /// <summary>
        /// Releases the unmanaged resources used by the SummaryInformation object.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            // After an explicit dispose the finalizer is suppressed. If it did run, it would
            // return early because _disposed is already set.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Returns the MSI handle for the Summary information object.
        /// </summary>
        public int Handle
        {
            // Read by callers that need the raw summary handle; it returns 0 once the object is
            // disposed.
            get { return this._handle; }
        }

        /// <summary>
        /// Returns the number of properties in the Summary information object.
        /// </summary>
        public int PropertyCount
        {
            get { return this._propertyCount; }
        }

        public int GetPropertyValueInteger(SummaryPropertyId propertyId)
        {
            // CodePage is stored as VT_I2, while PageCount, WordCount, CharacterCount and Security
            // are VT_I4, so either type is accepted. The id check runs before CheckDisposed, so a
            // bad id on a disposed object reports ArgumentOutOfRangeException.
            if ((CheckPropertyIdAndType(propertyId, UnsafeNativeMethods.VARENUM.VT_I2) == false) &&
                (CheckPropertyIdAndType(propertyId, UnsafeNativeMethods.VARENUM.VT_I4) == false))
            {
                throw new ArgumentOutOfRangeException("propertyId");
            }
            CheckDisposed();

            int iDDataType = (int)UnsafeNativeMethods.VARENUM.VT_EMPTY;
            int iiVal;
            T.FILETIME ftValue = new T.FILETIME();
            StringBuilder stringBuilder = new StringBuilder();
            // The string buffer is empty and its size is 0 because only the integer output is read
            // for this property type.
            int sizeBuf = 0;

            int err = UnsafeNativeMethods.MsiSummaryInfoGetProperty(
                                        this.Handle,            // Summary Info Handle
                                        (int)propertyId,        // Property Identifier
                                        out iDDataType,         // Data Type Of Property
                                        out iiVal,              // Integer Value Of Property
                                        out ftValue,            // File Time
                                        stringBuilder,          // String value of the Property
                                        ref sizeBuf             // String size of the Property
                                        );

            if (err != (int)Win32ErrorCode.Success)
            {
                throw new Win32Exception(err);
            }
            // The native call reports the type actually stored. If the package holds a different
            // type for this id than the table expects, InvalidOperationException is thrown instead
            // of returning iiVal.
            if ((iDDataType != (int)UnsafeNativeMethods.VARENUM.VT_I2) &&
                (iDDataType != (int)UnsafeNativeMethods.VARENUM.VT_I4))
            {
                throw new InvalidOperationException();
            }
            return iiVal;
        }

        /// <summary>
        /// returns the String type property value of the given propertyId
        /// </summary>
        /// <param name="propertyId">property identifier for which value is queried</param>
        /// <returns>String property value</returns>
        public string GetPropertyValueString(SummaryPropertyId propertyId)
        {
            if (CheckPropertyIdAndType(propertyId, UnsafeNativeMethods.VARENUM.VT_LPSTR) == false)
            {
                throw new ArgumentOutOfRangeException("propertyId");
            }
            CheckDisposed();

            int iDDataType = (int)UnsafeNativeMethods.VARENUM.VT_EMPTY;
            int iiVal;
            T.FILETIME ftValue = new T.FILETIME();
            StringBuilder stringBuilder = new StringBuilder();
            // Starting with size 0 turns the first call into a size probe for any non-empty value.
            int sizeBuf = 0;

            int err = UnsafeNativeMethods.MsiSummaryInfoGetProperty(
                                        this.Handle,            // Summary Info Handle
                                        (int)propertyId,        // Property Identifier
                                        out iDDataType,         // Data Type Of Property
                                        out iiVal,              // Integer Value Of Property
                                        out ftValue,            // File Time
                                        stringBuilder,          // String value of the Property
                                        ref sizeBuf             // String size of the Property
                                        );
            // MoreData means the buffer was too small, and sizeBuf now holds the needed character
            // count without the terminator. Capacity is grown to that count, and sizeBuf is raised
            // by one for the terminator before the retry. For example, a 10-character Title sets
            // sizeBuf to 10 on the first call, and 11 is passed on the second.
            if (err == (int)Win32ErrorCode.MoreData)
            {
                stringBuilder.EnsureCapacity(sizeBuf);
                ++sizeBuf;
                err = UnsafeNativeMethods.MsiSummaryInfoGetProperty(
                                          this.Handle,            // Summary Info Handle
                                          (int)propertyId,        // Property Identifier
                                          out iDDataType,         // Data Type Of Property
                                          out iiVal,              // Integer Value Of Property
                                          out ftValue,            // File Time
                                          stringBuilder,          // String value of the Property
                                          ref sizeBuf             // String size of the Property
                                          );
            }
            // Any other failure, including a failure of the retry, becomes a Win32Exception.
            if (err != (int)Win32ErrorCode.Success)
            {
                throw new Win32Exception(err);
            }
            // The type is checked only after a successful read, so a stored type that differs from
            // the table throws InvalidOperationException here.
            if (iDDataType != (int)UnsafeNativeMethods.VARENUM.VT_LPSTR)
            {
                throw new InvalidOperationException();
            }
            return stringBuilder.ToString();
        }

        /// <summary>
        /// returns the DateTime type property value of the given propertyId
        /// </summary>
        /// <param name="propertyId">property identifier for which value is queried</param>
        /// <returns>timestamp property value</returns>
        public DateTime GetPropertyValueTime(SummaryPropertyId propertyId)
        {
            if (CheckPropertyIdAndType(propertyId, UnsafeNativeMethods.VARENUM.VT_FILETIME) == false)
            {
                throw new ArgumentOutOfRangeException("propertyId");
            }
            CheckDisposed();

            int iDDataType = (int)UnsafeNativeMethods.VARENUM.VT_EMPTY;
            int iiVal;
            T.FILETIME ftValue = new T.FILETIME();
            StringBuilder stringBuilder = new StringBuilder();
            int sizeBuf = 0;

            int err = UnsafeNativeMethods.MsiSummaryInfoGetProperty(
                                        this.Handle,            // Summary Info Handle
                                        (int)propertyId,        // Property Identifier
                                        out iDDataType,         // Data Type Of Property
                                        out iiVal,              // Integer Value Of Property
                                        out ftValue,            // File Time
                                        stringBuilder,          // String value of the Property
                                        ref sizeBuf             // String size of the Property
                                        );
            if (err != (int)Win32ErrorCode.Success)
            {
                throw new Win32Exception(err);
            }

            if (iDDataType != (int)UnsafeNativeMethods.VARENUM.VT_FILETIME)
            {
                throw new InvalidOperationException();
            }
            // The low word is widened through uint so that it is not sign-extended. A low word of
            // -2 becomes 4294967294; a 64-bit -2 would set every upper bit and, after the OR,
            // overwrite the high word.
            Int64 low = (uint)ftValue.dwLowDateTime;
            Int64 high = ftValue.dwHighDateTime;
            long lFiletime = (high << 32) | low;
            // FromFileTime treats the 64-bit count as UTC file time and returns local time, which
            // mirrors ToFileTime in the DateTime setter.
            return DateTime.FromFileTime(lFiletime);
        }

        /// <summary>
        /// sets the Integer type property value of the given propertyId
        /// </summary>
        /// <param name="propertyId">property identifier to which value needs to be set</param>
        /// <param name="propertyValue">property value to set</param>
        public void SetPropertyValue(SummaryPropertyId propertyId, int propertyValue)
        {
            if ((CheckPropertyIdAndType(propertyId, UnsafeNativeMethods.VARENUM.VT_I2) == false) &&
                (CheckPropertyIdAndType(propertyId, UnsafeNativeMethods.VARENUM.VT_I4) == false))
            {
                throw new ArgumentOutOfRangeException("propertyId");
            }
            CheckDisposed();

            // A zeroed FILETIME and a null string are passed because only the integer argument
            // carries the value. The type sent comes from the table, so CodePage goes as VT_I2 and
            // the other integer ids go as VT_I4.
            T.FILETIME fTime = new T.FILETIME();

            int err = UnsafeNativeMethods.MsiSummaryInfoSetProperty(
                                        this.Handle,            // Summary Info Handle
                                        (int)propertyId,        // Property Identifier
                                        (int)PropertyDataTypes[propertyId],        // Data Type Of Property
                                        propertyValue,          // Integer Value Of Property
                                        ref fTime,              // File Time
                                        null                    // String value of the Property
                                        );
            if (err != (int)Win32ErrorCode.Success)
            {
                throw new Win32Exception(err);
            }

        }

        /// <summary>
        /// sets the String type property value of the given propertyId
        /// </summary>
        /// <param name="propertyId">property identifier to which value needs to be set</param>
        /// <param name="propertyValue">property value to set</param>
        public void SetPropertyValue(SummaryPropertyId propertyId, string propertyValue)
        {
            if (CheckPropertyIdAndType(propertyId, UnsafeNativeMethods.VARENUM.VT_LPSTR) == false)
            {
                throw new ArgumentOutOfRangeException("propertyId");
            }
            // Null is rejected after the id check and before the disposed check.
            if (propertyValue == null)
            {
                throw new ArgumentNullException("propertyValue");
            }
            CheckDisposed();

            // Only the string argument carries the value; the integer is 0 and the FILETIME is
            // zeroed.
            T.FILETIME fTime = new T.FILETIME();

            int err = UnsafeNativeMethods.MsiSummaryInfoSetProperty(
                                        this.Handle,            // Summary Info Handle
                                        (int)propertyId,        // Property Identifier
                                        (int)PropertyDataTypes[propertyId],       // Data Type Of Property
                                        0,                      // Integer Value Of Property
                                        ref fTime,              // File Time
                                        propertyValue           // String value of the Property
                                        );
            if (err != (int)Win32ErrorCode.Success)
            {
                throw new Win32Exception(err);
            }

        }

        /// <summary>
        /// sets the DateTime type property value of the given propertyId
        /// </summary>
        /// <param name="propertyId">property identifier to which value needs to be set</param>
        /// <param name="propertyValue">property value to set</param>
        public void SetPropertyValue(SummaryPropertyId propertyId, DateTime propertyValue)
        {
            if (CheckPropertyIdAndType(propertyId, UnsafeNativeMethods.VARENUM.VT_FILETIME) == false)
            {
                throw new ArgumentOutOfRangeException("propertyId");
            }
            CheckDisposed();

            T.FILETIME fTime = new T.FILETIME();
            // ToFileTime converts local time to UTC file time and throws for dates before its
            // range starts. The (int) casts keep the low and high 32 bits, so 0x0000000100000002
            // gives low 2 and high 1.
            long ldatetime = (propertyValue).ToFileTime();
            fTime.dwLowDateTime = (int)ldatetime;
            fTime.dwHighDateTime = (int)(ldatetime >> 32);

            int err = UnsafeNativeMethods.MsiSummaryInfoSetProperty(
                                        this.Handle,            // Summary Info Handle
                                        (int)propertyId,        // Property Identifier
                                        (int)PropertyDataTypes[propertyId],       // Data Type Of Property
                                        0,                      // Integer Value Of Property
                                        ref fTime,              // File Time
                                        null                    // String value of the Property
                                        );
            if (err != (int)Win32ErrorCode.Success)
            {
                throw new Win32Exception(err);
            }

        }

        /// <summary>
        /// Persist updated summary information to disk
        /// </summary>
        public void Commit()
        {
            // Writes the values set through the setters to the package; the setters alone change
            // only the state behind the open handle.
            CheckDisposed();
            int ret = UnsafeNativeMethods.MsiSummaryInfoPersist(this.Handle);
            if (ret != (int)Win32ErrorCode.Success)
            {
                throw new Win32Exception(ret);
            }
        }
        #endregion Public APIs

        #region Static Members

        /// <summary>
        /// Holds the property Id verses Property ID vrtual type
        /// </summary>
        static readonly Dictionary<SummaryPropertyId, UnsafeNativeMethods.VARENUM> PropertyDataTypes = new Dictionary<SummaryPropertyId, UnsafeNativeMethods.VARENUM>
                            {
                                {SummaryPropertyId.CodePage,        UnsafeNativeMethods.VARENUM.VT_I2},
                                {SummaryPropertyId.Title,           UnsafeNativeMethods.VARENUM.VT_LPSTR},
                                {SummaryPropertyId.Subject,         UnsafeNativeMethods.VARENUM.VT_LPSTR},
                                {SummaryPropertyId.Author,          UnsafeNativeMethods.VARENUM.VT_LPSTR},
                                {SummaryPropertyId.Keywords,        UnsafeNativeMethods.VARENUM.VT_LPSTR},
                                {SummaryPropertyId.Comments,        UnsafeNativeMethods.VARENUM.VT_LPSTR},
                                {SummaryPropertyId.Template,        UnsafeNativeMethods.VARENUM.VT_LPSTR},
                                {SummaryPropertyId.LastAuthor,      UnsafeNativeMethods.VARENUM.VT_LPSTR},
                                {SummaryPropertyId.RevisionNumber,  UnsafeNativeMethods.VARENUM.VT_LPSTR},
                                {SummaryPropertyId.LastPrinted,     UnsafeNativeMethods.VARENUM.VT_FILETIME},
                                {SummaryPropertyId.CreationTime,    UnsafeNativeMethods.VARENUM.VT_FILETIME},
                                {SummaryPropertyId.LastSaveTime,    UnsafeNativeMethods.VARENUM.VT_FILETIME},
                                {SummaryPropertyId.PageCount,       UnsafeNativeMethods.VARENUM.VT_I4},
                                {SummaryPropertyId.WordCount,       UnsafeNativeMethods.VARENUM.VT_I4},
                                {SummaryPropertyId.CharacterCount,  UnsafeNativeMethods.VARENUM.VT_I4},
                                {SummaryPropertyId.ApplicationName, UnsafeNativeMethods.VARENUM.VT_LPSTR},
                                {SummaryPropertyId.Security,        UnsafeNativeMethods.VARENUM.VT_I4}
                            };
        #endregion Static Members
    }

    /// <summary>
    /// MSI Database View
    /// </summary>
    public sealed class View : IDisposable
    {
        /// <summary>
        /// Takes over an MSI view handle. No query runs until an Execute overload is called, and
        /// _executeHandle stays 0 until then.
        /// </summary>
        internal View(int handle)
        {
            this._handle = handle;
        }

        ~View()
        {
            // As in SummaryInformation, the finalizer runs the same cleanup as Dispose: it
            // releases the result set and closes the view handle.
            Dispose(false);
        }

        public void Close()
        {
            Dispose();
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Called before each execution, from Dispose, and by a disposed enumerator. It closes the
        /// current result set with MsiViewClose and zeroes _executeHandle, so a second call does
        /// nothing. The view handle itself stays open, so the view can be executed again.
        /// </summary>
        internal void ReleaseResults()
        {
            if (this._executeHandle != 0)
            {
                if (UnsafeNativeMethods.MsiViewClose(this._executeHandle) != (int)Win32ErrorCode.Success)
                {
                    LocalTrace.WriteLine("MsiViewClose Failed");
                }
                this._executeHandle = 0;
            }
        }

        /// <summary>
        /// Asks MSI for a record that describes the columns, either names or type strings depending
        /// on columnInfo, and turns its fields into a string array. The finally block closes that
        /// handle whether the conversion succeeded or threw. If MsiViewGetColumnInfo fails, the
        /// handle is still 0 and nothing is closed.
        /// </summary>
        private string[] GetColumnInformation(UnsafeNativeMethods.MSICOLINFO columnInfo)
        {
            int columnNamesHandle = 0;
            try
            {
                int err = UnsafeNativeMethods.MsiViewGetColumnInfo(this._handle, columnInfo, out columnNamesHandle);
                if (err != (int)Win32ErrorCode.Success)
                {
                    throw new Win32Exception(err);
                }
                using (Record record = new Record(columnNamesHandle, false))
                {
                    return record.ToStringArray(1);
                }
            }
            finally
            {
                if (columnNamesHandle != 0)
                {
                    if (UnsafeNativeMethods.MsiCloseHandle(columnNamesHandle) != (int)Win32ErrorCode.Success)
                    {
                        LocalTrace.WriteLine("MsiCloseHandle Failed");
                    }
                    columnNamesHandle = 0;
                }
            }
        }

        /// <summary>
        /// Execution happens at once, not lazily. The previous result set is released, the query
        /// runs with the optional parameter record (0 means no parameters), and only then is the
        /// enumerable returned.
        /// </summary>
        private IEnumerable InternalExecute(Record queryParamsRecord)
        {
            ReleaseResults();
            int paramHandle = (queryParamsRecord == null ? 0 : queryParamsRecord.Handle);
            int err = UnsafeNativeMethods.MsiViewExecute(this._handle, paramHandle);
            if (err != (int)Win32ErrorCode.Success)
            {
                throw new Win32Exception(err);
            }
            // The result set is tracked by the view handle itself, which is what ReleaseResults
            // later passes to MsiViewClose.
            this._executeHandle = this._handle;
            // The returned object holds only the view; rows are fetched when it is enumerated.
            return new ViewGetEnumerator(this);
        }

        void Dispose(bool disposing)
        {
            if (this._disposed)
            {
                return;
            }
            try
            {
                // The result set is released before the view handle is closed, because both calls
                // act on the same handle.
                this.ReleaseResults();

                // release MSI handle
                if (this._handle != 0)
                {
                    if (UnsafeNativeMethods.MsiCloseHandle(this._handle) != (int)Win32ErrorCode.Success)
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
                this._handle = 0;
                this._disposed = true;
            }
        }

        void CheckDisposed()
        {
            if (this._disposed)
            {
                throw new ObjectDisposedException(this.GetType().Name);
            }
        }

        /// <summary>
        /// ViewEnumerator reads this to fetch rows; it returns 0 once the view is disposed.
        /// </summary>
        public int Handle
        {
            get { return this._handle; }
        }

        public IEnumerable Execute()
        {
            this.CheckDisposed();
            return this.InternalExecute(null);
        }

        public IEnumerable Execute(string[] queryParams)
        {
            this.CheckDisposed();
            // Null and empty arrays both run the query without a parameter record.
            if (queryParams == null || queryParams.Length == 0)
            {
                return this.InternalExecute(null);
            }
            IEnumerable enumRec;
            // Each string goes into the field at its position, so {"a", "b"} fills fields 1 and 2.
            // The record is disposed at the end of this block; by then InternalExecute has already
            // executed the query with it, because execution is not deferred to enumeration.
            using (Record queryParamsRecord = new Record(queryParams.Length))
            {
                int i = 1;
                foreach (string param in queryParams)
                {
                    queryParamsRecord.SetStringValue(i++, param); // + 1 since MSI rec uses 1 based indexing for all except format string
                }
                enumRec = this.InternalExecute(queryParamsRecord);
            }
            return enumRec;
        }

        /// <summary>
        /// The caller keeps ownership of queryParamsRecord and must dispose it; a null record runs
        /// the query without parameters.
        /// </summary>
        public IEnumerable Execute(Record queryParamsRecord)
        {
            this.CheckDisposed();
            return this.InternalExecute(queryParamsRecord);
        }

        /// <summary>
        /// Names and types come from two separate native calls and are paired by index. A length
        /// mismatch throws InvalidOperationException instead of pairing the wrong entries.
        /// </summary>
        public ColumnInformation[] GetColumns()
        {
            this.CheckDisposed();
            string[] names = this.GetColumnNames();
            string[] types = this.GetColumnTypes();
            if (names.Length != types.Length)
            {
                throw new InvalidOperationException();
            }
            ColumnInformation[] ci = new ColumnInformation[names.Length];
            for (int i = 0; i < names.Length; i++)
            {
                ci[i] = new ColumnInformation(names[i], types[i]);
            }
            return ci;
        }

        public string[] GetColumnNames()
        {
            this.CheckDisposed();
            return this.GetColumnInformation(UnsafeNativeMethods.MSICOLINFO.MSICOLINFO_NAMES);
        }

        public string[] GetColumnTypes()
        {
            this.CheckDisposed();
            return this.GetColumnInformation(UnsafeNativeMethods.MSICOLINFO.MSICOLINFO_TYPES);
        }

        /// <summary>
        /// Uses the same probe and retry as the summary string getter: first an empty buffer, then,
        /// on MSIDBERROR_MOREDATA, a larger capacity and the size plus one for the terminator. The
        /// result is cast straight to DatabaseError and returned with the text; no exception is
        /// thrown for a failing lookup.
        /// </summary>
        public DatabaseErrorInformation GetError()
        {
            this.CheckDisposed();
            int bufLength = 0;
            StringBuilder buf = new StringBuilder();
            UnsafeNativeMethods.MSIDBERROR err = UnsafeNativeMethods.MsiViewGetError(this._handle, buf, ref bufLength);
            if (err == UnsafeNativeMethods.MSIDBERROR.MSIDBERROR_MOREDATA)
            {
                buf.EnsureCapacity(bufLength);
                ++bufLength;
                err = UnsafeNativeMethods.MsiViewGetError(this._handle, buf, ref bufLength);
            }
            return new DatabaseErrorInformation((DatabaseError)err, buf.ToString());
        }

        /// <summary>
        /// The record is checked before the disposed state. modifyMode is cast unchanged to the
        /// native MSIMODIFY, so the two enums must keep matching numbers.
        /// </summary>
        public void Modify(ViewModifyMode modifyMode, Record record)
        {
            if (record == null)
            {
                throw new ArgumentNullException("record");
            }
            this.CheckDisposed();
            int err = UnsafeNativeMethods.MsiViewModify(this._handle, (UnsafeNativeMethods.MSIMODIFY)modifyMode, record.Handle);
            if (err != (int)Win32ErrorCode.Success)
            {
                throw new Win32Exception(err);
            }
        }

        /// <summary>
        /// _executeHandle is 0 when no result set is open and otherwise equals _handle;
        /// ReleaseResults tests it to decide whether MsiViewClose is needed.
        /// </summary>
        int _handle;
        int _executeHandle;
        bool _disposed;

        /// <summary>
        /// Each GetEnumerator call returns a new ViewEnumerator over the same view handle. All
        /// enumerators therefore fetch from one shared native position and do not each start over.
        /// </summary>
        private sealed class ViewGetEnumerator : System.Collections.IEnumerable
        {
            View _view;

            public ViewGetEnumerator(View view)
            {
                _view = view;
            }

            public IEnumerator GetEnumerator()
            {
                return new ViewEnumerator(_view);
            }
        }
    }

    /// <summary>
    /// Fetches rows one at a time from the view's executed query. Current is the record from the
    /// last successful MoveNext; it is null before the first call and after the end is reached.
    /// Disposing the enumerator releases the view's result set, which foreach does when the loop
    /// finishes or breaks.
    /// </summary>
    internal sealed class ViewEnumerator : IDisposable, IEnumerator
    {
        public ViewEnumerator(View view)
        {
            _view = view;
        }

        ~ViewEnumerator()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        public object Current
        {
            get { return _record; }
        }

        public bool MoveNext()
        {
            this.CheckDisposed();
            // The previous record is disposed before the next fetch, so a record taken from
            // Current can no longer be used once MoveNext runs again. Copy its values out first.
            if (_record != null)
            {
                _record.Dispose();
                _record = null;
            }
            int recordHandle = 0;
            try
            {
                // NoMoreItems ends the enumeration with false and leaves Current null; any other
                // error code throws.
                int err = UnsafeNativeMethods.MsiViewFetch(_view.Handle, ref recordHandle);
                if (err != (int)Win32ErrorCode.Success)
                {
                    if (err == (int)Win32ErrorCode.NoMoreItems)
                    {
                        return false;
                    }
                    throw new Win32Exception(err);
                }
                _record = new Record(recordHandle, true);
            }
            catch (System.Exception)
            {
                // if the Record was not successfully initialized to take over ownership, ensure the MSI handle is closed
                if (_record == null && recordHandle != 0)
                {
                    if (UnsafeNativeMethods.MsiCloseHandle(recordHandle) != (int)Win32ErrorCode.Success)
                    {
                        LocalTrace.WriteLine("MsiCloseHandle Failed");
                    }
                    recordHandle = 0;
                }
                // The exception is rethrown after cleanup, so callers still see the original
                // failure.
                throw;
            }
            return true;
        }

        public void Reset()
        {
            // To read the rows again, execute the view again; that call releases the old result
            // set first.
            throw new NotSupportedException();
        }

        /// <summary>
        /// Only an explicit dispose touches the record and the view; the finalizer path just clears
        /// the references.
        /// </summary>
        void Dispose(bool disposing)
        {
            if (this._disposed)
            {
                return;
            }
            try
            {
                if (disposing)
                {
                    if (this._record != null)
                    {
                        this._record.Dispose();
                    }
                    if (this._view != null)
                    {
                        this._view.ReleaseResults();
                    }
                }
            }
            catch (Exception e)
            {
                LocalTrace.WriteLine(e.ToString());
            }
            finally
            {
                this._view = null;
                this._record = null;
                this._disposed = true;
            }
        }

        void CheckDisposed()
        {
            if (this._disposed)
            {
                throw new ObjectDisposedException(this.GetType().Name);
            }
        }

        View _view;
        Record _record;
        bool _disposed;
    }

    /// <summary>
    /// Contract for an installer front end. The events carry installer notifications such as
    /// progress, action starts, message boxes and cancel state, and the methods install, configure
    /// or query products and turn logging on or off. Only the shape is defined here; when each
    /// event is raised depends on the implementation.
    /// </summary>
    public interface IMsiProvider
    {
        event EventHandler<InstallerActionDataEventArgs> ActionData;
        event EventHandler<InstallerActionStartEventArgs> ActionStart;
        event EventHandler<InstallerCancelStateEventArgs> CancelState;
        event EventHandler<InstallerInformationEventArgs> Information;
        event EventHandler<InstallerEventArgs> Initialize;
        event EventHandler<InstallerMessageBoxEventArgs> MessageBox;
        event EventHandler<InstallerProgressEventArgs> Progress;
        event EventHandler<InstallerEventArgs> Terminate;

        void ConfigureProduct(string productCode, InstallLevel installLevel, InstallState installState, string commandLine);
        void InstallProduct(string path, string commandLine);
        int InstallProductEx(string path, string commandLine);
        bool IsProductInstalled(string productCode);
        void EnableLog(string filePath, InstallLogMode mode, InstallLogAttributes attributes);
        void DisableLog();
    }

    /// <summary>
    /// String names of installer product and patch properties. ProductState and PatchState share
    /// the value "State", and several constants differ from their string, such as RegisteredCompany
    /// for "RegCompany".
    /// </summary>
    public static class InstallProperties
    {
        public const string PackageName = "PackageName";
        public const string Transforms = "Transforms";
        public const string Language = "Language";
        public const string ProductName = "ProductName";
        public const string AssignmentType = "AssignmentType";
        public const string InstanceType = "InstanceType";
        public const string AuthorizedLuaApplication = "AuthorizedLUAApp";
        public const string PackageCode = "PackageCode";
        public const string Version = "Version";
        public const string ProductIcon = "ProductIcon";
        public const string InstalledProductName = "InstalledProductName";
        public const string VersionString = "VersionString";
        public const string HelpLink = "HelpLink";
        public const string HelpTelephone = "HelpTelephone";
        public const string InstallLocation = "InstallLocation";
        public const string InstallSource = "InstallSource";
        public const string InstallDate = "InstallDate";
        public const string Publisher = "Publisher";
        public const string LocalPackage = "LocalPackage";
        public const string UrlInformationAbout = "URLInfoAbout";
        public const string UrlUpdateInformation = "URLUpdateInfo";
        public const string VersionMinor = "VersionMinor";
        public const string VersionMajor = "VersionMajor";
        public const string ProductId = "ProductID";
        public const string RegisteredCompany = "RegCompany";
        public const string RegisteredOwner = "RegOwner";
        public const string Uninstallable = "Uninstallable";
        public const string ProductState = "State";
        public const string PatchState = "State";
        public const string PatchType = "PatchType";
        public const string LuaEnabled = "LUAEnabled";
        public const string DisplayName = "DisplayName";
        public const string MoreInformationUrl = "MoreInfoURL";
        public const string LastUsedSource = "LastUsedSource";
        public const string LastUsedType = "LastUsedType";
        public const string MediaPackagePath = "MediaPackagePath";
        public const string DiskPrompt = "DiskPrompt";
    }

    /// <summary>
    /// Members take the implicit values 0 through 34 by position, so inserting or reordering
    /// members renumbers every member after the change. Most member names match strings in
    /// InstallProperties, but "State" has no member here.
    /// </summary>
    public enum ProductProperty
    {
        PackageName,
        Transforms,
        Language,
        ProductName,
        AssignmentType,
        InstanceType,
        AuthorizedLUAApp,
        PackageCode,
        Version,
        ProductIcon,
        IntalledProductName,
        VersionString,
        HelpLink,
        HelpTelephone,
        InstallLocation,
        InstallSource,
        InstallDate,
        Publisher,
        LocalPackage,
        URLInfoAbout,
        URLUpdateInfo,
        VersionMinor,
        VersionMajor,
        ProductID,
        RegCompany,
        RegOwner,
        Uninstallable,
        PatchType,
        LUAEnabled,
        DisplayName,
        MoreInfoURL,
        LastUsedSource,
        LastUsedType,
        MediaPackagePath,
        DiskPrompt,
    }

    /// <summary>
    /// Only three levels are named: Default is 0, Minimum is 1 and Maximum is 65535. Levels in
    /// between can still be passed by casting an int, because C# enums accept unnamed values.
    /// </summary>
    public enum InstallLevel
    {
        Default = 0,
        Minimum = 1,
        Maximum = 65535,
    }
}
