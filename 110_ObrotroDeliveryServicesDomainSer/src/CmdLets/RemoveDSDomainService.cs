/*
 * Removes a Domain Service instance by searching the framework controller's feature instances for
 * a fixed class GUID, confirming with ShouldProcess against the instance path, and deleting the
 * instance by its Id. Progress is written through TraceLine inside a CmdletTracer scope. Any
 * failure is traced, then reported as a warning plus a non-terminating error record. A service
 * shutdown timeout gets an extra warning that states the timeout in seconds.
 */
namespace Obrotro.DeliveryServices.DomainService.Installer.CmdLets
{
    using System;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Linq;
    using System.Management.Automation;
    using Obrotro.DeliveryServices.DomainService.FeatureInstance;
    using Obrotro.DeliveryServices.DomainService.Installer.Properties;
    using Obrotro.DeliveryServices.Framework;
    using Obrotro.DeliveryServices.Framework.Deployment.Steps.Properties;
    using Obrotro.DeliveryServices.Framework.Deployment.Utilities.Exceptions;
    using Obrotro.DeliveryServices.Framework.Diagnostics;
    using Obrotro.DeliveryServices.Framework.Feature.Exceptions;
    using Obrotro.DeliveryServices.Framework.Install;

    /// <summary>
    /// Cmdlet to delete an instance.
    /// </summary>
    [Cmdlet(VerbsCommon.Remove, CmdletConstants.DomainServiceNoun, ConfirmImpact = ConfirmImpact.Low, SupportsShouldProcess = true)]
    public class RemoveDSDomainService : PSCmdlet
    {
        /// <summary>
        /// Process the cmdlet.
        /// </summary>
        protected override void ProcessRecord()
        {
            using (CmdletTracer tracer = new CmdletTracer(DSRegistry.GetRegistry().Path.LogPath, this))
            {
                TraceLine("Remove-DSDomainService called");

                try
                {
                    TraceLine("Getting framework controller.");
                    var frameworkcontroller = DSRegistry.GetRegistry().FrameworkController;
                    TraceLine("Got framework controller.");

                    // This is the same class GUID the add cmdlet uses to look up the class it
                    // installs from.
                    Guid domainServiceClassType = new Guid("88E61A71-F70A-47B7-85C5-F6CA6F108410");

                    TraceLine("Searching for Domain Service instance");
                    DomainServiceFeatureInstance domainServiceInstance = null;
                    // Only the first match is examined. If that instance is not a
                    // DomainServiceFeatureInstance, the cast yields null and the not-found
                    // exception below is thrown.
                    foreach (var featureInstance in frameworkcontroller.FeatureInstances.Where(fi => fi.ClassType.Equals(domainServiceClassType)))
                    {
                        TraceLine("RemoveDSDomainService found Domain Service instance.");
                        domainServiceInstance = featureInstance as DomainServiceFeatureInstance;
                        break;
                    }

                    TraceLine("Finished searching for Domain Service instance found " + (domainServiceInstance == null ? "null" : domainServiceInstance.Path));

                    if (domainServiceInstance == null)
                    {
                        TraceLine("RemoveDSDomainService could not find Domain Service instance.");
                        throw new FeatureInstanceNotFoundException();
                    }

                    // Confirmation comes after the lookup so that -WhatIf and -Confirm show the
                    // path of the instance that was actually found. Declining returns without
                    // deleting anything.
                    if (!this.ShouldProcess(domainServiceInstance.Path))
                    {
                        return;
                    }
                    
                    TraceLine("RemoveDSDomainService calling FrameworkController.DeleteInstance");
                    // Deletion is keyed on the instance Id rather than on its path.
                    frameworkcontroller.DeleteInstance(domainServiceInstance.Id, true);

                    this.WriteVerbose(FrameworkStepsResources.RemovalSuccess);
                }
                catch (ServiceOperationTimeOutException timeOutException)
                {
                    // This handler must come before catch (Exception), because C# rejects a catch
                    // of a derived type placed after its base.
                    TraceLine(timeOutException.ToString());
                    // The seconds value is formatted into the resource text, so a 30-second
                    // timeout inserts 30.
                    string message = string.Format(DeliveryServices.DomainService.Installer.Properties.Resources.CouldNotShutDownServiceInTimePeriod, timeOutException.Timeout.TotalSeconds);
                    this.WriteWarning(FrameworkStepsResources.RemovalFailure);
                    this.WriteWarning(message);
                    this.WriteError(new ErrorRecord(timeOutException, timeOutException.GetType().FullName, ErrorCategory.NotSpecified, null));
                }
                catch (Exception e)
                {
                    TraceLine(e.ToString());
                    this.WriteWarning(FrameworkStepsResources.RemovalFailure);
                    this.WriteError(new ErrorRecord(e, e.GetType().FullName, ErrorCategory.NotSpecified, null));
                }
            }
        }

        /// <summary>
        /// Write trace 
        /// </summary>
        /// <param name="format">format to write</param>
        /// <param name="args">arguments to use in write format </param>
        [Localizable(false)]
        protected static void TraceLine(string format, params object[] args)
        {
            // Without arguments the text is written unchanged, so braces in a plain message never
            // reach string.Format. For example, TraceLine("{x}") writes {x}, while
            // TraceLine("found {0}", 3) writes found 3.
            Trace.WriteLine(args == null || args.Length == 0 ? format : string.Format(format, args));
        }
    }
}
