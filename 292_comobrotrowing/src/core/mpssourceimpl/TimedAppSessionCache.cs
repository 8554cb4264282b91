/*
 * Keeps one SessionCache per user key for a fixed validity period, counted from the moment the
 * entry was stored. put and remove take the write lock and first purge entries whose age has
 * reached the period, disposing their stored keys so the password copies are zeroed. get takes
 * only the read lock and checks the entry's age itself, so a stale entry returns null but stays in
 * the dictionary until the next put or remove. A null token or null identity produces no key, so
 * put ignores it and get returns null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using com.obrotro.authentication.tokens;
using com.obrotro.wing.util;
using Obrotro.DeliveryServices.CoreUtilities;
using Obrotro.DeliveryServices.CoreUtilities.LockingHelpers;

namespace com.obrotro.wing.core.mpssourceimpl
{
    /// <summary>
    /// A session cache per-user, per-password. This plugs a resource leak
    /// where users can authenticate with different passwords (which turn
    /// out to be the same password) and leak zillions of sessions.
    /// </summary>
    internal class TimedAppSessionCache
    {
        readonly TimeSpan validityPeriod;

        readonly Dictionary<UserKey, TimestampedSessionData> sessionCacheList = new Dictionary<UserKey, TimestampedSessionData>();
        readonly ReaderWriterLockSlim readerWriterLock = new ReaderWriterLockSlim();

        public TimedAppSessionCache(TimeSpan validityPeriod)
        {
            this.validityPeriod = validityPeriod;
        }

        public void put(AccessToken token, SessionCache sessionCache)
        {
            var timestampedSessionData = new TimestampedSessionData(sessionCache);
            var userKey = UserKey.makeUserKey(token);
            if (userKey == null)
                return;
            using (var writeLocker = new WriteLocker(readerWriterLock))
            {
                writeLocker.EnterWriteLock();
                // The purge runs under the same write lock as the store because both change the
                // dictionary.
                purge();
                sessionCacheList[userKey] = timestampedSessionData;
            }
        }

        public SessionCache get(AccessToken token)
        {
            TimestampedSessionData sle = null;
            var userKey = UserKey.makeUserKey(token);
            if (userKey != null)
            {
                using (var readLocker = new ReadLocker(readerWriterLock))
                {
                    readLocker.EnterReadLock();
                    sessionCacheList.TryGetValue(userKey, out sle);
                }
            }

            SessionCache sessionCache = null;
            // The age check runs after the read lock is released, and stale entries are only
            // filtered out here, not removed. With a period of 5 minutes and an entry stored at
            // 10:00, a get at 10:04:59 returns the session and a get at 10:05:00 returns null.
            if (sle != null && sle.IsValid(validityPeriod))
            {
                sessionCache = sle.SessionCache;
            }
            return sessionCache;
        }

        public void remove(AccessToken token)
        {
            using (var writeLocker = new WriteLocker(readerWriterLock))
            {
                writeLocker.EnterWriteLock();
                purge();

                var userKey = UserKey.makeUserKey(token);
                if (userKey != null)
                {
                    sessionCacheList.Remove(userKey);
                }
            }
        }

        void purge()
        {
            // The expired pairs are copied into a list first, because removing from a Dictionary
            // while enumerating it throws.
            var toBePurged = sessionCacheList.Where(
                sle => !sle.Value.IsValid(validityPeriod)).ToList();
            foreach (var sle in toBePurged)
            {
                sessionCacheList.Remove(sle.Key);
                // Disposing here is safe to do once per key: the key has just left the dictionary,
                // and a second Dispose would throw from CheckValid.
                sle.Key.Dispose();
            }
        }
    }

    internal class UserKey : IDisposable
    {
        readonly Type tokenType;
        /// <summary>
        /// The password is kept as a char array so that Dispose can overwrite it. It stays null for
        /// tokens that are not a PasswordBasedToken.
        /// </summary>
        [NonSerialized] char[] password;        // ok to be null
        readonly com.obrotro.authentication.AccountIdentity identity;
        bool valid;

        UserKey(AccessToken token, com.obrotro.authentication.AccountIdentity identity)
        {
            this.tokenType = token.GetType();
            var passwordBasedToken = token as PasswordBasedToken;
            if (passwordBasedToken != null)
                password = passwordBasedToken.Password.ToCharArray();
            this.identity = identity;
            this.valid = true;
        }

        public static UserKey makeUserKey(AccessToken token)
        {
            UserKey userKey = null;
            if (token != null)
            {
                var identity = token.AccountIdentity;
                if (identity != null)
                    userKey = new UserKey(token, identity);
            }
            return userKey;
        }
        string Account
        {
            get
            {
                return this.identity.getAccount();
            }
        }

        string Authority
        {
            get
            {
                return this.identity.getAuthority();
            }
        }

        string AuthorityType
        {
            get
            {
                return this.identity.getAuthorityType();
            }
        }

        /// <summary>
        /// The hash uses only Account, while Equals compares more fields. Keys that are equal
        /// therefore always hash alike, and keys that differ only in password share a bucket but
        /// stay distinct.
        /// </summary>
        public override int GetHashCode()
        {
            return Account.GetHashCode();
        }

        public override bool Equals(object o)
        {
            var userKey = o as UserKey;
            if (userKey == null)
                return false;
            // Two tokens for the same account, authority and token type but with different
            // passwords make different keys, so each password gets its own cached session.
            return
                userKey.tokenType == tokenType &&
                userKey.Account == Account &&
                userKey.Authority == Authority &&
                userKey.AuthorityType == AuthorityType &&
                CtxArrays.AreEqual(userKey.password, password);
        }

        public override string ToString()
        {
            // The password characters never appear in the output, only an empty string or a fixed
            // marker.
            var sanitizedPassword =
                password == null ? string.Empty :
                !valid ? "[disposed]" :
                "****";
            return string.Concat("UserKey(", identity, ",", sanitizedPassword, ")");
        }

        void CheckValid()
        {
            if (!valid)
                throw new InvalidOperationException("Method called on destroyed UserKey");
        }

        public void Dispose()
        {
            // A second Dispose throws InvalidOperationException instead of passing silently.
            CheckValid();
            valid = false;
            if (password != null)
            {
                for (int i = 0; i < password.Length; ++i)
                {
                    password[i] = (char)0;
                }
            }
            password = null;
        }
    }

    /// <summary>
    /// Cached session object associated with a timestamp, such as when it was cached.
    /// </summary>
    internal class TimestampedSessionData
    {
        private readonly DateTime timestamp;

        public TimestampedSessionData(SessionCache sessionCache)
        {
            SessionCache = sessionCache;
            this.timestamp = SystemTime.Now;
        }

        public SessionCache SessionCache { get; private set; }

        public bool IsValid(TimeSpan validityPeriod)
        {
            // The comparison is strict, so an entry whose age equals the period is already
            // invalid. A zero period makes every entry invalid at once.
            return SystemTime.Now - timestamp < validityPeriod;
        }
    }
}
