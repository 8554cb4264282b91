using System;
using Obrotro.DeliveryServices.CoreUtilities;
using Obrotro.DeliveryServices.Framework.Settings;

namespace Obrotro.DeliveryServices.DataContainer
{
    /// <summary>
    ///  The secure entry class representing a single secure data structure
    /// </summary>
    public class SecureEntry : ISecureEntry, IDisposable
    {
        #region Constants and Fields

        /// <summary>
        /// Default time to live in minutes
        /// </summary>
        private const int DefaultLifeTimeInMinutes = 30;

        /// <summary>
        /// The allowed clock skew added to the expiry time
        /// </summary>
        protected static readonly TimeSpan Skew = ClockSkew.Allowed;

        #endregion

        #region Private fields

        /// <summary>
        /// Defines when a SecureEntry expires (with skew in the internal expires).
        /// </summary>
        private readonly DateTime expires;

        /// <summary>
        /// Defines when a SecureEntry internalExpires (which is greater than or equal to expires).
        /// </summary>
        private readonly DateTime internalExpires;

        /// <summary>
        /// Index used to lookup the value corresponding to this SecureEntry.
        /// </summary>
        private readonly SecureEntryIndex index;
        #endregion

        #region Public Fields

        /// <summary>
        /// Defines where this secure entry has been deleted. 
        /// </summary>
        private bool deleted;
        #endregion

        #region Constructors and Destructors

        /// <summary>
        /// Initializes a new instance of the <see cref="SecureEntry"/> class. 
        /// </summary>
        public SecureEntry()
            : this(new TimeSpan(0, 0, DefaultLifeTimeInMinutes, 0))
        {
        }

        /// <summary>
        /// Initialize SecureEntry.
        /// </summary>
        /// <param name="index">Index used to lookup the value corresponding to this SecureEntry.</param>
        /// <param name="expires">Defines when a SecureEntry expires.</param>
        public SecureEntry(SecureEntryIndex index, DateTime expires)
        {
            // Both sides are compared in UTC, and an Unspecified kind is treated as local time. An
            // expiry up to Skew in the past is accepted. For example, with a 5-minute skew and the
            // time now 12:00 UTC, 11:57 is accepted and 11:54 throws.
            if (expires.ToUniversalTime() < SystemTime.Now.ToUniversalTime() - Skew)
            {
                throw new ArgumentOutOfRangeException("expires");
            }

            // Index is not checked and may be null here, whereas the lifetime constructor always
            // creates one.
            this.index = index;
            this.expires = expires.ToUniversalTime();
            // Expired only becomes true after internalExpires. With expires at 12:00 and a
            // 5-minute skew, the entry counts as live until 12:05.
            this.internalExpires = this.expires + SecureEntry.Skew;
        }

        /// <summary>
        /// Initialize SecureEntry.
        /// </summary>
        /// <param name="lifetime">Defines when a SecureEntry expires.</param>
        public SecureEntry(TimeSpan lifetime)
        {
            // A zero lifetime is allowed, and such an entry reads as expired only once Skew has
            // passed.
            if (lifetime < TimeSpan.Zero)
            {
                throw new ArgumentOutOfRangeException("lifetime");
            }

            this.index = new SecureEntryIndex();
            this.expires = SystemTime.Now.ToUniversalTime().Add(lifetime);
            this.internalExpires = expires + SecureEntry.Skew;
        }

        /// <summary>
        /// Finalizes an instance of the <see cref="SecureEntry"/> class.
        /// </summary>
        ~SecureEntry()
        {
            this.Dispose(false);
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets the index used to lookup the value corresponding to this SecureEntry.
        /// </summary>
        public virtual SecureEntryIndex Index
        {
            get
            {
                return this.index;
            }
        }

        /// <summary>
        /// Gets the time as a valid UTC time that this entry is expected to expire at (with no skew).
        /// </summary>
        public virtual DateTime Expires
        {
            get
            {
                return expires;
            }
        }

        /// <summary>
        /// Gets a value indicating whether entry is expired
        /// </summary>
        public virtual bool Expired
        {
            get
            {
                // The comparison is strict, so at exactly internalExpires the entry is not yet
                // expired.
                return SystemTime.Now.ToUniversalTime() > internalExpires;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this object has been explicitly deleted
        /// </summary>
        public virtual bool Deleted
        {
            get
            {
                return deleted;
            }
        }

        /// <summary>
        /// Clears the sensitive data and marks the entry as deleted.
        /// </summary>
        public virtual void Delete()
        {
            // The instance lock makes two Delete calls clear one after the other. Dispose also
            // clears data but never sets deleted.
            lock (this)
            {
                this.ClearSensitiveData();
                this.deleted = true;
            }
            
        }
        #endregion

        #region Implemented interfaces

        #region IDisposable

        /// <summary>
        /// Disposes then resources associated with this object
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// This method is called by a public Dispose method, and also GC's the finalizer.
        /// </summary>
        /// <param name="disposing"> Whether we iniated the dispose (or the principal caller thought we did)</param>
        protected virtual void Dispose(bool disposing)
        {
            // This runs on both the Dispose and finalizer paths and on every call. Exceptions are
            // traced, not rethrown, so neither path throws.
            try
            {
                // For the secure entry this doesn't really hold water, clearsensitive data is all that really matters. 
                this.ClearSensitiveData();
            }
            catch (Exception exception)
            {
                TraceHelper.Tracer.WriteWarning("ClearSensitiveData() threw exception in SecureEntry Dispose: {0}", exception);
            }
        }
        #endregion
        #endregion

        #region Protected Overridables
        /// <summary>
        /// Derived types wipe their data here. It can run several times and on the finalizer
        /// thread, so it must tolerate repeat calls.
        /// </summary>
        protected virtual void ClearSensitiveData()
        {
        }

        #endregion
        
    }
}
