using System;

namespace com.obrotro.wing
{
    /// <summary>
    /// A resource could not be used because it is not available at the moment (e.g. a desktop that
    /// cannot be reached); the cause says why, and may be a retry request.
    /// </summary>
    public class ResourceUnavailableException : ResourceUseException
    {
        public ResourceUnavailableException(string msg, string resourceId, Exception cause)
            : base(msg, resourceId, cause)
        {
        }
    }
}
