using System;

namespace Obrotro.DeliveryServices.ClusterService.Contract
{
    /// <summary>
    /// An exception that happens during intefacing for the cluster service
    /// </summary>
    public class ClusterException : System.Exception
    {
        /// <summary>
        /// Message-only form, for failures raised while talking to the cluster service where there
        /// is no underlying exception to wrap.
        /// </summary>
        public ClusterException(string message)
            :base(message)
        { }

        /// <summary>
        /// Keeps the underlying exception as InnerException so its stack trace survives the wrap.
        /// </summary>
        public ClusterException(string message, Exception innerException)
            :base(message, innerException)
        { }
    }
}
