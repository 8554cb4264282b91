using System;
using System.IO;
using System.Management.Automation;
using Obrotro.DeliveryServices.CredentialWallet.Installer.Properties;
using Obrotro.DeliveryServices.Framework;
using Obrotro.DeliveryServices.Framework.Deployment.Steps.Properties;
using Obrotro.DeliveryServices.Framework.Diagnostics;
using Obrotro.DeliveryServices.Framework.Deployment.Utilities.Exceptions;
using Obrotro.DeliveryServices.Framework.Feature;
using Obrotro.DeliveryServices.Framework.Feature.Exceptions;
using Obrotro.DeliveryServices.Framework.Feature.Interfaces;
using Obrotro.DeliveryServices.Framework.Install;
using Obrotro.DeliveryServices.Framework.Interfaces;
using Obrotro.DeliveryServices.CredentialWallet.FeatureInstance;

namespace Obrotro.DeliveryServices.CredentialWallet.Installer.Cmdlets
{
    /// <summary>
    /// Removes the Delivery Services Credential Wallet instance.
    /// </summary>
    /// <example>
    /// <code>PS C:\PSScripts&gt; Remove-DSCredentialWallet</code>
    /// <para>This command removes the Credential Wallet instance.</para>
    /// </example>
    [Cmdlet(VerbsCommon.Remove,
        CredentialWalletCmdletConstants.CREDENTIAL_WALLET_NOUN, ConfirmImpact = ConfirmImpact.Low,
        SupportsShouldProcess = true)]
    public class RemoveDSCredentialWallet : PSCmdlet
    {

        /// <summary>
        /// Processes this instance.
        /// </summary>
        protected override void ProcessRecord()
        {
            using (CmdletTracer tracer = new CmdletTracer(DSRegistry.GetRegistry().Path.LogPath, this))
            {
                TraceLine("Remove-DSCredentialWallet called");

                try
                {
                    // First we get a reference to the framework controller.
                    TraceLine("Getting framework controller.");
                    IFrameworkController frameworkController =
                        Obrotro.DeliveryServices.Framework.Install.DSRegistry.GetRegistry().FrameworkController;

                    TraceLine("Got framework controller.");

                    // This must be the same class id that Add-DSCredentialWallet uses to create
                    // the instance.
                    Guid guidCredentailWalletClassId = new Guid("dc573003-ee17-4775-a175-39b894536d35");
                    // Now we need to get the credential wallet instance.  We do this by searching over the
                    // installed feature instances until we find one that of the correct class/type.
                    TraceLine("Searching for credential wallet instance");
                    CredentialWalletFeatureInstance credentialWalletInstance = null;

                    // Only the first instance of the class is removed; any later ones are left in
                    // place.
                    foreach (IFeatureInstance currentInstance in frameworkController.FeatureInstances)
                    {
                        if (currentInstance.ClassType.Equals(guidCredentailWalletClassId))
                        {
                            TraceLine("RemoveDSCredentialWallet found Credential Wallet instance.");
                            // If the matching instance is not a CredentialWalletFeatureInstance,
                            // the cast yields null and it is treated as not found.
                            credentialWalletInstance = currentInstance as CredentialWalletFeatureInstance;
                            break;
                        }
                    }

                    TraceLine("Finished searching for credential wallet instance found " + (credentialWalletInstance == null ? "null" : credentialWalletInstance.Path));

                    if (credentialWalletInstance == null)
                    {
                        TraceLine("RemoveDSCredentialWallet could not find Credential Wallet instance.");
                        // The not-found case is raised as an exception so the general catch
                        // reports it as a non-terminating error.
                        throw new FeatureInstanceNotFoundException();
                    }

                    // Confirmation happens after the lookup so the prompt can show the real
                    // instance path; an absent instance fails before any prompt.
                    if (!ShouldProcess(credentialWalletInstance.Path))
                    {
                        return;
                    }

                    TraceLine("RemoveDSCredentialWallet calling FrameworkController.DeleteInstance");
                    // The true argument is passed on to DeleteInstance as given.
                    frameworkController.DeleteInstance(credentialWalletInstance.Id, true);

                    WriteVerbose(FrameworkStepsResources.RemovalSuccess);
                }
                catch (ServiceOperationTimeOutException exception)
                {
                    // This catch must stay before the general Exception catch, or it would never
                    // be reached.
                    TraceLine(exception.ToString());
                    // If this kind of exception has happened (service shut down timed out), then some weird handling is required.
                    // Because the uninstall has already completed by this point, want to display a warning and output the 
                    // exception as an error, using rethrow will cause the output to look like the uninstall failed.
                    string stopTimedOutMessage = string.Format(Resources.CouldNotShutDownServiceInTimePeriod,
                                                               exception.Timeout.TotalSeconds);
                    // Handled here instead of rethrown, because a rethrow would make the removal
                    // appear to have failed completely.
                    WriteWarning(FrameworkStepsResources.RemovalFailure);
                    WriteWarning(stopTimedOutMessage);
                    ErrorRecord errorRecord = new ErrorRecord(exception, exception.GetType().FullName, ErrorCategory.NotSpecified, null);
                    WriteError(errorRecord);
                }
                catch (Exception exception)
                {
                    TraceLine(exception.ToString());
                    WriteWarning(FrameworkStepsResources.RemovalFailure);
                    ErrorRecord errorRecord = new ErrorRecord(exception, exception.GetType().FullName, ErrorCategory.NotSpecified, null);
                    WriteError(errorRecord);
                }
            }
        }


        /// <summary>
        /// Used to create diagnostics output
        /// </summary>
        /// <param name="format">The format.</param>
        /// <param name="args">The args.</param>
        protected static void TraceLine(string format, params object[] args)
        {
            // Only format when arguments are given, so a message containing braces but no
            // arguments is written literally instead of throwing FormatException.
            System.Diagnostics.Trace.WriteLine(args == null || args.Length == 0 ? format : String.Format(format, args));
        }
    }
}
