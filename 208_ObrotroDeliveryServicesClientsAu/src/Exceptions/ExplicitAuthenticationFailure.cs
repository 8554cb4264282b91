/*
 * Exception for a general authentication failure, always reporting the same fixed message text.
 */
using System;

namespace Obrotro.DeliveryServicesClients.Authentication.Exceptions
{
    public class ExplicitAuthenticationFailure : Exception
    {
        public override string Message
        {
            get { return "General Authentication Failure"; }
        }
    }
}
