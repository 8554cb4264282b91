/*
 * Helpers shared by the legacy support handlers. One decides whether users may change expired
 * passwords, based on the store's authentication settings; the other builds a store's PNA config
 * URL. The password check resolves the stores BL and the explicit-authentication BL from the IoC
 * container. It answers false whenever a piece is missing or anything throws, so callers always
 * get a plain bool.
 */
using System;
using Obrotro.DeliveryServices.Admin.Authentication.Extensions.ExplicitCommonExtension.BL;
using Obrotro.DeliveryServices.Admin.Authentication.Extensions.ExplicitCommonExtension.Models;
using Obrotro.DeliveryServices.Admin.Stores.Model;
using Obrotro.DeliveryServices.Admin.Stores.PowerShell.Interfaces;
using Obrotro.DeliveryServices.Admin.Utils;
using Obrotro.DeliveryServices.Admin.Utils.IIS;
using Obrotro.DeliveryServices.Admin.Utils.Logging;
using Obrotro.DeliveryServices.Framework.Web.Feature.Web;

namespace Obrotro.DeliveryServices.Admin.LegacySupportExtension
{
    public static class LegacySupportUtilities
    {
        /// <summary>
        /// Appended to the store Url without a separator check, so a Url ending in '/' yields a
        /// doubled slash.
        /// </summary>
        private const string DefaultRelativeServerUrl = @"/PNAgent/config.xml";

        public static bool GetAllowUserToChangeExpiredPassword(Utils.IIS.IISSiteDetails iisSiteDetails)
        {
            try
            {
                IStoresBL storesBl = IoC.Resolve<IStoresBL>();
                WebApplicationInstance authInstance = storesBl.GetStoreAuthentication(iisSiteDetails);

                // Null when no IExplicitCommonBL is registered, which is checked next.
                IExplicitCommonBL explicitBL = IoC.ResolveOrDefault<IExplicitCommonBL>();
                
                // ExplicitCommon BL not loaded. The authentication protocol is not supported -> change expired password is considered false
                if (explicitBL == null)
                {
                    Logger.TraceInfo("LegacySupportUtilities.GetAllowUserToChangeExpiredPassword(): ExplicitCommon BL not loaded. Change password is considered false.");
                    return false;
                }

                // The BL's cached DataModel is used first. Only when it is null is the model
                // refreshed for the authentication instance's site id and virtual path.
                ExplicitCommonModel explicitDataModel = explicitBL.DataModel ?? explicitBL.RefreshExplicitDataModel(new IISSiteDetails { Id = authInstance.SiteId, VirtualPath = authInstance.VirtualPath });
                if (explicitDataModel == null)
                {
                    Logger.TraceInfo("LegacySupportUtilities.GetAllowUserToChangeExpiredPassword(): The ExplicitCommonDataModel is null. Change password is considered false.");
                    return false;
                }

                PasswordOptions passwordOptions = explicitDataModel.PasswordOptions;
                if (passwordOptions == null)
                {
                    Logger.TraceInfo("LegacySupportUtilities.GetAllowUserToChangeExpiredPassword(): The ExplicitCommonDataModel.PasswordOptions is null. Change password is considered false.");
                    return false;
                }

                // Any option other than Never counts as allowed.
                return passwordOptions.AllowUserToChangePassword != PasswordChangeOption.Never;
            }
            catch (Exception exception)
            {
                // Only the exception message is traced. The result is false, as in every other
                // fallback.
                Logger.TraceInfo("LegacySupportUtilities.GetAllowUserToChangeExpiredPassword(): An exception occurred. Change password is considered false. Details: {0}", exception.Message);
                return false;
            }
        }

        /// <summary>
        /// Example: a store Url of "/Store" gives "/Store/PNAgent/config.xml"; the removal and
        /// creation handlers compare against this exact string.
        /// </summary>
        public static string GetPnaConfigUrlFromStore(StoreSiteSummary storeSiteSummary)
        {
            return storeSiteSummary.Url + DefaultRelativeServerUrl;
        }
    }
}
