/*
 * Collects errors as message strings or exceptions in one untyped list and enumerates all of them
 * as display strings, turning exceptions into text through
 * ExceptionHelper.GetFriendlyExceptionMessage. ErrorIsException and ErrorException let a caller
 * detect the single-exception case and reach the exception itself.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Obrotro.Console.Common
{
    public class UIErrorCollection : IEnumerable<string>
    {
        /// <summary>
        /// Holds only strings and Exceptions, because only the Add overloads write to it; the
        /// enumerator relies on this when it casts every non-string to Exception.
        /// </summary>
        private readonly IList _errors;

        public UIErrorCollection(Exception exception)
            : this()
        {
            Add(exception);
        }

        public UIErrorCollection()
        {
            _errors = new ArrayList();
        }

        public void Add(Exception errorException)
        {
            _errors.Add(errorException);
        }

        public void Add(string errorMessage)
        {
            _errors.Add(errorMessage);
        }

        public void Add(string errorMessage, Exception errorException)
        {
            _errors.Add(errorMessage);
        }

        public int Count
        {
            get { return _errors.Count; }
        }

        public bool ErrorIsException
        {
            get
            {
                // True only for exactly one entry that is an Exception; two exceptions, or a
                // single string, give false.
                return _errors.Count == 1 &&
                    _errors[0] is Exception;
            }
        }

        public Exception ErrorException
        {
            get
            {
                // Returns null for zero or several entries, and also when the single entry is a
                // string.
                if (_errors.Count != 1)
                {
                    return null;
                }
                return _errors[0] as Exception;
            }
        }

        #region IEnumerable Members

        public IEnumerator<string> GetEnumerator()
        {
            foreach (var error in _errors)
            {
                string stringError = error as string;

                if (stringError != null)
                {
                    yield return stringError;
                }
                else
                {
                    yield return ExceptionHelper.GetFriendlyExceptionMessage((Exception) error);
                }
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        #endregion
    }
}
