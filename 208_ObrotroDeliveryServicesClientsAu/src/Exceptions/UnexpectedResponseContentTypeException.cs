/*
 * Exception for a response whose content type was not the one expected; it keeps that type in the
 * exception's Data dictionary and builds Message from it.
 */
using System;
using Obrotro.DeliveryServices.Security.Messages.Exceptions;


namespace Obrotro.DeliveryServicesClients.Authentication.Exceptions
{
    public class UnexpectedResponseContentTypeException : Exception
    {
        public UnexpectedResponseContentTypeException(string contentType)
        {
            ContentType = contentType;
        }

        public override string Message => "Unexpected content Type in response: " + ContentType;

        public string ContentType
        {
            // Reads back from Data, giving null if nothing was stored.
            get { return Data["ContentType"] as string; }
            set
            {
                if (Data != null)
                    Data["ContentType"] = value;
            }
        }
    }
}
