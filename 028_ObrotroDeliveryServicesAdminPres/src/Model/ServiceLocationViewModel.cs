using System;
using System.Collections.Generic;
using System.Linq;
using Obrotro.DeliveryServices.Admin.Presentation.Properties;
using Obrotro.DeliveryServices.Admin.Presentation.WizardDialog.ViewModels;
using Obrotro.DeliveryServices.Admin.Utils.IIS;
using Obrotro.DeliveryServices.Admin.Utils.Logging;
using Obrotro.DeliveryServices.Admin.Utils.PowerShell.Interfaces;
using Obrotro.DeliveryServices.CoreUtilities;

namespace Obrotro.DeliveryServices.Admin.Presentation.Model {

	/// <summary>
	/// Base class for ViewModel of creating a service
	/// Providing common properties for specifying the location of a service (IIS site and virtual folder) and service name in this view model
	/// </summary>
	public abstract class ServiceLocationViewModel : WizardPageViewModelBase {
		private string friendlyName;
		private string virtualFolder;

		/// <summary>
		/// Gets the service name template.
		/// </summary>
		/// <value>The service name template.</value>
		protected abstract string ServiceNameTemplate { get; }

		/// <summary>
		/// Gets the virtual folder template.
		/// </summary>
		/// <value>The virtual folder template.</value>
		protected abstract string VirtualFolderTemplate { get; }
		protected ServiceLocationViewModel(IUtilitiesBL utilitiesBL, IiisBL iisBL)
			: this(utilitiesBL, iisBL, true) {
		}

		private readonly List<IISSiteDetails> deliveryServicesApplications = new List<IISSiteDetails>();

		/// <summary>
		/// Initializes a new instance of the <see cref="ServiceLocationViewModel"/> class.
		/// </summary>
		protected ServiceLocationViewModel(IUtilitiesBL utilitiesBL, IiisBL iisBL, bool generateDefaultValues) {
			// Stays empty when utilitiesBL is null, and site id 1 is then used as the fallback
			// lookup key.
			var hostBaseUrl = String.Empty;
			long selectedIISWebSiteId = 1;

			if (utilitiesBL != null) {
				deliveryServicesApplications.AddRange(utilitiesBL.GetDeliveryServicesWebApplications());
				utilitiesBL.GetBaseHostUri(out hostBaseUrl, out selectedIISWebSiteId);
			}

			HostBaseUrl = hostBaseUrl;
			IisBussinessLogic = iisBL;
			if (iisBL != null) {
				var webSites = iisBL.GetWebSites();
				// Null when no site has the id reported by utilitiesBL; ValidateData then fails
				// until a site is set.
				SelectedIISSite = webSites.FirstOrDefault(s => s.Id == selectedIISWebSiteId);
			}

			// Suggestions are generated after SelectedIISSite is set, because IsVirtualFolderTaken
			// treats a null site as never taken.
			if (generateDefaultValues) {
				SetAvailableVirtualFolderAndServiceName();
			}
		}

		/// <summary>
		/// Gets or sets the Iis BusinessLogic.
		/// </summary>
		/// <value>
		/// The reference to the Iis BusinessLogic class.
		/// </value>
		public IiisBL IisBussinessLogic { get; set; }

		/// <summary>
		/// Gets or sets the title text.
		/// </summary>
		/// <value>
		/// The title text that can be used to display on screen.
		/// </value>
		public string TitleText { get; protected set; }

		/// <summary>
		/// Gets or sets the description text.
		/// </summary>
		/// <value>
		/// The description text that can be used to display on screen.
		/// </value>
		public string DescriptionText { get; protected set; }

		/// <summary>
		/// Gets the display name. This is displayed in the "bullet list", and used by automation to locate the page.
		/// </summary>
		public override string DisplayName {
			get { return Resources.WizardPageServiceLocation_DefaultDisplayName; }
		}

