using System;

namespace Obrotro.DeliveryServices.ResourcesCommon.Wing.WingAdaptors
{
    /// <summary>
    /// The farms could not answer a query of the store (the cause is the WING source error).
    /// </summary>
    public class FarmUnavailableException : Exception
    {
        public FarmUnavailableException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
