using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Obrotro.DeliveryServices.CoreUtilities.LockingHelpers;

namespace Obrotro.DeliveryServices.CoreUtilities
{
    /// <summary>
    /// This class wraps a dictionary, and performs thread-safe reads and writes via the ReaderWriterLockSlim class.
    /// </summary>
    /// <typeparam name="TKey">The type of key the dictionary hashes on.</typeparam>
    /// <typeparam name="TValue">The type of value the dictionary stores.</typeparam>
    public class MultiReadWriteDictionary<TKey, TValue> : IDictionary<TKey, TValue>
    {
        /// <summary>
        /// The wrapped table is only touched while readerWriterLock is held in read or write mode.
        /// </summary>
        private readonly Dictionary<TKey, TValue> dictionary = new Dictionary<TKey, TValue>();
        /// <summary>
        /// Created with the default no-recursion policy. A thread that already holds the lock and
        /// enters it again gets LockRecursionException, so members must not call each other while
        /// locked.
        /// </summary>
        private readonly ReaderWriterLockSlim readerWriterLock = new ReaderWriterLockSlim();

        /// <summary>
        /// The timeout for write-lock behaviour.
        /// </summary>
        private static readonly TimeSpan writeLockTimeout = TimeSpan.FromSeconds(5);
           
        #region ICollection<KeyValuePair<TKey,TValue>> Members
        /// <summary>
        /// Implementation of IEnumerable.
        /// </summary>
        /// <returns>Returns an IDictionary enumerator.</returns>
        public IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator()
        {
            // Leaving the using block disposes the locker, which releases the lock even when an
            // exception is thrown. Reads wait with no timeout, while writes give up after
            // writeLockTimeout.
            using (var readLocker = new ReadLocker(readerWriterLock))
            {
                readLocker.EnterReadLock();
                return dictionary.ToList().GetEnumerator();
            }
        }

        /// <summary>
        /// IEnumerator for non-generic IEnumerable.
        /// </summary>
        /// <returns>Returns an enumerator.</returns>
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            using (var readLocker = new ReadLocker(readerWriterLock))
            {
                readLocker.EnterReadLock();
                return dictionary.ToList().GetEnumerator();
            }
        }

        /// <summary>
        /// Adds a key/value pair to the dictionary.
        /// </summary>
        public void Add(KeyValuePair<TKey, TValue> item)
        {
            using (var writeLocker = new WriteLocker(readerWriterLock))
            {
                // A writer waits at most five seconds. On timeout the table is unchanged and the
                // locker is still disposed.
                if (!writeLocker.TryEnterWriteLock(writeLockTimeout))
                {
                    throw new TimeoutException();
                }
                // A duplicate key throws ArgumentException while the lock is held. Disposal still
                // releases the lock.
                dictionary.Add(item.Key, item.Value);
            }
        }

        /// <summary>
        /// Clears the dictionary.
        /// </summary>
        public void Clear()
        {
            // Takes the write lock like every other change, so readers never see a partly cleared
            // table.
            using (var writeLocker = new WriteLocker(readerWriterLock))
            {
                if (!writeLocker.TryEnterWriteLock(writeLockTimeout))
                {
                    throw new TimeoutException();
                }
                dictionary.Clear();
            }
        }

        /// <summary>
        /// Determines whether this dictionary contains a key/value pair.
        /// </summary>
        public bool Contains(KeyValuePair<TKey, TValue> item)
        {
            using (var readLocker = new ReadLocker(readerWriterLock))
            {
                readLocker.EnterReadLock();
                // LINQ Contains checks both key and value with default equality, walking every
                // entry under the read lock.
                return dictionary.Contains(item);
            }
        }

        /// <summary>
        /// Copies this dictionary into an allocated 1D array at specified index.
        /// </summary>
        public void CopyTo(KeyValuePair<TKey, TValue>[] array, int arrayIndex)
        {
            using (var readLocker = new ReadLocker(readerWriterLock))
            {
                // Throws if the array is null or too small from arrayIndex on, following the
                // ICollection contract.
                readLocker.EnterReadLock();
                ((ICollection<KeyValuePair<TKey, TValue>>)dictionary).CopyTo(array, arrayIndex);
            }
        }

