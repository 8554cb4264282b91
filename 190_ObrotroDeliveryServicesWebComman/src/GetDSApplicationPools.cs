/*
 * Writes IIS application pools to the pipeline one by one, optionally narrowed to a single name.
 * Exceptions are caught and written as non-terminating errors. Any pools already written before a
 * failure stay in the output.
 */
namespace Obrotro.DeliveryServices.Web.Commands
{
    using System;
    using System.Linq;
    using System.Management.Automation;
    using Obrotro.DeliveryServices.Web.IISInterfaces.Factory;
    
    [Cmdlet(VerbsCommon.Get, ApplicationPoolsNoun)]
    public class GetDSApplicationPools : PSCmdlet
    {
        private const string ApplicationPoolsNoun = "DSApplicationPool";
        
        [Parameter(Position = 0, Mandatory = false)]
        public string Name { get; set; }

        protected override void ProcessRecord()
        {
            try
            {
                var manager = IisManagerFactory.Create();
                var applicationPools = manager.ApplicationPools;

                // A null Name keeps every pool. Otherwise the match ignores case, so
                // 'defaultapppool' matches 'DefaultAppPool'. An empty Name matches only pools
                // whose name is empty.
                foreach (var applicationPool in applicationPools.Where(applicationPool => Name == null || Name.Equals(applicationPool.Name, StringComparison.OrdinalIgnoreCase)))
                {
                    WriteObject(applicationPool);
                }
            }
            catch (Exception ex)
            {
                ErrorRecord errorRecord = new ErrorRecord(ex, ex.GetType().FullName, ErrorCategory.NotSpecified, null);
                WriteError(errorRecord);
            }
        }
    }
}
