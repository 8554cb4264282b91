/*
 * Produces a random eight-digit passcode string and looks up the raw certificate bytes of a
 * cluster member. The constructor takes three services from the IoC container. The certificate
 * lookup chains two of them: it asks cluster configuration for the member's thumbprint, then asks
 * the certificate service for that certificate. If either step finds nothing, it throws
 * ClusterException.
 */
using System;
using System.Linq;

using Obrotro.DeliveryServices.Admin.Utils;
using Obrotro.DeliveryServices.Admin.Utils.Certificates;
using Obrotro.DeliveryServices.Admin.Utils.PowerShell.Interfaces;
using Obrotro.DeliveryServices.ClusterService.Contract;
using Obrotro.DeliveryServices.ClusterService.PowerShell.Interfaces;
using Obrotro.DeliveryServices.ClusterService.Service.Properties;
using Obrotro.DeliveryServices.Framework.Utilities;
using static Obrotro.DeliveryServices.Security.Cryptography.Algorithms;

namespace Obrotro.DeliveryServices.ClusterService.Service
{
    /// <summary>
    /// Service helper class
    /// </summary>
    public class ServiceHelper
    {
        #region Constructor

        /// <summary>
        /// Resolving here requires the IoC container to be configured before a ServiceHelper is
        /// built. ServiceImpl's constructor runs IoCHelper.Instance.SetupIoC() before it resolves
        /// anything.
        /// </summary>
        public ServiceHelper()
        {
            CertificateBL = IoC.Resolve<ICertificateBL>();
            UtilitiesBL = IoC.Resolve<IUtilitiesBL>();
            ClusterConfigurationBL = IoC.Resolve<IClusterConfigurationBL>();
        }

        #endregion

        #region Variables

        /// <summary>
        /// JoiningPasscodeMaxLength is also the size passed to GetRandomNumber, which halves it: 8
        /// gives 4 bytes, one uint. Both bounds are exclusive, so the accepted values run from
        /// 10000000 to 99999999.
        /// </summary>
        private const int JoiningPasscodeMaxLength = 8;
        private const int JoiningPasscodeMinValue = 9999999;
        private const int JoiningPasscodeMaxValue = 100000000;

        #endregion

        #region Properties

        /// <summary>
        /// Gets the cluster configuration BL
        /// </summary>
        /// <value>The cluster configuration BL</value>
        public IClusterConfigurationBL ClusterConfigurationBL { get; private set; }

        /// <summary>
        /// Gets or sets the certificates BL
        /// </summary>
        /// <value>The certificates BL</value>
        public ICertificateBL CertificateBL { get; private set; }

        /// <summary>
        /// Gets or sets the utilities BL
        /// </summary>
        /// <value>The utilities BL</value>
        public IUtilitiesBL UtilitiesBL { get; private set; }

        #endregion

        #region Methods

        /// <summary>
        /// Generates new passcode
        /// </summary>
        internal string GenerateNewPasscode()
        {
            uint randomNumber;

            // Repeat until the generated number has exactly eight digits.
            do
            {
                // A 4-byte value spans 0 to 4294967295, and only 90000000 of those values pass the
                // check, about 2.1 percent. On average about 48 draws are needed before one is
                // accepted.
                randomNumber = GetRandomNumber(JoiningPasscodeMaxLength);
            }
            while (randomNumber <= JoiningPasscodeMinValue || randomNumber >= JoiningPasscodeMaxValue);


            string passcode = Convert.ToString(randomNumber);

            Logger.TraceVerbose("[ServiceHelper::GenerateNewPasscode] Generated passcode");

            return passcode;
        }

        /// <summary>
        /// Gets the certificate's raw data by hostname.
        /// </summary>
        public byte[] GetCertificateRawDataByHostname(ServerInfo serverInfo)
        {
            if (serverInfo == null)
            {
                throw new ArgumentNullException("serverInfo");
            }

            Logger.TraceVerbose("[ServiceHelper::GetCertificateRawDataByHostname] {0}", serverInfo.Hostname);

            // A null or empty thumbprint means no certificate is recorded for this member, which
            // ends the lookup.
            var thumbprint = ClusterConfigurationBL.GetClusterMemberCertificateThumbprint(serverInfo);

            if (string.IsNullOrEmpty(thumbprint))
            {
                Logger.TraceError("[ServiceHelper::GetCertificateRawDataByHostname] No certificate found for {0}", serverInfo.Hostname);
                throw new ClusterException(string.Format(Resources.CertificateNotFoundForClusterMember_Exception_Message, serverInfo.Hostname));
            }

            // If several certificates match, only the first is used.
            var certificate = CertificateBL.GetCertificate(thumbprint).FirstOrDefault();

            if (certificate == null)
            {
                Logger.TraceError("[ServiceHelper::GetCertificateRawDataByHostname] Certificate not found for thumbprint: {0}", thumbprint);
                throw new ClusterException(string.Format(Resources.CertificateNotFoundForThumbprint_Exception_Message, thumbprint));
            }

            return certificate.RawData;
        }

        private static uint GetRandomNumber(int size)
        {
            // BitConverter.ToUInt32 reads four bytes from index 0. A size below 8 gives fewer than
            // four bytes and makes it throw.
            return BitConverter.ToUInt32(RandomNumberGenerator.GetRandomBytes(size / 2, false), 0);
        }

        #endregion
    }

}
