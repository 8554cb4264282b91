namespace Obrotro.DeliveryServices.ClusterService.PowerShell.DeploymentSteps
{
    using System;
    using System.Linq;

    using Obrotro.DeliveryServices.Admin.Utils.Certificates;
    using Obrotro.DeliveryServices.ClusterService.Contract;
    using Obrotro.DeliveryServices.ClusterService.PowerShell.Interfaces;
    using Obrotro.DeliveryServices.Framework.Utilities;

    /// <summary>
    /// Deployment class to add cluster member
    /// </summary>
    public class AddClusterMemberDeployment : DeploymentBase
    {
        /// <summary>
        /// Joiner Info
        /// </summary>
        private readonly ServerInfo joiner;

        /// <summary>
        /// Certificate of the Joiner
        /// </summary>
        private readonly ICertificate certificate;

        /// <summary>
        /// Initializes a new instance of the <see cref="AddClusterMemberDeployment"/> class.
        /// </summary>
        /// <param name="joinerInfo">The joiner info.</param>
        /// <param name="joinerCertificate">The joiner certificate.</param>
        public AddClusterMemberDeployment(ServerInfo joinerInfo, byte[] joinerCertificate)
        {
            // Null info fails fast here so later steps can read the joiner's names without checks.
            if (joinerInfo == null)
            {
                throw new ArgumentNullException("joinerInfo");
            }

            // An empty byte array is rejected as out of range, so only non-empty raw data reaches
            // certificate parsing.
            if (joinerCertificate == null || joinerCertificate.Length == 0)
            {
                throw new ArgumentOutOfRangeException("joinerCertificate");
            }

            this.joiner = joinerInfo;
            // The certificate is parsed at construction, so malformed data throws before Deploy.
            this.certificate = CertificateHelpers.GetCertificateFromRawData(joinerCertificate);

            Logger.TraceVerbose("[AddClusterMemberDeployment::ctor()] Joiner: {0} ({1})", this.joiner.Hostname, this.joiner.MachineName);
        }

        /// <summary>
        /// Sets up deployment steps to add a cluster member
        /// </summary>
        protected override void SetUp()
        {
            Logger.TraceVerbose("[AddClusterMemberDeployment::SetUp] Installing Joiner certificate");
            // The certificate is installed before the member is added, so the script can find it
            // by thumbprint.
            this.CertificateBL.AddCertificate(this.certificate);

            Logger.TraceVerbose("[AddClusterMemberDeployment::SetUp] Adding cluster member");
            this.ClusterConfiguration.AddClusterMember(this.joiner, this.certificate.Thumbprint);
        }

        /// <summary>
        /// Rollbacks changes done while setting up cluster member
        /// </summary>
        protected override void Rollback()
        {
            Logger.TraceVerbose("[AddClusterMemberDeployment::Rollback] Finding Joiner certificate");
            // The thumbprint is read from the parsed certificate, so lookup works even if
            // installation never happened.
            var certificates = this.CertificateBL.GetCertificate(this.certificate.Thumbprint);

            // This code accounts for the possibility that we may be called after the cert fails to
            // install, or after we have uninstalled the certificate here.
            if (certificates.Any())
            {
                Logger.TraceVerbose("[AddClusterMemberDeployment::Rollback] Removing Joiner certificate");
                // Removal only when found keeps Rollback from failing when install failed or
                // already undone.
                this.CertificateBL.RemoveCertificate(this.certificate);
            }

            Logger.TraceVerbose("[AddClusterMemberDeployment::Rollback] Removing Joiner from cluster");
            // The member is removed even if adding it failed, so the remove script must tolerate a
            // host that is not a member.
            this.ClusterConfiguration.RemoveClusterMember(this.joiner);
        }
    }
}
