/*
 * Shows the authentication packages as a checkable list on a wizard page and writes the user's
 * choices back to those packages. Assigning Packages rebuilds the item list from the
 * AuthenticationPackage entries only, and each item carries this view model as its parent. When an
 * item's check changes it calls OnItemCheckedChanged, which recomputes HasAllData and raises
 * AuthenticationMethodChanged. UpdatePackageSelections must run before the packages are read back,
 * because it copies each item's check state onto the matching package.
 */
namespace Obrotro.DeliveryServices.Admin.Authentication.CreateService.Model
{
	using System.Collections.Generic;
	using System.Collections.ObjectModel;
	using System.Linq;

	using Obrotro.DeliveryServices.Admin.Authentication.Model;
	using Obrotro.DeliveryServices.Admin.Authentication.Models;
	using Obrotro.DeliveryServices.Admin.Authentication.Properties;
	using Obrotro.DeliveryServices.Admin.Presentation.WizardDialog.ViewModels;

	public class AuthenticationMethodsViewModel : WizardPageViewModelBase
    {
		private IList<Package> InternalPackages;

		/// <summary>
		/// The page starts out valid and complete; UpdateIsValidFlags and OnItemCheckedChanged
		/// change these flags later.
		/// </summary>
		public AuthenticationMethodsViewModel()
        {
            HasAllData = true;
            IsValid = true;
        }

		public override string DisplayName
        {
            get
            {
				return Resources.WizardPageAuthMethods_DisplayName;
            }
        }

        public override void OnShow()
        {
        }

        public override void UpdateIsValidFlags()
        {
            // An item that is checked but not Visible does not count, so hiding the only checked
            // item makes the page invalid.
            IsValid = AuthMethodsItems.Any(CheckedAndVisible);
            if (!IsValid)
            {
                InvalidReason = Resources.Authentication_AddRemoveMethods_choose_an_authentication_method;
            }
        }

        private static bool CheckedAndVisible(AuthenticationMethodItem authenticationMethod)
        {
            return authenticationMethod.IsChecked && authenticationMethod.Visibility == System.Windows.Visibility.Visible;
        }

        public ObservableCollection<AuthenticationMethodItem> AuthenticationMethodItems
        {
            get { return AuthMethodsItems; }
        }

        public IList<Package> Packages
        {
            get 
            { 
                return InternalPackages; }
            set 
            { 
				InternalPackages = value;
				// The list is cleared before the null check, so assigning null leaves the page
				// with no items.
				AuthMethodsItems.Clear();
				if (InternalPackages == null)
				{
					return;
				}
				// Packages of any other type are skipped and never appear as items.
				foreach (var authenticationPackage in InternalPackages.OfType<AuthenticationPackage>())
				{
					AuthMethodsItems.Add(
						new AuthenticationMethodItem(authenticationPackage.Display)
						{
							IsChecked = authenticationPackage.IsSelected,
							Name = string.Format("_{0}", authenticationPackage.ProtocolDisplayName),
							FeatureId = authenticationPackage.FeatureClassId,
							ParentViewModel = this
						});
				}
			}
        }

		public void UpdatePackageSelections()
		{
			foreach (var authenticationMethodItem in AuthenticationMethodItems)
			{
				var authFeatureId = authenticationMethodItem.FeatureId;
				// Feature ids are matched without regard to case, and the first match wins.
				var authPackage = Packages.FirstOrDefault(p => string.Compare(p.FeatureClassId, authFeatureId, true) == 0);
				if (authPackage != null && authPackage is AuthenticationPackage)
				{
					((AuthenticationPackage) authPackage).IsSelected = authenticationMethodItem.IsChecked;
				}
			}
		}

        /// <summary>
        /// This is the same instance that AuthenticationMethodItems returns, so bindings to it stay
        /// attached when Packages is reassigned.
        /// </summary>
        private readonly ObservableCollection<AuthenticationMethodItem> AuthMethodsItems = new ObservableCollection<AuthenticationMethodItem>();

        public event AuthenticationMethodChangedHandler AuthenticationMethodChanged;

        internal void OnItemCheckedChanged(AuthenticationMethodItem changedItem)
        {
            // HasAllData counts checked items whether or not they are visible.
            HasAllData = AuthMethodsItems.Any(item => item.IsChecked);
            if (changedItem != null)
            {
                // The package is cast with as, so a match that is not an AuthenticationPackage
                // reaches the event args as null.
                var protocol = InternalPackages.FirstOrDefault(pkg => pkg.FeatureClassId.Equals(changedItem.FeatureId));
                AuthenticationMethodChanged(this, new AuthenticationMethodModifiedArgs(protocol as AuthenticationPackage, changedItem.IsChecked));
            }
        }
    }
}
