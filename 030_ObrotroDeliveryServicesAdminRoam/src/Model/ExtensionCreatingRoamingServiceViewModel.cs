/*
 * Runs roaming-service creation on a background thread once the creating page is shown. The thread
 * installs the roaming feature and copies the first authentication site's token-certificate
 * details into it. It then publishes the roaming certificate through the event aggregator and
 * installs the gateway discovery feature. The page hears the outcome through RaiseCompleted or,
 * when any call throws, through RaiseError with the exception message. Each collaborator is
 * resolved from IoC, so IRoamingBL and IAuthenticationBL must be registered before OnShow runs.
 */
using System.Collections.Generic;
using System.Threading;
using Obrotro.DeliveryServices.Admin.Authentication.Model;
using Obrotro.DeliveryServices.Admin.Authentication.PowerShell.Interfaces;
using Obrotro.DeliveryServices.Admin.RoamingModel.Events;
using Obrotro.DeliveryServices.Admin.RoamingModel.Interfaces;
using Obrotro.DeliveryServices.Admin.SnapIn.Interfaces.Events;
using Obrotro.DeliveryServices.Admin.Utils;
using Obrotro.DeliveryServices.Admin.Utils.Logging;
using Microsoft.Practices.Composite.Events;

namespace Obrotro.DeliveryServices.Admin.Roaming.CreateRoamingServiceExtension.Model
{
    public class ExtensionCreatingRoamingServiceViewModel : Presentation.WizardDialog.ViewModels.CreatingViewModel
    {
        public override void OnShow()
        {
            // OnShow returns at once, so the page stays responsive, and RaiseCompleted or
            // RaiseError is called from this worker thread rather than the caller's thread.
            ThreadStart start = new ThreadStart(CreateRoaming);
            Thread thread = new Thread(start);
            thread.Name = "Create Roaming";
            thread.Start();
        }

        private void CreateRoaming()
        {
            Logger.TraceInfo("ExtensionCreatingRoamingServiceViewModel.CreateRoaming");

            try
            {
            IRoamingBL roamingBL = IoC.Resolve<IRoamingBL>();

            // When this returns false, no certificate is copied and no certificate event is
            // published.
            if (roamingBL.InstallRoamingFeature())
            {
                Logger.TraceInfo("Roaming Feature Created, wire up to auth service");

                IAuthenticationBL authenticationBL = IoC.Resolve<IAuthenticationBL>();
                IList<AuthenticationSiteSummary> records = authenticationBL.GetSummaries();
                if (records != null && records.Count > 0)
                {
                    // Only the first summary is used; with three authentication sites, the second
                    // and third are ignored.
                    AuthenticationSiteSummary record = records[0];
                    roamingBL.AddAuthenticationCertificate(record.ServiceId, record.ServiceTokenIssuerUrl, record.ServiceTokenCertificateId, record.ServiceTokenCertificate);
                }
                else
                {
                    Logger.TraceInfo("Roaming: Unable to find auth service, unable to wire up certificate information for roaming service");
                }

                // This is published even when no authentication record was found and no
                // certificate was copied.
                RaiseRoamingCertificateCreatedEvent();
            }

            // Gateway discovery is attempted even if the roaming install failed, and
            // RaiseCompleted is reached either way, unless a call throws; that is reported as
            // the page's error.
            if (roamingBL.InstallAGDiscoverFeature())
            {
                Logger.TraceInfo("AGDiscover Feature Created");
            }
            }
            catch (System.Exception ex)
            {
                Logger.TraceException(ex, "Roaming: creating roaming service failed");
                RaiseError(new Presentation.Model.Wizard.EventArguments.WizardErrorEventArgs(ex.Message));
                // Returning here means a failed run raises only the error, never RaiseCompleted.
                return;
            }

            RaiseCompleted();
        }

        private static void RaiseRoamingCertificateCreatedEvent()
        {
            IRoamingBL roamingBL = IoC.Resolve<IRoamingBL>();
            // A null site summary would throw on the next line; CreateRoaming's catch turns that
            // into the page's error.
            RoamingSiteSummary siteSummary = roamingBL.GetRoamingSite();
            string sid = siteSummary.ServiceId;
            string ctid = siteSummary.ServiceTokenCertificateId;
            var tokenCert = siteSummary.ServiceTokenCertificate;
            Logger.TraceInfo("Roaming: roaming certificate created: serviceId:'{0}', certificateId:'{1}', certificate:{2}", sid, ctid, tokenCert);

            // "Roaming" with relying party usage identifies which service's certificate the subscribers
            // receive.
            ServiceCertificateCreatedEventArgs args = new ServiceCertificateCreatedEventArgs("Roaming", Utils.Certificates.CertificateUsage.RelyingPartyServiceCertificate, sid,
                                                                                             ctid, tokenCert);

            IEventAggregator eventAggregator = IoC.Resolve<IEventAggregator>();
            // Every subscriber to ServiceCertificateCreatedEvent receives the roaming service id,
            // certificate id and certificate in one payload.
            eventAggregator.GetEvent<ServiceCertificateCreatedEvent>().Publish(args);
        }
    }
}
