/*
 * Marks a configuration property so its value is checked by a UriValidator built with the HTTP,
 * HTTPS, net.pipe, net.tcp and net.p2p scheme names.
 */
using System;
using System.Configuration;

using Obrotro.DeliveryServices.Configuration.Helpers;

namespace Obrotro.DeliveryServices.Wcf.Configuration.Validators
{
    public class ServiceUriValidatorAttribute : ConfigurationValidatorAttribute
    {
        public override ConfigurationValidatorBase ValidatorInstance
        {
            get
            {
                // A new validator instance is created each time this property is read.
                return new UriValidator(new string[] { Uri.UriSchemeHttp, Uri.UriSchemeHttps, Uri.UriSchemeNetPipe, Uri.UriSchemeNetTcp, "net.p2p" });
            }
        }
    }
}
