/*
 * View model for the domains dialog. It loads a site's explicit model into observable lists and
 * lets the add, edit and remove commands change them. On save it sends either the listed domains
 * with their default or an empty list with an empty default, depending on which restriction choice
 * is selected. Items and DefaultDomainChoices hold the same strings in the same order so the
 * commands can share one index. The restriction choice is one of two localized labels, and
 * changing it also sets Enabled.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Collections.Generic;
using Obrotro.DeliveryServices.Admin.Authentication.Extensions.ExplicitCommonExtension.BL;
using Obrotro.DeliveryServices.Admin.Authentication.Extensions.ExplicitCommonExtension.Dialogs.Domains.Commands;
using Obrotro.DeliveryServices.Admin.Presentation.Commands.AddEditRemoveList;
using Obrotro.DeliveryServices.Admin.Presentation.Dialogs;
using Obrotro.DeliveryServices.Admin.Presentation.Dialogs.CustomMessageBox;
using Obrotro.DeliveryServices.Admin.Utils.Logging;
using Obrotro.DeliveryServices.Admin.Authentication.Extensions.ExplicitCommonExtension.Models;

namespace Obrotro.DeliveryServices.Admin.Authentication.Extensions.ExplicitCommonExtension.Dialogs.Domains
{
    public class DomainsFormViewModel : ExplicitCommonViewModelBase, IAddEditRemoveListViewModel<string>
    {
        /// <summary>
        /// Domains shown in the list, matched entry for entry by defaultDomainChoices.
        /// </summary>
        private readonly ObservableCollection<string> items = new ObservableCollection<string>();
        private readonly ObservableCollection<string> domainRestrictionValues = new ObservableCollection<string>();
        private readonly ObservableCollection<string> defaultDomainChoices = new ObservableCollection<string>();

        /// <summary>
        /// These two labels are the values of the restriction choice itself, and DomainsRestricted
        /// compares against them as strings.
        /// </summary>
        private readonly string anyDomain;
        private readonly string restrictedDomian;

        private string selectedItem;
        private string selectedDomainRestrictionValue;
        private string defaultDomain;
        private bool enabled;

        public DomainsFormViewModel(IExplicitCommonBL explicitBL, IMessageBoxProvider messageBoxProvider) :
            base(explicitBL, messageBoxProvider)
        {
            Title = Properties.Resources.DomainsForm_Specify_Domains;
            Description = null;
            
            anyDomain = Properties.Resources.DomainsForm_AnyDomainChoice_Label;
            restrictedDomian = Properties.Resources.DomainsForm_SpecificDomainChoice_Label;
            // Each command receives this view model and casts it back to DomainsFormViewModel to
            // reach both lists and the default.
            AddDomain = new AddDomainCommand(this);
            RemoveDomain = new RemoveDomainCommand(this);
            EditDomain = new EditDomainCommand(this);
        }

        /// <summary>
        /// Called before the dialog is shown; saving reads the site details from the DataModel set
        /// here.
        /// </summary>
        public override void SetExplicitCommonModel(ExplicitCommonModel explicitCommonModel)
        {
            DataModel = explicitCommonModel;
            Items.Clear();
            DefaultDomainChoices.Clear();

            // Both lists are cleared and refilled together, so matching indexes refer to the same
            // domain.
            foreach(var d in DataModel.Domains)
            {
                Items.Add(d);
                DefaultDomainChoices.Add(d);
            }

            DomainRestrictionValues.Add(anyDomain);
            DomainRestrictionValues.Add(restrictedDomian);

            DefaultDomain = DataModel.DefaultDomain;
            // A model with any domains starts in restricted mode, and an empty list means any
            // domain. Setting this also updates Enabled.
            SelectedDomainRestriction = (DataModel.Domains.Count > 0) ? restrictedDomian : anyDomain;
        }

        protected override void SaveChangesInternal()
        {
            // Choosing any domain sends an empty list and an empty default even if Items still
            // holds entries, so the list is discarded only at save time.
            ExplicitCommonBL.UpdateDomains(DataModel.IisSiteDetails, DomainsRestricted ? new List<string>(Items) : new List<string>(), DomainsRestricted ? DefaultDomain : string.Empty);         
        }

        protected override void ValidateInternal()
        {
            // Only restricted mode needs entries; any-domain mode is valid with an empty list.
            IsValid = true;

            if (DomainsRestricted && Items.Count == 0)
            {
                IsValid = false;
                InvalidReason = Properties.Resources.DomainsForm_Enter_A_Valid_Domain;
            }

        }

        public bool DomainsRestricted
        {
            get
            {
                // A plain string comparison against the restricted label, so a null selection
                // counts as not restricted.
                return (SelectedDomainRestriction == restrictedDomian);
            }
        }

        public string SelectedItem
        {
            get { return selectedItem; }
            set
            {
                // An unchanged value raises no PropertyChanged.
                if (selectedItem != value)
                {
                    selectedItem = value;
                    InvokePropertyChanged("SelectedItem");
                }
            }
        }

        public bool HasSelectedItem
        {
            // A null or empty selection counts as no selection.
            get { return !string.IsNullOrEmpty(SelectedItem); }
        }

        public ObservableCollection<string> DefaultDomainChoices
        {
            get { return defaultDomainChoices; }
        }

        public ObservableCollection<string> Items
        {
            get { return items; }
        }

        public string SelectedDomainRestriction
        {
            get
            {
                return selectedDomainRestrictionValue;
            }
            set
            {
                // There is no equality check here, so assigning the same value still raises
                // PropertyChanged and reapplies Enabled.
                selectedDomainRestrictionValue = value;
                
                InvokePropertyChanged("SelectedDomainRestriction");
                // Enabled follows the restriction mode. For example, selecting the any-domain
                // label sets it to false.
                Enabled = DomainsRestricted;
            }
        }

        public string DefaultDomain
        {
            get
            {
                return defaultDomain;
            }
            set
            {
                if(defaultDomain == value)
                {
                    return;
                }

                defaultDomain = value;
                InvokePropertyChanged("DefaultDomain");
            }
        }

        public ObservableCollection<string> DomainRestrictionValues
        {
            get
            {
                return this.domainRestrictionValues;
            }
        }

        public bool Enabled
        {
            get
            {
                return enabled;
            }
            set
            {
                if (enabled == value)
                {
                    return;
                }
                enabled = value;
                InvokePropertyChanged("Enabled");
            }
        }


        /// <summary>
        /// Each of the three commands is set once in the constructor and wraps this view model.
        /// </summary>
        public System.Windows.Input.ICommand AddDomain { get; private set; }
        public System.Windows.Input.ICommand EditDomain { get; private set; }
        public System.Windows.Input.ICommand RemoveDomain { get; private set; }
    }
}
