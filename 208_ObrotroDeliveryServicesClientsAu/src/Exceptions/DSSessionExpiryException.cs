/*
 * Exception for an expired delivery services session during authentication; its message is fixed
 * and takes no details.
 */
using System;

namespace Obrotro.DeliveryServicesClients.Authentication.Exceptions
{
    public class DSSessionExpiryException : Exception
    {
        public override string Message
        {
            get { return "The delivery services session expired during authentication"; }
        }
    }
}
