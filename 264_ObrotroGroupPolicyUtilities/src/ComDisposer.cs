/*
 * Tracks COM objects so they can be released together on Dispose. Add and Unwrap register objects
 * and return them unchanged, so calls can be wrapped inline. Forget drops an object from tracking
 * so it survives disposal. Dispose calls ReleaseComObject once for each tracked object; because a
 * HashSet holds them, adding the same object twice still releases it only once.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Diagnostics.CodeAnalysis;

namespace Obrotro.GroupPolicy.Utilities
{
    public class ComDisposer : IDisposable
    {
        private HashSet<object> _comObjects = new HashSet<object>();

        [System.Diagnostics.DebuggerStepThrough]
        public T Add<T>(T comObject)
        {
            // Null and non-COM values pass through untracked, so Add can wrap any call result.
            if (comObject != null && Marshal.IsComObject(comObject))
            {
                _comObjects.Add(comObject);
            }

            return comObject;
        }

        [System.Diagnostics.DebuggerStepThrough]
        public T Forget<T>(T comObject)
        {
            _comObjects.Remove(comObject);
            return comObject;
        }

        [SuppressMessage("Microsoft.Design", "CA1004:GenericMethodsShouldProvideTypeParameter")]
        [System.Diagnostics.DebuggerStepThrough]
        public IEnumerable<T> Unwrap<T>(params IEnumerable[] collections)
        {
            // The sequence is lazy: nothing is tracked until it is enumerated. Each collection is
            // registered, then each item, cast to T, is registered as it is yielded; two COM
            // collections of three COM items each yield six items and track eight objects.
            return collections.SelectMany(
                collection => Add(collection).Cast<T>(),
                (collection, item) => Add(item));
        }

        /// <summary>
        /// Releases one object that is not tracked by a disposer; an object that is not a COM
        /// object has nothing to release.
        /// </summary>
        public static void Release(object comObject)
        {
            if (comObject != null && Marshal.IsComObject(comObject))
            {
                Marshal.ReleaseComObject(comObject);
            }
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                foreach (object comObject in _comObjects)
                {
                    Marshal.ReleaseComObject(comObject);
                }
                _comObjects = null;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
