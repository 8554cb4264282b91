/*
 * Classifies IIS sites: a site is a web site when any binding's protocol is exactly "http" or
 * "https". It is running when it is such a site and is started or starting, or is stopped or
 * stopping but set to start automatically with the server.
 */
using System;
using System.Linq;
using Microsoft.Web.Administration;

namespace Obrotro.DeliveryServices.Web.IIS8.Impl
{
    public static class SiteExtensions
    {

        public static bool IsRunning(this Site site)
        {
            // Don't allow FTP sites to be returned yet
            return site.IsWebSite() && (site.State == ObjectState.Started ||
                site.State == ObjectState.Starting ||
                ((site.State == ObjectState.Stopped ||
                site.State == ObjectState.Stopping) && site.ServerAutoStart));
        }

        public static bool IsWebSite(this Site site)
        {
            return site.Bindings.Any(HttpBinding());
        }

        private static Func<Binding, bool> HttpBinding()
        {
            // Ordinal comparison, so a protocol in another case, such as "HTTP", does not count as
            // a web binding.
            return binding => binding.Protocol.Equals(Uri.UriSchemeHttps, StringComparison.Ordinal) ||
                              binding.Protocol.Equals(Uri.UriSchemeHttp, StringComparison.Ordinal);
        }
    }
}
