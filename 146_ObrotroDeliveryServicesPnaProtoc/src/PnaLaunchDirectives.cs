/*
 * Pairs launch directive text with its content type.
 */
using System;


namespace Obrotro.DeliveryServices.PnaProtocol.Resources
{
    public struct PnaLaunchDirectives
    {
        public String Directives;
        public String ContentType;
    }
}