        /// <summary>
        /// Removes the pair from this dictionary when both its key and its value match.
        /// </summary>
        /// <returns>Returns true if the pair was found and removed, otherwise returns false.</returns>
        public bool Remove(KeyValuePair<TKey, TValue> item)
        {
            using (var writeLocker = new WriteLocker(readerWriterLock))
            {
                if (!writeLocker.TryEnterWriteLock(writeLockTimeout))
                {
                    throw new TimeoutException();
                }
                return ((ICollection<KeyValuePair<TKey, TValue>>)dictionary).Remove(item);
            }
        }

        /// <summary>
        /// Gets the number of elements contained in this dictionary.
        /// </summary>
        public int Count
        {
            get
            {
                using (var readLocker = new ReadLocker(readerWriterLock))
                {
                    readLocker.EnterReadLock();
                    return dictionary.Count;
                }
            }
        }

        /// <summary>
        /// Determines whether this dictionary is in a read-only state. Always returns false.
        /// </summary>
        public bool IsReadOnly
        {
            // A constant, so no lock is needed.
            get { return false; }
        }
        #endregion

        #region IDictionary<TKey,TValue> Members

        /// <summary>
        /// Determines whether this dictionary contains the key argument.
        /// </summary>
        /// <param name="key">The key to search for.</param>
        public bool ContainsKey(TKey key)
        {
            using (var readLocker = new ReadLocker(readerWriterLock))
            {
                readLocker.EnterReadLock();
                return dictionary.ContainsKey(key);
            }
        }

        /// <summary>
        /// Inserts a new key/value pair into this dictionary.
        /// </summary>
        public void Add(TKey key, TValue value)
        {
            using (var writeLocker = new WriteLocker(readerWriterLock))
            {
                if (!writeLocker.TryEnterWriteLock(writeLockTimeout))
                {
                    throw new TimeoutException();
                }
                // Unlike the indexer setter, an existing key throws ArgumentException here.
                dictionary.Add(key, value);
            }
        }

        /// <summary>
        /// Removes the value associated with the key arumgent.
        /// </summary>
        /// <returns>True if the key was found, otherwise False.</returns>
        public bool Remove(TKey key)
        {
            using (var writeLocker = new WriteLocker(readerWriterLock))
            {
                // Same five-second limit as the other writes. A missing key returns false rather
                // than throwing.
                if(!writeLocker.TryEnterWriteLock(writeLockTimeout))
                {
                    throw new TimeoutException();
                }
                return dictionary.Remove(key);
            }
        }

        /// <summary>
        /// Attempts to get the value for the key if present.
        /// </summary>
        /// <param name="key">The key to search for in the dictionary.</param>
        /// <param name="value">Returns the value if found, otherwise returns a default value.</param>
        /// <returns>Returns true if the key is found, otherwise returns false.</returns>
        public bool TryGetValue(TKey key, out TValue value)
        {
            using (var readLocker = new ReadLocker(readerWriterLock))
            {
                readLocker.EnterReadLock();
                // The out value is set while the read lock is held.
                return dictionary.TryGetValue(key, out value);
            }
        }

        /// <summary>
        /// Gets or sets the value associate with specified key.
        /// </summary>
        /// <param name="key">The key to search for in the dictionary.</param>
        /// <returns>Returns the value associated with the key if found.</returns>
        public TValue this[TKey key]
        {
            get
            {
                using (var readLocker = new ReadLocker(readerWriterLock))
                {
                    readLocker.EnterReadLock();
                    // A missing key throws KeyNotFoundException. Use TryGetValue when the key may
                    // be absent.
                    return dictionary[key];
                }
            }
            set
            {
                using (var writeLocker = new WriteLocker(readerWriterLock))
                {
                    if (!writeLocker.TryEnterWriteLock(writeLockTimeout))
                    {
                        throw new TimeoutException();
                    }
                    // Adds the key or replaces its value, so this never throws for duplicates.
                    dictionary[key] = value;
                }
            }
        }

        /// <summary>
        /// Gets a collection containing the keys of this dictionary.
        /// </summary>
        public ICollection<TKey> Keys
        {
            get
            {
                using (var readLocker = new ReadLocker(readerWriterLock))
                {
                    readLocker.EnterReadLock();
                    return dictionary.Keys.ToList().AsReadOnly();
                }
            }
        }

        /// <summary>
        /// Gets a collection containing the values in this dictionary.
        /// </summary>
        public ICollection<TValue> Values
        {
            get
            {
                using (var readLocker = new ReadLocker(readerWriterLock))
                {
                    readLocker.EnterReadLock();
                    return dictionary.Values.ToList().AsReadOnly();
                }
            }
        }
        #endregion
    }
}
