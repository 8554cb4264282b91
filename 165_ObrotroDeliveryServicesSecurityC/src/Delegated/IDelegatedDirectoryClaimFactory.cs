using System.Collections.Generic;
using System.ServiceModel;

namespace Obrotro.DeliveryServices.Security.Claims.Specializations.Directory.Delegated
{
    /// <summary>
    /// Service contract of the delegated directory claim factory
    /// </summary>
    [ServiceContract(Namespace = "http://Obrotro/Claims/DelegatedDirectoryClaimFactory")]
    public interface IDelegatedDirectoryClaimFactory
    {
        /// <summary>
        /// Create a claim populated with the requested directory properties of the user
        /// </summary>
        /// <param name="username">The user whose properties are retrieved</param>
        /// <param name="issuer">The current issuer for the claim</param>
        /// <param name="original">The original issuer for the claim</param>
        /// <param name="requiredProperties">The directory properties to retrieve</param>
        /// <returns>The directory claim in its transfer form</returns>
        [OperationContract]
        Xml.Claim CreateDirectoryClaim(string username, string issuer, string original, IEnumerable<string> requiredProperties);
    }
}
