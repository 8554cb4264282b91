/*
 * Supplies a fixed list of four authentication method items, built once and held by a static
 * singleton. Every WizardPageAuthMethods instance therefore exposes the same collection, and a
 * change to an item's check state is seen through all of them.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using Obrotro.DeliveryServices.Admin.Authentication.Model;
using Obrotro.DeliveryServices.Admin.Authentication.Models;
using Obrotro.DeliveryServices.Admin.Authentication.CreateService.Model;
using Obrotro.DeliveryServices.Admin.Utils;

namespace Obrotro.DeliveryServices.Admin.Authentication.Controls.Designer
{
    [Localizable(false)]
    internal class AuthMethods
    {
        /// <summary>
        /// Created when the class is first used; its list is the one InstanceAuthMethods returns.
        /// </summary>
        private static readonly AuthMethods Instance = new AuthMethods();
        private readonly ObservableCollection<AuthenticationMethodItem> AuthenticationMethods;

        public AuthMethods()
        {
            // Only the first item starts checked, and the second uses the false constructor, so it
            // is Collapsed. No ParentViewModel is set, so these IsChecked assignments report
            // nothing.
            this.AuthenticationMethods = new ObservableCollection<AuthenticationMethodItem>()
            {
                new AuthenticationMethodItem() { IsChecked = true, Name = "Common Forms"},
                new AuthenticationMethodItem(false) { IsChecked = false, Name = "Obrotro Federation"},
                new AuthenticationMethodItem() { IsChecked = false, Name = "Domain Pass-through"},
                new AuthenticationMethodItem() { IsChecked = false, Name = "Obrotro AG Basic"}
            };
        }

        public static ObservableCollection<AuthenticationMethodItem> InstanceAuthMethods
        {
            get { return Instance.AuthenticationMethods; }
        }
    }

    internal class WizardPageAuthMethods
    {
        public ObservableCollection<AuthenticationMethodItem> AuthenticationMethodItems
        {
            get { return AuthMethods.InstanceAuthMethods; }
        }
    }
}
