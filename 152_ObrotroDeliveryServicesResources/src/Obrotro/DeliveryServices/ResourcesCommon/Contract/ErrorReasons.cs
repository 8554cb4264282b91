namespace Obrotro.DeliveryServices.ResourcesCommon.Contract
{
    /// <summary>
    /// Reason codes are matched as plain strings by callers, so the values must not change.
    /// </summary>
    public class ErrorReasons
    {
        /// <summary>
        /// Error Reason When the requested resource is not present.
        /// </summary>
        public const string ResourceNotFound = "ResourceNotFound";

        // <summary>
        /// Error Reason When the requested resource is not enabled to a particular user.
        /// <summary>
        public const string ResourceDisabled = "ResourceDisabled";
        
        //<summary>
        // Error reason when a particular service is not supported.
        //<summary>
        public const string UnsupportedOperation = "UnsupportedOperation";
    }
}
