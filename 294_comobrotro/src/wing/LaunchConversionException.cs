using System;

namespace com.obrotro.wing
{
    /// <summary>
    /// Thrown on a failure to convert launch information from a third-party source format (such as an ICAFile) to an AppLaunchInfo
    /// </summary>
    public class LaunchConversionException : Exception
    {
        private readonly types.LaunchConversionErrorType errorType;

        public LaunchConversionException(string msg, types.LaunchConversionErrorType errorType, Exception cause)
            : base(msg, cause)
        {
            // The error type is fixed at construction and read back through getErrorType.
            this.errorType = errorType;
        }

        public types.LaunchConversionErrorType getErrorType() { return errorType; }
    }
}
