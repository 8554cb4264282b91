using System;
using System.Collections;
using System.Collections.Generic;

namespace Obrotro.Velbelia.Core
{
    public class ThreadSafeDictionary<TKey, TValue> : IDictionary<TKey, TValue>
    {
        private IDictionary<TKey, TValue> dict;

        public ThreadSafeDictionary()
        {
            dict = new Dictionary<TKey, TValue>();
        }

        public ThreadSafeDictionary(IEqualityComparer<TKey> comparer)
        {
            dict = new Dictionary<TKey, TValue>(comparer);
        }

        private static object threadLock = new object();

        #region IDictionary<TKey,TValue> Members

        public void Add(TKey key, TValue value)
        {
            lock (threadLock)
            {
                dict.Add(key, value);
            }
        }

        public bool ContainsKey(TKey key)
        {
            bool retVal;
            lock (threadLock)
            {
                retVal = dict.ContainsKey(key);
            }
            return retVal;
        }

        public ICollection<TKey> Keys
        {
            get 
            {
                ICollection<TKey> retVal = null;
                lock (threadLock)
                {
                    retVal = new List<TKey>(dict.Keys);
                }
                return retVal;
            }
        }

        public bool Remove(TKey key)
        {
            bool retVal = false;
            lock (threadLock)
            {
                retVal = dict.Remove(key);
            }
            return retVal;
        }

        public bool TryGetValue(TKey key, out TValue value)
        {
            bool retVal;
            lock (threadLock)
            {
                retVal = dict.TryGetValue(key, out value);
            }
            return retVal;
        }

        public ICollection<TValue> Values
        {
            get 
            {
                ICollection<TValue> retVal = null;
                lock (threadLock)
                {
                    retVal = new List<TValue>(dict.Values);
                }
                return retVal;
            }
        }

        public TValue this[TKey key]
        {
            get
            {
                TValue retVal;
                lock (threadLock)
                {
                    retVal = dict[key];
                }
                return retVal;
            }
            set
            {
                lock (threadLock)
                {
                    dict[key] = value;
                }
            }
        }

        #endregion

        #region ICollection<KeyValuePair<TKey,TValue>> Members

        public void Add(KeyValuePair<TKey, TValue> item)
        {
            lock (threadLock)
            {
                dict.Add(item);
            }
        }

        public void Clear()
        {
            lock (threadLock)
            {
                dict.Clear();
            }
        }

        public bool Contains(KeyValuePair<TKey, TValue> item)
        {
            bool retVal;
            lock (threadLock)
            {
                retVal = dict.Contains(item);
            }
            return retVal;
        }

        public void CopyTo(KeyValuePair<TKey, TValue>[] array, int arrayIndex)
        {
            lock (threadLock)
            {
                dict.CopyTo(array, arrayIndex);
            }
        }

        public int Count
        {
            get 
            {
                int retVal;
                lock (threadLock)
                {
                    retVal = dict.Count;
                }
                return retVal;
            }
        }

        public bool IsReadOnly
        {
            get 
            {
                bool retVal;
                lock (threadLock)
                {
                    retVal = dict.IsReadOnly;
                }
                return retVal;
            }
        }

        public bool Remove(KeyValuePair<TKey, TValue> item)
        {
            bool retVal;
            lock (threadLock)
            {
                retVal = dict.Remove(item);
            }
            return retVal;
        }

        #endregion

        #region IEnumerable<KeyValuePair<TKey,TValue>> Members

        public IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator()
        {
            IEnumerator<KeyValuePair<TKey, TValue>> retVal = null;
            lock (threadLock)
            {
                retVal = new List<KeyValuePair<TKey, TValue>>(dict).GetEnumerator();
            }
            return retVal;
        }

        #endregion

        #region IEnumerable Members

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        #endregion
    }
}
