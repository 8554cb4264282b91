/*
 * Rejects string configuration values that HostnameUtilities.IsValidHostName does not accept. It
 * traces the formatted message and throws ConfigurationErrorsException.
 */
using System;
using System.Configuration;
using System.Diagnostics;
using Obrotro.DeliveryServices.CoreUtilities;
using Obrotro.DeliveryServices.Configuration.Properties;

namespace Obrotro.DeliveryServices.Configuration.Helpers
{
    public class HostNameValidator : ConfigurationValidatorBase
    {
        public override bool CanValidate(Type type)
        {
            return (type == typeof(string));
        }

        public override void Validate(object value)
        {
            // A non-string value becomes null and is passed to the host name check as null.
            var input = value as string;
            if (!HostnameUtilities.IsValidHostName(input))
            {
                var msg = string.Format(Resources.IllegalConfigurationHostName, input);
                Trace.TraceError(msg);
                throw new ConfigurationErrorsException(msg);
            }
        }
    }
}
