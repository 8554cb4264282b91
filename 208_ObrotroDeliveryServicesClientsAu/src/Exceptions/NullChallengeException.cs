/*
 * Exception signalling a missing challenge; its message is fixed and carries no extra detail.
 */
using System;

namespace Obrotro.DeliveryServicesClients.Authentication.Exceptions
{
    public class NullChallengeException : Exception
    {
        public override string Message
        {
            get { return "Null challenge"; }
        }
    }
}
