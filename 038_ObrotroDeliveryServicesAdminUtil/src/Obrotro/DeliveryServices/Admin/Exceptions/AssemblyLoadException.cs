/*
 * A serializable admin exception for assembly load failures that can carry the name of the related
 * snap-in. It derives from DeliveryServicesAdminException, so handlers for that type catch it too.
 */
using System;
using System.Runtime.Serialization;
using System.Security;
using Obrotro.DeliveryServices.Admin.Utils.Properties;

namespace Obrotro.DeliveryServices.Admin.Exceptions
{
    [Serializable]
    public class AssemblyLoadException : DeliveryServicesAdminException
    {
        public AssemblyLoadException()
        {
        }

        public AssemblyLoadException(string message)
            : base(message)
        {
        }

        public AssemblyLoadException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        public AssemblyLoadException(string message, Exception innerException, string snapIn)
            : base(message, innerException)
        {
            this.SnapIn = snapIn;
        }

        public AssemblyLoadException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        /// <summary>
        /// Set only by the four-argument constructor; every other constructor, the serialization
        /// one included, leaves it null.
        /// </summary>
        public string SnapIn { get; private set; }
    }
}
