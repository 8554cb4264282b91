/*
 * Exception for an unrecognised forms response, carrying whatever form identifier it received,
 * which may be empty.
 */
using System;

namespace Obrotro.DeliveryServicesClients.Authentication.Exceptions
{
    public class UnknownFormException : Exception
    {
        public UnknownFormException(string formId)
        {
            this.FormId = formId;
        }

        public string FormId { get; private set; }
    }
}
