/*
 * Asks the IIS manager whether a virtual path is free on the site with the given ID, and writes
 * that answer to the pipeline.
 */
namespace Obrotro.DeliveryServices.Web.Commands
{
    using System;
    using System.Management.Automation;
    using Obrotro.DeliveryServices.Web.IISInterfaces.Factory;
    
    [Cmdlet(VerbsCommon.Get, VirtualPathFreeNoun)]
    public class GetDSCanCreateWebApp : PSCmdlet
    {
        protected const string VirtualPathFreeNoun = "DSCanCreateWebApp";

        [Parameter(Position = 0, Mandatory = true)]
        public long SiteId { get; set; }
        
        [Parameter(Position = 1, Mandatory = true)]
        [ValidateNotNullOrEmpty]
        public string VirtualPath { get; set; }
         
        protected override void ProcessRecord()
        {
            try
            {
                var manager = IisManagerFactory.Create();
                // The check itself happens in CheckIfVirtualPathIsFree. If it throws, the
                // exception becomes a non-terminating error and nothing is written.
                WriteObject(manager.CheckIfVirtualPathIsFree(SiteId, VirtualPath));
            }
            catch (Exception ex)
            {
                var errorRecord = new ErrorRecord(ex, ex.GetType().FullName, ErrorCategory.NotSpecified, null);
                WriteError(errorRecord);
            }
        }
    }
}
