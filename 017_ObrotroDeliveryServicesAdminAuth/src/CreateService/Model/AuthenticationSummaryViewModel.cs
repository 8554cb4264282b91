/*
 * Fills the final wizard page with the result of creating an authentication service. OnShow reads
 * the AuthenticationSiteSummary from the CreatingAuthServiceViewModel passed to the constructor.
 * It throws if that summary is null. Otherwise it sets the title, friendly name and URL, and
 * rebuilds the summary groups as one settings group holding the service name.
 */
namespace Obrotro.DeliveryServices.Admin.Authentication.CreateService.Model
{
    using Obrotro.DeliveryServices.Admin.Authentication.Model;
    using Obrotro.DeliveryServices.Admin.Authentication.Properties;
    using Obrotro.DeliveryServices.Admin.Exceptions;
    using Obrotro.DeliveryServices.Admin.Presentation.WizardDialog.ViewModels;

    public class AuthenticationSummaryViewModel : SummaryViewModelBase
    {
        private readonly CreatingAuthServiceViewModel creatingService;

        public AuthenticationSummaryViewModel(CreatingAuthServiceViewModel creatingService)
        {
            this.creatingService = creatingService;
        }

        public override void OnShow()
        {
            var summary = creatingService.AuthenticationSiteSummary;
            // With no summary the page cannot be filled, so an exception is raised instead of
            // showing an empty page.
            if (summary == null)
            {
                throw new DeliveryServicesAdminException(Resources.AuthenticationSummaryViewModel_OnShow_Failed_to_load_authentication_summary_information);
            }
            Title = Resources.AuthenticationSummaryViewModel_OnShow_Authentication_Service_Created_Successfully;
            FriendlyName = summary.IISSiteDetails.FriendlyName;
            Url = summary.Url;

            // Clearing first stops a second OnShow from adding a duplicate settings group.
            SummaryGroups.Clear();
            var authServiceDetailsGroup = new SummaryGroupViewModel
                                              {
                                                  Title = Resources.AuthenticationSummaryViewModel_OnShow_Authentication_service_settings
                                              };
            authServiceDetailsGroup.ReviewItems.Add(GetFriendlyNameReviewItem(summary));
            SummaryGroups.Add(authServiceDetailsGroup);
        }

        /// <summary>
        /// The value comes from the same IIS site details that supply FriendlyName in OnShow.
        /// </summary>
        private static ReviewItem GetFriendlyNameReviewItem(AuthenticationSiteSummary summary)
        {
            return new ReviewItem() { Key = Resources.AuthenticationSummaryViewModel_OnShow_Name, Value = summary.IISSiteDetails.FriendlyName };
        }
    }
}