		/// <summary>
		/// Gets or sets the friendly name of the service.
		/// </summary>
		/// <value>
		/// The friendly name.
		/// </value>
		public string FriendlyName {
			get { return friendlyName;}
			set {
				// Null and whitespace are stored as the empty string, so "  a " and "a" count as
				// the same value and raise no change.
				var cleanedValue = string.IsNullOrEmpty(value) ? string.Empty : value.Trim();
				if (friendlyName != cleanedValue) {
					Logger.TraceInfo("FriendlyName is set to : {0}", cleanedValue);
					friendlyName = cleanedValue;
					OnPropertyChanged("FriendlyName");
					// Changing the name clears the folder; callers that set both must set
					// FriendlyName first, as SetAvailableVirtualFolderAndServiceName does.
					VirtualFolder = String.Empty;
				}	
			}
		}

		/// <summary>
		/// Gets the selected IIS site. The website in IIS that the service being created will be under.
		/// </summary>
		/// <value>
		/// The selected IIS site.
		/// </value>
		public IISSite SelectedIISSite { get; private set; }

		/// <summary>
		/// Gets or sets the host base URL of the machine, in the form http://localhost
		/// </summary>
		/// <value>
		/// The host base URL.
		/// </value>
		public string HostBaseUrl { get; private set; }

		/// <summary>
		/// Gets or sets the virtual folder name. 
		/// The virtual folder name that the service being created will be under. This is appended onto the end of the base host url.
		/// </summary>
		/// <value>
		/// The name of the virtual folder.
		/// </value>
		public string VirtualFolder {
			get { return virtualFolder; }
			set {
				if (virtualFolder != value) {
					Logger.TraceInfo("virtualFolder is set to : {0}", value);
					virtualFolder = value;
					OnPropertyChanged("VirtualFolder");
					// Passing false means HasAllData ignores the folder, while IsValid here still
					// requires a non-empty one.
					UpdateHasDataFlag(false);
				}
			}
		}

		public override void OnShow() {
		}

		public override void UpdateIsValidFlags() {
			bool isValid = true;

			// Checks run in order and stop at the first failure, so InvalidReason holds only the
			// earliest problem.
			if (!IsVirtualPathValid())
			{
				// "Please specify a valid virtual path. example: \"/vfname\"."
				isValid = false;
				InvalidReason = Resources.ServiceLocationViewModel_Validate_Please_specify_a_valid_virtual_path;
			}

			if (isValid && IsVirtualFolderTaken(VirtualFolder))
			{
				// "Please specify a valid virtual path. The one you have specified is currently in use."
				isValid = false;
				InvalidReason = Resources.ServiceLocationViewModel_Validate_Please_specify_a_valid_virtual_path__The_one_you_have_specified_is_currently_in_use;
			}

			if (isValid && !IsSiteNameValid()) {
				// "Please specify a valid Site Name"
				isValid = false;
				InvalidReason = Resources.ServiceLocationViewModel_Validate_Please_specify_a_valid_Site_Name;
			}

			if (isValid)
			{
				InvalidReason = null;
			}

			IsValid = isValid;
		}

		protected virtual void SetVirtualFolderBasedOnServiceName(string serviceName) {
		}

		/// <summary>
		/// Returns false, meaning free, when no site or application list is known, or when the
		/// service check throws.
		/// </summary>
		protected bool IsVirtualFolderTaken(string possibleVirtualFolder) {
			// First check the website's existing virtual folders so we don't have a conflict there (this doesn't cost anything)
			if ((SelectedIISSite == null) || (SelectedIISSite.Applications == null)) {
				return false;
			}
			// Existing applications are matched case-insensitively, so "/Svc" collides with
			// "/svc".
			bool found = SelectedIISSite.Applications.Any(application => application.VirtualPath.Equals(possibleVirtualFolder, StringComparison.OrdinalIgnoreCase));
			if (found) {
				return true;
			}
			try {
				// Now check for service conflicts
				var details = new IISSiteDetails { Id = SelectedIISSite.Id, VirtualPath = possibleVirtualFolder };
				// Skipped when the local application list already matched, to avoid the
				// business-logic call.
				found = !IisBussinessLogic.GetCanInstallServiceToSite(details);
			}
			catch (Exception e) {
				Logger.TraceException(e, "Error while checking if the virtual path is valid");
				found = false;
			}
			return found;
		}

