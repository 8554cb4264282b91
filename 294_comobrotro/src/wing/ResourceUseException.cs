using System;

namespace com.obrotro.wing
{
    /// <summary>
    /// A resource exists but may not be used the way that was asked.
    /// </summary>
    public class ResourceUseException : Exception
    {
        public ResourceUseException(string msg, string resourceId, Exception cause)
            : base(msg, cause)
        {
            ResourceId = resourceId;
        }

        public string ResourceId { get; private set; }
    }
}
