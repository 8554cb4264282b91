namespace Obrotro.DeliveryServices.Security.Claims.Specializations.Directory
{
    /// <summary>
    /// Factory able to create directory claims for a user
    /// </summary>
    public interface IDirectoryClaimFactory
    {
        /// <summary>
        /// Create a claim populated with the directory properties of the user
        /// </summary>
        /// <param name="username">The user whose properties are retrieved</param>
        /// <param name="issuer">The current issuer for the claim</param>
        /// <param name="original">The original issuer for the claim</param>
        /// <returns>The directory claim</returns>
        Claim CreateDirectoryClaim(string username, string issuer, string original);
    }
}
