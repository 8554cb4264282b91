using System;

namespace com.obrotro.wing
{
    /// <summary>
    /// Thrown on a failure due to this resource and resource ID not being present in the user's accessible resources.
    /// </summary>
    public class NoSuchResourceException : Exception
    {
        public NoSuchResourceException(string msg, string resourceId, Exception cause)
            : base(msg, cause)
        {
            // Stored as given; a null resource ID is not rejected.
            ResourceId = resourceId;
        }

        public string ResourceId { get; private set; }
    }
}
