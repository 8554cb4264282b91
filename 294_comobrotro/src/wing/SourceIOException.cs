/*
 * Exception types for source I/O failures. SourceIOException is the base for the retry-required
 * and source-unavailable errors. The unsupported-operation and session-limit errors derive from
 * ResourceUseException instead, so catching SourceIOException does not catch them.
 */
using System;

namespace com.obrotro.wing
{
    public class SourceIOException : Exception
    {
        public SourceIOException(Exception cause)
            : base("Source Io Exception", cause)
        {
        }

        public SourceIOException(string msg, Exception cause = null)
            : base(msg, cause)
        {
        }
    }

    public class RetryRequiredException : SourceIOException
    {
        public RetryRequiredException(Exception cause)
            : base("Retry required Exception", cause)
        {
            // The retry hint starts at zero, and RetryReason and RetryKey stay null until a caller
            // sets them after construction.
            RetryDelayHint = 0;
        }

        public int RetryDelayHint { get; set; }
        public string RetryReason { get; set; }
        public string RetryKey { get; set; }
    }

    public class UnsupportedResourceOperationException : ResourceUseException
    {
        public UnsupportedResourceOperationException(string msg, string resourceId, Exception cause)
            : base(msg, resourceId, cause)
        {
        }
    }

    public class SessionLimitExceededException : UnsupportedResourceOperationException
    {
        /// <summary>
        /// No resource id is passed, so it reaches ResourceUseException as null.
        /// </summary>
        public SessionLimitExceededException(Exception cause)
            : base("Session Limit Exceeded", null, cause)
        {
        }
    }

    public class SourceUnavailableException : SourceIOException
    {
        public SourceUnavailableException(string message, Exception cause = null)
            : base(message, cause)
        {
        }
    }
}
