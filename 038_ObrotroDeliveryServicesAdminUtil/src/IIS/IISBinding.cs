/*
 * A plain record of one site binding holding protocol, port, host, base URL and certificate; every
 * property is virtual so subclasses can override it.
 */
using System;
using Obrotro.DeliveryServices.Admin.Utils.Certificates;

namespace Obrotro.DeliveryServices.Admin.Utils.IIS
{
    public class IISBinding
    {
        public virtual Protocol Protocol { get; set; }
        public virtual int Port { get; set; }
        public virtual string Host { get; set; }
        public virtual Uri BaseUrl { get; set; }
        public virtual ICertificate Certificate { get; set; }
    }
}
