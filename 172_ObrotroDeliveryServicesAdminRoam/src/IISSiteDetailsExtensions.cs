/*
 * Builds a service reference from an IIS site: the Id, an underscore, then VirtualPath with every
 * slash and backslash turned into an underscore. Site 1 at "/Apps/Store" gives "1__Apps_Store".
 */
using System;
using System.ComponentModel;
using Obrotro.DeliveryServices.Admin.Utils.IIS;

namespace Obrotro.DeliveryServices.Admin.RoamingModel
{
    public static class IISSiteDetailsExtensions
    {
        [Localizable(false)]
        public static string GetServiceRef(this IISSiteDetails iisSiteDetails)
        {
            return String.Format("{0}_{1}", iisSiteDetails.Id, iisSiteDetails.VirtualPath.Replace('/','_').Replace('\\','_'));
        }
    }
}
