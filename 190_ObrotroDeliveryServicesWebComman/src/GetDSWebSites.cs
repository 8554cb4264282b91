/*
 * Writes IIS sites to the pipeline, filtered by an optional name and an optional site ID through
 * WebSitePassesFilter. The filtered sites are collected into a list before any of them is written.
 * As a result, an exception while enumerating produces an error and no sites at all.
 */
namespace Obrotro.DeliveryServices.Web.Commands
{
    using System;
    using System.Management.Automation;
    using Obrotro.DeliveryServices.Web.IISInterfaces.Factory;
    using System.Linq;
    
    [Cmdlet(VerbsCommon.Get, SitesNoun)]
    public class GetDSWebSites : PSCmdlet
    {
        private const string SitesNoun = "DSWebSite";
        
        [Parameter(Position = 0, Mandatory = false)]
        public string Name { get; set; }

        /// <summary>
        /// Takes position 1, after Name, so a second positional value binds to SiteId.
        /// </summary>
        [Parameter(Position = 1, Mandatory = false)]
        public long? SiteId { get; set; }

        protected override void ProcessRecord()
        {
            try
            {
                var manager = IisManagerFactory.Create();

                manager.Sites
                    .Where(WebSitePassesFilter)
                    .ToList()
                    .ForEach(WriteObject);
            }
            catch (Exception ex)
            {
                WriteError(new ErrorRecord(ex, ex.GetType().FullName, ErrorCategory.NotSpecified, null));
            }
        }

        private bool WebSitePassesFilter(Obrotro.DeliveryServices.Web.IISInterfaces.IWebSite site)
        {
            // Each filter passes when it is unset. For example, with Name 'site1' and SiteId 2, a
            // site must match both, with the name compared ignoring case.
            var name = Name == null || Name.Equals(site.Name, StringComparison.OrdinalIgnoreCase);
            var siteId = !SiteId.HasValue || site.Id == SiteId.Value;
            return (name && siteId);
        }
    }
}
