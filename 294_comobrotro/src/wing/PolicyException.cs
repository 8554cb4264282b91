using System;

namespace com.obrotro.wing
{
    /// <summary>
    /// Thrown on a failure due to policy restrictions.
    /// </summary>
    public class PolicyException : ResourceUseException
    {
        /// <summary>
        /// Message text for a disallowed launch. The constructor does not apply it by itself.
        /// </summary>
        public static readonly string LaunchDisallowed = "Launch disallowed";

        public PolicyException(string msg, string resourceId, Exception cause)
            : base(msg, resourceId, cause)
        {
        }
    }
}
