namespace Obrotro.DeliveryServices.Admin.Roaming.Beacons.ViewModels
{
    using System.Collections.Generic;

    using Obrotro.DeliveryServices.Admin.Presentation.Dialogs.CustomMessageBox;
    using Obrotro.DeliveryServices.Admin.Presentation.Model;
    using Obrotro.DeliveryServices.Admin.Roaming.Common.ViewModels;
    using Obrotro.DeliveryServices.Admin.RoamingModel.DTO;
    using Obrotro.DeliveryServices.Admin.Utils;
    using Obrotro.DeliveryServices.Admin.Utils.Logging;

    /// <summary>
    /// View model used to add or edit external beacon address and url
    /// </summary>
    public class AddEditBeaconViewModel : RoamingViewModelBase
    {
        /// <summary>
        /// Holds the trimmed address; the setter compares the raw value before trimming, so
        /// assigning an untrimmed copy of the current address still raises BeaconAddress changed.
        /// </summary>
        private string beaconAddress;

        /// <summary>
        /// Passed to the validator as the initial URL so an edit that keeps the existing address
        /// can be told apart from a new one.
        /// </summary>
        private string originalBeaconAddress;

        private BeaconDTO beacon;

        public AddEditBeaconViewModel()
            : base(IoC.Resolve<IMessageBoxProvider>())
        {
            this.UrlList = new List<string>();
        }

        /// <summary>
        /// Gets or sets Beacon Object
        /// </summary>
        public BeaconDTO Beacon
        {
            get
            {
                return this.beacon;
            }

            set
            {
                this.beacon = value;
                // Keeps BeaconAddress in step with the assigned beacon; a null beacon clears the
                // address to empty rather than null.
                this.BeaconAddress = (this.beacon != null) ? this.beacon.Address : string.Empty;
                this.InvokePropertyChanged("Beacon");
            }
        }

        /// <summary>
        /// Gets or sets the original beacon url
        /// </summary>
        public string OriginalBeaconAddress
        {
            get
            {
                return this.originalBeaconAddress;
            }

            set
            {
                this.originalBeaconAddress = value != null ? value.Trim() : value;
            }
        }

        /// <summary>
        /// Gets or sets Beacon Url
        /// </summary>
        public string BeaconAddress
        {
            get
            {
                return this.beaconAddress;
            }

            set
            {
                if (this.beaconAddress != value)
                {
                    this.beaconAddress = value != null ? value.Trim() : value;
                    this.InvokePropertyChanged("BeaconAddress");
                }
            }
        }

        /// <summary>
        /// Gets or sets a list of existing urls
        /// </summary>
        public List<string> UrlList { get; set; }

        /// <summary>
        /// Gets or sets help text displayed to the left of the dialog
        /// </summary>
        public string HelpText { get; set; }

        protected override void SaveChangesInternal()
        {
            // Replaces the beacon with a new object rather than changing the one passed in, so the
            // caller's original BeaconDTO keeps its old address.
            this.Beacon = new BeaconDTO() { Address = this.BeaconAddress };          
            Logger.TraceInfo("Beacon Address: {0}", this.Beacon.Address);
        }

        /// <summary>
        /// Validate AddEdit ExternalBeacon Url
        /// </summary>
        protected override void ValidateInternal()
        {
            // Base validation runs first, but IsValid and InvalidReason are then overwritten by
            // the URL check alone.
            base.ValidateInternal();

            // UrlList holds the addresses already in use; the validator receives it as the set of
            // invalid URLs, alongside the original address for the edit case.
            UrlValidator roamingBeaconUrlValidator = new UrlValidator { InitialUrl = this.OriginalBeaconAddress, InvalidUrls = this.UrlList };

            UrlValidationResult validationResult = roamingBeaconUrlValidator.Validate(this.BeaconAddress);
            this.IsValid = validationResult == UrlValidationResult.Valid;
            this.InvalidReason = validationResult.InvalidReason;
        }
    }
}
