/*
 * Represents one selectable authentication method with a name, a feature id and a fixed
 * visibility. Setting IsChecked reports the item to its ParentViewModel when one is attached. This
 * is how the methods view model learns of selection changes.
 */
using System.ComponentModel;
using Obrotro.DeliveryServices.Admin.Authentication.CreateService.Model;
using System.Diagnostics;
using System.Windows;


namespace Obrotro.DeliveryServices.Admin.Authentication.Models
{
    public class AuthenticationMethodItem
    {
        private bool Checked; //backing variable for IsChecked

        [Localizable(false)]
        public AuthenticationMethodItem() : this(true)
        {
        }

        [Localizable(false)]
        public AuthenticationMethodItem(bool visible)
        {
            // Visibility has a private setter and is set only here, so an item stays Visible or
            // Collapsed for its lifetime; the parameterless constructor gives Visible.
            this.Visibility = visible ? Visibility.Visible : Visibility.Collapsed;
        }

        public bool IsChecked
        {
            get { return this.Checked; }
            set
            {
                // The value is stored and, when a parent is attached, reported on every
                // assignment, even when it is unchanged.
                this.Checked = value;
                // Check if there's a need to populate the ViewModel.
                if (this.ParentViewModel != null)
                {
                    Trace.WriteLine(string.Format("Checked changed notification being published for item: {0}", Name));
                    this.ParentViewModel.OnItemCheckedChanged(this);
                }
            }
        }

        public string Name { get; set; }
        public Visibility Visibility { get; private set; }
        public string FeatureId { get; set; }

        public AuthenticationMethodsViewModel ParentViewModel { get; set; }

        [Localizable(false)]
        public override string ToString()
        {
            return string.Format("Name: {0}; IsSelected: {1}; FeatureClassId: {2}",
                                 this.Name, this.IsChecked, this.FeatureId);
        }

    }
}
