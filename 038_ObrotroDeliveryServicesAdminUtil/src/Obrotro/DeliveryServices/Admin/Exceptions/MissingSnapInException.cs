/*
 * A serializable admin exception for a missing snap-in that can carry the snap-in name. It derives
 * from DeliveryServicesAdminException, so handlers for that type catch it too.
 */
using System;
using System.Runtime.Serialization;
using System.Security;
using Obrotro.DeliveryServices.Admin.Utils.Properties;

namespace Obrotro.DeliveryServices.Admin.Exceptions
{
    [Serializable]
    public class MissingSnapInException : DeliveryServicesAdminException
    {
        public MissingSnapInException()
        {
       
        }

        public MissingSnapInException(string message) : base(message)
        {
        }

        public MissingSnapInException(string message, Exception innerException) : base(message, innerException)
        {
        }

        public MissingSnapInException(string message, Exception innerException, string snapIn) : base(message, innerException)
        {
            this.SnapIn = snapIn;
        }

        public MissingSnapInException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }

        /// <summary>
        /// Filled only by the four-argument constructor and null after any other constructor, the
        /// serialization one included.
        /// </summary>
        public string SnapIn { get; private set; }
    }
}
