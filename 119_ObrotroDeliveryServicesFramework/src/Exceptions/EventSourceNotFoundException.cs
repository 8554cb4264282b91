using System;

namespace Obrotro.DeliveryServices.Framework.Deployment.Steps.Exceptions
{
    /// <summary>
    /// Used for when we couldnt find event sources required...
    /// </summary>
    [Serializable]
    public class EventSourceNotFoundException : Exception
    {
        /// <summary>
        /// Property bag key for getting the eventSource name out ofthe data property
        /// </summary>
        private const string EVENT_SOURCE_NAME_KEY = "EventSourceName";

        #region Properties
        public string EventSourceName
        {
            // Returns null when the value was never set.
            get { return Data[EVENT_SOURCE_NAME_KEY] as string; }
            set { Data[EVENT_SOURCE_NAME_KEY] = value; }
        }
        #endregion Properties        

        public EventSourceNotFoundException() { }

        public EventSourceNotFoundException(string message) : base(message) { }

        public EventSourceNotFoundException(string message, Exception innerException) : base(message, innerException) { }
        
        protected EventSourceNotFoundException(
          System.Runtime.Serialization.SerializationInfo info,
          System.Runtime.Serialization.StreamingContext context)
            : base(info, context) { }
    }
}
