using System;
using com.obrotro.wing.types;

namespace com.obrotro.wing
{
    /// <summary>
    /// The farm could not give the user a desktop; ErrorType says why.
    /// </summary>
    public class DesktopUnavailableException : ResourceUnavailableException
    {
        public DesktopUnavailableException(DesktopUnavailableErrorType errorType, Exception cause)
            : base("Desktop unavailable: " + errorType, null, cause)
        {
            ErrorType = errorType;
        }

        public DesktopUnavailableErrorType ErrorType { get; private set; }
    }
}
