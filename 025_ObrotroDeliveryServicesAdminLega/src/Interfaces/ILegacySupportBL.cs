using Obrotro.DeliveryServices.Admin.Utils.IIS;

namespace Obrotro.DeliveryServices.Admin.LegacySupport.PowerShell.Interfaces
{
    /// <summary>
    /// Legacy (PNAgent) support of the stores: enabling it per store, the default store of a site
    /// and the password change option of all legacy stores.
    /// </summary>
    public interface ILegacySupportBL
    {
        void EnablePnaSupport(IISSiteDetails storeSiteDetails, bool allowUserPasswordChange);

        void DisablePnaSupport(IISSiteDetails storeSiteDetails);

        void ClearDefaultPnaStore(long siteId);

        void SetDefaultPnaStore(long siteId, string pnaConfigFileUrl);

        string GetDefaultPnaConfigUrl(long siteId);

        void SetPasswordChangeOptionForAllPnaStore(bool allowUserPasswordChange);
    }
}
