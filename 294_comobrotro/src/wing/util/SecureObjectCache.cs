using System.Collections.Generic;
using System.Threading;
using Obrotro.DeliveryServices.CoreUtilities;
using static Obrotro.DeliveryServices.Security.Cryptography.Algorithms;

namespace com.obrotro.wing.util
{
    /// <summary>
    /// This is a class to store things in the cache,
    /// and get cryptographically secure random strings back.  Each object stored will get
    /// its one random string (until the cache is cleared), and repeated calls to store the
    /// same object will return the same random.
    /// </summary>
    public sealed class SecureObjectCache
    {
        /// <summary>
        /// Raw random bytes per id before encoding.
        /// </summary>
        private readonly int idByteLength;

        /// <summary>
        /// Keys are compared by the objects' own Equals, so equal objects share one id.
        /// </summary>
        private readonly Dictionary<object, string> objectToId = new Dictionary<object, string>();
        private readonly Dictionary<string, object> idToObject = new Dictionary<string, object>();
        private readonly ReaderWriterLockSlim cacheLock = new ReaderWriterLockSlim();

        public SecureObjectCache(int idByteLength)
        {
            this.idByteLength = idByteLength;
        }

        public string put(object obj)
        {
            if (obj == null)
                throw new System.ArgumentNullException("obj");

            // The write lock covers lookup and insert together, so two threads storing the same
            // object get the same id.
            cacheLock.EnterWriteLock();
            string idStr = objectToId.GetOrDefault(obj);

            if(idStr == null)
            {
                idStr = GenerateId();
                objectToId[obj] = idStr;
                idToObject[idStr] = obj;
            }
            // Not in a finally block, so an exception thrown above leaves the lock held.
            cacheLock.ExitWriteLock();
            return idStr;
        }

        public object get(string id)
        {
            cacheLock.EnterReadLock();
            var swr = idToObject.GetOrDefault(id);
            cacheLock.ExitReadLock();
            // Unknown ids return null.
            return swr;
        }

        private string GenerateId()
        {
            string idStr;
            do
            {
                byte[] newId = RandomNumberGenerator.GetRandomBytes(idByteLength, false);
                idStr = ObrotroCodec.encodeAtoP(newId);
            } while (idToObject.ContainsKey(idStr));

            return idStr;
        }
    }
}
