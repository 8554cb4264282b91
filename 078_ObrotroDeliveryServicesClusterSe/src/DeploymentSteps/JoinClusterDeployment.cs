namespace Obrotro.DeliveryServices.ClusterService.PowerShell.DeploymentSteps
{
    using System;

    using Obrotro.DeliveryServices.Admin.Utils.Certificates;
    using Obrotro.DeliveryServices.ClusterService.Contract;
    using Obrotro.DeliveryServices.ClusterService.PowerShell.Interfaces;
    using Obrotro.DeliveryServices.Framework.Utilities;

    /// <summary>
    /// Deployment step to setup cluster member to join a cluster
    /// </summary>
    public class JoinClusterDeployment : DeploymentBase
    {
        /// <summary>
        /// Joiner serverInfo
        /// </summary>
        private readonly ServerInfo joinerServerInfo;

        /// <summary>
        /// Request details to join cluster
        /// </summary>
        private readonly ClusterDetailsResponse detailsResponse;

        /// <summary>
        /// Joiner certificate
        /// </summary>
        private readonly ICertificate joinerCert;

        /// <summary>
        /// Authorizer certificate
        /// </summary>
        private readonly ICertificate authCert;

        /// <summary>
        /// Initializes a new instance of the <see cref="JoinClusterDeployment"/> class.
        /// </summary>
        /// <param name="details">The response containing details about the cluster.</param>
        /// <param name="joinerInfo">The server that will join the cluster.</param>
        /// <param name="joinerCertificate">Joiner certificate.</param>
        /// <exception cref="System.ArgumentNullException">
        /// Details
        /// or
        /// Joiner
        /// </exception>
        public JoinClusterDeployment(ClusterDetailsResponse details, ServerInfo joinerInfo, ICertificate joinerCertificate)
        {
            if (details == null)
            {
                throw new ArgumentNullException("details");
            }

            if (joinerInfo == null)
            {
                throw new ArgumentNullException("joinerInfo");
            }

            if (joinerCertificate == null)
            {
                throw new ArgumentNullException("joinerCertificate");
            }

            // The authorizer certificate is parsed here, so bad raw data throws at construction
            // before Deploy.
            this.authCert = CertificateHelpers.GetCertificateFromRawData(details.AuthorizerCertificate);
            this.joinerCert = joinerCertificate;
            this.detailsResponse = details;
            this.joinerServerInfo = joinerInfo;

            // Reading both thumbprints here also fails fast if either certificate cannot yield
            // one.
            Logger.TraceVerbose("[JoinClusterDeployment::ctor()] HostBaseUrl: {0} SiteId: {1} AuthorizerMachineName: {2} AuthorizerHostName: {3} JoinerMachinerName: {4} JoinerHostName: {5} AuthorizerThumbprint: {6} JoinerThumbprint: {7}", details.ClusterAddress, details.SelectedIISWebSiteId, details.AuthorizerMachineName, details.AuthorizerHostName, joinerInfo.MachineName, joinerInfo.Hostname, this.authCert.Thumbprint, this.joinerCert.Thumbprint);
        }

        /// <summary>
        /// Sets up deployment steps to setup cluster environment on the server to join a cluster
        /// </summary>
        protected override void SetUp()
        {
            Logger.TraceVerbose("[JoinClusterDeployment::SetUp] Installing Authorizer certificate");
            // The authorizer certificate is installed first so the join script can use its
            // thumbprint.
            this.CertificateBL.AddCertificate(this.authCert);

            Logger.TraceVerbose("[JoinClusterDeployment::SetUp] Configuring cluster environment");
            // The authorizer passed is taken from the response, while the logged authorizer names
            // come from separate response fields.
            this.ClusterConfiguration.SetJoinClusterEnvironment(
                this.detailsResponse.ClusterAddress,
                this.detailsResponse.SelectedIISWebSiteId,
                this.detailsResponse.Authorizer,
                this.authCert.Thumbprint,
                this.joinerServerInfo,
                this.joinerCert.Thumbprint);
        }

        /// <summary>
        /// Rollbacks changes done while setting up cluster to join a cluster
        /// </summary>
        protected override void Rollback()
        {
            Logger.TraceVerbose("[JoinClusterDeployment::Rollback] Removing cluster environment");
            // Rollback removes the environment but leaves the installed authorizer certificate in
            // place.
            this.ClusterConfiguration.RemoveClusterEnvironment();
        }
    }
}
