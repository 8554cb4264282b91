/*
 * Supplies the store-specific texts, name rules and default virtual folder to the shared service
 * location page. Validation checks the name pattern first and then whether the name is taken. Only
 * when both pass does it fill in an empty virtual folder from the name and run the base checks, so
 * an invalid name never produces a folder proposal.
 */
using System.Text.RegularExpressions;
using Obrotro.DeliveryServices.Admin.Presentation.Model;
using Obrotro.DeliveryServices.Admin.Stores.Properties;
using Obrotro.DeliveryServices.Admin.Utils.Logging;
using Obrotro.DeliveryServices.Admin.Utils.PowerShell.Interfaces;

namespace Obrotro.DeliveryServices.Admin.Stores.CreateStore.ViewModels
{
    public class StoreServiceLocationViewModel : ServiceLocationViewModel
    {
        public StoreServiceLocationViewModel(IUtilitiesBL utilitiesBL, IiisBL iisBL)
            : base(utilitiesBL, iisBL, false)
        {
            TitleText = Resources.StoreServiceLocationViewModel_Header;
            DescriptionText = Resources.StoreServiceLocationViewModel_Description;
            // Starts without all data, so the page is incomplete until validation has run on user
            // input.
            HasAllData = false;
        }

        public override string DisplayName
        {
            get { return Resources.WizardPageStoreName_DisplayName; }
        }

        protected override string ServiceNameTemplate
        {
            get { return Resources.StoreServiceLocationViewModel_StoreServiceLocationViewModel_Stores_Service; }
        }

        protected override string VirtualFolderTemplate
        {
            get { return Resources.StoreServiceLocationViewModel_StoreVirtualFolderTemplate_Default; }
        }

        /// <summary>
        /// Removes all whitespace and puts the result into the override template. Example: "My
        /// Store 2" becomes "MyStore2" before formatting. Null or empty names leave VirtualFolder
        /// unchanged.
        /// </summary>
        protected override void SetVirtualFolderBasedOnServiceName(string serviceName)
        {
            if (string.IsNullOrEmpty(serviceName))
            {
                Logger.TraceInfo("SetVirtualFolderBasedOnServiceName: serviceName is empty");
                return;
            }

            // trim all whitespace
            serviceName = Regex.Replace(serviceName, @"\s+", "");

            Logger.TraceInfo("SetVirtualFolderBasedOnServiceName: serviceName is {0}", serviceName);
            var proposedVirtualFolder = string.Format(Resources.StoreServiceLocationViewModel_StoreVirtualFolderTemplate_ForUserOverride, serviceName);
            Logger.TraceInfo("SetVirtualFolderBasedOnServiceName: proposedVirtualFolder is {0}", proposedVirtualFolder);
            
            // A taken folder is only logged; it is still assigned below, and catching the clash is
            // left to the base validation.
            if (IsVirtualFolderTaken(proposedVirtualFolder))
            {
                Logger.TraceInfo("ProposedVirtualFolder '{0}' is already taken", proposedVirtualFolder);
            }

            VirtualFolder = proposedVirtualFolder;
        }
        
        /// <summary>
        /// The virtual folder is filled in only when empty, so a folder the user has edited is
        /// never overwritten, and base checks run only once the name itself has passed.
        /// </summary>
        public override void UpdateIsValidFlags()
        {
            if (!IsStoreNameValid(FriendlyName))
            {
                IsValid = false;
                InvalidReason = Resources.StoreServiceLocationViewModel_Validate_Please_Specify_A_Valid_Store_Name;
            }

            else if (IsServiceNameTaken(FriendlyName))
            {
                IsValid = false;
                InvalidReason = Resources.StoreServiceLocationViewModel_Validate_Store_Name_Already_Taken;
            }

            else
            {
                if (string.IsNullOrEmpty(VirtualFolder))
                {
                    SetVirtualFolderBasedOnServiceName(FriendlyName);
                }
                base.UpdateIsValidFlags();
            }
        }

        public bool IsStoreNameValid(string storeName)
        {
            // Allows letters, digits, spaces, hyphens and underscores, with at least one
            // character. Example: "Store_1 A" matches while "Store.1" or "" does not; a null name
            // makes Regex.Match throw ArgumentNullException.
            var match = Regex.Match(storeName, @"^[ a-zA-Z0-9-_]+$", RegexOptions.CultureInvariant);
            return (IsSiteNameValid() && match.Success);
        }
    }
}
