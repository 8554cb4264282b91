namespace Obrotro.DeliveryServices.DomainService.Installer
{    
    /// <summary>
    /// Constants for Domain Service cmdlets
    /// </summary>
    public static class CmdletConstants
    {
        /// <summary>
        /// Domain Service instance noun.
        /// </summary>
        public const string DomainServiceNoun = "DSDomainService";        
    }
}