		protected virtual bool IsServiceNameTaken(string suggestServiceName) {
			// Throws if any known application has a null FriendlyName.
			return deliveryServicesApplications.Any(app => app.FriendlyName.Equals(suggestServiceName, StringComparison.InvariantCultureIgnoreCase));
		}

		/// <summary>
		/// Gets the available virtual folder and service name.
		/// </summary>
		/// <param name="virtualFolderTemplate">The virtual folder template.</param>
		/// <param name="serviceNameTemplate">The service name template.</param>
		/// <param name="virtualPath">The virtual path.</param>
		/// <param name="serviceName">Name of the service.</param>
		protected void GetAvailableVirtualFolderAndServiceName(string virtualFolderTemplate, string serviceNameTemplate, out string virtualPath, out string serviceName) {
			// Each out value stays empty when all 98 candidates (i = 1 to 98) are taken.
			serviceName = virtualPath = string.Empty;
			for (int i = 1; i < 99; i++) {
				string guessVirtualFoldername = SuggestVirtualFolder(i, virtualFolderTemplate);
				if (!IsVirtualFolderTaken(guessVirtualFoldername)) {
					virtualPath = guessVirtualFoldername;
					break;
				}
			}

			for (int i = 1; i < 99; i++) {
				string suggestServiceName = SuggestServiceName(i, serviceNameTemplate);
				if (!IsServiceNameTaken(suggestServiceName)) {
					serviceName = suggestServiceName;
					break;
				}
			}
			Logger.TraceInfo("GetAvailableVirtualFolderAndServiceName: [virtualPath: {0}] [ServiceName: {1}]", virtualPath, serviceName);
		}

		private string SuggestServiceName(int i, string serviceNameTemplate) {
			// The first candidate fills the template's placeholder with nothing; later ones use
			// the counter. With a template "Service {0}", i = 1 gives "Service" after trimming,
			// and i = 2 gives "Service 2".
			return ((i == 1) ? string.Format(serviceNameTemplate, string.Empty) : string.Format(serviceNameTemplate, i)).Trim();
		}

		private void SetAvailableVirtualFolderAndServiceName() {
			string virtualPath;
			string serviceName;
			GetAvailableVirtualFolderAndServiceName(VirtualFolderTemplate, ServiceNameTemplate, out virtualPath, out serviceName);
			// Must come before VirtualFolder, since setting FriendlyName clears the folder.
			FriendlyName = serviceName;
			VirtualFolder = virtualPath;
			Logger.TraceInfo("SetAvailableVirtualFolderAndServiceName: [VirtualPath: {0}] [ServiceName: {1}]", VirtualFolder, FriendlyName);
		}

		private string SuggestVirtualFolder(int i, string virtualFolderTemplate) {
			return ((i == 1) ? string.Format(virtualFolderTemplate, string.Empty) : string.Format(virtualFolderTemplate, i)).Trim();
		}

		private void UpdateHasDataFlag(bool verifyVirtualFolder) {
			HasAllData = ValidateData(verifyVirtualFolder);
			// IsValid always requires the folder here, regardless of the flag passed in.
			IsValid = ValidateData(true);
		}

		private bool ValidateData(bool verifyVirtualFolder) {
			// every page requires that you enter a friendly name and select a web site
			var isValid = (!string.IsNullOrEmpty(FriendlyName) && (SelectedIISSite != null));
			if (verifyVirtualFolder) {
				// make sure we have a virtual folder if required.
				isValid = isValid && !string.IsNullOrEmpty(VirtualFolder);
			}
			return isValid;
		}


		protected bool IsSiteNameValid() {
			return PathUtilities.IsPathNameValid(friendlyName);
		}

		private bool IsVirtualPathValid() {
			// Only a leading slash is required; "/" alone passes this check.
			return (!string.IsNullOrEmpty(VirtualFolder) && VirtualFolder.StartsWith("/"));
		}
	}
}
