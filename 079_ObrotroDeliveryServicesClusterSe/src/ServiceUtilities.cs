using System;
using System.ServiceModel;
using System.ServiceModel.Channels;

using Obrotro.DeliveryServices.ClusterService.Contract;
using Obrotro.DeliveryServices.ClusterService.Service.Exceptions;

namespace Obrotro.DeliveryServices.ClusterService.Service
{
    internal static class ServiceUtilities
    {
        #region Constants

        /// <summary>
        /// The key for the version header
        /// </summary>
        const string VersionNameKey = "DeliveryServicesVersion";

        #endregion 

        /// <summary>
        /// Gets the version of the remote framework.
        /// </summary>
        /// <param name="headers">The headers.</param>
        /// <returns>The remote version on success</returns>
        /// <exception cref="RemoteHostVersionUnavailable">When the remote version info is not available</exception>
        private static Version GetRemoteVersion(MessageHeaders headers)
        {
            // FindHeader returns -1 when there is no header with this exact name and namespace.
            // The calling client must send the same pair.
            var index = headers.FindHeader(VersionNameKey, "http://localhost/Obrotro/DeliveryServices/ClusterService");

            if (index != -1)
            {
                var reader = headers.GetReaderAtHeader(index);
                var versionInfo = reader.ReadElementContentAsString();
                // new Version throws if the header text is not a valid version string, and that
                // error reaches the caller in place of the unavailable exception.
                return new Version(versionInfo);
            }

            throw new RemoteHostVersionUnavailable(Properties.Resources.RemoteVersionUnavailable);
        }

        /// <summary>
        /// Verify the compatibility of the local and remote versions.
        /// </summary>
        /// <param name="localVersion">The local version.</param>
        /// <param name="headers">The headers.</param>
        /// <exception cref="RemoteHostVersionUnavailable">When the remote version info is not available</exception>
        /// <exception cref="RemoteHostVersionIncompatible">If the version infos are different</exception>
        public static void VerifyVersionCompatibility(Version localVersion, MessageHeaders headers)
        {
            var remoteVersion = GetRemoteVersion(headers);

            // Version.Equals compares every component. Any difference, even in build or revision,
            // is rejected, and "1.0" does not equal "1.0.0".
            if (!localVersion.Equals(remoteVersion))
            {
                throw new RemoteHostVersionIncompatible(Properties.Resources.RemoteVersionIncompatible);
            }
        }
    }
}
