using System;

namespace Obrotro.DeliveryServices.Mvc
{
    /// A generic wrapper class where an unhandled exception has occurred that needs to be converted to a managed enviroment exception.
    /// Leverages inheritance so that we don't need to repeat ourselves. It also means that outer scope exception handling code won't have
    /// any issue handling or displaying this exception.
    [Serializable]
    public class StartupModuleException : Exception
    {
        /// Initializes a new instance of StartupModuleException
        public StartupModuleException()
        {
        }

        /// Initializes a new instance of StartupModuleException
        /// <param name="message">The exception message</param>
        public StartupModuleException(string message)
            : base(message)
        { }

        /// Initializes a new instance of StartupModuleException
        /// <param name="message">The exception message</param>
        /// <param name="innerException">The inner exception being handled</param>
        public StartupModuleException(string message, Exception innerException)
            : base(message, innerException)
        { }
    }
}
